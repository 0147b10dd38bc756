/*
 * Decides whether a SharePoint field is one of two discussion column field types by comparing its
 * field type class with two fixed assembly-qualified type names.
 */
using System;
using Microsoft.SharePoint;

namespace ElriFen.SharePoint
{
    /// <summary>
    /// ProductIdentifier
    /// </summary>
    public class ProductIdentifier
    {
        public static bool IsDiscussionColumnField(SPField field)
        {
            // This is an exact, case-sensitive match on the whole string, so a name with any other
            // version or key token never matches.
            return (field.FieldTypeDefinition.FieldTypeClass.Equals(
                "Rentanor.SharePoint.DiscussionColumn.DiscussionColumn, " + 
                "Rentanor.SharePoint.DiscussionColumn, Version=1.0.0.0, Culture=neutral, " +
                "PublicKeyToken=15fd9ef9a2ec3a95")) ||
                (field.FieldTypeDefinition.FieldTypeClass.Equals(
                "ElriFen.DiscussionColumn.DiscussionColumn, " +
                "ElriFen.DiscussionColumn, Version=1.0.0.0, Culture=neutral, " +
                "PublicKeyToken=15fd9ef9a2ec3a95")); 

        }
    }
}
