/*
 * Supports SharePoint list-management features with a license status display, control-tree
 * searches, elevated user lookup and item updates that can turn off event receivers.
 * LicenseManager builds a LicenseUtilityEx, LoadLicenseInfo copies its state into a
 * LicenseControl, and the control renders a status icon, a product line and a detail link. Other
 * helpers cover retries, field filtering, farm edition checks, bounded stream copies and the
 * replacement of quoted $Resources tokens with localized text. Two ICommand classes answer client
 * requests with JSON-serialized ResultMetaData: one checks whether batch approval can open for the
 * selected items, the other checks out a document found by list id and path.
 */
using GarriRex.ColumnViewPermission.API;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using ElriFen.License;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Page = System.Web.UI.Page;
using File = Microsoft.SharePoint.SPFile;


namespace ElriFen.ListManagement.Core.License
{
    public class LicenseControl : WebControl
    {
        /// <summary>
        /// Manifest names of the embedded images that StatusIconUrl turns into web resource URLs;
        /// renaming an image or the assembly's default namespace has to be mirrored here.
        /// </summary>
        private static readonly string InvalidIconResourceKey = "ElriFen.ListManagement.Core.Images.LIC_Invalid.png";
        private static readonly string ValidIconResourceKey = "ElriFen.ListManagement.Core.Images.LIC_Valid.png";
        private static readonly string WarningIconResourceKey = "ElriFen.ListManagement.Core.Images.LIC_Warning.png";

        /// <summary>
        /// Gives the rendered element SharePoint's description text style, so the license line
        /// matches the surrounding page text.
        /// </summary>
        public LicenseControl()
        {
            CssClass = "ms-descriptiontext";
        }


        public String ProductName { get; set; }

        public String Version { get; set; }

        public LicenseStatus Status { get; set; }

        public string ToolTip { get; set; }

        public string Message { get; set; }

        public string LicenseType { get; set; }

        public string DetailLink { get; set; }

        /// <summary>
        /// Needs the control to be on a Page, because the URL comes from Page.ClientScript; Warning
        /// maps to the warning image, Normal to the valid image, and every other status, Error
        /// included, to the invalid image.
        /// </summary>
        public string StatusIconUrl
        {
            get
            {
                string iconUrl = string.Empty;
                if (Status == LicenseStatus.Warning)
                {
                    iconUrl = Page.ClientScript.GetWebResourceUrl(GetType(), WarningIconResourceKey);
                }
                else if (Status == LicenseStatus.Normal)
                {
                    iconUrl = Page.ClientScript.GetWebResourceUrl(GetType(), ValidIconResourceKey);
                }
                else
                {
                    iconUrl = Page.ClientScript.GetWebResourceUrl(GetType(), InvalidIconResourceKey);
                }
                return iconUrl;
            }
        }

