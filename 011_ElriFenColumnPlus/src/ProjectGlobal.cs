/*
 * Holds the feature IDs, SOAP action URIs and custom field type names shared by the module's
 * classes. It also reports whether the discussion data adapter feature is active on the current
 * web application; feature checks use the SPFeatureExtension.Contains scan over web application
 * features.
 */
using System;
using System.Linq;
using Microsoft.SharePoint;

namespace ElriFen.ColumnPlus
{
  public static class ProjectGlobal
  {
    /// <summary>
    /// Private, so it is read only through IsDiscussionDataAdapterFeatureActivated.
    /// </summary>
    static Guid DiscussionDataAdapterFeatureID = new Guid("fb6a7b6e-44bf-4601-99f7-f2061bf256c0");

    /// <summary>
    /// ExcelMultipleLookupValueConverter checks this ID to decide whether multi-value cascaded
    /// lookups are resolved.
    /// </summary>
    internal static Guid CascadedLookupDataAdapterFeatureID = new Guid("97175b88-6fec-4c82-9046-d58575c38f02");

    /// <summary>
    /// soap request for getlist
    /// </summary>
    public const string GetListAction = "http://schemas.microsoft.com/sharepoint/soap/GetList";

    /// <summary>
    /// soap request for getlistandview
    /// </summary>
    public const string GetListAndViewAction = "http://schemas.microsoft.com/sharepoint/soap/GetListAndView";

    /// <summary>
    /// soap request for getlistitems
    /// </summary>
    public const string GetListItemsAction = "http://schemas.microsoft.com/sharepoint/soap/GetListItems";
    
    /// <summary>
    /// soap request for getlistcontenttype
    /// </summary>
    public const string GetListContentTypeAction = "http://schemas.microsoft.com/sharepoint/soap/GetListContentType";

    public const string GetListItemChangesSinceToken = "http://schemas.microsoft.com/sharepoint/soap/GetListItemChangesSinceToken";

    // single value
    public const string SingleCrossLookupFieldType = "Rentanor.SharePoint.LookupPro.CrossSiteLookup";
    public const string SingleCascadedLookupFieldType = "Rentanor.SharePoint.LookupPro.CascadedLookup";

    // multiple value
    public const string MultipleCrossLookupFieldType = "Rentanor.SharePoint.LookupPro.CrossSiteLookup.Multi";
    /// <summary>
    /// Compared with SPField.TypeAsString by List.Contains, so it must equal the reported type name
    /// exactly, including letter case.
    /// </summary>
    public const string MultipleCascadedLookupFieldType = "Rentanor.SharePoint.LookupPro.CascadedLookup.Multi";
    
    public static bool IsDiscussionDataAdapterFeatureActivated
    {
      get
      {
        // Throws instead of returning false when there is no SharePoint request context.
        if (SPContext.Current == null)
        {
          throw new Exception("The SPContext.Current is till null");
        }
        return SPContext.Current.Site.WebApplication.Features.Contains(DiscussionDataAdapterFeatureID);
      }
    }
  }
}
