/*
 * Manages one calendar data source backed by a Business Data Connectivity external content type,
 * which is stored as an ECT accessor profile inside the calendar profile; the page can create it,
 * edit it or delete it. On the first request the page resolves the accessor from the query string.
 * For an existing accessor it reads the finder view fields of the stored external content type,
 * sorts the column names by type, and uses them to fill the column-mapping drop-downs and the
 * display field picker. Picking a type and saving do not post back; client script calls
 * RaiseCallbackEvent with "Test" or "Save", and GetCallbackResult returns a string whose parts are
 * joined with "=$=". Between full requests the calendar profile and the accessor travel in view
 * state: PreRender writes them and Load reads them back on postback.
 */
namespace ElriFen.Calendar
{
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Administration;
    using Microsoft.SharePoint.BusinessData.SharedService;
    using Microsoft.SharePoint.Taxonomy;
    using Microsoft.SharePoint.Utilities;
    using Microsoft.SharePoint.WebControls;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    /// <summary>
    /// Implements ICallbackEventHandler so that script callbacks can reach the page.
    /// CalendarProfile, CurrentCalendarAccessorId, IsNewCalendar, SaveProfile, Redirect and the web
    /// part keys are inherited members, because this class is not partial.
    /// </summary>
    public class ECTCalendarSettingPage : SettingPageBase, ICallbackEventHandler
    {
        protected ElriFen.SharePoint.WebControls.SiteNavigatorControl NavigatorControl;
        protected Button BottomOKButton;
        protected Button BottomDeleteButton;
        protected Button BottomCancelButton;
        protected InputFormTextBox CalendarNameTextBox;
        protected InputFormRequiredFieldValidator CalendarNameRequiredFieldValidator;
        protected Label ExistNameErrorMessageLabel;
        protected CheckBox EnabledCheckBox;
        protected CheckBox ReadOnlyCheckBox;
        protected ColorSettingControl ColorSettingControl;
        protected InputFormSection DataSourceSection;
        protected InputFormControl ExternalContentTypeInputFormControl;
        protected EntityPicker ExternalContentTypePicker;
        protected InputFormControl IdentifierInputFormControl;
        /// <summary>
        /// The five column drop-downs are filled on the server on first load. After a Test
        /// callback, their rendered HTML is sent back to the browser, so the server-side items and
        /// the items the browser shows can differ.
        /// </summary>
        protected DropDownList IdentifierDropDownList;
        /// <summary>
        /// Client IDs of these wrapping panels go into the callback parameter object, along with
        /// the field picker parts, so the receive script can locate them.
        /// </summary>
        protected HtmlGenericControl IdentifierPanel;
        protected HtmlGenericControl ColumnTitlePanel;
        protected HtmlGenericControl ColumnStartTimePanel;
        protected HtmlGenericControl ColumnEndTimePanel;
        protected HtmlGenericControl ColumnAllDayEventPanel;
        protected DropDownList ColumnTitleDropDownList;
        protected DropDownList ColumnStartTimeDropDownList;
        protected DropDownList ColumnEndTimeDropDownList;
        protected DropDownList ColumnAllDayEventDropDownList;
        /// <summary>
        /// These labels receive the messages from the client-side column validators wired up in
        /// RegisterJavaScript and RegisterCallbackScript.
        /// </summary>
        protected Label IdentifierErrorLabel;
        protected Label ColumnTitleErrorMessageLabel;
        protected Label ColumnStartTimeErrorMessageLabel;
        protected Label ColumnEndTimeErrorMessageLabel;
        protected Panel FieldPickerPanel;
        protected DisplayFieldPickerControl FieldPicker;
        protected PermissionSettingControl PermissionSettingControl;

        /// <summary>
        /// RaiseCallbackEvent stores the callback reply here and GetCallbackResult returns it;
        /// ASP.NET calls the two in that order within one callback request. The reply stays empty
        /// when the argument is neither "Test" nor "Save".
        /// </summary>
        private string result = string.Empty;
        /// <summary>
        /// Every field column name of the stored external content type. InitExternalContentType
        /// fills it during Init and BuildFieldPicker reads it, and both happen only on the first
        /// request.
        /// </summary>
        private List<string> externalFieldList = new List<string>();
        /// <summary>
        /// These type-sorted name lists are filled in Init and read in Load of the same first
        /// request. They are not persisted, so they are empty on postbacks and callbacks.
        /// </summary>
        private List<string> identifierFieldList = new List<string>();
        private List<string> titleFieldList = new List<string>();
        /// <summary>
        /// Start-time and end-time drop-downs are both built from this one list of DateTime
        /// columns.
        /// </summary>
        private List<string> datetimeFieldList = new List<string>();
        private List<string> allDayEventFieldList = new List<string>();

        /// <summary>
        /// Public, in the same way this page uses MainSettingPage.PageName to redirect and build
        /// links to that page.
        /// </summary>
        public static readonly string PageName = "ECTCalendarSettingPage.aspx"; 

        #region Properties
        /// <summary>
        /// The ECT accessor being edited. It is resolved from the query string or newly created on
        /// the first request, restored from view state on later requests, and written into
        /// CalendarProfile on save.
        /// </summary>
        private ElriFen.Calendar.Model.ECTAccessorProfile AccessorProfile { get; set; }
        #endregion

        #region Override Method
        /// <summary>
        /// The base runs first, so anything it prepares is in place before the picker is configured
        /// and the accessor is resolved.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.InternalOnInit(e);
        }

