/*
 * Provides the settings page that adds, edits or deletes one Google calendar source in the
 * calendar profile. On the first request it finds the accessor being edited from the query string,
 * or starts a new one, and fills the form. On later requests it restores both profiles from
 * ViewState. The Test and OK buttons do not post back; they send client callbacks that
 * RaiseCallbackEvent routes to TestConnection or SaveCalendarProfile. Each handler leaves a
 * delimited reply in result, which GetCallbackResult returns to the browser script. The Delete and
 * Cancel buttons post back normally and redirect to the main setting page.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.CalendarV3;
using Google.Apis.Services;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Newtonsoft.Json;
using ElriFen.Calendar.Model;
using ElriFen.SharePoint.Security;
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace ElriFen.Calendar
{
    /// <summary>
    /// Settings page for one Google calendar accessor; it implements ICallbackEventHandler so the
    /// Test and Save actions run as script callbacks without a full page reload.
    /// </summary>
    public class GoogleCalendarSettingPage : SettingPageBase, System.Web.UI.ICallbackEventHandler
    {
        /// <summary>
        /// File name used to build links and redirects to this page.
        /// </summary>
        public static readonly string PageName = "GoogleCalendarSettingPage.aspx";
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
        protected InputFormControl GoogleAccountInputFormControl;
        protected InputFormControl AvailableCalendarInputFormControl;
        protected HtmlGenericControl AvailableCalendarPanel;
        protected DropDownList AvailableCalendarDropDownList;
        protected Label AvailableCalendarErrorLabel;
        protected Label ServiceAccountLabel;
        protected TextBox ServiceAccountTextBox;
        protected Label UserAccountLabel;
        protected TextBox UserAccountTextBox;
        protected Button TestButton;
        protected Label TestInfoLabel;
        protected Label ExistAccountErrorLabel;
        protected InputFormRequiredFieldValidator UserNameRequiredFieldValidator;
        protected InputFormRegularExpressionValidator UserNameRegularExpressionValidator;
        protected InputFormRequiredFieldValidator PasswordRequiredFieldValidator;
        protected Panel FieldPickerPanel;
        protected DisplayFieldPickerControl FieldPicker;
        protected PermissionSettingControl PermissionSettingControl;
        /// <summary>
        /// Holds the uploaded key descriptor as a JSON-serialized P12Key; only its Name is used
        /// here, to find the key file in the web's root folder.
        /// </summary>
        protected HiddenField PrivateKeyFileHiddenField;
        protected string UploadFileButtonTitle;
        /// <summary>
        /// Maps each EventColumn name to its localized label; these are the choices offered in the
        /// field picker, and every stored view field must be one of these keys.
        /// </summary>
        private static Dictionary<string, string> GoogleViewFields = new Dictionary<string, string>();
        /// <summary>
        /// Reply text for the current callback, written by TestConnection or SaveCalendarProfile
        /// and read back by GetCallbackResult; it stays empty if no handler assigns it.
        /// </summary>
        private string result = string.Empty;

        /// <summary>
        /// Runs once per application domain, so the labels are resolved with whatever culture is
        /// current when the type is first used and are shared by all requests.
        /// </summary>
        static GoogleCalendarSettingPage()
        {
            GoogleViewFields.Clear();
            GoogleViewFields.Add(EventColumn.Subject.ToString(), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameTitle));
            GoogleViewFields.Add(EventColumn.Start.ToString(), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameStartTime));
            GoogleViewFields.Add(EventColumn.End.ToString(), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameEndTime));
            GoogleViewFields.Add(EventColumn.Location.ToString(), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameLocation));
            GoogleViewFields.Add(EventColumn.Description.ToString(), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameDescription));
            GoogleViewFields.Add(EventColumn.AllDayEvent.ToString(), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameAllDayEvent));
            GoogleViewFields.Add(EventColumn.Recurrence.ToString(), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameRecurrence));
        }

        /// <summary>
        /// Localized text for the delete action.
        /// </summary>
        public string DeleteTitle
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CommonActionsDelete);
            }
        }

        /// <summary>
        /// The Google accessor being edited, either found in CalendarProfile, newly created, or
        /// restored from ViewState on postbacks and callbacks.
        /// </summary>
        private GoogleAccessorProfile AccessorProfile { get; set; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            InternalOnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            InternalOnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            InternalOnPreRender(e);
        }

        #region Events

        /// <summary>
        /// Removes the accessor whose ID matches CurrentCalendarAccessorId, then saves and returns
        /// to the main page; the loop breaks right after Remove, so the collection is never
        /// enumerated after it changes. If no entry matches, the profile is saved unchanged.
        /// </summary>
        protected void DeleteButton_Click(object sender, EventArgs e)
        {
            foreach (CalendarAccessorProfileBase calendarAccessorProfile in CalendarProfile.AccessorProfiles)
            {
                if (calendarAccessorProfile.ID == CurrentCalendarAccessorId)
                {
                    CalendarProfile.AccessorProfiles.Remove(calendarAccessorProfile);
                    break;
                }
            }
            SaveProfile(CalendarProfile);
            this.Redirect(MainSettingPage.PageName);
        }

        protected void CancelButton_Click(object sender, EventArgs e)
        {
            this.Redirect(MainSettingPage.PageName);
        }

        /// <summary>
        /// Returns the reply that the preceding RaiseCallbackEvent left in result; ASP.NET calls it
        /// after RaiseCallbackEvent during the same callback.
        /// </summary>
        public string GetCallbackResult()
        {
            return result;
        }

        /// <summary>
        /// The argument is the action string that the button scripts pass to CallServer, either
        /// "Test" or "Save"; any other value, or an empty one, leaves result unchanged.
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
            if (!string.IsNullOrEmpty(eventArgument))
            {
                switch (eventArgument)
                {
                    case "Test":
                        TestConnection();
                        break;
                    case "Save":
                        SaveCalendarProfile();
                        break;
                    default:
                        break;
                }
            }
        }

        #endregion

        #region Mthods

        /// <summary>
        /// Builds the reply for the Test button as "flag=$=message=$=dropdown HTML". For example, a
        /// missing key gives "False=$=&lt;invalid key text&gt;=$=&lt;select with only the
        /// placeholder&gt;". The flag is bool.ToString, so it is "True" or "False". If the service
        /// account box is empty, nothing is assigned and the reply stays as it was.
        /// </summary>
        private void TestConnection()
        {
            try
            {
                // Resets the dropdown to its placeholder first, so a repeated test never appends
                // calendars to a list left by an earlier test.
                InitCalendarList();
                string serviceAccount = ServiceAccountTextBox.Text.Trim();
                string userAccount = UserAccountTextBox.Text.Trim();
                var privateKeyJson = PrivateKeyFileHiddenField.Value;
                if (!string.IsNullOrEmpty(serviceAccount))
                {
                    if (!string.IsNullOrEmpty(privateKeyJson))
                    {
                        // The hidden field carries the key as JSON; only its Name is used below,
                        // to open the uploaded file.
                        var p12key = JsonConvert.DeserializeObject<P12Key>(privateKeyJson);
                        // Reads the key file under system account privileges, so a user who cannot
                        // read the web's root folder can still test.
                        SecurityUtility.RunWithSystemAccountPrivileges(Web, delegate (SPWeb delegateWeb)
                        {
                            var file = delegateWeb.RootFolder.Files[p12key.Name];
                            byte[] keyBytes = file.OpenBinary();
                            // Loads the certificate under the process identity. MachineKeySet
                            // places the private key in the machine key store rather than the
                            // current user's profile.
                            SecurityUtility.RunWithProcessIdentity(delegate ()
                            {
                                var cert = new X509Certificate2(keyBytes, "notasecret", X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
                                // The service account signs the token and User is the account it
                                // acts for; the Calendar scope lets the list call read that user's
                                // calendars.
                                var initializer = new ServiceAccountCredential.Initializer(serviceAccount)
                                {
                                    User = userAccount,
                                    Scopes = new[] { CalendarService.Scope.Calendar }
                                };
                                var credential = new ServiceAccountCredential(initializer.FromCertificate(cert));
                                var service = new CalendarService(new BaseClientService.Initializer()
                                {
                                    ApplicationName = "Calendar Rollup",
                                    HttpClientInitializer = credential
                                });
                                // Each calendar visible to the acting user becomes an option whose
                                // text is its summary and whose value is its ID; that ID is what
                                // Save later reads from the posted form.
                                var calendarHitList = service.CalendarList.List().Execute().Items;
                                if (calendarHitList != null)
                                {
                                    foreach (var calendarEntry in calendarHitList)
                                    {
                                        var listItem = new ListItem();
                                        listItem.Text = calendarEntry.Summary;
                                        listItem.Value = calendarEntry.Id;
                                        AvailableCalendarDropDownList.Items.Add(listItem);
                                    }
                                }
                                else
                                {
                                    ProjectGlobal.WriteTrace("Test Connection Failed, Calendar feed is null.", Microsoft.SharePoint.Administration.TraceSeverity.High);
                                }
                                // Success reply: the dropdown is rendered to HTML and sent back,
                                // so the browser script can replace the list on the page.
                                result = string.Format("{0}=$={1}=$={2}", true, ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageErrorMessageTestSuccessResult),
                                    ProjectGlobal.RenderControl(AvailableCalendarDropDownList));
                            });
                        });
                    }
                    else
                    {
                        result = string.Format("{0}=$={1}=$={2}", false, ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageErrorMessageInvalidPrivateKey), ProjectGlobal.RenderControl(AvailableCalendarDropDownList));
                    }
                }
            }
            catch (System.Net.WebException ex)
            {
                // Network failures and all other errors produce the same reply shape, with the
                // exception message, so the client script can show the message in either case.
                result = string.Format("{0}=$={1}=$={2}", false, ex.Message, ProjectGlobal.RenderControl(AvailableCalendarDropDownList));
                ProjectGlobal.WriteTrace(ex);
            }
            catch (Exception ex)
            {
                result = string.Format("{0}=$={1}=$={2}", false, ex.Message, ProjectGlobal.RenderControl(AvailableCalendarDropDownList));
                ProjectGlobal.WriteTrace(ex);
            }
        }

        /// <summary>
        /// Validates and stores the form for the Save callback, replying "flag=$=text". On failure
        /// the text is either the formatted name-exists message or the token "ExistCalendar". On
        /// success the flag is True and the text is the URL of the main setting page, which the
        /// client navigates to.
        /// </summary>
        private void SaveCalendarProfile()
        {
            bool calendarNameExisted = false;
            string calendarName = CalendarNameTextBox.Text.Trim();
            // Names are compared case-insensitively and the accessor being edited is skipped, so
            // renaming "Team" to "team" is allowed while a new "TEAM" next to an existing "Team"
            // is rejected.
            foreach (CalendarAccessorProfileBase accessor in CalendarProfile.AccessorProfiles)
            {
                if (accessor.ID != this.CurrentCalendarAccessorId)
                {
                    if (accessor.Title.ToLower() == calendarName.ToLower())
                    {
                        calendarNameExisted = true;
                        break;
                    }
                }
            }
            if (calendarNameExisted)
            {
                result = string.Format("{0}=$={1}", false, string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageErrorMessageExistCalendarNameErrorFormat), calendarName));
                return;
            }
            // The selected calendar ID comes from the posted form, not from the control. The
            // dropdown items are replaced by script after a test, so the control's own view of
            // them does not match what the browser posted.
            string calendarId = Request.Form[this.AvailableCalendarDropDownList.UniqueID];
            bool existCalendar = false;
            // A Google calendar ID may back only one accessor; the check is case-insensitive and
            // skips the accessor being edited.
            foreach (CalendarAccessorProfileBase accessor in CalendarProfile.AccessorProfiles)
            {
                if ((accessor.AccessorType == CalendarAccessorType.Google) && (accessor.ID != CurrentCalendarAccessorId) && ((accessor as GoogleAccessorProfile).CalendarId.ToLower() == calendarId.ToLower()))
                {
                    existCalendar = true;
                    break;
                }
            }
            if (existCalendar)
            {
                result = string.Format("{0}=$={1}", false, "ExistCalendar");
                return;
            }
            AccessorProfile.Title = this.CalendarNameTextBox.Text.Trim();
            // A checked box posts the value "on" and an unchecked one posts nothing, so both flags
            // are read straight from the form.
            AccessorProfile.Enabled = Request.Form[this.EnabledCheckBox.UniqueID] == "on";
            AccessorProfile.Readonly = Request.Form[this.ReadOnlyCheckBox.UniqueID] == "on";
            AccessorProfile.AccessorType = CalendarAccessorType.Google;
            AccessorProfile.Color = this.ColorSettingControl.Color;
            AccessorProfile.ByDefaultColor = this.ColorSettingControl.ByDefault;
            // A border color is derived and a text color stored only for a custom color; with the
            // default color the text color is cleared, and any earlier border color is left as it
            // is.
            if (!AccessorProfile.ByDefaultColor)
            {
                AccessorProfile.BorderColor = this.GenerateBorderColor(AccessorProfile.Color);
                AccessorProfile.TextColor = this.ColorSettingControl.ColorOfText;
            }
            else
            {
                AccessorProfile.TextColor = string.Empty;
            }
            string siteUrl = Web.Url;
            // The view and edit links follow the pattern "{site}/_layouts/15/{project}/{page}?{web
            // part id key}={id}&{web part url key}={encoded web part url}". The web part URL is
            // encoded as a query value before the whole URL is path-encoded.
            AccessorProfile.ViewItemUrl = Microsoft.SharePoint.Utilities.SPHttpUtility.UrlPathEncode(string.Format("{0}/_layouts/15/{1}/{2}?{3}={4}&{5}={6}", siteUrl, ProjectGlobal.ProjectName, DispGoogleEventPage.PageName, ProjectGlobal.WebPartIdKey, WebPartId, ProjectGlobal.WebPartUrlKey, Microsoft.SharePoint.Utilities.SPHttpUtility.UrlKeyValueEncode(WebPartUrl)), true);
            AccessorProfile.EditItemUrl = Microsoft.SharePoint.Utilities.SPHttpUtility.UrlPathEncode(string.Format("{0}/_layouts/15/{1}/{2}?{3}={4}&{5}={6}", siteUrl, ProjectGlobal.ProjectName, EditGoogleEventPage.PageName, ProjectGlobal.WebPartIdKey, WebPartId, ProjectGlobal.WebPartUrlKey, Microsoft.SharePoint.Utilities.SPHttpUtility.UrlKeyValueEncode(WebPartUrl)), true);
            AccessorProfile.ServiceAccount = ServiceAccountTextBox.Text.Trim();
            AccessorProfile.UserAccount = UserAccountTextBox.Text.Trim();
            AccessorProfile.PrivateKey = String.IsNullOrEmpty(PrivateKeyFileHiddenField.Value) ? null : JsonConvert.DeserializeObject<ElriFen.Calendar.Model.P12Key>(PrivateKeyFileHiddenField.Value);
            AccessorProfile.CalendarId = calendarId;
            AccessorProfile.SiteId = SPContext.Current.Site.ID;
            AccessorProfile.WebId = SPContext.Current.Web.ID;
            // The as-cast yields null when SelectedIds is not a List<string>, and that null is
            // then stored.
            AccessorProfile.ViewFields = this.FieldPicker.ItemPicker.SelectedIds as List<string>;
            // The Google event columns have fixed names, so the title, start, end and all-day
            // mappings are always the same EventColumn names.
            AccessorProfile.TitleColumnName = EventColumn.Subject.ToString();
            AccessorProfile.StartDateColumnName = EventColumn.Start.ToString();
            AccessorProfile.EndDateColumnName = EventColumn.End.ToString();
            AccessorProfile.IsAllDayColumnName = EventColumn.AllDayEvent.ToString();
            AccessorProfile.AddPermission = PermissionSettingControl.AddPermission;
            AccessorProfile.EditPermission = PermissionSettingControl.EditPermission;
            AccessorProfile.DeletePermission = PermissionSettingControl.DeletePermission;
            AccessorProfile.Modified = DateTime.UtcNow;
            AccessorProfile.ModifiedBy = Web.CurrentUser.Name;
            if (!IsNewCalendar)
            {
                // For an existing calendar, every field is copied onto the matching entry in
                // CalendarProfile, so the list that SaveProfile writes holds the edits. Fields not
                // set above, such as NewItemUrl and the date-only flags, keep whatever
                // AccessorProfile already held.
                foreach (CalendarAccessorProfileBase accessorProfile in CalendarProfile.AccessorProfiles)
                {
                    if (accessorProfile.ID == CurrentCalendarAccessorId)
                    {
                        ((accessorProfile as GoogleAccessorProfile)).Title = AccessorProfile.Title;
                        (accessorProfile as GoogleAccessorProfile).Enabled = AccessorProfile.Enabled;
                        (accessorProfile as GoogleAccessorProfile).Readonly = AccessorProfile.Readonly;
                        (accessorProfile as GoogleAccessorProfile).AccessorType = AccessorProfile.AccessorType;
                        (accessorProfile as GoogleAccessorProfile).Color = AccessorProfile.Color;
                        (accessorProfile as GoogleAccessorProfile).ByDefaultColor = AccessorProfile.ByDefaultColor;
                        (accessorProfile as GoogleAccessorProfile).BorderColor = AccessorProfile.BorderColor;
                        (accessorProfile as GoogleAccessorProfile).TextColor = AccessorProfile.TextColor;
                        (accessorProfile as GoogleAccessorProfile).ServiceAccount = AccessorProfile.ServiceAccount;
                        (accessorProfile as GoogleAccessorProfile).UserAccount = AccessorProfile.UserAccount;
                        (accessorProfile as GoogleAccessorProfile).PrivateKey = AccessorProfile.PrivateKey;
                        (accessorProfile as GoogleAccessorProfile).CalendarId = AccessorProfile.CalendarId;
                        (accessorProfile as GoogleAccessorProfile).SiteId = AccessorProfile.SiteId;
                        (accessorProfile as GoogleAccessorProfile).WebId = AccessorProfile.WebId;
                        (accessorProfile as GoogleAccessorProfile).TitleColumnName = AccessorProfile.TitleColumnName;
                        (accessorProfile as GoogleAccessorProfile).StartDateColumnName = AccessorProfile.StartDateColumnName;
                        (accessorProfile as GoogleAccessorProfile).EndDateColumnName = AccessorProfile.EndDateColumnName;
                        (accessorProfile as GoogleAccessorProfile).IsAllDayColumnName = AccessorProfile.IsAllDayColumnName;
                        (accessorProfile as GoogleAccessorProfile).StartDateIsDateOnly = AccessorProfile.StartDateIsDateOnly;
                        (accessorProfile as GoogleAccessorProfile).EndDateIsDateOnly = AccessorProfile.EndDateIsDateOnly;
                        (accessorProfile as GoogleAccessorProfile).NewItemUrl = AccessorProfile.NewItemUrl;
                        (accessorProfile as GoogleAccessorProfile).ViewItemUrl = AccessorProfile.ViewItemUrl;
                        (accessorProfile as GoogleAccessorProfile).EditItemUrl = AccessorProfile.EditItemUrl;
                        (accessorProfile as GoogleAccessorProfile).ViewFields = AccessorProfile.ViewFields;
                        (accessorProfile as GoogleAccessorProfile).Modified = AccessorProfile.Modified;
                        (accessorProfile as GoogleAccessorProfile).ModifiedBy = AccessorProfile.ModifiedBy;
                        (accessorProfile as GoogleAccessorProfile).AddPermission = AccessorProfile.AddPermission;
                        (accessorProfile as GoogleAccessorProfile).EditPermission = AccessorProfile.EditPermission;
                        (accessorProfile as GoogleAccessorProfile).DeletePermission = AccessorProfile.DeletePermission;
                        break;
                    }
                }
            }
            else
            {
                // A new accessor gets its ID only here, at save time; until then
                // CurrentCalendarAccessorId holds whatever ID the new profile was created with.
                AccessorProfile.ID = Guid.NewGuid();
                CalendarProfile.AccessorProfiles.Add(AccessorProfile);
            }
            SaveProfile(CalendarProfile);
            result = string.Format("{0}=$={1}", true, BuildRedirectPageUrl(MainSettingPage.PageName));
        }

        /// <summary>
        /// Resolves the accessor only on the first request. On postbacks and callbacks
        /// AccessorProfile stays null until LoadProfileState restores it during Load.
        /// </summary>
        private void InternalOnInit(EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                InitCalendarAccessorProfile();
            }
        }

        /// <summary>
        /// The first request builds the picker and permission controls from AccessorProfile. An
        /// edit also fetches the live calendar list before binding, so the stored calendar ID can
        /// be selected among the fetched items. Later requests only restore state.
        /// </summary>
        private void InternalOnLoad(EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                BuildFieldPicker();
                InitPermissionControl();
                if (!IsNewCalendar)
                {
                    BuildCalendarList();
                    this.BindAccessorProfile();
                    this.BindFieldPicker();
                }
                else
                {
                    InitCalendarList();
                }
            }
            else
            {
                // Callbacks count as postbacks, so this restore runs before RaiseCallbackEvent and
                // gives the Test and Save handlers the profiles saved by the previous render.
                LoadProfileState();
            }
        }

        /// <summary>
        /// Runs on every request; SaveProfileState here writes the profiles into ViewState so the
        /// next postback or callback can restore them in Load.
        /// </summary>
        private void InternalOnPreRender(EventArgs e)
        {
            RegisterJavaScript();
            RegisterCallbackScript();
            SaveProfileState();
            BuildPageNavigator();
            SetCommonProperties();
        }

        private void RegisterJavaScript()
        {
            Type type = this.GetType();
            //Register the jquery file.
            string key = "jQueryScript";
            // Unlike the two scripts below, this include gets no version suffix.
            string url = "/_layouts/15/ElriFen.Calendar/jquery-1.9.1.min.js";
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(this.Page.GetType(), key))
            {
                this.Page.ClientScript.RegisterClientScriptInclude(type, key, url);
            }
            //Register the Ajax upload file.
            key = "AjaxUploadScript";
            url = "/_layouts/15/ElriFen.Calendar/ajaxupload.js";
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(type, key))
            {
                // The version suffix is added only when the include is registered, so each script
                // is registered once per page with a single URL.
                url = ProjectGlobal.AddVersionSuffix(url);
                this.Page.ClientScript.RegisterClientScriptInclude(type, key, url);
            }
            //Register calendar setting script file.
            key = "CalendarSettingScript";
            url = "/_layouts/15/ElriFen.Calendar/calendarsetting.js";
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(type, key))
            {
                url = ProjectGlobal.AddVersionSuffix(url);
                this.Page.ClientScript.RegisterClientScriptInclude(type, key, url);
            }
            //Register Readonly click script
            key = "ReadonlyClickScript";
            if (!this.Page.ClientScript.IsStartupScriptRegistered(type, key))
            {
                // Wires the read-only checkbox to the permission control on the client once the
                // page has started.
                Page.ClientScript.RegisterStartupScript(type, key, "SPB_BindPermissionSettingToReadonly('" + ReadOnlyCheckBox.ClientID + "', '" + this.PermissionSettingControl.ClientID + "');", true);
            }
            //Register onclientclick of delete button.
            string deleteConfirmClientScipt = string.Format("if(!confirm('{0}')){{return false;}};", ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ErrorMessageConfirmDeleteCalendar));
            // Returning false from the confirm handler cancels the postback, so DeleteButton_Click
            // runs only after the user confirms.
            this.BottomDeleteButton.OnClientClick = deleteConfirmClientScipt;
            // Doubled braces are literal braces in string.Format, so this yields a script object
            // literal that passes the dropdown, its error label, the not-selected message and the
            // account error label to the validator.
            string googleCalendarValidateEventParmsJSON = string.Format(@"{{calendarList: document.getElementById('{0}'),
                                        calendarErrorLabel: document.getElementById('{1}'),
                                        calendarErrorMsg: '{2}',
                                        existAccountErrorLabel: document.getElementById('{3}')}}", AvailableCalendarDropDownList.ClientID, AvailableCalendarErrorLabel.ClientID, ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageErrorMessageNonSelectGoogleCalendar), ExistAccountErrorLabel.ClientID);
            // The validator runs again whenever a different calendar is picked.
            AvailableCalendarDropDownList.Attributes["onchange"] = string.Format("SPB_GoogleCalendarSetting_Validate({0});", googleCalendarValidateEventParmsJSON);
        }

        /// <summary>
        /// Emits the "{ClientID}CallServer" function that starts a callback with the given
        /// argument, and the "{ClientID}ReceiveServerData" function that forwards the reply to the
        /// shared client handler. It then sets the OK and Test button scripts to call CallServer.
        /// </summary>
        private void RegisterCallbackScript()
        {
            string id = this.ClientID;

            System.Web.UI.ClientScriptManager cs = this.Page.ClientScript;
            // GetCallbackEventReference builds the script that sends "arg" to RaiseCallbackEvent
            // and passes the reply from GetCallbackResult to the ReceiveServerData function.
            string cbReference = cs.GetCallbackEventReference(this, "arg", id + "ReceiveServerData", "context");

            string callbackScript = "function " + id + "CallServer(arg, context){" + cbReference + ";}";
            cs.RegisterClientScriptBlock(this.GetType(), id + "CallServer", callbackScript, true);

            string receiverScript = "function " + id + "ReceiveServerData(arg, context){" + "SPB_GoogleCalendarSetting_ReceiveServerData(arg, context);" + "}";
            cs.RegisterClientScriptBlock(this.GetType(), id + "ReceiveServerData", receiverScript, true);

            // This is itself a format template for a later format call: four braces become two
            // here, which the later call turns into one, and "{{0}}" survives as "{0}" to receive
            // the action name. For example, string.Format(sendParmsJSON, "Save") gives "{action:
            // 'Save', ...}".
            string sendParmsJSON = string.Format(@"{{{{action: '{{0}}',
                                                            nameErrorLabel: document.getElementById('{0}'),
                                                            testInfoTarget: document.getElementById('{1}'),
                                                            testButton: document.getElementById('{2}'),
                                                            testButtonText: '{3}',
                                                            calendarPanel: document.getElementById('{4}'),
                                                            existAccountErrorLabel: document.getElementById('{5}')}}}}",
                                    ExistNameErrorMessageLabel.ClientID, TestInfoLabel.ClientID, TestButton.ClientID, ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageDataSourceSettingTestButtonText), AvailableCalendarPanel.ClientID, ExistAccountErrorLabel.ClientID);
            string getParmsJSON = string.Format(@"{{userNameTarget: document.getElementById('{0}'),
                                        passwordTarget: document.getElementById('{1}'),
                                        testInfoTarget: document.getElementById('{2}'),
                                        calendarList: document.getElementById('{3}'),
                                        calendarErrorLabel: document.getElementById('{4}'),
                                        calendarErrorMsg: '{5}',
                                        existAccountErrorLabel: document.getElementById('{6}')}}",
                                ServiceAccountTextBox.ClientID, UserAccountTextBox.ClientID, TestInfoLabel.ClientID, AvailableCalendarDropDownList.ClientID, AvailableCalendarErrorLabel.ClientID, ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageErrorMessageNonSelectGoogleCalendar), ExistAccountErrorLabel.ClientID);
            //OK button click script
            string okClientClick = string.Format("if (Page_ClientValidate('Submit') && Page_ClientValidate('Test') && SPB_GoogleCalendarSetting_Validate({0})){{__theFormPostData = '';__theFormPostCollection = new Array();WebForm_InitCallback();{1}CallServer('{2}', {3});}} return false;", getParmsJSON, id, "Save", string.Format(sendParmsJSON, "Save"));
            this.BottomOKButton.OnClientClick = okClientClick;

            //Register Test button click script
            okClientClick = string.Format("if (Page_ClientValidate('Test') && this.getAttribute('disabled') !== 'disabled'){{this.value='{4}'; this.setAttribute('disabled', 'disabled');__theFormPostData = '';__theFormPostCollection = new Array();WebForm_InitCallback();{1}CallServer('{2}', {3});}} return false;", getParmsJSON, id, "Test", string.Format(sendParmsJSON, "Test"), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageDataSourceSettingTestingInfoText));
            this.TestButton.OnClientClick = okClientClick;
            // The button's text, which its reply puts back after a test.
            this.TestButton.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageDataSourceSettingTestButtonText);
        }

        /// <summary>
        /// Builds the breadcrumb: a link back to the main setting page, carrying the web part ID
        /// and URL, followed by this page's title with no link.
        /// </summary>
        private void BuildPageNavigator()
        {
            NavigatorControl.AppendNavigatorItem(
                ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.MainPageTitle),
                Microsoft.SharePoint.Utilities.SPHttpUtility.UrlPathEncode(string.Format(PageUrlFormat, Web.Url, ProjectGlobal.ProjectName, MainSettingPage.PageName, ProjectGlobal.WebPartIdKey, WebPartId, ProjectGlobal.WebPartUrlKey, Microsoft.SharePoint.Utilities.SPHttpUtility.UrlKeyValueEncode(WebPartUrl)), true));
            NavigatorControl.AppendNavigatorItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageTitle), string.Empty);
        }

        /// <summary>
        /// For a new calendar the form starts with the default color, enabled, not read-only, and
        /// with no delete button. This runs in PreRender on every request, so these defaults are
        /// applied again on each render.
        /// </summary>
        private void SetCommonProperties()
        {
            if (this.IsNewCalendar)
            {
                this.ColorSettingControl.ByDefault = true;
                EnabledCheckBox.Checked = true;
                ReadOnlyCheckBox.Checked = false;
                BottomDeleteButton.Visible = false;
            }
            this.CalendarNameTextBox.Focus();
            UploadFileButtonTitle = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageDataSourceSettingGoogleUploadPrivateKeyTitle);
        }

        /// <summary>
        /// Takes the accessor ID from the query string and looks for it in CalendarProfile. An
        /// unknown ID redirects to the main page, and no ID at all starts a new Google accessor.
        /// </summary>
        private void InitCalendarAccessorProfile()
        {
            string calendarAccessorId = Request.QueryString[ProjectGlobal.CalendarAccessorIdKey];
            if (!string.IsNullOrEmpty(calendarAccessorId))
            {
                foreach (CalendarAccessorProfileBase calendarAccessor in CalendarProfile.AccessorProfiles)
                {
                    if (calendarAccessor.ID.ToString() == calendarAccessorId)
                    {
                        // The as-cast gives null if the matching entry is not a Google accessor,
                        // and that null then triggers the redirect below.
                        AccessorProfile = calendarAccessor as GoogleAccessorProfile;
                        CurrentCalendarAccessorId = calendarAccessor.ID;
                        break;
                    }
                }

                if (AccessorProfile == null)
                {
                    this.Redirect(MainSettingPage.PageName);
                }
            }
            else
            {
                if (AccessorProfile == null)
                {
                    AccessorProfile = new GoogleAccessorProfile();
                }
            }
        }

        /// <summary>
        /// Restores the profiles written by SaveProfileState during the previous render.
        /// CurrentCalendarAccessorId is taken from the restored accessor, so the edit and duplicate
        /// checks in Save use the same ID.
        /// </summary>
        private void LoadProfileState()
        {
            if (ViewState[CalendarProfileViewStateKey] != null)
            {
                CalendarProfile = ViewState[CalendarProfileViewStateKey] as CalendarProfile;
            }
            if (ViewState[CalendarAccessorViewStateKey] != null)
            {
                AccessorProfile = ViewState[CalendarAccessorViewStateKey] as GoogleAccessorProfile;
                CurrentCalendarAccessorId = AccessorProfile.ID;
            }
        }

        /// <summary>
        /// Both objects go into ViewState, so their types must be serializable.
        /// </summary>
        private void SaveProfileState()
        {
            ViewState[CalendarProfileViewStateKey] = CalendarProfile;
            ViewState[CalendarAccessorViewStateKey] = AccessorProfile;
        }

        /// <summary>
        /// Fills the form from the accessor on the first request; color values are loaded only when
        /// a custom color was stored.
        /// </summary>
        private void BindAccessorProfile()
        {
            if (AccessorProfile != null)
            {
                this.CalendarNameTextBox.Text = AccessorProfile.Title;
                this.EnabledCheckBox.Checked = AccessorProfile.Enabled;
                this.ReadOnlyCheckBox.Checked = AccessorProfile.Readonly;
                this.ColorSettingControl.ByDefault = AccessorProfile.ByDefaultColor;
                if (!AccessorProfile.ByDefaultColor)
                {
                    this.ColorSettingControl.Color = AccessorProfile.Color;
                    this.ColorSettingControl.ColorOfText = AccessorProfile.TextColor;
                }
                ServiceAccountTextBox.Text = AccessorProfile.ServiceAccount;
                UserAccountTextBox.Text = AccessorProfile.UserAccount;
                // The key JSON is put back only if the named file still exists in the root folder;
                // otherwise the field is left empty, which TestConnection reports as an invalid
                // key.
                PrivateKeyFileHiddenField.Value = DoesExistPrivateKey(AccessorProfile.PrivateKey) ? JsonConvert.SerializeObject(AccessorProfile.PrivateKey) : string.Empty;
                // This relies on BuildCalendarList having already filled the dropdown with the
                // fetched calendars.
                AvailableCalendarDropDownList.SelectedValue = AccessorProfile.CalendarId;
            }
        }

        /// <summary>
        /// Returns true only when a key is given and a file with its name exists in the web's root
        /// folder. A null key, or any exception while looking it up, gives false.
        /// </summary>
        private bool DoesExistPrivateKey(ElriFen.Calendar.Model.P12Key key)
        {
            bool result = false;
            try
            {
                if (key != null)
                {
                    SecurityUtility.RunWithSystemAccountPrivileges(Web, delegate (SPWeb delegateWeb)
                    {
                        var file = delegateWeb.RootFolder.Files[key.Name];
                        result = file.Exists;
                    });
                }
            }
            catch (Exception)
            {

            }
            return result;
        }

        /// <summary>
        /// Replaces the picker's choices with the fixed Google columns from GoogleViewFields.
        /// </summary>
        private void BuildFieldPicker()
        {
            this.FieldPicker.ItemPicker.Clear();
            foreach (string column in GoogleViewFields.Keys)
            {
                this.FieldPicker.ItemPicker.AddChoice(column, GoogleViewFields[column], string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// Copies the accessor's add, edit and delete permissions into the control; AccessorProfile
        /// must already be set, which InternalOnInit ensures on the first request.
        /// </summary>
        private void InitPermissionControl()
        {
            PermissionSettingControl.AddPermission = AccessorProfile.AddPermission;
            PermissionSettingControl.EditPermission = AccessorProfile.EditPermission;
            PermissionSettingControl.DeletePermission = AccessorProfile.DeletePermission;
        }

        /// <summary>
        /// Preselects the stored view fields. Each one is looked up in GoogleViewFields, so a name
        /// that is not a key throws KeyNotFoundException.
        /// </summary>
        private void BindFieldPicker()
        {
            if (AccessorProfile != null)
            {
                foreach (string column in AccessorProfile.ViewFields)
                {
                    this.FieldPicker.ItemPicker.AddInitialSelection(column, GoogleViewFields[column]);
                }
            }
        }

        /// <summary>
        /// Leaves only the placeholder option, whose empty value the client validator treats as no
        /// calendar chosen.
        /// </summary>
        private void InitCalendarList()
        {
            AvailableCalendarDropDownList.Items.Clear();
            ListItem item = new ListItem();
            item.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageDataSourceSettingGoogleSelectACalendar);
            item.Value = string.Empty;
            AvailableCalendarDropDownList.Items.Add(item);
        }

        /// <summary>
        /// Fills the dropdown for an existing accessor, using its stored key file, service account
        /// and user with the same credential steps as TestConnection. Any failure is traced and
        /// leaves only the placeholder option.
        /// </summary>
        private void BuildCalendarList()
        {
            AvailableCalendarDropDownList.Items.Clear();
            ListItem item = new ListItem();
            item.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageDataSourceSettingGoogleSelectACalendar);
            item.Value = string.Empty;
            AvailableCalendarDropDownList.Items.Add(item);
            if (AccessorProfile != null)
            {
                try
                {
                    SecurityUtility.RunWithSystemAccountPrivileges(Web, delegate (SPWeb delegateWeb)
                    {
                        // Reads the key file named in the stored profile from the web's root
                        // folder under system account privileges.
                        var file = delegateWeb.RootFolder.Files[AccessorProfile.PrivateKey.Name];
                        byte[] keyBytes = file.OpenBinary();
                        SecurityUtility.RunWithProcessIdentity(delegate ()
                        {
                            var cert = new X509Certificate2(keyBytes, "notasecret", X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
                            var initializer = new ServiceAccountCredential.Initializer(AccessorProfile.ServiceAccount)
                            {
                                User = AccessorProfile.UserAccount,
                                Scopes = new[] { CalendarService.Scope.Calendar }
                            };
                            var credential = new ServiceAccountCredential(initializer.FromCertificate(cert));
                            var service = new CalendarService(new BaseClientService.Initializer()
                            {
                                ApplicationName = "Calendar Rollup",
                                HttpClientInitializer = credential
                            });
                            // Each calendar the acting user can see is added after the
                            // placeholder, with its summary as the text and its ID as the value.
                            var calendarHitList = service.CalendarList.List().Execute().Items;
                            if (calendarHitList != null)
                            {
                                foreach (var calendarEntry in calendarHitList)
                                {
                                    item = new ListItem();
                                    item.Text = calendarEntry.Summary;
                                    item.Value = calendarEntry.Id;
                                    AvailableCalendarDropDownList.Items.Add(item);
                                }
                            }
                        });
                    });
                }
                catch (Exception ex)
                {
                    ProjectGlobal.WriteTrace(ex);
                }
            }
        }
        #endregion
    }
}
