/*
 * Defines the serializable base for reference tags, each carrying a display title and a tag name,
 * with subclasses deciding whether they fit a given reference context. The XmlInclude attributes
 * let XML serialization write and read the three listed subclasses through the base type.
 * SpecialReferenceTag is valid in every context and clones by copying its title and tag name.
 */
using System;
using System.Xml.Serialization;

namespace ElriFen.SharePoint.WebControls
{
  [Serializable()]
  [XmlInclude(typeof(SpecialReferenceTag))]
  [XmlInclude(typeof(ColumnReferenceTag))]
  [XmlInclude(typeof(VariableReferenceTag))]
  public abstract class ReferenceTag : ICloneable
  {
    public string Title { get; set; }

    /// <summary>
    /// The tag name setting.
    /// </summary>
    public string TagName { get; set; }

    public ReferenceTag()
    { }

    /// <param name="title"></param>
    /// <param name="tagName"></param>
    public ReferenceTag(string title, string tagName)
    {
      this.Title = title;
      this.TagName = tagName;
    }

    /// <summary>
    /// Check whether suitable for specify context.
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public abstract bool IsValid(ReferenceContext context);

    public abstract object Clone();
  }

  [Serializable()]
  public class SpecialReferenceTag : ReferenceTag
  {
    public SpecialReferenceTag()
    { }

    /// <param name="title"></param>
    /// <param name="tagName"></param>
    public SpecialReferenceTag(string title, string tagName)
      : base(title, tagName)
    {
    }

    #region ICloneable Members

    public override object Clone()
    {
      return new SpecialReferenceTag(this.Title, this.TagName);
    }

    #endregion

    public override bool IsValid(ReferenceContext context)
    {
      return true;
    }
  }
}