        /// <summary>
        /// Writes one line: the icon, then product name, version and license type, the bold
        /// message, and a link opening DetailLink in a new window with ToolTip as its title and the
        /// localized Detail text as its label. The four descriptive values are HTML-encoded before
        /// they are formatted in.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            var html = string.Format(
                                "<img src=\"{0}\"></img>&nbsp;{1} {2} {3}: <b>{4}</b> (<a href=\"{5}\" target='_blank' title=\"{6}\">{7}</a>)",
                                StatusIconUrl, HttpUtility.HtmlEncode(ProductName), HttpUtility.HtmlEncode(Version), HttpUtility.HtmlEncode(LicenseType), HttpUtility.HtmlEncode(Message), DetailLink, ToolTip
                                , ElriFen.ListManagement.Core.Resources.LicenseMessage.Detail);
            writer.Write(html);
        }

    }

    public class LicenseManager
    {
        /// <summary>
        /// Convenience overload that forwards to the full overload with a fixed major-version
        /// release date.
        /// </summary>
        public static LicenseUtilityEx GetLicenseUtil(SPWeb web, Guid featureId, string productKey, string projectName, string buyNowUrl, string productName,
          Version buildVersion)
        {
            return GetLicenseUtil(web, featureId, productKey, projectName, buyNowUrl, productName, buildVersion, new DateTime(2013, 4, 1));
        }

        public static LicenseUtilityEx GetLicenseUtil(SPWeb web, Guid featureId, string productKey, string projectName, string buyNowUrl, string productName,
          Version buildVersion, DateTime releaseDate)
        {
            // RelatedToUserAmount is set to true for every utility built here; callers choose only
            // the identity, URLs, version and release date.
            return new LicenseUtilityEx(web)
            {
                FeatureId = featureId,
                ProjectName = projectName,
                ProductKey = productKey,
                BuyNowUrl = buyNowUrl,
                ProductName = productName,
                RelatedToUserAmount = true,
                ProductVersion = buildVersion, 
                MajorVersionReleaseDate = releaseDate
            };
        }

        public static string InvalidMessage
        {
            get { return ElriFen.ListManagement.Core.Resources.LicenseMessage.Invalid; }
        }

    }
}
namespace ElriFen.ListManagement.Core
{
    public class ControlUtils
    {
        /// <summary>
        /// Searches a parent's direct children before descending, then recurses into each child in
        /// order, so a match among the immediate children wins over any deeper one; returns null if
        /// the whole subtree has none.
        /// </summary>
        public static T FindControlByType<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T)
                    return c as T;
            }
            foreach (Control c in parent.Controls)
            {
                T retVal = FindControlByType<T>(c);
                if (retVal != null)
                    return retVal;
            }
            return null;
        }

        /// <summary>
        /// Same search order as FindControlByType, but a control must match both the type and the
        /// ID exactly, with a case-sensitive ID comparison.
        /// </summary>
        public static T FindControlByTypeAndId<T>(Control parent, string id) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T && c.ID == id)
                    return c as T;
            }
            foreach (Control c in parent.Controls)
            {
                T retVal = FindControlByTypeAndId<T>(c, id);
                if (retVal != null)
                    return retVal;
            }
            return null;
        }

        /// <summary>
        /// Finds the FormField bound to the named field by checking how SharePoint form templates
        /// nest it, using the same children-first search order as the other finders.
        /// </summary>
        public static FormField FindFormFieldByFieldName(Control parent, string fieldName)
        {
            foreach (Control c in parent.Controls)
            {
                // A control matches only when it is a FormField inside a TemplateContainer whose
                // binding container is FieldMetadata carrying this exact field name.
                if (c is FormField && c.Parent is TemplateContainer && c.Parent.BindingContainer is FieldMetadata && ((FieldMetadata)c.Parent.BindingContainer).FieldName == fieldName)
                {
                    //Not Allowed to change Rating
                    if (fieldName == "AverageRating")
                    {
                        // Hides the whole container and reports no match; a caller higher in the
                        // recursion takes the null as not found and keeps searching the remaining
                        // siblings.
                        c.Parent.Visible = false;
                        return null;
                    }
                    return c as FormField;
                }
            }
            foreach (Control c in parent.Controls)
            {
                FormField retVal = FindFormFieldByFieldName(c, fieldName);
                if (retVal != null)
                    return retVal;
            }
            return null;
        }

        /// <summary>
        /// Accepts a numeric user ID, a lookup value such as "12;#Name", or a login name, and
        /// returns the matching SPUser; for a login that AllUsers doesn't know, EnsureUser is tried
        /// last.
        /// </summary>
        static public SPUser ResolveUser(SPWeb spWeb, string userString)
        {
            SPUser user = null;

            //Needs elevation to access SPWeb.AllUsers
            RunElevated(spWeb, (web) =>
            {
                int userId;
                // A plain number is taken as the user's ID, e.g. "12" reads user 12 directly.
                if (int.TryParse(userString, out userId))
                {
                    user = web.AllUsers.GetByID(userId);
                    return;
                }

                string separator = ";#";
                // For "12;#Name" only the text before ";#" is used; a part that isn't a number
                // makes Convert.ToInt32 throw, and that exception is not caught here.
                int currentIndex = userString.IndexOf(separator);
                if (currentIndex >= 0)
                {
                    string id = userString.Substring(0, currentIndex);
                    user = web.AllUsers.GetByID(System.Convert.ToInt32(id));
                    return;
                }

                // An error from the indexer is swallowed so that the lookup falls through to
                // EnsureUser below.
                try
                {
                    user = web.AllUsers[userString];
                }
                catch
                {
                }

                // EnsureUser can add the login to the site when it is a valid account not yet
                // known there.
                if (user == null)
                    user = web.EnsureUser(userString);

            });
            return user;
        }

        /// <summary>
        /// Reopens the site and web from the URL inside the elevated delegate, because objects
        /// opened earlier keep the caller's rights; both are disposed when the action returns, so
        /// the action should finish its work on the web inside the delegate.
        /// </summary>
        public static void RunElevated(SPWeb spWeb, Action<SPWeb> a)
        {
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                using (SPSite site = new SPSite(spWeb.Url))
                {
                    using (SPWeb web = site.OpenWeb())
                    {
                        a(web);
                    }
                }
            });
        }

    }

}
namespace ElriFen.ListManagement.Core.Utils
{
    public static class RetryUtility
    {
        /// <summary>
        /// Makes numRetries + 1 attempts in all and sleeps retryTimeout milliseconds between them,
        /// e.g. numRetries 2 gives three attempts and two pauses; the last failure is rethrown with
        /// its original stack trace.
        /// </summary>
        public static void RetryAction(Action action, int numRetries, int retryTimeout)
        {
            if (action == null)
                throw new ArgumentNullException("action");

            do
            {
                try
                {
                    action();
                    return; // Success!
                }
                catch (Exception)
                {
                    // Reached after the final attempt once the loop condition has counted
                    // numRetries down to zero, or at once if numRetries starts at zero or below.
                    if (numRetries <= 0)
                        throw;
                    Thread.Sleep(retryTimeout);
                }
            } while (numRetries-- > 0);
        }

    }

