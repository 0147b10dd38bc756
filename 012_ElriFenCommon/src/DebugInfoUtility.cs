namespace ElriFen.Common
{
    /// <summary>
    /// The debugging helper that 008's pages and add-points keep as a field. They only create it, so it
    /// holds nothing.
    /// </summary>
    public class DebugInfoUtility
    {
    }
}
