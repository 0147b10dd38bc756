/*
 * Code-behind for a dialog page that configures a request-data workflow activity: who supplies the
 * data, which data items map to which workflow variables, and an optional notification email. On
 * the first request, OnInit binds the pickers and Page_Load loads the stored config into the
 * controls. The mapping table travels between server and browser in the HFUserDatas hidden field,
 * as URL-encoded rows. On save, OnSave validates the controls and rebuilds a fresh
 * RequestDataConfig from that hidden field. The config is stored and the window closed only when
 * every check passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Client;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using ElriFen.SharePoint.WebControls;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Designer;
using ElriFen.SharePoint.Logging;
using ElriFen.Workflow.Model.Activities;
using ElriFen.Workflow.Controls.Data;
using System.Xml.Linq;
using ElriFen.Workflow.Controls;
using ElriFen.SharePoint.ExpressionParser;

namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public partial class RequestDataActivity : DialogPageBase
    {
        private static string ActivityId = "EC691EEA-A95C-4414-AC0F-2FCEA5997A3F";

        #region Resource
        /// <summary>
        /// Keys passed to the resource managers for localized text; most are read through the Core
        /// manager, and NoDataError through the UI manager.
        /// </summary>
        class ResourceKey
        {
            public static readonly string TaskDefaultTitle = "Activity_RequestData_TaskDefaultTitle";
            public static readonly string AddDataWindowTitle = "Activity_RequestData_AddDataTitle";
            public static readonly string RequiredRecipient = "Activity_RequestData_Label_RequiredRecipient";
            public static readonly string OneOnlyRecipient = "Activity_RequestData_Label_OneOnlyRecipient";
            public static readonly string ColumnTitle = "Control_ColumnPicker_ItemGroup_Column";
            public static readonly string VariableTitle = "Control_ColumnPicker_ItemGroup_WorkflowVariable";
            public static readonly string SpecialTitle = "Control_ColumnPicker_ItemGroup_Special";
            public static readonly string NoDataError = "Activity_RequestData_Label_ErrorMapping";
            public static readonly string VariableNotExist = "Activity_RequestData_Message_VariableIsNotExist";
        }
        #endregion

        /// <summary>
        /// Created in OnInit on every request, so it is available to Page_Load, event handlers and
        /// OnSave alike.
        /// </summary>
        ConfigPageHelper configHelper;
        /// <summary>
        /// Filled only on the first request; on postbacks it stays null, and saving builds a new
        /// config instead of reading this one.
        /// </summary>
        RequestDataConfig DataConfig;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            configHelper = new ConfigPageHelper(this);

            // Picker setup runs only on the first request; after that, the controls are expected
            // to keep their bindings across postbacks.
            if (!IsPostBack)
            {
                BindFromSelector();
                BindCustomPicker();
                BindColumnPickers();
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Loading and pushing the stored config happens once; on postbacks the controls
                // keep the user's edits instead of being reset.
                DataConfig = configHelper.GetActivityConfig<RequestDataConfig>();
                SetData();
            }

            //OK的時候不要關閉dialog
            OkButton.UseSubmitBehavior = true;
            // The postback goes ahead only when the client-side Form.submit() returns true, so
            // client validation can cancel it.
            OkButton.OnClientClick = "return Form.submit();";

            VariablePickerControl.BeforeSubmitJS = "Form.getValue();";  
            // Event handlers are not kept across requests, so this subscription is made on every
            // load, postbacks included, for the event to reach RecoverAndUpdatePageData.
            VariablePickerControl.RecoverAndUpdatePageData += new EventHandler(RecoverAndUpdatePageData);

        }

        #region Data

        private void SetData()
        {
            RequestDataConfig config = this.DataConfig;

            FromSelector.Value = config.DataFrom;
            // The mapping is serialized into the hidden field, which the client script and
            // GetUserDatas both read from.
            HFUserDatas.Value = MakeDataToHiddenValue(config.ContentFieldsMapping);
            EmailSubjectPicker.Value = config.EmailSubject;
            // EmailBody may be absent in a stored config, in which case the body text box keeps
            // its default.
            if (config.EmailBody != null)
            {
                TxtEmailBody.Text = config.EmailBody.Text;
            }
            chbEnableSendEmail.Checked = config.PropertyEnableSendEmail;
        }

        private void BindFromSelector()
        {
            FromSelector.ListID = configHelper.ListID.ToString();
            FromSelector.EnableEmail = false;
            // Workflow variables may be chosen as the data source, but email addresses may not.
            FromSelector.EnableWorkflowVariable = true;
            FromSelector.ClientValidateMsgCtrlID = FromRequeired.ClientID;
            FromSelector.DialogUrl = string.Format("{0}/_layouts/ElriFen.Workflow/{1}", Web.Url, "RecipientPickerPage.aspx");
        }

        private void BindColumnPickers()
        {

            // The same source is rebuilt in CollectData to resolve reference tags in the email
            // body, so both stay consistent.
            PickerItemGroupCollection pickerData = GetEmailBodyPickerSource();
            EmailBodyPicker.EnableGroup = true;
            EmailBodyPicker.DataSource = pickerData;
            EmailBodyPicker.DataBind();

        }

        private PickerItemGroupCollection GetEmailBodyPickerSource()
        {
            PickerItemGroupCollection pickerGroupCollection = new PickerItemGroupCollection();
            PickerItemGroup pickeritemgroupColumn = new PickerItemGroup(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ColumnTitle));
            PickerItemGroup pickeritemgroupVariable = new PickerItemGroup(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.VariableTitle));
            PickerItemGroup pickeritemgroupSpecial = new PickerItemGroup(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.SpecialTitle));

            // The second argument makes GetList throw if the list is missing, instead of returning
            // null.
            SPList list = Web.Lists.GetList(configHelper.ListID, true);
            ColumnHandler columnHandler = new ColumnHandler(list, null, new WorkflowKeyWords());
            SpecialColumnHandler spcolhandler = new SpecialColumnHandler(list, null, new WorkflowKeyWords());

            pickeritemgroupColumn.AddRange(columnHandler.GetColumnList());
            pickeritemgroupSpecial.AddRange(spcolhandler.GetSpecialColumnList(new Workflow.Common.SpecialPickerItemFormater(new WorkflowKeyWords())));
            pickeritemgroupVariable.AddRange(WorkflowUtility.GetWorkflowVariableList(configHelper.WorkflowID));

            // The groups are added in the order Column, Special, Variable, which is the order the
            // picker shows them.
            pickerGroupCollection.Add(pickeritemgroupColumn);
            pickerGroupCollection.Add(pickeritemgroupSpecial);
            pickerGroupCollection.Add(pickeritemgroupVariable);

            return pickerGroupCollection;
        }

        private void BindCustomPicker()
        {
            EmailSubjectPicker.SourceListId = configHelper.ListID.ToString();
            EmailSubjectPicker.WorkflowID = configHelper.WorkflowID;
            EmailSubjectPicker.ClientValidateMsgCtrlID = ErrorRequiredEmailSubject.ClientID;
        }

        /// <summary>
        /// Returns false as soon as the mapping is invalid, leaving the email properties unset;
        /// OnSave then does not save this config.
        /// </summary>
        private bool CollectData(ref RequestDataConfig config)
        {
            config.DataFrom = FromSelector.Value;
            if (!CollectFieldData(ref config))
                return false;
           
            config.WorkflowId = configHelper.WorkflowID;
            config.PropertyTaskName = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.TaskDefaultTitle);
            config.PropertyEnableSendEmail = chbEnableSendEmail.Checked;
            config.EmailSubject = EmailSubjectPicker.Value;
            config.EmailBody = new TextWithReferenceTags(TxtEmailBody.Text);
            // Reference tags are found by matching the body text against the same picker items
            // offered in EmailBodyPicker.
            config.EmailBody.ReferenceTags = ConditionTagReferenceAnalyzer.GetInReferencedTagsBySourceData(TxtEmailBody.Text, GetEmailBodyPickerSource());

            return true;
        }

        /// <summary>
        /// Parses the hidden field back into pairs. It returns null when the field is empty, and a
        /// possibly empty list otherwise. Rows are separated by "=$=" and fields by commas, each
        /// URL-decoded; a row "Amount,Number,Total%2c+net,v1," decodes to five fields with the
        /// description "Total, net".
        /// </summary>
        private List<DataVariablePair> GetUserDatas()
        {
            List<DataVariablePair> userDatas = new List<DataVariablePair>();
            if (string.IsNullOrEmpty(HFUserDatas.Value))
            {
                // Null, not an empty list, is what CollectFieldData treats as "no data mapped".
                return null;
            }

            TraceUtility trace = TraceUtility.GetInstance("Workflow Boost");

            string[] linesArray = HFUserDatas.Value.Split(new string[] { "=$=" }, StringSplitOptions.None);
            string[] fieldArray = null;
            WorkflowRepository workflowData = new WorkflowRepository();
            // The draft version is used, so variables added in the designer but not yet published
            // can still be resolved.
            Workflow.Model.Workflow workflowModel = workflowData.GetWorkflow(configHelper.WorkflowID, VersionType.Draft);

            foreach (string lineString in linesArray)
            {
                if (!string.IsNullOrEmpty(lineString))
                {
                    fieldArray = lineString.Split(',').Select(field => HttpUtility.UrlDecode(field)).ToArray();
                    try
                    {
                        // Rows that do not split into exactly five fields are skipped without a
                        // trace message.
                        if (fieldArray.Length == 5)
                        {
                            string variableName = fieldArray[3];
                            // The variable may not be found here; the tag then holds a null
                            // RelatedVariable, and CollectFieldData rejects such names later.
                            Variable variable = workflowModel.Variables.Find(v => v.Name == variableName);
                            ReferenceTagCollection tagCollection = new ReferenceTagCollection();
                            VariableReferenceTag tag = new VariableReferenceTag() { Title = variableName, RelatedVariable = variable};
                            tagCollection.Add(tag);

                            DataVariablePair pair = new DataVariablePair
                            {
                                DataName = fieldArray[0],
                                DataType = fieldArray[1],
                                DataDescription = fieldArray[2].Replace("\r\n", "\n"),
                                VariableName = variableName,
                                DataExternal=fieldArray[4].Replace("\r\n","\n"),
                                ReferenceTags=tagCollection
                            };

                            userDatas.Add(pair);
                        } 
                    }
                    catch (Exception ex)
                    {
                        trace.WriteTrace(string.Format("field [{0}] throw exception [{1}]", fieldArray[1],ex.Message));
                    }
                }
            }

            return userDatas;
        }

        /// <summary>
        /// Rebuilds config.ContentFieldsMapping from the hidden field. It stops at the first pair
        /// whose variable is missing from the draft workflow or that repeats an earlier pair. A
        /// null result from GetUserDatas counts as "no data" and fails. An empty list passes with
        /// an empty mapping.
        /// </summary>
        private bool CollectFieldData(ref RequestDataConfig config)
        {
            config.ContentFieldsMapping = new List<DataVariablePair>();

            TraceUtility trace = TraceUtility.GetInstance("Workflow Boost");

            List<DataVariablePair> dataPairs = GetUserDatas();
           
            // Only this failure and the missing-variable failure below set a message; a duplicate
            // returns false and leaves ErrorMapping's text as it already is.
            if (dataPairs == null)
            {
                ErrorMapping.Text = ProjectGlobal.ResourceManager.UI.GetText(ResourceKey.NoDataError);
                return false;
            }

            WorkflowRepository workflowData = new WorkflowRepository();
            Workflow.Model.Workflow workflowModel = workflowData.GetWorkflow(configHelper.WorkflowID, VersionType.Draft);

            foreach (DataVariablePair dataPair in dataPairs)
            {
                DataVariablePair newPair = new DataVariablePair() { 
                    DataName = dataPair.DataName,
                    DataType = dataPair.DataType,
                    DataDescription = dataPair.DataDescription,
                    VariableName = dataPair.VariableName,
                    ReferenceTags=dataPair.ReferenceTags,
                    DataExternal=dataPair.DataExternal
                };

                Variable variable = workflowModel.Variables.Find(v => v.Name == newPair.VariableName);
                if (variable == null)
                {
                    ErrorMapping.Text = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.VariableNotExist), newPair.VariableName);
                    return false;
                }

                // The pair is checked against the pairs accepted so far, before it is added, so
                // the first occurrence wins and the second fails.
                if (CheckUserData(config.ContentFieldsMapping, dataPair))
                {
                    return false;
                }

                config.ContentFieldsMapping.Add(newPair);
            }

            return true;
        }

        /// <summary>
        /// Returns true when an earlier pair uses the same variable or the same data name. For
        /// example, after ("Amount", v1), both ("Total", v1) and ("Amount", v2) are rejected.
        /// </summary>
        private bool CheckUserData(List<DataVariablePair> mapping, DataVariablePair dataPair)
        {
            int index = mapping.FindIndex(curr => curr.VariableName == dataPair.VariableName || curr.DataName == dataPair.DataName);
            return index > -1;
        }

        /// <summary>
        /// Serializes the mapping into the hidden-field format that GetUserDatas parses. URL
        /// encoding turns commas, "=" and "$" inside values into %-escapes, so neither the field
        /// separator nor "=$=" can appear inside a value. Two pairs give "a,b,c,d,e=$=f,g,h,i,j".
        /// </summary>
        private string MakeDataToHiddenValue(List<DataVariablePair> mapping)
        {
            if (mapping == null)
            {
                // A null mapping gives an empty field, which GetUserDatas reads back as null.
                return string.Empty;
            }
            StringBuilder hidenValue = new StringBuilder();
            for (int i = 0; i < mapping.Count; i++)
            {
                if (i > 0)
                    hidenValue.Append("=$=");
                DataVariablePair pair = mapping[i];   
                hidenValue.AppendFormat("{0},{1},{2},{3},{4}", HttpUtility.UrlEncode(pair.DataName), HttpUtility.UrlEncode(pair.DataType), HttpUtility.UrlEncode(pair.DataDescription), HttpUtility.UrlEncode(pair.VariableName), HttpUtility.UrlEncode(pair.DataExternal));
            }
            return hidenValue.ToString();
        }

        /// <summary>
        /// Looks up the field type definition by its internal type name to get the name shown to
        /// users.
        /// </summary>
        private string GetTypeDisplayName(string typeName)
        {
            return Web.FieldTypeDefinitionCollection[typeName].TypeDisplayName;
        }

        /// <summary>
        /// Builds a JavaScript array literal of the pairs for the client table. Every value is
        /// passed through EcmaScriptStringLiteralEncode so quotes and line breaks cannot end the
        /// string early. A null mapping gives "[]".
        /// </summary>
        private string GetJsonData(List<DataVariablePair> mapping)
        {
            StringBuilder buider = new StringBuilder("[");
            if (mapping != null)
            {

                foreach (DataVariablePair dataPair in mapping)
                {
                    // Each object is written with a trailing comma, and the last one is trimmed
                    // below.
                    buider.AppendFormat(
                        "{{\"dataName\": \"{0}\", \"dataTypeValue\": \"{1}\", \"dataTypeText\": \"{2}\",\"dataDescription\":\"{3}\", \"variableName\": \"{4}\", \"dataExternal\": \"{5}\"}},",
                         SPHttpUtility.EcmaScriptStringLiteralEncode(dataPair.DataName),
                        SPHttpUtility.EcmaScriptStringLiteralEncode(dataPair.DataType),
                        SPHttpUtility.EcmaScriptStringLiteralEncode(GetTypeDisplayName(dataPair.DataType)),
                        SPHttpUtility.EcmaScriptStringLiteralEncode(dataPair.DataDescription),
                        SPHttpUtility.EcmaScriptStringLiteralEncode(dataPair.VariableName),
                        SPHttpUtility.EcmaScriptStringLiteralEncode(dataPair.DataExternal)
                      );                   
                }
                // A length of 1 means only "[" was written, so there is no trailing comma to
                // remove.
                if (buider.Length > 1)
                {
                    buider.Remove(buider.Length - 1, 1);
                }
            }
            buider.Append("]");
            return buider.ToString();
        }

        #endregion

        protected override void RegisterScript()
        {
            base.RegisterScript();
            // getNewArgs is called before the dialog opens, so the dialog receives the current
            // arguments.
            this.ImgAddContentType.Attributes["onclick"] = "getNewArgs(); showFieldDialog(); return false;";

            this.LinkAddContentType.NavigateUrl = "javascript:void(0);";
            this.LinkAddContentType.Attributes["onclick"] = "getNewArgs(); showFieldDialog(); return false;";

            // Reads the hidden field, not DataConfig, so the client table reflects whatever the
            // field holds at render time.
            ClientScript.RegisterStartupScript(GetType(), "createDataVariableMapping",
                                                       "var g_UserDatas = " + GetJsonData(GetUserDatas()) + ";",
                                                       true);
            MakeDialog();

            // Client-side check for the recipient box, mirroring OnSave: an empty value or a ';'
            // after the first character shows the matching message. The message texts are inserted
            // as they stand, inside single quotes.
            string selectorValidate = string.Format(@"function {0}_validate(inputShow,msg_ctrl){{
                                                        var users = stringTrim(inputShow.value);
                                                        if(users==''){{
                                                            msg_ctrl.innerHTML='{1}';
                                                            msg_ctrl.style.display='';
                                                        }}else if(users.indexOf(';')>0){{
                                                            msg_ctrl.innerHTML='{2}';
                                                            msg_ctrl.style.display='';
                                                        }}else{{ 
                                                            msg_ctrl.innerHTML='';
                                                            msg_ctrl.style.display='none';
                                                        }}
                                                    }}", FromSelector.ClientID,
                                                         ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RequiredRecipient),
                                                         ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.OneOnlyRecipient)
                                                         );
            this.ClientScript.RegisterClientScriptBlock(this.GetType(), "recipientSelectorValidate", selectorValidate, true);
        }

        /// <summary>
        /// Registers showFieldDialog, which opens the Add Data page in a SharePoint modal dialog.
        /// The dialog receives the client variable g_ContentypeField as its arguments, and its
        /// result is handed to the client function onDialogClose.
        /// </summary>
        private void MakeDialog()
        {
            string url = string.Format("{0}/_layouts/ElriFen.Workflow/{1}", Web.Url, "AddData.aspx");

            // The workflow and sequence activity IDs are passed through from this page's own query
            // string, encoded as URL values.
            string dialogUrl = url + "?workflowID=" + SPHttpUtility.UrlKeyValueEncode(Request.QueryString["workflowID"])
                + "&sequenceActivityID=" + SPHttpUtility.UrlKeyValueEncode(Request.QueryString["sequenceActivityID"]);

            string dialogOptions = string.Format("url: '{0}', width: 600, height:480, showClose: true, title: '{1}', args: {2}, dialogReturnValueCallback: {3}",
                SPHttpUtility.EcmaScriptStringLiteralEncode(dialogUrl),
                ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.AddDataWindowTitle),
                "g_ContentypeField",
                "onDialogClose");

            string js = "function showFieldDialog(){SP.UI.ModalDialog.showModalDialog({" + dialogOptions + "});}";

            ClientScript.RegisterStartupScript(GetType(), "currentPageEdit", js, true);
        }

        /// <summary>
        /// Runs every check, even after one fails, so the user sees all error messages at once.
        /// hasError stays true only when no check failed, and only then is the config saved.
        /// </summary>
        protected override void OnSave(object sender, EventArgs e)
        {
            base.OnSave(sender, e);

            bool hasError = true;
            // The error labels are hidden first, so only the messages from this save attempt are
            // shown.
            FromRequeired.Visible = false;
            ErrorRequiredEmailSubject.Visible = false;

            ErrorMapping.Visible = false;
            if (FromSelector.Value == null || string.IsNullOrEmpty(FromSelector.Content))
            {
                hasError = false;
                FromRequeired.Visible = true;
                FromRequeired.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RequiredRecipient);
            }
            else if (FromSelector.Content.IndexOf(';') > 0)
            {
                hasError = false;
                FromRequeired.Visible = true;
                FromRequeired.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.OneOnlyRecipient);
            }

            // The email subject is required only when sending email is enabled.
            if (chbEnableSendEmail.Checked)
            {
                if(EmailSubjectPicker.Value==null || string.IsNullOrEmpty(EmailSubjectPicker.Value.Text.Trim()))
                {
                    hasError = false;
                    ErrorRequiredEmailSubject.Visible = true;
                }
                
            }

            // A new config is built from the controls instead of editing DataConfig, which is null
            // on postbacks.
            RequestDataConfig config = new RequestDataConfig();
            if (!CollectData(ref config))
            {
                hasError = false;
                ErrorMapping.Visible = true;
            }

            if (hasError)
            {
                configHelper.SaveActivityConfig(config);
                configHelper.CloseWindow();
            }
        }

        protected void DDlContentTypes_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Raised by VariablePickerControl; rebinding refreshes the email body picker, whose
        /// variable group comes from the workflow's current variables.
        /// </summary>
        private void RecoverAndUpdatePageData(object sender, EventArgs e)
        {
            BindColumnPickers();
        }
    }
}