    public static class SPWebExtensions
    {
        /// <summary>
        /// Looks in the site collection's features, not the web's; any exception while reading them
        /// is reported as not activated.
        /// </summary>
        public static bool FeatureActivated(this SPWeb web, Guid featureId)
        {
            try
            {
                return web.Site.Features[featureId] != null;
            }
            catch
            {
                return false;
            }
        }

    }

    public class FieldUtility
    {
        public FieldUtility()
        {
        }

        /// <summary>
        /// Internal names used by IsNormalField: the first list is always left out unless another
        /// rule admits the field, and the other two lists are always admitted even when the fields
        /// are hidden or computed.
        /// </summary>
        static string[] excludFieldInternalNameArray = { "ParentVersionString", "ParentLeafName", "_dlc_DocId", "_CheckinComment", "AppAuthor", "AppEditor" };
        static string[] functionFieldInternalNameArray = { "TaskGroup", "ContentType", "WorkflowName", "IssueID", "Workspace", "RecurrenceData" };
        static string[] specialFieldInternalNameArray = { "FirstNamePhonetic", "LastNamePhonetic", "Attachments" };

        /// <summary>
        /// A field counts as normal if it is visible, not computed, not excluded and not the
        /// workflow link, or if any override admits it: the function or special lists, a document
        /// library file field, or the discussion title. For example, a hidden "ContentType" field
        /// still returns true.
        /// </summary>
        public static bool IsNormalField(SPField field)
        {
            if ((!excludFieldInternalNameArray.Contains(field.InternalName)
                && !field.Hidden
                && !(field is SPFieldComputed)
                && field.Id != SPBuiltInFieldId.WorkflowLink)
                || functionFieldInternalNameArray.Contains(field.InternalName)
                || specialFieldInternalNameArray.Contains(field.InternalName)
                || IsDocumentLibNormalField(field)
                || field.Id == SPBuiltInFieldId.DiscussionTitle
            )
                return true;
            else
                return false;
        }

        /// <summary>
        /// Admits the file name, image size and file type fields only when the field's parent list
        /// is a document library.
        /// </summary>
        static bool IsDocumentLibNormalField(SPField field)
        {
            return field.ParentList != null && field.ParentList is SPDocumentLibrary &&//Is DocumentLibrary
                (field.InternalName == "FileLeafRef" || field.InternalName == "ImageSize" || field.InternalName == "FileType");
        }

    }

    public static class LicenseControlExtension
    {
        /// <summary>
        /// Reads LicensePageUrl, ProductName, ProductVersion, LicenseManagementMessage and License,
        /// so ProductVersion and License must be set. Resulting states: a valid full license gives
        /// Normal with the Valid text, a valid trial gives Warning with the days left, and any
        /// invalid license gives Error with the Invalid text.
        /// </summary>
        public static void LoadLicenseInfo(this ElriFen.ListManagement.Core.License.LicenseControl control, LicenseUtilityEx license)
        {
            control.DetailLink = license.LicensePageUrl;
            control.ProductName = license.ProductName;
            control.Version = license.ProductVersion.ToString();
            control.ToolTip = license.LicenseManagementMessage;
            control.LicenseType = license.License.LicenseTypeDisplayName;
            control.Status = license.LicenseValid ? ListManagement.Core.License.LicenseStatus.Normal : ListManagement.Core.License.LicenseStatus.Error;
            control.Message = license.LicenseValid ? ElriFen.ListManagement.Core.Resources.LicenseMessage.Valid : ElriFen.ListManagement.Core.Resources.LicenseMessage.Invalid;
            // The trial branch overrides the status, and for a valid trial it also replaces the
            // message with TrailDayLeft filled in with TrialPOAllowDays.
            if (license.TrialLicense)
            {
                control.Status = license.LicenseValid ? ListManagement.Core.License.LicenseStatus.Warning : ListManagement.Core.License.LicenseStatus.Error;
                if (license.LicenseValid)
                    control.Message = String.Format(ElriFen.ListManagement.Core.Resources.LicenseMessage.TrailDayLeft, license.TrialPOAllowDays);
            }
        }

    }

