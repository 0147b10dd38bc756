/*
 * Three permission-inheritance choices: keep the default behaviour, inherit from the parent, or
 * stop inheriting.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Taxonomy;
using ElriFen.ListManagement.BatchEdit.Model;
using System.Web.UI.WebControls;
using ElriFen.ListManagement.Core.Compatibility;
using ElriFen.ListManagement.Core.Compatibility.Permission;

namespace ElriFen.ListManagement.BatchEdit
{
    public enum InheritingOptions
    {
        Default,
        Inheriting,
        StopInheriting
    }
}
