/*
 * Hides, in addition to the base exclusions, every field that the column API says the current user
 * cannot access in edit mode, so the one-by-one form never renders it.
 */
using ElriFen.Integration.Permission;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Taxonomy;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using ElriFen.ListManagement.BatchEdit.Resource;
using ElriFen.ListManagement.Core.Compatibility.Permission;

namespace ElriFen.ListManagement.BatchEdit.WebControls
{
  public class OneByOneListFieldIterator : ListFieldIterator
  {
    protected override bool IsFieldExcluded(SPField field)
    {
      bool result = base.IsFieldExcluded(field);
      if (!result)
      {
        // Loaded only for fields the base class keeps, and checked against the current list item
        // and user.
        IColumnAPI CvpColumnApi = ClassifierCvpCache.LoadColumnAPI(List);
        result =!CvpColumnApi.CanUserAccessField(ListItem, field, this.Web.CurrentUser, SPControlMode.Edit);
      }
      return result;
    }
  }
}
