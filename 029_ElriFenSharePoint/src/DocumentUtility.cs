/*
 * Produces JavaScript handler strings for opening or editing a document item, plus icon URLs. The
 * open and edit methods read the item's checkout state, the current user and list settings, and
 * format them into calls to the DispEx and STSNavigateWithCheckoutAlert client functions, encoding
 * URL arguments with SPHttpUtility.EcmaScriptStringLiteralEncode. The icon methods fall back to
 * GeneralIconUrl whenever the specific icon cannot be resolved.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using System.Web;
using System.IO;

namespace ElriFen.SharePoint
{
    public static class DocumentUtility
    {
        private static readonly string GeneralIconUrl = @"/_layouts/images/icgen.gif";

        public static string GetDocumentOpenJavaScript(SPListItem docItem)
        {
            string sUserIDCheckedOut = string.Empty;
            string sIsCheckOut = "0";
            // Any checkout status other than None marks the document as checked out for DispEx.
            if (docItem.File.CheckOutStatus != SPFile.SPCheckOutStatus.None)
            {
                sUserIDCheckedOut = string.Format("{0}", docItem.File.CheckedOutBy.ID);
                sIsCheckOut = "1";
            }

            string sCurrentUserID = string.Empty;
            // With no current user, the user ID argument stays an empty string.
            if (docItem.Web.CurrentUser != null)
            {
                sCurrentUserID = string.Format("{0}", docItem.Web.CurrentUser.ID);
            }

            // EffectiveBasePermissions is a flags enum, so the x format writes its combined value
            // as lowercase hex after the 0x prefix.
            string sAccessMaskOR = string.Format("0x{0:x}", docItem.EffectiveBasePermissions);
            string sProgID = docItem.File.ProgID;

            // A null ProgID takes the generic branch below.
            if (sProgID != null && sProgID.StartsWith("InfoPath.Document.2"))
            {
                // The form-server URL is built from the web URL and the file's server-relative
                // URL, and it is string-literal encoded before it is inserted.
                string sDBTargetAppName = string.Format("1{0}/_layouts/FormServer.aspx?XmlLocation={1}", docItem.Web.Url, docItem.File.ServerRelativeUrl);
                // The list's DefaultItemOpen setting is passed as its integer enum value, here and
                // in the generic format.
                return string.Format("return DispEx(this,event,'TRUE','FALSE','FALSE','','{6}','SharePoint.OpenXMLDocuments.2','{4}','{5}','{0}','{1}','{2}','0','{3}')"
                    , sUserIDCheckedOut
                    , sCurrentUserID
                    , sIsCheckOut
                    , sAccessMaskOR
                    , sProgID
                    , SPHttpUtility.EcmaScriptStringLiteralEncode(sDBTargetAppName),
                    (int)docItem.ParentList.DefaultItemOpen);
            }
            else
            {
                return string.Format("return DispEx(this,event,'TRUE','FALSE','FALSE','SharePoint.OpenDocuments.3','{4}','SharePoint.OpenDocuments','','','{0}','{1}','{2}','0','{3}');"
                    , sUserIDCheckedOut
                    , sCurrentUserID
                    , sIsCheckOut
                    , sAccessMaskOR,
                    (int)docItem.ParentList.DefaultItemOpen);
            }
        }

        public static string GetDocumentIconUrl(SPWeb web,string fileType)
        {
            // Example: fileType "pdf" checks /_layouts/images/icpdf.gif.
            string iconUrl = string.Format("/_layouts/images/ic{0}.gif", fileType);
            bool iconExsit = false;

            // Any exception from GetFile or Exists is swallowed and treated as a missing icon.
            try
            {

                SPFile iconFile = web.GetFile(iconUrl);
                iconExsit = iconFile.Exists;
            }
            catch
            {

            }


            if (!iconExsit)
            {
                iconUrl = GeneralIconUrl;
            }


            return iconUrl;
        }

        public static string GetDocumentIconUrl(SPListItem docItem)
        {
            try
            {
                // IconUrl is appended to the images folder, and any exception while reading it
                // returns the generic icon.
                return string.Format("/_layouts/images/{0}", docItem.File.IconUrl);
            }
            catch
            {
                return GeneralIconUrl;
            }
        }


        public static string GetDocumentEditJavascript(SPListItem docItem, string requestUrl)
        {
            string sUserIDCheckedOut = string.Empty;
            string sIsCheckOut = "0";
            // Unlike the open handler, only an exclusive checkout counts here.
            if (docItem.File.CheckOutStatus == SPFile.SPCheckOutStatus.Exclusive)
            {
                sUserIDCheckedOut = string.Format("{0}", docItem.File.CheckedOutBy.ID);
                sIsCheckOut = "1";
            }

            // The checked-out ID goes into the script without added quotes: when empty it becomes
            // the JavaScript literal null, otherwise it is wrapped in single quotes.
            if (string.IsNullOrEmpty(sUserIDCheckedOut))
            {
                sUserIDCheckedOut = string.Format("null");
            }
            else
            {
                sUserIDCheckedOut = string.Format("'{0}'", sUserIDCheckedOut);
            }


            string sREQAlertCheckout = "0";
            if (docItem.ParentList.ForceCheckout)
            {
                sREQAlertCheckout = "1";
            }
            else
            {
                sREQAlertCheckout = "0";
            }

            string sCurrentUserID = string.Empty;
            if (docItem.Web.CurrentUser != null)
            {
                sCurrentUserID = string.Format("{0}", docItem.Web.CurrentUser.ID);
            }

            // When the list has no edit form, sEditForm stays empty and the first URL becomes
            // {webUrl}/?ID=...
            SPForm editForm = ListUtility.GetFormByType(docItem.ParentList, PAGETYPE.PAGE_EDITFORM);
            string sEditForm = string.Empty;
            if (editForm != null)
            {
                sEditForm = editForm.Url;
            }
            else
            {
                sEditForm = string.Empty;
            }


            // Despite the names, sEditFormUrl holds the document file URL. sDisplayFormUrl holds
            // the edit-form URL with the item ID and the request URL as source, for example
            // {webUrl}/{editForm}?ID=7&source=... for item 7.
            string sEditFormUrl = string.Format("{0}/{1}", docItem.Web.Url, docItem.File.Url);
            // UrlEncode keeps the request URL's own query string from merging into this one.
            string sDisplayFormUrl = string.Format("{0}/{1}?ID={2}&source={3}", docItem.Web.Url, sEditForm, docItem.ID, HttpUtility.UrlEncode(requestUrl));
            return string.Format(@"STSNavigateWithCheckoutAlert('{0}', {1}, '{2}', '{3}', '{4}', '{5}', {6});"
                , SPHttpUtility.EcmaScriptStringLiteralEncode(sDisplayFormUrl)
                , sREQAlertCheckout
                , sIsCheckOut
                , SPHttpUtility.EcmaScriptStringLiteralEncode(sEditFormUrl)
                , SPHttpUtility.EcmaScriptStringLiteralEncode(docItem.Web.Url)
                , sCurrentUserID
                , sUserIDCheckedOut);


        }
    }
}
