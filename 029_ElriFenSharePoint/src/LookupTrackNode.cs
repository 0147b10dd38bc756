using System;

namespace ElriFen.SharePoint
{
  /// <summary>
  /// Class for tracking the different lookup lists, to be used for replace cascade.
  /// </summary>
  internal class LookupTrackNode
  {
    /// <summary>
    /// The lookup id.
    /// </summary>
    public Guid lookupId;

    /// <summary>
    /// The previous.
    /// </summary>
    public LookupTrackNode previous;

    /// <summary>
    /// Determines whether has tracked the specified lookup id.
    /// </summary>
    /// <param name="lookupId">The lookup id.</param>
    /// <returns>
    /// 	<c>true</c> if has tracked; otherwise, <c>false</c>.
    /// </returns>
    public bool Track(Guid lookupId)
    {
      // Searches this node, then each previous one back to the start; recursion depth equals the
      // chain length.
      if (this.lookupId == lookupId)
      {
        return true;
      }
      // The first node has no previous, so an id not in the chain ends as false.
      return this.previous == null ? false : this.previous.Track(lookupId);
    } // LookupTrackNode.Track(...).
  } // class LookupTrackNode.
} // namespace ElriFen.SharePoint.