    public class ServerUtility
    {
        /// <summary>
        /// Depends on SPContext.Current, so it works only within a SharePoint request; true when
        /// the farm defines both the OssNavigation and Publishing features.
        /// </summary>
        public static bool IsSharepointStandardVersion
        {
            get
            {
                bool isStandard = false;
                SPFeatureDefinitionCollection featureDefinitions = null;
                featureDefinitions = SPContext.Current.Site.WebApplication.Farm.FeatureDefinitions;
                if (featureDefinitions["OssNavigation"] != null && featureDefinitions["Publishing"] != null)
                {
                    isStandard = true;
                }
                return isStandard;
            }
        }

        /// <summary>
        /// Uses the same two-feature test as IsSharepointStandardVersion but on a given farm, so it
        /// can run without a request context; true means neither of the Standard-edition features
        /// was found together.
        /// </summary>
        public static bool IsSharePointFoundation(SPFarm farm)
        {
            bool isFoundation = true;
            SPFeatureDefinitionCollection featureDefinitions = farm.FeatureDefinitions;
            if (featureDefinitions["OssNavigation"] != null && featureDefinitions["Publishing"] != null)
            {
                isFoundation = false;//Standard or later
            }
            return isFoundation;
        }

    }
    public static class SPListItemExtensions
    {
        /// <summary>
        /// With doNotFireEvents set, event firing is switched off around the update and switched
        /// back on in finally even if the update throws; it always ends on, whatever it was before
        /// the call.
        /// </summary>
        public static void Update(this SPListItem item, bool doNotFireEvents)
        {
            var eventReceiver=new SPItemEventReceiverHandling();
            if (doNotFireEvents)
            {
                try
                {
                    eventReceiver.DisableEventFiring();
                    item.Update();
                }
                finally
                {
                    eventReceiver.EnableEventFiring();
                }
            }
            else
                item.Update();
        }

        /// <summary>
        /// Same event-firing wrapper as Update, around UpdateOverwriteVersion.
        /// </summary>
        public static void UpdateOverwriteVersion(this SPListItem item, bool doNotFireEvents)
        {
            var eventReceiver = new SPItemEventReceiverHandling();
            if (doNotFireEvents)
            {
                try
                {
                    eventReceiver.DisableEventFiring();
                    item.UpdateOverwriteVersion();
                }
                finally
                {
                    eventReceiver.EnableEventFiring();
                }
            }
            else
                item.UpdateOverwriteVersion();
        }

        /// <summary>
        /// Same event-firing wrapper as Update, around SystemUpdate with the given choice of
        /// incrementing the item version.
        /// </summary>
        public static void SystemUpdate(this SPListItem item, bool incrementListItemVersion, bool doNotFireEvents)
        {
            var eventReceiver = new SPItemEventReceiverHandling();
            if (doNotFireEvents)
            {
                try
                {
                    eventReceiver.DisableEventFiring();
                    item.SystemUpdate(incrementListItemVersion);
                }
                finally
                {
                    eventReceiver.EnableEventFiring();
                }
            }
            else
                item.SystemUpdate(incrementListItemVersion);
        }

        /// <summary>
        /// Same event-firing wrapper as Update, around checking in the file with the given comment
        /// and check-in type.
        /// </summary>
        public static void CheckIn(this SPFile file, string comment, SPCheckinType checkInType, bool doNotFireEvents)
        {
            var eventReceiver = new SPItemEventReceiverHandling();
            if (doNotFireEvents)
            {
                try
                {
                    eventReceiver.DisableEventFiring();
                    file.CheckIn(comment, checkInType);
                }
                finally
                {
                    eventReceiver.EnableEventFiring();
                }
            }
            else
                file.CheckIn(comment, checkInType);
        }

