/*
 * Maps the command strings from BuiltInRibbonCommandID to ribbon icons and localized tooltip
 * titles. For each command and size, CreateIcon chooses either a standalone image or a position
 * inside one of two shared image sheets, whose paths embed the LCID of the UI culture. A command
 * or size it has no branch for gives null, and only non-null icons get their size and command set.
 * The two other CreateIcon overloads add null-input and description handling on top of that core.
 * Create2007Icon and the tooltip methods cover the SP2007 region, and the tooltip lookups return
 * an empty string when there is no SharePoint context or web.
 */
using System.Threading;
using System.Web;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.PermissionBoost
{
    public static class BuiltInRibbonIcons
    {
        /// <summary>
        /// Computed once at type initialization, so the LCID comes from whichever thread first
        /// triggers it, and later requests with other UI cultures reuse the same path. For example,
        /// LCID 1033 gives "/_layouts/1033/images/formatmap16x16.png".
        /// </summary>
        static readonly string MediumIconUrl = string.Format(
            "/_layouts/{0}/images/formatmap16x16.png",
            Thread.CurrentThread.CurrentUICulture.LCID.ToString());
        /// <summary>
        /// Follows the same culture-bound rule as MediumIconUrl, for the 32x32 sheet that Large
        /// icons use.
        /// </summary>
        static readonly string LargeIconUrl = string.Format(
            "/_layouts/{0}/images/formatmap32x32.png",
            Thread.CurrentThread.CurrentUICulture.LCID.ToString());

        /// <summary>
        /// Returns null for any command without a branch, and for a known command at a size it has
        /// no branch for; for example, OpenWithAccess with IconSize.Large gives null. command must
        /// be non-null, because Equals is called on it. Top and Left hold negative pixel offsets,
        /// and every Large offset here is a multiple of 32, for example -128 = -4 × 32.
        /// </summary>
        public static RibbonIcon CreateIcon(string command, IconSize iconSize)
        {
            RibbonIcon icon = null;
            // string.Equals is ordinal and case-sensitive, so "sharegroup" matches no branch.
            if (command.Equals(BuiltInRibbonCommandID.AlertMeGroup))
            {
                if (iconSize == IconSize.Large)
                {
                    icon = new RibbonIcon();
                    icon.ImageUrl = LargeIconUrl;
                    icon.Left = new Unit(-64, UnitType.Pixel);
                    icon.Top = new Unit(-128, UnitType.Pixel);
                }
            }
            else if (command.Equals(BuiltInRibbonCommandID.EmailLink))
            {
                if (iconSize == IconSize.Large)
                {
                    icon = new RibbonIcon();
                    icon.ImageUrl = LargeIconUrl;
                    icon.Top = new Unit(-128, UnitType.Pixel);
                    icon.Left = new Unit(-448, UnitType.Pixel);
                }
            }
            else if (command.Equals(BuiltInRibbonCommandID.ViewRSSFeed))
            {
                if (iconSize == IconSize.Large)
                {
                    icon = new RibbonIcon();
                    icon.ImageUrl = LargeIconUrl;
                    icon.Top = new Unit(-224, UnitType.Pixel);
                    icon.Left = new Unit(-128, UnitType.Pixel);
                }
            }
            else if (command.Equals(BuiltInRibbonCommandID.OpenWithAccess))
            {
                if (iconSize == IconSize.Medium)
                {
                    icon = new RibbonIcon();
                    icon.ImageUrl = MediumIconUrl;
                    icon.Top = new Unit(-192, UnitType.Pixel);
                    icon.Left = new Unit(-96, UnitType.Pixel);
                }
            }
            else if (command.Equals(BuiltInRibbonCommandID.DisplayDatasheetView))
            {
                if (iconSize == IconSize.Large)
                {
                    icon = new RibbonIcon();
                    icon.ImageUrl = LargeIconUrl;
                    icon.Top = new Unit(0, UnitType.Pixel);
                    icon.Left = new Unit(-288, UnitType.Pixel);
                }
            }
            else if (command.Equals(BuiltInRibbonCommandID.ConnectToWorkspace))
            {
                if (iconSize == IconSize.Large)
                {
                    icon = new RibbonIcon();
                    icon.ImageUrl = LargeIconUrl;
                    icon.Top = new Unit(-288, UnitType.Pixel);
                    icon.Left = new Unit(-224, UnitType.Pixel);
                }
            }
            else if (command.Equals(BuiltInRibbonCommandID.ConnectToOutlook))
            {
                // ConnectToOutlook and ExportToExcel are the only commands with both a Large and a
                // Medium icon.
                if (iconSize == IconSize.Large)
                {
                    icon = new RibbonIcon();
                    icon.ImageUrl = LargeIconUrl;
                    icon.Top = new Unit(-128, UnitType.Pixel);
                    icon.Left = new Unit(-352, UnitType.Pixel);
                }
                else if (iconSize == IconSize.Medium)
                {
                    icon = new RibbonIcon();
                    icon.ImageUrl = MediumIconUrl;
                    icon.Top = new Unit(0, UnitType.Pixel);
                    icon.Left = new Unit(-168, UnitType.Pixel);
                }
            }
            else if (command.Equals(BuiltInRibbonCommandID.ExportToExcel))
            {
                if (iconSize == IconSize.Large)
                {
                    icon = new RibbonIcon();
                    icon.ImageUrl = LargeIconUrl;
                    icon.Top = new Unit(-352, UnitType.Pixel);
                    icon.Left = new Unit(0, UnitType.Pixel);
                }
                else if (iconSize == IconSize.Medium)
                {
                    icon = new RibbonIcon();
                    icon.ImageUrl = MediumIconUrl;
                    icon.Top = new Unit(-152, UnitType.Pixel);
                    icon.Left = new Unit(-32, UnitType.Pixel);
                }
            }
            else if (command.Equals(BuiltInRibbonCommandID.CreateVisioDiagram))
            {
                if (iconSize == IconSize.Medium)
                {
                    icon = new RibbonIcon();
                    icon.ImageUrl = MediumIconUrl;
                    icon.Top = new Unit(-16, UnitType.Pixel);
                    icon.Left = new Unit(-168, UnitType.Pixel);
                }
            }
            else if (command.Equals(BuiltInRibbonCommandID.OpenSchedule))
            {
                if (iconSize == IconSize.Medium)
                {
                    icon = new RibbonIcon();
                    icon.ImageUrl = MediumIconUrl;
                    icon.Top = new Unit(-160, UnitType.Pixel);
                    icon.Left = new Unit(-16, UnitType.Pixel);
                }
            }
            else if (command.Equals(BuiltInRibbonCommandID.ConnectToOffice))
            {
                if (iconSize == IconSize.Large)
                {
                    icon = new RibbonIcon();
                    // Uses its own image file rather than a sheet, so both offsets are zero.
                    icon.ImageUrl = "/_layouts/images/ctoa32.png";
                    icon.Top = new Unit(0, UnitType.Pixel);
                    icon.Left = new Unit(0, UnitType.Pixel);
                }
            }
            else if (command.Equals(BuiltInRibbonCommandID.OpenWithExplorer))
            {
                if (iconSize == IconSize.Medium)
                {
                    icon = new RibbonIcon();
                    icon.ImageUrl = MediumIconUrl;
                    icon.Top = new Unit(-112, UnitType.Pixel);
                    icon.Left = new Unit(-176, UnitType.Pixel);
                }
            }
            else if (command.Equals(BuiltInRibbonCommandID.ViewSlideShow))
            {
                if (iconSize == IconSize.Large)
                {
                    icon = new RibbonIcon();
                    // Also a standalone image, so the offsets are zero, as in the 2007 version.
                    icon.ImageUrl = "/_layouts/images/MenuSlideShow.gif";
                    icon.Top = new Unit(0, UnitType.Pixel);
                    icon.Left = new Unit(0, UnitType.Pixel);
                }
            }

            // Size and command are set only here, after the branches, so every returned icon
            // carries exactly what was asked for. A null result is passed back unchanged.
            if (icon != null)
            {
                icon.IconSize = iconSize;
                icon.Command = command;
            }


            return icon;
        }

        /// <summary>
        /// Sets the description only when the core overload found an icon and the description is
        /// non-empty. A null or empty description therefore leaves whatever the icon already had.
        /// </summary>
        public static RibbonIcon CreateIcon(string command, IconSize iconSize, string description)
        {
            RibbonIcon icon = CreateIcon(command, iconSize);
            if (icon != null && !string.IsNullOrEmpty(description))
            {
                icon.Description = description;
            }

            return icon;
        }

        /// <summary>
        /// Returns null for a null iconData instead of throwing. Otherwise it unpacks iconData into
        /// the three-argument overload, where a null Command would still throw.
        /// </summary>
        public static RibbonIcon CreateIcon(RibbonIconData iconData)
        {
            if (iconData != null)
            {
                return CreateIcon(iconData.Command, iconData.IconSize, iconData.Description);
            }

            return null;
        }

        #region SP2007

        /// <summary>
        /// Chooses the image by command alone, and iconData.IconSize is only copied onto the
        /// result. Unlike CreateIcon(RibbonIconData), this method needs a non-null iconData. It
        /// returns null for commands it has no branch for.
        /// </summary>
        public static RibbonIcon Create2007Icon(RibbonIconData iconData)
        {
            RibbonIcon icon = null;

            string command = iconData.Command;
            if (command.Equals(BuiltInRibbonCommandID.ConnectToOutlook))
            {
                icon = new RibbonIcon();
                icon.ImageUrl = "/_layouts/images/menuoutl.gif";
            }
            else if (command.Equals(BuiltInRibbonCommandID.ConnectToWorkspace))
            {
                icon = new RibbonIcon();
                icon.ImageUrl = "/_layouts/images/MenuDatabase.gif";
            }
            else if (command.Equals(BuiltInRibbonCommandID.ViewRSSFeed))
            {
                icon = new RibbonIcon();
                icon.ImageUrl = "/_layouts/images/MenuRSS.gif";
            }
            else if (command.Equals(BuiltInRibbonCommandID.AlertMeGroup))
            {
                icon = new RibbonIcon();
                icon.ImageUrl = "/_layouts/images/MenuAlert.gif";
            }
            else if (command.Equals(BuiltInRibbonCommandID.ViewSlideShow))
            {
                icon = new RibbonIcon();
                icon.ImageUrl = "/_layouts/images/MenuSlideShow.gif";
            }
            else if (command.Equals(BuiltInRibbonCommandID.OpenWithExplorer))
            {
                icon = new RibbonIcon();
                // The only 2007 icon that reads the culture-bound 32x32 sheet. The check further
                // down keeps these offsets.
                icon.ImageUrl = LargeIconUrl;
                icon.Top = new Unit(-64, UnitType.Pixel);
                icon.Left = new Unit(-352, UnitType.Pixel);
            }

            if (icon != null)
            {
                icon.IconSize = iconData.IconSize;
                icon.Command = command;
                // The description is copied even when it is null or empty, unlike in the
                // three-argument CreateIcon.
                icon.Description = iconData.Description;

                // Forces zero offsets on every standalone-image icon, while OpenWithExplorer keeps
                // its sheet position.
                if (!command.Equals(BuiltInRibbonCommandID.OpenWithExplorer))
                {
                    icon.Top = new Unit(0, UnitType.Pixel);
                    icon.Left = new Unit(0, UnitType.Pixel);
                }
            }

            return icon;
        }

        /// <summary>
        /// Returns an empty string when there is no current context or web, or when the command has
        /// no branch. Otherwise it resolves a resource key in the current web's language.
        /// </summary>
        public static string GetTooltipTitleByCommand(string command)
        {
            string tooltipTitle = string.Empty;
            // Both checks guard the Web.Language reads below. Outside a SharePoint request the
            // method returns before it looks at command at all.
            if (SPContext.Current != null && SPContext.Current.Web != null)
            {
                if (command.Equals(BuiltInRibbonCommandID.DisplayDatasheetView))
                {
                    tooltipTitle = SPUtility.GetLocalizedString("$Resources:core,cui_ButDataSheetView", null, SPContext.Current.Web.Language);
                }
                else if (command.Equals(BuiltInRibbonCommandID.EmailLink))
                {
                    tooltipTitle = SPUtility.GetLocalizedString("$Resources:core,cui_ButEmailLink", null, SPContext.Current.Web.Language);
                }
                else if (command.Equals(BuiltInRibbonCommandID.AlertMeGroup))
                {
                    tooltipTitle = SPUtility.GetLocalizedString("$Resources:core,cui_ButAlertMeList", null, SPContext.Current.Web.Language);
                }
                else if (command.Equals(BuiltInRibbonCommandID.ViewRSSFeed))
                {
                    tooltipTitle = SPUtility.GetLocalizedString("$Resources:core,cui_ButViewRSSFeed", null, SPContext.Current.Web.Language);
                }
                else if (command.Equals(BuiltInRibbonCommandID.ConnectToWorkspace))
                {
                    tooltipTitle = SPUtility.GetLocalizedString("$Resources:core,cui_ButSyncToComputer", null, SPContext.Current.Web.Language);
                }
                else if (command.Equals(BuiltInRibbonCommandID.ConnectToOutlook))
                {
                    tooltipTitle = SPUtility.GetLocalizedString("$Resources:core,cui_ButConnectToClient", null, SPContext.Current.Web.Language);
                }
                else if (command.Equals(BuiltInRibbonCommandID.ExportToExcel))
                {
                    tooltipTitle = SPUtility.GetLocalizedString("$Resources:core,cui_ButExportToSpreadsheet", null, SPContext.Current.Web.Language);
                }
                else if (command.Equals(BuiltInRibbonCommandID.ConnectToOffice))
                {
                    // The only key here that is read from the dlccore resource file instead of
                    // core.
                    tooltipTitle = SPUtility.GetLocalizedString("$Resources:dlccore,cui_MyLinks_SplitButton_ToolTipTitle", null, SPContext.Current.Web.Language);
                }
                else if (command.Equals(BuiltInRibbonCommandID.CreateVisioDiagram))
                {
                    tooltipTitle = SPUtility.GetLocalizedString("$Resources:core,cui_ButCreateVisioDiagram", null, SPContext.Current.Web.Language);
                }
                else if (command.Equals(BuiltInRibbonCommandID.OpenWithAccess))
                {
                    tooltipTitle = SPUtility.GetLocalizedString("$Resources:core,cui_ButOpenWithAccess", null, SPContext.Current.Web.Language);
                }
                else if (command.Equals(BuiltInRibbonCommandID.OpenSchedule))
                {
                    tooltipTitle = SPUtility.GetLocalizedString("$Resources:core,cui_ButExportToProject", null, SPContext.Current.Web.Language);
                }
                else if (command.Equals(BuiltInRibbonCommandID.OpenWithExplorer))
                {
                    tooltipTitle = SPUtility.GetLocalizedString("$Resources:core,cui_ButOpenWithExplorer", null, SPContext.Current.Web.Language);
                }
            }

            return tooltipTitle;
        }

        /// <summary>
        /// Follows the same empty-string rule as GetTooltipTitleByCommand, but covers only six
        /// commands.
        /// </summary>
        public static string Get2007TooltipTitleByCommand(string command)
        {
            string tooltipTitle = string.Empty;
            if (SPContext.Current != null && SPContext.Current.Web != null)
            {
                if (command.Equals(BuiltInRibbonCommandID.ConnectToOutlook))
                {
                    tooltipTitle = SPUtility.GetLocalizedString("$Resources:core,cui_ButConnectToClient", null, SPContext.Current.Web.Language);
                }
                else if (command.Equals(BuiltInRibbonCommandID.ConnectToWorkspace))
                {
                    // Read from the "wss" global resources through HttpContext rather than
                    // SPUtility. These titles follow the thread's UI culture rather than the web's
                    // language; only the ConnectToOutlook title above uses the web language.
                    tooltipTitle = HttpContext.GetGlobalResourceObject("wss", "ToolBarMenuItemGrooveTakeOffline").ToString();
                }
                else if (command.Equals(BuiltInRibbonCommandID.ViewRSSFeed))
                {
                    tooltipTitle = HttpContext.GetGlobalResourceObject("wss", "ToolBarMenuItemViewRSSFeed").ToString();
                }
                else if (command.Equals(BuiltInRibbonCommandID.AlertMeGroup))
                {
                    tooltipTitle = HttpContext.GetGlobalResourceObject("wss", "ToolBarMenuItemAlertMe").ToString();
                }
                else if (command.Equals(BuiltInRibbonCommandID.OpenWithExplorer))
                {
                    tooltipTitle = HttpContext.GetGlobalResourceObject("wss", "ToolBarMenuItemOpenInExplorer").ToString();
                }
                else if (command.Equals(BuiltInRibbonCommandID.ViewSlideShow))
                {
                    tooltipTitle = HttpContext.GetGlobalResourceObject("wss", "ToolBarMenuItemViewSlideShow").ToString();
                }
            }

            return tooltipTitle;
        }
        #endregion
    }
}
