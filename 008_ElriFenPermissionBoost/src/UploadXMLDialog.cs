/*
 * A dialog page that lets the user upload a settings file for import. The upload handler reads the
 * file as UTF-8 and checks that every permission part in it matches the permission type named in
 * the request. When the check passes, it puts the text in SettingDataTextBox and enables the OK
 * button. The OK button's client script receives that text box's client ID. OK starts out disabled
 * on every load, so only a successful upload in the same request enables it.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using ElriFen.Common;
using ElriFen.SharePoint;

namespace ElriFen.PermissionBoost
{
    public class UploadXMLDialog : PageBase
    {
        protected TextBox SettingDataTextBox;
        protected FileUpload SettingFileUpload;
        protected Label UploadFileLabel;
        protected Button UploadButton;
        protected HtmlInputButton OKButton;
        protected HtmlInputButton CancelButton;
        protected CustomValidator ErrorValidator;

        protected string pageTitle;
        // Javascript files
        private static string PermissionMainControlJS = "PermissionMainControl.js";

        /// <summary>
        /// The name of the request parameter that CheckSettingData reads the expected permission
        /// setting type from.
        /// </summary>
        public static string PermissionSettingTypeKey = "permissiontype";

        public UploadXMLDialog()
            :base()
        {
            this.RightsCheckMode = PageBase.RightsCheckModes.None;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            this.UploadButton.Text = UploadXMLDialogRes.UploadButtonText;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Attached in OnLoad, before postback events are raised, so the upload click is
            // handled in the same request.
            UploadButton.Click +=new EventHandler(UploadButton_Click);

            string cancelClickScript =
                string.Format("ElriFen_PU_CancelBottonClick();");
            CancelButton.Attributes.Add("onclick", cancelClickScript);

            string okButtonClickScript =
                string.Format("ElriFen_PU_ImportOKButtonClick('{0}');",SettingDataTextBox.ClientID);
            OKButton.Attributes.Add("onclick", okButtonClickScript);

            // Reset on every load. UploadButton_Click runs after OnLoad, so a valid upload can
            // still enable OK before rendering.
            this.OKButton.Disabled = true;

        }

        protected void UploadButton_Click(object sender, EventArgs e)
        {
            if (SettingFileUpload.HasFile)
            {
                // The buffer is sized to the whole uploaded stream, and the position is reset to 0
                // so the read starts at the first byte.
                long contentLength = SettingFileUpload.FileContent.Length;
                byte[] buffer = new byte[contentLength];
                SettingFileUpload.FileContent.Position = 0;
                SettingFileUpload.FileContent.Read(buffer, 0, buffer.Length);
                // The file bytes are decoded as UTF-8 to give the XML text that is checked and
                // later shown.
                string settingData = System.Text.Encoding.UTF8.GetString(buffer);

                bool isCorrectSetting = CheckSettingData(settingData);

                if (isCorrectSetting)
                {
                    SettingDataTextBox.Text = settingData;
                    this.OKButton.Disabled = false;
                }
                else
                {
                    this.OKButton.Disabled = true;
                }
            }
            else
            {
                this.OKButton.Disabled = true;
            }

            // Covers every failure path (no file, a parse error, or a part type mismatch) with one
            // error message on the validator.
            if (this.OKButton.Disabled)
            {
                this.ErrorValidator.IsValid = false;
                this.ErrorValidator.ErrorMessage = UploadXMLDialogRes.UploadFileError;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            UploadFileLabel.Text = UploadXMLDialogRes.UploadFileLabelText;
            OKButton.Value = UploadXMLDialogRes.OKButtonValue;
            CancelButton.Value = UploadXMLDialogRes.CancelButtonValue;
            pageTitle = UploadXMLDialogRes.PageTitle;

            RegisterJavascript();
        }

        /// <summary>
        /// Check whether the values in the XML file is consistent with the setting page type
        /// </summary>
        /// <param name="settingData">Setting data.</param>
        /// <returns></returns>
        private bool CheckSettingData(string settingData)
        {
            // Returns false when the type parameter is missing, when parsing or deserializing
            // throws, or when any part has another type. A setting with no parts returns true.
            bool success = true;
            try
            {
                // Request.Params looks in the query string, form fields, cookies and server
                // variables.
                string settingTypeStr = this.Page.Request.Params[PermissionSettingTypeKey];
                if (!string.IsNullOrEmpty(settingTypeStr))
                {
                    
                    // Enum.Parse is case-sensitive here and also accepts numeric strings, so
                    // "ViewPermission" parses but "viewpermission" throws and leads to false.
                    PermissionSettingType settingType =
                        (PermissionSettingType)Enum.Parse(typeof(PermissionSettingType), settingTypeStr);
                    PermissionSetting permissionSetting =
                        ElriFen.Util.Xml.XmlSerializerT<PermissionSetting>.Deserialize(settingData);
                    // A null PermissionParts would throw inside the try block and so give false.
                    foreach (PermissionSettingPart part in permissionSetting.PermissionParts)
                    {
                        if (part.PartType != settingType)
                        {
                            success = false;
                            break;
                        }
                    }
                }
                else
                {
                    success = false;
                }
            }
            catch (Exception)
            {
                success = false;   
            } 
            return success;
        }

        /// <summary>
        /// Register Client script
        /// </summary>
        private void RegisterJavascript()
        {
            Type classType = this.GetType();

            string scriptKey = PermissionMainControlJS;
            // The include is registered once per page type and key, even if this runs more than
            // once.
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(classType, scriptKey))
            {
                string UrlValue = ElriFen.Web.UrlUtility.MakeSuffixedJavascriptUrl(
                    PermissionMainControlJS,
                    System.Reflection.Assembly.GetExecutingAssembly());
                this.Page.ClientScript.RegisterClientScriptInclude(classType, scriptKey, UrlValue);
            }
        }
    }
}