        /// <summary>
        /// Same event-firing wrapper as Update, around the parameterless SystemUpdate.
        /// </summary>
        public static void SystemUpdate(this SPListItem item, bool doNotFireEvents)
        {
            var eventReceiver = new SPItemEventReceiverHandling();
            if (doNotFireEvents)
            {
                try
                {
                    eventReceiver.DisableEventFiring();
                    item.SystemUpdate();
                }
                finally
                {
                    eventReceiver.EnableEventFiring();
                }
            }
            else
                item.SystemUpdate();
        }

    }
    /// <summary>
    /// Exposes the inherited EventFiringEnabled switch through public methods so that the extension
    /// methods above can set it.
    /// </summary>
    public class SPItemEventReceiverHandling : SPItemEventReceiver
    {
        public SPItemEventReceiverHandling()
			: base()
		{
		}

        public void DisableEventFiring()
        {
            this.EventFiringEnabled = false;
        }

        public void EnableEventFiring()
        {
            this.EventFiringEnabled = true;
        }

    }

    public static class StreamExtension
    {



        /// <summary>
        /// Copies the contents of input to output. Doesn't close either stream.
        /// </summary>
        public static void CopyTo(this Stream inStream, Stream outStream, long length)
        {
            // Uses a 4096-byte block size.
            CopyTo(inStream, outStream, length, 4096);
        }

        /// <summary>
        /// Copies the contents of input to output. Doesn't close either stream.
        /// </summary>
        public static void CopyTo(this Stream inStream, Stream outStream, long length, int blockSize)
        {
            // Copies until length bytes are written or the input returns zero bytes, whichever
            // comes first. For example, length 10000 with 4096-byte blocks writes 4096, 4096, then
            // trims the third read of 4096 to 1808; the input may have been read beyond length by
            // then.
            byte[] bytes = new byte[blockSize];
            long fileSize = 0;

            do
            {
                var count = inStream.Read(bytes, 0, blockSize);
                if (count == 0)
                {
                    break;
                }
                var temp = fileSize + count;
                if (temp > length)
                {
                    // The excess is at most one block, so it always fits in an int.
                    count -= Convert.ToInt32(temp - length);
                }
                outStream.Write(bytes, 0, count);
                fileSize += count;
            } while (fileSize < length);

        }
    }

    public static class StringExtension
    {
        /// <summary>
        /// Replaces every quoted token such as "$Resources:core,Title" with the quoted,
        /// HTML-encoded localized string; if an error occurs it is logged and the text is returned
        /// with whatever replacements were already made.
        /// </summary>
        public static string ResolveResource(this string xml)
        {
            try
            {
                var matches = Regex.Matches(xml, @"""\$Resources:[^,]*,[^""]*?""", RegexOptions.ECMAScript);
                foreach (Match m in matches)
                {
                    // Skipping 12 characters removes the opening quote and "$Resources:", and the
                    // next line drops the closing quote, which leaves "file,key".
                    string s = m.Captures[0].Value.Substring(12);
                    s = s.Substring(0, s.Length - 1);
                    string[] tmp2 = s.Split(',');
                    // Uses the current web's UI language inside a SharePoint request and the
                    // thread's UI culture outside one.
                    var cultureId = ((SPContext.Current == null) ? CultureInfo.CurrentUICulture.LCID : SPContext.Current.Web.UICulture.LCID);
                    // The split gives the resource file first and the key second; Replace changes
                    // every occurrence of the same token in one pass.
                    xml = xml.Replace(m.Captures[0].Value, string.Format(@"""{0}""", SPHttpUtility.HtmlEncode(SPUtility.GetLocalizedString("$Resources:" + tmp2[1], tmp2[0], (uint)cultureId))));
                }
            }
            catch (Exception e)
            {
                Logger.Log(e);
            }
            return xml;
        }
    }
}

namespace ElriFen.ListManagement.Core.Status
{
    public class BatchApprovalRejectCommand : ICommand
    {
        /// <summary>
        /// Messages supplied by the caller and returned as ResultMetaData.Message for the two
        /// failure cases.
        /// </summary>
        private string _selectedIds = string.Empty;
        private string _contentApprovalNoOpen = string.Empty;
        private string _hasNoItemToApproval = string.Empty;
        public BatchApprovalRejectCommand(string ids, string contentApprovalNoOpenStr, string hasNoItemToApproval)
        {
           _selectedIds = ids; 
            _contentApprovalNoOpen = contentApprovalNoOpenStr;
            _hasNoItemToApproval = hasNoItemToApproval;
        }