        /// <summary>
        /// On postback, InternalOnLoad restores the profiles from view state. The Delete click
        /// handler and the callbacks run after Load, so they see the restored state.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.InternalOnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.InternalOnPreRender(e);
        }
        #endregion

        #region Events Method
        /// <summary>
        /// Removes the first accessor whose ID matches the current one, persists the whole calendar
        /// profile and returns to the main settings page. If no accessor matches, the profile is
        /// saved unchanged. The confirm prompt set in RegisterJavaScript runs before this postback.
        /// </summary>
        protected void DeleteButton_Click(object sender, EventArgs e)
        {
            foreach (ElriFen.Calendar.Model.CalendarAccessorProfileBase item in this.CalendarProfile.AccessorProfiles)
            {
                if (item.ID == this.CurrentCalendarAccessorId)
                {
                    // The break right after Remove ends the enumeration; continuing to enumerate a
                    // standard .NET collection after changing it throws.
                    this.CalendarProfile.AccessorProfiles.Remove(item);
                    break;
                }
            }

            this.SaveProfile(this.CalendarProfile);
            this.Redirect(MainSettingPage.PageName);
        }

        /// <summary>
        /// Leaves without saving, so edits held only in view state are dropped.
        /// </summary>
        protected void CancelButton_Click(object sender, EventArgs e)
        {
            this.Redirect(MainSettingPage.PageName);
        }
        #endregion

        #region ICallbackEventHandler 成员
        /// <summary>
        /// Returns the reply built by the RaiseCallbackEvent call that ran just before it in the
        /// same callback.
        /// </summary>
        public string GetCallbackResult()
        {
            return this.result;
        }

        /// <summary>
        /// Receives the action string that RegisterCallbackScript embeds in the client calls:
        /// "Test" after the external content type picker finishes its own callback, and "Save" from
        /// the OK button. The comparison is ordinal and case-sensitive; any other value, or an
        /// empty one, leaves result empty.
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
            if (!string.IsNullOrEmpty(eventArgument))
            {
                if (eventArgument.Equals("Test"))
                {
                    this.TestConnection();
                }
                else if (eventArgument.Equals("Save"))
                {
                    this.SaveCalendarProfile();
                }
            }
        }
        #endregion

        #region Private Method
        /// <summary>
        /// Rebuilds the five drop-downs from the finder view fields of the picked external content
        /// type and sends them to the browser as rendered HTML. A normal reply has eight parts:
        /// hasError, message, five rendered lists, and a JSON map of column names. For example,
        /// "False==$=&lt;select…&gt;…=$={...}" means no error and an empty message. An invalid
        /// picker value still produces eight parts, with lists holding only the placeholder.
        /// </summary>
        private void TestConnection()
        {
            try
            {
                Dictionary<string, string> columns = new Dictionary<string, string>();
                // Clearing first keeps repeated Test callbacks from piling up items from earlier
                // picks.
                this.IdentifierDropDownList.Items.Clear();
                this.ColumnTitleDropDownList.Items.Clear();
                this.ColumnStartTimeDropDownList.Items.Clear();
                this.ColumnEndTimeDropDownList.Items.Clear();
                this.ColumnAllDayEventDropDownList.Items.Clear();

                // The placeholder with an empty value is the first item of each list; an empty
                // posted value therefore means no column was chosen.
                ListItem blankListItem = new ListItem();
                blankListItem.Text = SelectColumnText;
                blankListItem.Value = string.Empty;
                this.IdentifierDropDownList.Items.Add(blankListItem);
                this.ColumnTitleDropDownList.Items.Add(blankListItem);
                this.ColumnStartTimeDropDownList.Items.Add(blankListItem);
                this.ColumnEndTimeDropDownList.Items.Add(blankListItem);
                this.ColumnAllDayEventDropDownList.Items.Add(blankListItem);
                // Validate is called so that IsValid reflects the value just picked in the
                // browser.
                this.ExternalContentTypePicker.Validate();

                bool hasError = false;
                string errorMessage = string.Empty;
                if (this.ExternalContentTypePicker.IsValid)
                {
                    // Gathers the external content type IDs used by other ECT accessors. The
                    // current accessor is skipped, so re-testing its own type does not count as a
                    // duplicate.
                    List<long> ectCalendarList = new List<long>();
                    foreach (ElriFen.Calendar.Model.CalendarAccessorProfileBase accessorProfile in this.CalendarProfile.AccessorProfiles)
                    {
                        if (accessorProfile.ID != this.CurrentCalendarAccessorId && accessorProfile.AccessorType == ElriFen.Calendar.Model.CalendarAccessorType.ExternalContentType)
                        {
                            ectCalendarList.Add((accessorProfile as ElriFen.Calendar.Model.ECTAccessorProfile).ExternalContentTypeId);
                        }
                    }

                    // The picked value pairs a LOB system instance with an entity; only the entity
                    // in Second is used here.
                    Microsoft.BusinessData.Infrastructure.Pair<Microsoft.BusinessData.MetadataModel.ILobSystemInstance, Microsoft.BusinessData.MetadataModel.IEntity> pickValue = this.ExternalContentTypePicker.PickedValue;
                    long nameID = pickValue.Second.Id;

                    string ctName = pickValue.Second.Name;
                    string nameSpace = pickValue.Second.Namespace;
                    // Example: another calendar already uses entity ID 42 and the user picks that
                    // entity. hasError becomes true, the message is set, and the lists are
                    // returned holding only the placeholder.
                    if (ectCalendarList.Contains(nameID))
                    {
                        hasError = true;
                        errorMessage = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageErrorMessageExistECTCalendar);
                    }
                    else
                    {
                        // The scope makes SPServiceContext.Current refer to the current site's
                        // service context until the using block ends. The catalog lookup on the
                        // next line depends on that.
                        using (new SPServiceContextScope(SPServiceContext.GetContext(SPContext.Current.Site)))
                        {
                            // Only the columns returned by the finder view of the read-list
                            // operation named in DataAccess are offered for mapping.
                            Microsoft.BusinessData.MetadataModel.Collections.IFieldCollection fields = SPFarm.Local.Services.GetValue<Microsoft.SharePoint.BusinessData.SharedService.BdcService>(string.Empty).GetDatabaseBackedMetadataCatalog(SPServiceContext.Current).GetEntity(nameSpace, ctName).GetFinderView(DataAccess.ECTOperations.ECTOperations_ReadList).Fields;
                            foreach (Microsoft.BusinessData.MetadataModel.IField field in fields)
                            {
                                // A column can land in several lists. For example, a string
                                // identifier appears in both the identifier list and the title
                                // list.
                                string columnName = field.TypeDescriptor.Name;
                                string fieldType = field.TypeDescriptor.TypeName;
                                blankListItem = new ListItem();
                                blankListItem.Text = columnName;
                                blankListItem.Value = columnName;
                                if (field.TypeDescriptor.ContainsIdentifier)
                                {
                                    // Added by name alone, so the item's text and value are both
                                    // the column name.
                                    this.IdentifierDropDownList.Items.Add(columnName);
                                }
                                // Type matching uses substrings, so "System.DateTime" matches as
                                // does a nullable type name that embeds it, such as
                                // "System.Nullable`1[[System.DateTime, …]]".
                                if (fieldType.Contains("System.String"))
                                {
                                    this.ColumnTitleDropDownList.Items.Add(blankListItem);
                                }
                                if (fieldType.Contains("System.DateTime"))
                                {
                                    this.ColumnStartTimeDropDownList.Items.Add(blankListItem);
                                    this.ColumnEndTimeDropDownList.Items.Add(blankListItem);
                                }
                                if (fieldType.Contains("System.Boolean"))
                                {
                                    this.ColumnAllDayEventDropDownList.Items.Add(blankListItem);
                                }

                                // Dictionary.Add throws when a key is already present. Two fields
                                // with the same descriptor name would therefore end in the catch
                                // block below, which returns the short two-part reply.
                                columns.Add(columnName, columnName);
                            }
                        }
                    }
                }

                // Booleans format as "True" or "False". The message part is empty when there is no
                // error, which yields two separators in a row.
                this.result = string.Format("{0}=$={1}=$={2}=$={3}=$={4}=$={5}=$={6}=$={7}",
                                            hasError,
                                            errorMessage, 
                                            ProjectGlobal.RenderControl(this.IdentifierDropDownList),
                                            ProjectGlobal.RenderControl(this.ColumnTitleDropDownList),
                                            ProjectGlobal.RenderControl(this.ColumnStartTimeDropDownList),
                                            ProjectGlobal.RenderControl(this.ColumnEndTimeDropDownList),
                                            ProjectGlobal.RenderControl(this.ColumnAllDayEventDropDownList),
                                            JsonSerializer<Dictionary<string, string>>.Serialize(columns));
            }
            catch (Exception ex)
            {
                // On any exception the reply has only two parts, "False" and the exception
                // message, instead of eight.
                this.result = string.Format("{0}=$={1}", false, ex.Message);
            }
        }

        /// <summary>
        /// Checks that the name is unique and that the picked external content type is valid, then
        /// copies the form values into AccessorProfile, merges it into CalendarProfile, saves, and
        /// replies "True=$=" followed by the main settings URL. On failure the reply is either
        /// "False=$=" with a name error or "Invalid=$=" with a data-source error.
        /// </summary>
        private void SaveCalendarProfile()
        {
            bool hasSameName = false;
            string newName = this.CalendarNameTextBox.Text.Trim();
            foreach (ElriFen.Calendar.Model.CalendarAccessorProfileBase accessorProfile in this.CalendarProfile.AccessorProfiles)
            {
                // The comparison ignores case, so "Team" conflicts with "team". The accessor being
                // edited is excluded, so keeping its own name passes.
                if (accessorProfile.ID != this.CurrentCalendarAccessorId && accessorProfile.Title.ToLower().Equals(newName.ToLower()))
                {
                    hasSameName = true;
                    break;
                }
            }

            // The picker is validated even when the name already clashes; in that case the name
            // error is the one reported.
            this.ExternalContentTypePicker.Validate();
            bool isValid = this.ExternalContentTypePicker.IsValid;
            if (hasSameName)
            {
                this.result = string.Format("{0}=$={1}", false, string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageErrorMessageExistCalendarNameErrorFormat), newName));
            }
            else if (!isValid)
            {
                this.result = string.Format("{0}=$={1}", "Invalid", ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageErrorMessageInvalidECTCalendar));
            }
            else
            {
                this.AccessorProfile.Title = this.CalendarNameTextBox.Text.Trim();
                // Values come from Request.Form because the client script reloads the current form
                // fields before each callback. A checked box posts "on"; an unchecked box posts
                // nothing, which gives null and so false.
                this.AccessorProfile.Enabled = this.Request.Form[this.EnabledCheckBox.UniqueID] == "on";
                this.AccessorProfile.Readonly = this.Request.Form[this.ReadOnlyCheckBox.UniqueID] == "on";
                this.AccessorProfile.AccessorType = ElriFen.Calendar.Model.CalendarAccessorType.ExternalContentType;
                this.AccessorProfile.Color = this.ColorSettingControl.Color;
                this.AccessorProfile.ByDefaultColor = this.ColorSettingControl.ByDefault;
                // With a custom color, the border and text colors are derived from the fill color.
                // With the default color, the text color is cleared and the border color is left
                // as it was.
                if (!this.AccessorProfile.ByDefaultColor)
                {
                    this.AccessorProfile.BorderColor = this.GenerateBorderColor(this.AccessorProfile.Color);
                    this.AccessorProfile.TextColor = this.GenerateTextColor(this.AccessorProfile.Color);
                }
                else
                {
                    this.AccessorProfile.TextColor = string.Empty;
                }

                string webUrl = this.Web.Url;
                // Produces "{web}/_layouts/15/{project}/{page}?{idKey}={id}&{urlKey}={url}". The
                // web part URL is key-value encoded as a query value first, and then the whole
                // string is path-encoded.
                this.AccessorProfile.ViewItemUrl = SPHttpUtility.UrlPathEncode(string.Format("{0}/_layouts/15/{1}/{2}?{3}={4}&{5}={6}", webUrl, ProjectGlobal.ProjectName, DispECTEventPage.PageName, ProjectGlobal.WebPartIdKey, this.WebPartId, ProjectGlobal.WebPartUrlKey, SPHttpUtility.UrlKeyValueEncode(this.WebPartUrl)), true);
                this.AccessorProfile.EditItemUrl = SPHttpUtility.UrlPathEncode(string.Format("{0}/_layouts/15/{1}/{2}?{3}={4}&{5}={6}", webUrl, ProjectGlobal.ProjectName, EditECTEventPage.PageName, ProjectGlobal.WebPartIdKey, this.WebPartId, ProjectGlobal.WebPartUrlKey, SPHttpUtility.UrlKeyValueEncode(this.WebPartUrl)), true);

                Microsoft.BusinessData.Infrastructure.Pair<Microsoft.BusinessData.MetadataModel.ILobSystemInstance, Microsoft.BusinessData.MetadataModel.IEntity> pickValue = this.ExternalContentTypePicker.PickedValue;
                this.AccessorProfile.ExternalContentTypeId = pickValue.Second.Id;
                this.AccessorProfile.ExternalContentTypeName = pickValue.Second.Name;
                this.AccessorProfile.ExternalContentTypeNamespace = pickValue.Second.Namespace;
                // The form values reflect the lists the browser currently shows, which a Test
                // callback may have replaced. An empty string means the placeholder was left
                // selected.
                this.AccessorProfile.ExternalContentTypeIdentifier = this.Request.Form[this.IdentifierDropDownList.UniqueID];
                this.AccessorProfile.TitleColumnName = this.Request.Form[this.ColumnTitleDropDownList.UniqueID];
                this.AccessorProfile.StartDateColumnName = this.Request.Form[this.ColumnStartTimeDropDownList.UniqueID];
                this.AccessorProfile.EndDateColumnName = this.Request.Form[this.ColumnEndTimeDropDownList.UniqueID];
                this.AccessorProfile.IsAllDayColumnName = this.Request.Form[this.ColumnAllDayEventDropDownList.UniqueID];
                // The "as" cast makes ViewFields null whenever SelectedIds is not a List<string>.
                this.AccessorProfile.ViewFields = this.FieldPicker.ItemPicker.SelectedIds as List<string>;
                // Stored in UTC, independent of the server's time zone.
                this.AccessorProfile.Modified = DateTime.UtcNow;
                this.AccessorProfile.ModifiedBy = this.Web.CurrentUser.Name;
                this.AccessorProfile.AddPermission = this.PermissionSettingControl.AddPermission;
                this.AccessorProfile.EditPermission = this.PermissionSettingControl.EditPermission;
                this.AccessorProfile.DeletePermission = this.PermissionSettingControl.DeletePermission;

                // An existing accessor is updated in place, field by field, on the stored object
                // with the matching ID, so its position and identity in AccessorProfiles stay the
                // same. StartDateIsDateOnly, EndDateIsDateOnly and NewItemUrl are not set by this
                // method; they carry over whatever AccessorProfile already held.
                if (!this.IsNewCalendar)
                {
                    foreach (ElriFen.Calendar.Model.CalendarAccessorProfileBase item in this.CalendarProfile.AccessorProfiles)
                    {
                        if (item.ID == this.CurrentCalendarAccessorId)
                        {
                            (item as ElriFen.Calendar.Model.ECTAccessorProfile).Title = this.AccessorProfile.Title;
                            (item as ElriFen.Calendar.Model.ECTAccessorProfile).Enabled = this.AccessorProfile.Enabled;
                            (item as ElriFen.Calendar.Model.ECTAccessorProfile).Readonly = this.AccessorProfile.Readonly;
                            (item as ElriFen.Calendar.Model.ECTAccessorProfile).AccessorType = this.AccessorProfile.AccessorType;
                            (item as ElriFen.Calendar.Model.ECTAccessorProfile).Color = this.AccessorProfile.Color;
                            (item as ElriFen.Calendar.Model.ECTAccessorProfile).ByDefaultColor = this.AccessorProfile.ByDefaultColor;
                            (item as ElriFen.Calendar.Model.ECTAccessorProfile).BorderColor = this.AccessorProfile.BorderColor;
                            (item as ElriFen.Calendar.Model.ECTAccessorProfile).TextColor = this.AccessorProfile.TextColor;
                            (item as ElriFen.Calendar.Model.ECTAccessorProfile).ExternalContentTypeId = this.AccessorProfile.ExternalContentTypeId;
                            (item as ElriFen.Calendar.Model.ECTAccessorProfile).ExternalContentTypeName = this.AccessorProfile.ExternalContentTypeName;
                            (item as ElriFen.Calendar.Model.ECTAccessorProfile).ExternalContentTypeNamespace = this.AccessorProfile.ExternalContentTypeNamespace;
                            (item as ElriFen.Calendar.Model.ECTAccessorProfile).ExternalContentTypeIdentifier = this.AccessorProfile.ExternalContentTypeIdentifier;
                            (item as ElriFen.Calendar.Model.ECTAccessorProfile).TitleColumnName = this.AccessorProfile.TitleColumnName;
                            (item as ElriFen.Calendar.Model.ECTAccessorProfile).StartDateColumnName = this.AccessorProfile.StartDateColumnName;
                            (item as ElriFen.Calendar.Model.ECTAccessorProfile).EndDateColumnName = this.AccessorProfile.EndDateColumnName;
                            (item as ElriFen.Calendar.Model.ECTAccessorProfile).IsAllDayColumnName = this.AccessorProfile.IsAllDayColumnName;
                            (item as ElriFen.Calendar.Model.ECTAccessorProfile).StartDateIsDateOnly = this.AccessorProfile.StartDateIsDateOnly;
                            (item as ElriFen.Calendar.Model.ECTAccessorProfile).EndDateIsDateOnly = this.AccessorProfile.EndDateIsDateOnly;
                            (item as ElriFen.Calendar.Model.ECTAccessorProfile).NewItemUrl = this.AccessorProfile.NewItemUrl;
                            (item as ElriFen.Calendar.Model.ECTAccessorProfile).ViewItemUrl = this.AccessorProfile.ViewItemUrl;
                            (item as ElriFen.Calendar.Model.ECTAccessorProfile).EditItemUrl = this.AccessorProfile.EditItemUrl;
                            (item as ElriFen.Calendar.Model.ECTAccessorProfile).ViewFields = this.AccessorProfile.ViewFields;
                            (item as ElriFen.Calendar.Model.ECTAccessorProfile).Modified = this.AccessorProfile.Modified;
                            (item as ElriFen.Calendar.Model.ECTAccessorProfile).ModifiedBy = this.AccessorProfile.ModifiedBy;
                            (item as ElriFen.Calendar.Model.ECTAccessorProfile).AddPermission = this.AccessorProfile.AddPermission;
                            (item as ElriFen.Calendar.Model.ECTAccessorProfile).EditPermission = this.AccessorProfile.EditPermission;
                            (item as ElriFen.Calendar.Model.ECTAccessorProfile).DeletePermission = this.AccessorProfile.DeletePermission;
                            break;
                        }
                    }
                }
                else
                {
                    // A new accessor gets a fresh GUID, and the AccessorProfile object itself is
                    // added to the list.
                    this.AccessorProfile.ID = Guid.NewGuid();
                    this.CalendarProfile.AccessorProfiles.Add(this.AccessorProfile);
                }

                // The whole calendar profile is persisted. The reply then passes the main settings
                // URL back to the client script.
                this.SaveProfile(this.CalendarProfile);
                this.result = string.Format("{0}=$={1}", true, this.BuildRedirectPageUrl(MainSettingPage.PageName));
            }
        }

        /// <summary>
        /// The picker accepts exactly one entity and no typed text. It is set up on every request,
        /// before view state and form data are applied to it. The first-request steps depend on
        /// each other in this order: InitExternalContentType needs AccessorProfile, and
        /// BuildFieldPicker needs the externalFieldList that InitExternalContentType fills.
        /// </summary>
        private void InternalOnInit(EventArgs e)
        {
            this.ExternalContentTypePicker.AllowEmpty = false;
            this.ExternalContentTypePicker.MultiSelect = false;
            this.ExternalContentTypePicker.ValidatorEnabled = true;
            this.ExternalContentTypePicker.PlaceButtonsUnderEntityEditor = false;
            this.ExternalContentTypePicker.AllowTypeIn = false;

            if (!this.IsPostBack)
            {
                this.InitCalendarAccessorProfile();
                this.InitExternalContentType();
                this.BuildFieldPicker();
            }
        }

        /// <summary>
        /// On the first request, the drop-downs for an existing accessor are built before
        /// BindAccessorProfile runs, so each SelectedValue it sets names an item already in its
        /// list. A new calendar gets placeholder-only lists, which the Test callback fills later.
        /// </summary>
        private void InternalOnLoad(EventArgs e)
        {
            if (!this.IsPostBack)
            {
                this.InitPermissionControl();
                if (!this.IsNewCalendar)
                {
                    this.BuildIdentifierList(this.identifierFieldList);
                    this.BuildColumnTitleList(this.titleFieldList);
                    this.BuildColumnStartTimeList(this.datetimeFieldList);
                    this.BuildColumnEndTimeList(this.datetimeFieldList);
                    this.BuildColumnAllDayEventList(this.allDayEventFieldList);
                    this.BindFieldPicker();
                    this.BindAccessorProfile();
                }
                else
                {
                    this.InitColumnMappingList();
                }
            }
            else
            {
                // Postbacks and callbacks skip the first-load binding and rely on the profiles
                // carried in view state.
                this.LoadProfileState();
            }
        }

        /// <summary>
        /// ASP.NET ends a script callback before PreRender, so this runs only on full requests.
        /// SaveProfileState here writes the profiles that the next postback reads back in Load.
        /// </summary>
        private void InternalOnPreRender(EventArgs e)
        {
            this.RegisterCss();
            this.RegisterJavaScript();
            this.RegisterCallbackScript();
            this.SaveProfileState();
            this.BuildPageNavigator();
            this.SetCommonProperties();
        }

        private void RegisterCss()
        {
            CssRegistration.Register("themev4.css");
        }

        /// <summary>
        /// Script includes are registered once per type and key. The startup script links the
        /// read-only checkbox to the permission control through their client IDs.
        /// </summary>
        private void RegisterJavaScript()
        {
            Type scriptType = this.GetType();

            string scriptName = "jQueryScript";
            string scriptFileUri = "/_layouts/15/ElriFen.Calendar/jquery-1.9.1.min.js";
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(this.Page.GetType(), scriptName))
            {
                this.Page.ClientScript.RegisterClientScriptInclude(scriptType, scriptName, scriptFileUri);
            }

            scriptName = "CalendarSettingScript";
            scriptFileUri = "/_layouts/15/ElriFen.Calendar/calendarsetting.js";
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(scriptType, scriptName))
            {
                scriptFileUri = ProjectGlobal.AddVersionSuffix(scriptFileUri);
                this.Page.ClientScript.RegisterClientScriptInclude(scriptType, scriptName, scriptFileUri);
            }

            scriptName = "ReadonlyClickScript";
            if (!this.Page.ClientScript.IsStartupScriptRegistered(scriptType, scriptName))
            {
                this.Page.ClientScript.RegisterStartupScript(scriptType, scriptName, "SPB_BindPermissionSettingToReadonly('" + this.ReadOnlyCheckBox.ClientID + "', '" + this.PermissionSettingControl.ClientID + "');", true);
            }

            // Returning false from the confirm handler cancels the Delete postback. The message is
            // placed between single quotes exactly as the resource text reads.
            string scriptSrc = string.Format("if(!confirm('{0}')){{return false;}};", ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ErrorMessageConfirmDeleteCalendar));
            this.BottomDeleteButton.OnClientClick = scriptSrc;

            string formatString = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageErrorMessageNoneColumnSelectionErrorFormat);
            // The doubled braces are escaped braces for string.Format, so the output is a
            // JavaScript object literal. The same object is built again in RegisterCallbackScript
            // for the Save check.
            string parameters = string.Format(@"{{identifierList: document.getElementById('{0}'),
                                        titleColumnList: document.getElementById('{1}'),
                                        stColumnList: document.getElementById('{2}'),
                                        etColumnList: document.getElementById('{3}'),
                                        identifierLabel: document.getElementById('{4}'),
                                        titleLabel: document.getElementById('{5}'),
                                        stLabel: document.getElementById('{6}'),
                                        etLabel: document.getElementById('{7}'),
                                        noneTitleError: '{8}',
                                        noneStartError: '{9}',
                                        noneEndError: '{10}',
                                        sameColumnError: '{11}',
                                        noneIdentifierError: '{12}'}}",
                                        this.IdentifierDropDownList.ClientID,
                                        this.ColumnTitleDropDownList.ClientID,
                                        this.ColumnStartTimeDropDownList.ClientID,
                                        this.ColumnEndTimeDropDownList.ClientID,
                                        this.IdentifierErrorLabel.ClientID,
                                        this.ColumnTitleErrorMessageLabel.ClientID,
                                        this.ColumnStartTimeErrorMessageLabel.ClientID,
                                        this.ColumnEndTimeErrorMessageLabel.ClientID,
                                        string.Format(formatString, ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageDataSourceSettingColumnMappingColumnTitle)),
                                        string.Format(formatString, ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageDataSourceSettingColumnMappingColumnStartTime)),
                                        string.Format(formatString, ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageDataSourceSettingColumnMappingColumnEndTime)),
                                        ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageErrorMessageReduplicateColumnSelection),
                                        ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageErrorMessageNoneIdentifier));

            // Each drop-down validates on change. The title, start and end lists reuse the
            // list-calendar validation functions; the identifier list has its own.
            scriptSrc = string.Format("javascript:SPB_ECTCalendarSetting_IdentifierSelectionValidate({0});", parameters);
            this.IdentifierDropDownList.Attributes["onchange"] = scriptSrc;
            
            scriptSrc = string.Format("javascript:SPB_SPListCalendarSetting_TitleSelectionValidate({0});", parameters);
            this.ColumnTitleDropDownList.Attributes["onchange"] = scriptSrc;

            scriptSrc = string.Format("javascript:SPB_SPListCalendarSetting_StartReduplicateSelectionValidate({0});", parameters);
            this.ColumnStartTimeDropDownList.Attributes["onchange"] = scriptSrc;

            scriptSrc = string.Format("javascript:SPB_SPListCalendarSetting_EndReduplicateSelectionValidate({0});", parameters);
            this.ColumnEndTimeDropDownList.Attributes["onchange"] = scriptSrc;
        }

        /// <summary>
        /// Defines two global functions named after the page ClientID. "{id}CallServer" starts an
        /// ASP.NET callback to this page, and "{id}ReceiveServerData" passes the reply to
        /// SPB_ECTCalendarSetting_ReceiveServerData.
        /// </summary>
        private void RegisterCallbackScript()
        {
            string clientId = this.ClientID;
            ClientScriptManager clientScript = this.Page.ClientScript;
            string callbackReference = clientScript.GetCallbackEventReference(this, "arg", clientId + "ReceiveServerData", "context");
            string callbackScript = string.Format("function {0}CallServer(arg, context){{{1};}}", clientId, callbackReference);

            clientScript.RegisterClientScriptBlock(this.GetType(), string.Format("{0}CallServer", clientId), callbackScript, true);

            string receiveScript = string.Format("function {0}ReceiveServerData(arg, context){{SPB_ECTCalendarSetting_ReceiveServerData(arg, context);}}", clientId);
            clientScript.RegisterClientScriptBlock(this.GetType(), string.Format("{0}ReceiveServerData", clientId), receiveScript, true);

            // This string is formatted twice. The first pass fills in the client IDs and turns
            // "{{{{" into "{{" and "{{0}}" into "{0}". The second pass, with "Save" or "Test",
            // produces a literal such as "{action: 'Save', nameErrorLabel: ...}".
            string parameterFormat = string.Format(@"{{{{action: '{{0}}',
                                                            nameErrorLabel: document.getElementById('{0}'),
                                                            identifierPanel: document.getElementById('{1}'),
                                                            titlePanel: document.getElementById('{2}'),
                                                            startTimePanel: document.getElementById('{3}'),
                                                            endTimePanel: document.getElementById('{4}'),
                                                            allDayPanel: document.getElementById('{5}'), 
                                                            fieldPickerPanel: document.getElementById('{6}'), 
                                                            candidatePanel: document.getElementById('{7}'), 
                                                            resultPanel: document.getElementById('{8}'), 
                                                            itemPickerId: '{9}', 
                                                            addControlId: '{10}', 
                                                            removeControlId: '{11}',
                                                            ectPickerId: '{12}'}}}}",
                                                    this.ExistNameErrorMessageLabel.ClientID,
                                                    this.IdentifierPanel.ClientID,
                                                    this.ColumnTitlePanel.ClientID,
                                                    this.ColumnStartTimePanel.ClientID,
                                                    this.ColumnEndTimePanel.ClientID,
                                                    this.ColumnAllDayEventPanel.ClientID,
                                                    this.FieldPickerPanel.ClientID,
                                                    this.FieldPicker.CandidateSelect.ClientID,
                                                    this.FieldPicker.ResultSelect.ClientID,
                                                    this.FieldPicker.ItemPicker.ClientID,
                                                    this.FieldPicker.AddButton.ClientID,
                                                    this.FieldPicker.RemoveButton.ClientID,
                                                    this.ExternalContentTypePicker.ClientID);

            string formatString = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageErrorMessageNoneColumnSelectionErrorFormat);

            string parameters = string.Format(@"{{identifierList: document.getElementById('{0}'),
                                        titleColumnList: document.getElementById('{1}'),
                                        stColumnList: document.getElementById('{2}'),
                                        etColumnList: document.getElementById('{3}'),
                                        identifierLabel: document.getElementById('{4}'),
                                        titleLabel: document.getElementById('{5}'),
                                        stLabel: document.getElementById('{6}'),
                                        etLabel: document.getElementById('{7}'),
                                        noneTitleError: '{8}',
                                        noneStartError: '{9}',
                                        noneEndError: '{10}',
                                        sameColumnError: '{11}',
                                        noneIdentifierError: '{12}'}}",
                                                               this.IdentifierDropDownList.ClientID,
                                                               this.ColumnTitleDropDownList.ClientID,
                                                               this.ColumnStartTimeDropDownList.ClientID,
                                                               this.ColumnEndTimeDropDownList.ClientID,
                                                               this.IdentifierErrorLabel.ClientID,
                                                               this.ColumnTitleErrorMessageLabel.ClientID,
                                                               this.ColumnStartTimeErrorMessageLabel.ClientID,
                                                               this.ColumnEndTimeErrorMessageLabel.ClientID,
                                                               string.Format(formatString, ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageDataSourceSettingColumnMappingColumnTitle)),
                                                               string.Format(formatString, ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageDataSourceSettingColumnMappingColumnStartTime)),
                                                               string.Format(formatString, ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageDataSourceSettingColumnMappingColumnEndTime)),
                                                               ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageErrorMessageReduplicateColumnSelection),
                                                               ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageErrorMessageNoneIdentifier));
            // The OK button first runs the 'Submit' validators and the column checks. It then
            // resets the cached post data and calls WebForm_InitCallback, so the callback carries
            // the current form values, and sends "Save". The trailing return false stops the
            // normal postback.
            string scriptSrc = string.Format("if (Page_ClientValidate('Submit') && SPB_ECTCalendarSetting_Validate({0})){{__theFormPostData = '';__theFormPostCollection = new Array();WebForm_InitCallback();{1}CallServer('{2}', {3});}} return false;",
                                              parameters, 
                                              clientId, 
                                              "Save", 
                                              string.Format(parameterFormat, "Save"));

            this.BottomOKButton.OnClientClick = scriptSrc;

            // This runs after the picker's own callback completes, so each newly picked type
            // triggers a Test that refreshes the column lists.
            scriptSrc = string.Format("__theFormPostData = '';__theFormPostCollection = new Array();WebForm_InitCallback();{0}CallServer('{1}', {2});",
                                      clientId, 
                                      "Test", 
                                      string.Format(parameterFormat, "Test"));

            this.ExternalContentTypePicker.AfterCallbackClientScript = scriptSrc;
        }

        /// <summary>
        /// Builds a two-step breadcrumb: a link to the main settings page, then this page's title
        /// with no link. PageUrlFormat is inherited.
        /// </summary>
        private void BuildPageNavigator()
        {
            this.NavigatorControl.AppendNavigatorItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.MainPageTitle), SPHttpUtility.UrlPathEncode(string.Format(PageUrlFormat, this.Web.Url, ProjectGlobal.ProjectName, MainSettingPage.PageName, ProjectGlobal.WebPartIdKey, this.WebPartId, ProjectGlobal.WebPartUrlKey, SPHttpUtility.UrlKeyValueEncode(this.WebPartUrl)), true));
            this.NavigatorControl.AppendNavigatorItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageTitle), string.Empty);
        }

        /// <summary>
        /// For a new calendar this runs on every full request, so the enabled, read-only and
        /// default-color states are reset to their defaults each time. Delete is hidden because
        /// nothing has been stored yet.
        /// </summary>
        private void SetCommonProperties()
        {
            if (this.IsNewCalendar)
            {
                this.ColorSettingControl.ByDefault = true;
                this.EnabledCheckBox.Checked = true;
                this.ReadOnlyCheckBox.Checked = false;
                this.BottomDeleteButton.Visible = false;
            }

            this.CalendarNameTextBox.Focus();
        }

        private void InitCalendarAccessorProfile()
        {
            // Without an ID in the query string, a new accessor is created. If an ID is given but
            // matches no ECT entry, the page returns to the main settings page.
            string accessorIdString = this.Request.QueryString[ProjectGlobal.CalendarAccessorIdKey];
            if (!string.IsNullOrEmpty(accessorIdString))
            {
                foreach (ElriFen.Calendar.Model.CalendarAccessorProfileBase accessorProfile in this.CalendarProfile.AccessorProfiles)
                {
                    // Guid.ToString() yields lower-case hex with hyphens and no braces, and == is
                    // case-sensitive, so an upper-case or braced ID in the query string finds no
                    // match.
                    if (accessorProfile.ID.ToString() == accessorIdString)
                    {
                        this.AccessorProfile = accessorProfile as ElriFen.Calendar.Model.ECTAccessorProfile;
                        this.CurrentCalendarAccessorId = accessorProfile.ID;
                        break;
                    }
                }

                if (this.AccessorProfile == null)
                {
                    this.Redirect(MainSettingPage.PageName);
                }
            }
            else if (this.AccessorProfile == null)
            {
                this.AccessorProfile = new ElriFen.Calendar.Model.ECTAccessorProfile();
            }
        }

        /// <summary>
        /// Objects placed in view state must be serializable by ASP.NET. Restoring the accessor
        /// also restores CurrentCalendarAccessorId, which Delete, Test and Save use to exclude or
        /// find the current accessor.
        /// </summary>
        private void LoadProfileState()
        {
            if (this.ViewState[CalendarProfileViewStateKey] != null)
            {
                this.CalendarProfile = this.ViewState[CalendarProfileViewStateKey] as ElriFen.Calendar.Model.CalendarProfile;
            }

            if (this.ViewState[CalendarAccessorViewStateKey] != null)
            {
                this.AccessorProfile = this.ViewState[CalendarAccessorViewStateKey] as ElriFen.Calendar.Model.ECTAccessorProfile;
                this.CurrentCalendarAccessorId = this.AccessorProfile.ID;
            }
        }

        /// <summary>
        /// Writes whatever the request ended with, including a brand-new AccessorProfile that has
        /// not been saved yet.
        /// </summary>
        private void SaveProfileState()
        {
            this.ViewState[CalendarProfileViewStateKey] = this.CalendarProfile;
            this.ViewState[CalendarAccessorViewStateKey] = this.AccessorProfile;
        }

        /// <summary>
        /// The color is restored only for a custom color; otherwise the color control keeps its
        /// default state.
        /// </summary>
        private void BindAccessorProfile()
        {
            if (this.AccessorProfile != null)
            {
                this.CalendarNameTextBox.Text = this.AccessorProfile.Title;
                this.EnabledCheckBox.Checked = this.AccessorProfile.Enabled;
                this.ReadOnlyCheckBox.Checked = this.AccessorProfile.Readonly;
                this.ColorSettingControl.ByDefault = this.AccessorProfile.ByDefaultColor;
                if (!this.AccessorProfile.ByDefaultColor)
                {
                    this.ColorSettingControl.Color = this.AccessorProfile.Color;
                    this.ColorSettingControl.ColorOfText = this.AccessorProfile.TextColor;
                }

                // Each value must match an item added by the Build*List methods. An empty stored
                // value selects the placeholder.
                this.IdentifierDropDownList.SelectedValue = this.AccessorProfile.ExternalContentTypeIdentifier;
                this.ColumnTitleDropDownList.SelectedValue = this.AccessorProfile.TitleColumnName;
                this.ColumnStartTimeDropDownList.SelectedValue = this.AccessorProfile.StartDateColumnName;
                this.ColumnEndTimeDropDownList.SelectedValue = this.AccessorProfile.EndDateColumnName;
                this.ColumnAllDayEventDropDownList.SelectedValue = this.AccessorProfile.IsAllDayColumnName;
            }
        }

        /// <summary>
        /// A new calendar starts with placeholder-only lists; the Test callback fills them once a
        /// type is picked.
        /// </summary>
        private void InitColumnMappingList()
        {
            this.IdentifierDropDownList.Items.Clear();
            this.ColumnTitleDropDownList.Items.Clear();
            this.ColumnStartTimeDropDownList.Items.Clear();
            this.ColumnEndTimeDropDownList.Items.Clear();
            this.ColumnAllDayEventDropDownList.Items.Clear();

            ListItem blankListItem = new ListItem();
            blankListItem.Text = SelectColumnText;
            blankListItem.Value = string.Empty;
            this.IdentifierDropDownList.Items.Add(blankListItem);
            this.ColumnTitleDropDownList.Items.Add(blankListItem);
            this.ColumnStartTimeDropDownList.Items.Add(blankListItem);
            this.ColumnEndTimeDropDownList.Items.Add(blankListItem);
            this.ColumnAllDayEventDropDownList.Items.Add(blankListItem);
        }

        /// <summary>
        /// Each option's title attribute repeats its name, which the browser shows as a tooltip for
        /// long names. An empty list of fields leaves only the placeholder.
        /// </summary>
        private void BuildIdentifierList(List<string> fields)
        {
            this.IdentifierDropDownList.Items.Clear();
            ListItem blankListItem = new ListItem();
            blankListItem.Text = SelectColumnText;
            blankListItem.Value = string.Empty;
            this.IdentifierDropDownList.Items.Add(blankListItem);
            foreach (string fieldName in fields)
            {
                try
                {
                    blankListItem = new ListItem();
                    blankListItem.Text = fieldName;
                    blankListItem.Value = fieldName;
                    blankListItem.Attributes.Add("title", blankListItem.Text);
                    this.IdentifierDropDownList.Items.Add(blankListItem);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Filled with the string-typed columns collected in InitExternalContentType.
        /// </summary>
        private void BuildColumnTitleList(List<string> fields)
        {
            this.ColumnTitleDropDownList.Items.Clear();
            ListItem blankListItem = new ListItem();
            blankListItem.Text = SelectColumnText;
            blankListItem.Value = string.Empty;
            this.ColumnTitleDropDownList.Items.Add(blankListItem);
           
            foreach (string fieldName in fields)
            {
                try
                {
                    blankListItem = new ListItem();
                    blankListItem.Text = fieldName;
                    blankListItem.Value = fieldName;
                    blankListItem.Attributes.Add("title", blankListItem.Text);
                    this.ColumnTitleDropDownList.Items.Add(blankListItem);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Uses the same DateTime column list as the end-time drop-down.
        /// </summary>
        private void BuildColumnStartTimeList(List<string> fields)
        {
            this.ColumnStartTimeDropDownList.Items.Clear();
            ListItem blankListItem = new ListItem();
            blankListItem.Text = SelectColumnText;
            blankListItem.Value = string.Empty;
            this.ColumnStartTimeDropDownList.Items.Add(blankListItem);

            foreach (string fieldName in fields)
            {
                try
                {
                    blankListItem = new ListItem();
                    blankListItem.Text = fieldName;
                    blankListItem.Value = fieldName;
                    blankListItem.Attributes.Add("title", blankListItem.Text);
                    this.ColumnStartTimeDropDownList.Items.Add(blankListItem);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Offers the same DateTime columns as the start-time drop-down.
        /// </summary>
        private void BuildColumnEndTimeList(List<string> fields)
        {
            this.ColumnEndTimeDropDownList.Items.Clear();
            ListItem blankListItem = new ListItem();
            blankListItem.Text = SelectColumnText;
            blankListItem.Value = string.Empty;
            this.ColumnEndTimeDropDownList.Items.Add(blankListItem);

            foreach (string fieldName in fields)
            {
                try
                {
                    blankListItem = new ListItem();
                    blankListItem.Text = fieldName;
                    blankListItem.Value = fieldName;
                    blankListItem.Attributes.Add("title", blankListItem.Text);
                    this.ColumnEndTimeDropDownList.Items.Add(blankListItem);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Filled with the Boolean-typed columns collected in InitExternalContentType.
        /// </summary>
        private void BuildColumnAllDayEventList(List<string> fields)
        {
            this.ColumnAllDayEventDropDownList.Items.Clear();
            ListItem blankListItem = new ListItem();
            blankListItem.Text = SelectColumnText;
            blankListItem.Value = string.Empty;
            this.ColumnAllDayEventDropDownList.Items.Add(blankListItem);

            foreach (string fieldName in fields)
            {
                try
                {
                    blankListItem = new ListItem();
                    blankListItem.Text = fieldName;
                    blankListItem.Value = fieldName;
                    blankListItem.Attributes.Add("title", blankListItem.Text);
                    this.ColumnAllDayEventDropDownList.Items.Add(blankListItem);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Runs only when the accessor has a stored name and namespace, which a new accessor lacks.
        /// It puts the stored entity back into the picker and sorts its finder view columns by the
        /// same type rules as TestConnection, but into the member lists. The SPSite opened by ID is
        /// disposed when the using block ends.
        /// </summary>
        private void InitExternalContentType()
        {
            if (this.AccessorProfile != null)
            {
                string name = this.AccessorProfile.ExternalContentTypeName;
                string nameSpace = this.AccessorProfile.ExternalContentTypeNamespace;
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(nameSpace))
                {
                    using (SPSite tempSite = new SPSite(SPContext.Current.Site.ID))
                    {
                        using (new SPServiceContextScope(SPServiceContext.GetContext(tempSite)))
                        {
                            Microsoft.BusinessData.MetadataModel.IEntity entity = SPFarm.Local.Services.GetValue<Microsoft.SharePoint.BusinessData.SharedService.BdcService>(string.Empty).GetDatabaseBackedMetadataCatalog(SPServiceContext.Current).GetEntity(nameSpace, name);

                            // Takes the first instance of the entity's LOB system to pair with the
                            // entity as the picker value.
                            Microsoft.BusinessData.MetadataModel.ILobSystemInstance instance = entity.GetLobSystem().GetLobSystemInstances().ElementAt(0).Value;

                            this.ExternalContentTypePicker.PickedValue = new Microsoft.BusinessData.Infrastructure.Pair<Microsoft.BusinessData.MetadataModel.ILobSystemInstance, Microsoft.BusinessData.MetadataModel.IEntity>(instance, entity);
                            if (this.ExternalContentTypePicker.IsValid)
                            {
                                Microsoft.BusinessData.MetadataModel.Collections.IFieldCollection fields = entity.GetFinderView(DataAccess.ECTOperations.ECTOperations_ReadList).Fields;
                                foreach (Microsoft.BusinessData.MetadataModel.IField field in fields)
                                {
                                    string columnName = field.TypeDescriptor.Name;
                                    string fieldType = field.TypeDescriptor.TypeName;
                                    if (field.TypeDescriptor.ContainsIdentifier)
                                    {
                                        this.identifierFieldList.Add(columnName);
                                    }
                                    if (fieldType.Contains("System.String"))
                                    {
                                        this.titleFieldList.Add(columnName);
                                    }
                                    if (fieldType.Contains("System.DateTime"))
                                    {
                                        this.datetimeFieldList.Add(columnName);
                                    }
                                    if (fieldType.Contains("System.Boolean"))
                                    {
                                        this.allDayEventFieldList.Add(columnName);
                                    }

                                    // Every column is collected, whatever its type, as a choice
                                    // for the display field picker.
                                    this.externalFieldList.Add(columnName);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the picker first, then offers each column with its name as both key and display
        /// text.
        /// </summary>
        private void BuildFieldPicker()
        {
            this.FieldPicker.ItemPicker.Clear();
            foreach (string item in this.externalFieldList)
            {
                this.FieldPicker.ItemPicker.AddChoice(item, item, string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// Preselects the stored view fields. It runs after BuildFieldPicker has offered the
        /// choices on the same first request.
        /// </summary>
        private void BindFieldPicker()
        {
            if (this.AccessorProfile != null)
            {
                foreach (string item in this.AccessorProfile.ViewFields)
                {
                    this.FieldPicker.ItemPicker.AddInitialSelection(item, item);
                }
            }
        }

        /// <summary>
        /// Depends on AccessorProfile being set, which InitCalendarAccessorProfile ensures during
        /// Init unless it has redirected.
        /// </summary>
        private void InitPermissionControl()
        {
            this.PermissionSettingControl.AddPermission = this.AccessorProfile.AddPermission;
            this.PermissionSettingControl.EditPermission = this.AccessorProfile.EditPermission;
            this.PermissionSettingControl.DeletePermission = this.AccessorProfile.DeletePermission;
        }
        #endregion
    }
}
