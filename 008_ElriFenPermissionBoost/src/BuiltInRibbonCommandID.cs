/*
 * Names built-in list ribbon commands by their command strings and collects them in one shared
 * list, which the static constructor fills once. Several field names differ from the strings they
 * hold: AlertMeGroup holds "ShareGroup" and ConnectToWorkspace holds "TakeOfflineToClient". Any
 * match against an incoming command therefore sees only the values. BuiltInRibbonIcons compares
 * commands against these fields to choose icons and tooltip titles.
 */
using System.Collections.Generic;

namespace ElriFen.PermissionBoost
{
    public class BuiltInRibbonCommandID
    {
        /// <summary>
        /// Filled by the static constructor in declaration order with 30 distinct strings. It is a
        /// mutable List shared by the whole AppDomain, so an Add or Remove by any caller changes it
        /// for every later reader.
        /// </summary>
        public static readonly List<string> CommandIDs = new List<string>();
        public static readonly string AttachFile = "AttachFile";
        public static readonly string CreateView = "CreateView";
        public static readonly string ModifyView = "ModifyView";
        public static readonly string ModifyThisView = "ModifyThisView";
        public static readonly string PopulateModifyViewMenu = "PopulateModifyViewMenu";
        /// <summary>
        /// Code that compares against this field sees only "ShareGroup", not the field name.
        /// </summary>
        public static readonly string AlertMeGroup = "ShareGroup";
        public static readonly string AlertMe = "AlertMe";
        public static readonly string ManageAlerts = "ManageAlerts";
        public static readonly string ConnectToWorkspace = "TakeOfflineToClient";
        public static readonly string ConnectToOutlook = "ConnectToClient";
        public static readonly string ExportToExcel = "ExportToSpreadsheet";
        public static readonly string OpenWithAccess = "ExportToDatabase";
        public static readonly string CustomList = "InfoPathCustomizeList";
        public static readonly string FormWebpartsGroup = "PopulateDefaultFormsForList";
        public static readonly string EditList = "EditList";
        public static readonly string NewQuickStep = "AddButton";
        public static readonly string ListSettings = "ListSettings";
        public static readonly string ManageWorkflows = "ManageWorkflows";
        public static readonly string ManagePermissions = "LibraryPermissions";
        public static readonly string CreateVisioDiagram = "DiagramButton";
        public static readonly string OpenSchedule = "ExportToProject";
        public static readonly string DisplayDatasheetView = "DisplayDatasheetView";
        public static readonly string OpenWithExplorer = "OpenWithExplorer";
        public static readonly string ConnectToOffice = "MyLinksMenu";
        public static readonly string AddToSharePointSite = "MyLinksAdd";
        public static readonly string RemoveFromSharePointSite = "MyLinksDelete";
        public static readonly string ManageSharePointSite = "MyLinksManage";
        public static readonly string ViewRSSFeed = "ViewRSSFeed";
        public static readonly string EmailLink = "EmailLibraryLink";

        #region SP2007
        /// <summary>
        /// Kept in the SP2007 region. BuiltInRibbonIcons handles it in Create2007Icon and
        /// Get2007TooltipTitleByCommand, and CreateIcon also gives it a Large icon.
        /// </summary>
        public static readonly string ViewSlideShow = "ViewSlideShow";
        #endregion

        /// <summary>
        /// Each field is added exactly once. The list therefore holds no duplicates as long as no
        /// two fields share a value.
        /// </summary>
        static BuiltInRibbonCommandID()
        {
            CommandIDs.Add(AttachFile);
            CommandIDs.Add(CreateView);
            CommandIDs.Add(ModifyView);
            CommandIDs.Add(ModifyThisView);
            CommandIDs.Add(PopulateModifyViewMenu);
            CommandIDs.Add(AlertMeGroup);
            CommandIDs.Add(AlertMe);
            CommandIDs.Add(ManageAlerts);
            CommandIDs.Add(ConnectToWorkspace);
            CommandIDs.Add(ConnectToOutlook);
            CommandIDs.Add(ExportToExcel);
            CommandIDs.Add(OpenWithAccess);
            CommandIDs.Add(CustomList);
            CommandIDs.Add(FormWebpartsGroup);
            CommandIDs.Add(EditList);
            CommandIDs.Add(NewQuickStep);
            CommandIDs.Add(ListSettings);
            CommandIDs.Add(ManageWorkflows);
            CommandIDs.Add(ManagePermissions);
            CommandIDs.Add(CreateVisioDiagram);
            CommandIDs.Add(OpenSchedule);
            CommandIDs.Add(DisplayDatasheetView);
            CommandIDs.Add(OpenWithExplorer);
            CommandIDs.Add(ConnectToOffice);
            CommandIDs.Add(AddToSharePointSite);
            CommandIDs.Add(RemoveFromSharePointSite);
            CommandIDs.Add(ManageSharePointSite);
            CommandIDs.Add(ViewRSSFeed);
            CommandIDs.Add(EmailLink);

            #region SP2007
            CommandIDs.Add(ViewSlideShow);
            #endregion
        }
    }
}
