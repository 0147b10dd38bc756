using System;
using System.Linq;

using Microsoft.SharePoint;

namespace ElriFen.SharePoint.Extensions
{
  public static class SPFieldExtension
  {
    /// <summary>
    /// Indicates whether our current SPField is the buildin SPField.
    /// </summary>
    /// <param name="field"></param>
    /// <returns></returns>
    public static bool IsBuiltInField(this SPField field)
    {
      // Compares by Id only, so the field's display name or internal name has no effect.
      return SPBuiltInFieldId.Contains(field.Id);
    }

    /// <param name="field"></param>
    /// <returns></returns>
    public static bool IsTitleField(this SPField field)
    {
      return field.Id == SPBuiltInFieldId.Title;
    }

    /// <param name="field"></param>
    /// <returns></returns>
    public static bool IsFileLeafRefField(this SPField field)
    {
      // FileLeafRef is the built-in field that holds the file name of an item.
      return field.Id == SPBuiltInFieldId.FileLeafRef;
    }
  }
}