        // Whether the approval page can open for the selected items ("1,2,3") of the request's list: the list
        // must have content approval on and hold one of them that the user may approve.
        public object Execute()
        {
            SPList list = SPContext.Current.List;
            // Succeed stays true with no message when both checks pass.
            var result = new ResultMetaData { Succeed = true };
            if (list == null || !list.EnableModeration)
            {
                result.Succeed = false;
                result.Message = _contentApprovalNoOpen;
            }
            else if (!list.Items.Cast<SPListItem>().Any(item => _selectedIds.Split(',').Contains(item.ID.ToString(CultureInfo.InvariantCulture))
                && item.DoesUserHavePermissions(SPBasePermissions.ApproveItems)))
            {
                result.Succeed = false;
                result.Message = _hasNoItemToApproval;
            }
            // Returns the result as a JSON string rather than as an object.
            return new JavaScriptSerializer().Serialize(result);
        }
    }
    public class CheckoutEx : ICommand
    {
        private CheckoutExRequest checkoutExRequest;

        /// <summary>
        /// param is JSON with FileUrl, FolderPath and ListId; ListId has to be a GUID string, or
        /// GetList throws.
        /// </summary>
        public CheckoutEx(string param)
        {
            var javaScriptSerializer = new JavaScriptSerializer();
            checkoutExRequest = javaScriptSerializer.Deserialize<CheckoutExRequest>(param);
        }

        SPList GetList()
        {
            return SPContext.Current.Web.Lists[new Guid(checkoutExRequest.ListId)];
        }

        /// <summary>
        /// FolderPath is appended straight after the root folder URL, so it is expected to begin
        /// with "/".
        /// </summary>
        SPFolder GetFolder()
        {
            SPFolder folder = null;
            var list = GetList();
            if (list != null)
            {
                if (string.IsNullOrEmpty(checkoutExRequest.FolderPath))
                {
                    folder = list.RootFolder;
                }
                else
                {
                    folder = SPContext.Current.Web.GetFolder(string.Format("{0}{1}", list.RootFolder.Url, checkoutExRequest.FolderPath));
                }
            }
            return folder;
        }

        /// <summary>
        /// Checks out the file only if it exists and isn't already checked out; any other case,
        /// including a missing file, still reports Succeed true, and only an exception reports
        /// false.
        /// </summary>
        public object Execute()
        {
            var rstMetaData = new ResultMetaData {Succeed = true};
            try
            {
                var list = GetList();
                if (list != null)
                {
                    string url;
                    // Builds a server-relative URL such as "/sites/a/Docs/Sub/file.docx", with
                    // FolderPath inserted between the root folder and the file name.
                    if (string.IsNullOrEmpty(checkoutExRequest.FolderPath))
                    {
                        url = string.Format("{0}/{1}/{2}", SPContext.Current.Web.ServerRelativeUrl, list.RootFolder.Url, checkoutExRequest.FileUrl);
                    }
                    else
                    {
                        url = string.Format("{0}/{1}{2}/{3}", SPContext.Current.Web.ServerRelativeUrl, list.RootFolder.Url, checkoutExRequest.FolderPath, checkoutExRequest.FileUrl);
                    }
                    // On a root web ServerRelativeUrl is "/", which would produce "//Docs/...";
                    // collapsing "//" gives a valid server-relative URL.
                    var file = SPContext.Current.Web.GetFile(url.Replace("//", "/"));
                    if (file.Exists && file.CheckOutType == SPFile.SPCheckOutType.None)
                    {
                        // Unsafe updates are allowed only around the checkout, on the web of the
                        // file's item.
                        file.Item.Web.AllowUnsafeUpdates = true;
                        if (file.CheckOutType == SPFile.SPCheckOutType.Offline)
                            file.CheckOut(true, null);
                        else
                            file.CheckOut();
                        file.Item.Web.AllowUnsafeUpdates = false;
                    }
                }
            }
            catch (Exception)
            {
                // No message is set, so the client gets only Succeed false.
                rstMetaData.Succeed = false;
            }
            return new JavaScriptSerializer().Serialize(rstMetaData);
        }
    }

    /// <summary>
    /// Shape of the JSON request that the CheckoutEx constructor deserializes.
    /// </summary>
    sealed class CheckoutExRequest
    {
        public string FileUrl { get; set; }

        public string FolderPath { get; set; }
        
        public string ListId { get; set; }
    }
}
