/*
 * Enumerations for the kind of multi-line text field and for rules that allow or block specified
 * users.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Taxonomy;

namespace ElriFen.ListManagement.BatchEdit.Model
{
    public enum MultipleLineTextType{
        PlainText,
        RichText,
        EnhancedRichText
    }

   public enum SpecifiedUsersType{
        AllowEveryOne,
        AllowSpecifiedUsers,
        BlockSpecifiedUsers
    }	
}
