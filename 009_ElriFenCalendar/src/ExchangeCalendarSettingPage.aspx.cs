/*
 * Hosts the SharePoint settings page that adds, edits or deletes one Exchange calendar source
 * inside a calendar profile. On the first request, Init picks the source named in the query string
 * or makes a new one, and Load fills the field picker, the permission control and the colour-rule
 * column list, then binds an existing source's values. Each full render puts both the calendar
 * profile and the edited source into view state, and postbacks and callbacks restore them from
 * there during Load. Test, Save and column changes run as client callbacks: RaiseCallbackEvent
 * dispatches on the argument and fills result, which GetCallbackResult returns as a
 * "flag=$=message" string. Delete and Cancel are ordinary postbacks that end on the main settings
 * page.
 */
using Microsoft.Exchange.WebServices.Data;
using ElriFen.SharePoint.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using ElriFen.Calendar.DataAccess;
using ElriFen.Calendar.Model;
using ElriFen.SharePoint;
using ElriFen.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ExchangeVersion = ElriFen.Calendar.Model.ExchangeVersion;
namespace ElriFen.Calendar
{
    public partial class ExchangeCalendarSettingPage : SettingPageBase, ICallbackEventHandler
    {
        #region fields

        /// <summary>
        /// File name of this page, for pages that build links or redirects to it.
        /// </summary>
        public static readonly string PageName = "ExchangeCalendarSettingPage.aspx";
        // Shown in the password box of a saved source instead of its password, which stays on the server.
        private static readonly string StoredPasswordMask = "********";
        /// <summary>
        /// Reply of the current callback, written by the handler that RaiseCallbackEvent picked.
        /// Its form is "{bool}=$={text}", and bool formats as True or False, so a duplicate account
        /// gives "False=$=ExistAccount". It stays empty when no handler matched the argument.
        /// </summary>
        private string result = string.Empty;
        /// <summary>
        /// Static, so one instance is shared by every request. The static constructor fills it
        /// once, mapping each EventColumn name to its display text as read at that moment. The
        /// field picker, colour rules and saved view fields all use its keys.
        /// </summary>
        private static Dictionary<string, string> ExchangeViewFields = new Dictionary<string, string>();
        /// <summary>
        /// Columns that colour rules may test, each with the kind of value control it needs:
        /// "Boolean" gets a yes/no list and "Text" gets a free-text box. Each key must also be a
        /// key of ExchangeViewFields, because InitColumnMappingList reads its display name from
        /// there.
        /// </summary>
        private Dictionary<string, string> colorableTypes = new Dictionary<string, string>()
        {
            { EventColumn.Subject.ToString(), "Text"},
            { EventColumn.Location.ToString(), "Text"},
            { EventColumn.AllDayEvent.ToString(), "Boolean"}
        };
        #endregion

        #region properties

        protected SiteNavigatorControl NavigatorControl;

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
        protected InputFormControl ExchangeVersionInputFormControl;
        protected DropDownList ExchangeVersionDropDownList;
        protected InputFormControl ServiceUrlInputFormControl;
        protected InputFormTextBox ServiceUrlTextBox;
        protected InputFormControl AuthenticationTypeInputFormControl;
        protected Label UserNameLabel;
        protected TextBox UserNameTextBox;
        protected Label PasswordLabel;
        protected TextBox PasswordTextBox;
        /// <summary>
        /// Starts a Test callback from client script. The script disables the button while the test
        /// runs.
        /// </summary>
        protected Button TestButton;
        protected Label TestInfoLabel;
        /// <summary>
        /// This label and ExistAccountErrorLabel are passed to client script in the callback
        /// context, so the reply can show errors in them.
        /// </summary>
        protected Label ExistServiceUrlLabel;
        protected Label ExistAccountErrorLabel;
        protected CheckBox UseOauthCheckBox;
        protected Label ConsentTips;
        protected HyperLink ConsentUrl;
        /// <summary>
        /// Read only when the version is Exchange Online and OAuth is checked.
        /// </summary>
        protected TextBox TenantIdTextBox;

        protected DropDownList CustomizeColorSettingSection_Column;
        protected DropDownList CustomizeColorSettingSection_Value;
        protected TextBox CustomizeColorSettingSection_Input;
        protected DateTimeControl CustomizeColorSettingSection_DateTime;
        /// <summary>
        /// Carries the colour rules as JSON between server and client. LoadColorScheme writes it
        /// and SaveColorScheme reads it back.
        /// </summary>
        protected HiddenField StyleRulesField;

        protected InputFormRequiredFieldValidator ServiceUrlRequiredFieldValidator;
        protected InputFormRegularExpressionValidator ServiceUrlRegularExpressionValidator;
        protected InputFormRequiredFieldValidator UserNameRequiredFieldValidator;
        protected InputFormRegularExpressionValidator UserNameRegularExpressionValidator;
        protected InputFormRequiredFieldValidator PasswordRequiredFieldValidator;
        protected Panel FieldPickerPanel;
        protected DisplayFieldPickerControl FieldPicker;
        /// <summary>
        /// Item 0 controls showing the location in the event bar and item 1 the organizer. Binding
        /// and saving rely on that order.
        /// </summary>
        protected CheckBoxList AdditionalInfoOptCheckBoxList;
        protected PermissionSettingControl PermissionSettingControl;

        /// <summary>
        /// The Exchange source being edited. On a first request for an existing source it is the
        /// same object as the one in CalendarProfile. After a postback it is restored from its own
        /// view-state entry.
        /// </summary>
        private ExchangeAccessorProfile AccessorProfile { get; set; }
        #endregion

        #region event handlers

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

        /// <summary>
        /// Removes the source whose ID matches the current one, then saves and redirects. Leaving
        /// the loop straight after Remove stops the enumeration from going on over a changed
        /// collection. If no ID matches, the profile is still saved unchanged.
        /// </summary>
        protected void DeleteButton_Click(object sender, EventArgs e)
        {
            foreach (CalendarAccessorProfileBase profile in this.CalendarProfile.AccessorProfiles)
            {
                if (profile.ID == base.CurrentCalendarAccessorId)
                {
                    this.CalendarProfile.AccessorProfiles.Remove(profile);
                    break;
                }
            }
            base.SaveProfile(this.CalendarProfile);
            base.Redirect(MainSettingPage.PageName);
        }

        protected void CancelButton_Click(object sender, EventArgs e)
        {
            base.Redirect(MainSettingPage.PageName);
        }

        /// <summary>
        /// Hands the client whatever the callback handler left in result.
        /// </summary>
        public string GetCallbackResult()
        {
            return this.result;
        }

        /// <summary>
        /// The argument comes from the client scripts built in RegisterCallbackScript: "Test",
        /// "Save" or "ColumnChanged". Callbacks run after OnLoad, so LoadProfileState has already
        /// restored the profiles these handlers use. An empty or unknown argument leaves result
        /// empty.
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
                    case "ColumnChanged":
                        ColumnChanged();
                        break;

                }
            }
        }
        #endregion

        #region private method

        /// <summary>
        /// Rebuilds the colour-rule value control for the column picked on the client, then returns
        /// that control's rendered HTML as the callback reply. The column is read straight from the
        /// posted form. For example, AllDayEvent is "Boolean", so the reply is a list holding Yes
        /// "1" and No "0". Subject gives the text box instead.
        /// </summary>
        private void ColumnChanged()
        {
            CustomizeColorSettingSection_Value.Items.Clear();
            string selectedField = Request.Form[CustomizeColorSettingSection_Column.UniqueID];
            // The value list was cleared just above, so the Yes and No items are not added twice.
            DecideColorSchemeValueControl(selectedField);

            Control valueControl = CustomizeColorSettingSection_Value.Visible ?
                             (Control)CustomizeColorSettingSection_Value : (Control)CustomizeColorSettingSection_Input;
            this.result = ProjectGlobal.RenderControl(valueControl);
        }

        #region test connection
        /// <summary>
        /// Checks the typed settings with one live request. It builds an ExchangeService for the
        /// chosen version and URL, sets credentials for that version, then calls ResolveName.
        /// Success yields True plus a localized message. A duplicate account or any exception
        /// yields False plus a reason.
        /// </summary>
        private void TestConnection()
        {
            ProjectGlobal.WriteTrace("Start Test Connection.");
            try
            {
                bool existSameProfile = false;
                string serviceUrl = ServiceUrlTextBox.Text.Trim();
                ProjectGlobal.WriteTrace("Service Url: " + serviceUrl);
                // ServicePointManager settings are static, so these two lines affect every later
                // outbound request in the process, not only this test.
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(ExchangeAccessor.CertificateValidationCallBack);
                // OR-ing keeps the protocols already enabled and adds TLS 1.2.
                ServicePointManager.SecurityProtocol = ServicePointManager.SecurityProtocol | SecurityProtocolType.Tls12;

                // The dropdown values are the enum's integer values written as text, and
                // Enum.Parse accepts numeric strings.
                ExchangeVersion exchangeVersion = (ExchangeVersion)Enum.Parse(typeof(ExchangeVersion), ExchangeVersionDropDownList.SelectedValue);
                ProjectGlobal.WriteTrace("Exchange version: " + exchangeVersion.ToString());
                ExchangeService service = new ExchangeService(ExchangeAccessor.GetExchangeVersion(exchangeVersion));
                ProjectGlobal.WriteTrace("Got service");
                service.Url = new Uri(serviceUrl);
                ProjectGlobal.WriteTrace("service.Url: " + service.Url);

                ProjectGlobal.WriteTrace("using other user");

                string userName = UserNameTextBox.Text.Trim();
                string password = PasswordTextBox.Text.Trim();
                // An existing source shows the mask instead of its password, so an unchanged box
                // posts the mask. The stored password is then used. For a new calendar the mask is
                // taken literally.
                if (!IsNewCalendar && password == StoredPasswordMask) password = this.AccessorProfile.Password;
                // Looks for another Exchange source with the same user name and service URL,
                // ignoring case. The current source is skipped by ID. On a match result is set to
                // ExistAccount, and the live request below is skipped.
                foreach (CalendarAccessorProfileBase profile in CalendarProfile.AccessorProfiles)
                {
                    if (profile.AccessorType == CalendarAccessorType.Exchange)
                    {
                        ExchangeAccessorProfile exchangeProfile = profile as ExchangeAccessorProfile;
                        if (profile.ID != this.CurrentCalendarAccessorId && exchangeProfile.UserName.ToLower() == userName.ToLower() && exchangeProfile.ServiceUrl.ToLower() == serviceUrl.ToLower())
                        {
                            existSameProfile = true;

                            this.result = string.Format("{0}=$={1}", false, "ExistAccount");
                            ProjectGlobal.WriteTrace("this.result: " + this.result);
                            break;
                        }
                    }
                }
                // Exchange Online uses the full typed user name, either as basic web credentials
                // or, with OAuth, to get a token for the tenant ID and the configured app ID.
                // Other versions split the name into domain and user for NetworkCredential.
                if (exchangeVersion == ExchangeVersion.ExchangeOnline)
                {
                    //oauth
                    if (!UseOauthCheckBox.Checked)
                    {
                        service.Credentials = new WebCredentials(userName, password);
                    }
                    else
                    {
                        string clientId = ProjectGlobal.AzureADAppId;
                        string tenantId = TenantIdTextBox.Text.Trim();
                        OauthToken token = OEWSTokenManager.Default.GetValidToken(tenantId, clientId, userName, password);
                        service.Credentials = new OAuthCredentials(token.Raw);
                        
                    }
                }
                else
                {
                    string domainName = this.GetDomainName(userName);
                    userName = this.GetTrueUserName(userName);
                    if (!string.IsNullOrEmpty(domainName))
                        service.Credentials = new NetworkCredential(userName, password, domainName);
                    else
                        service.Credentials = new NetworkCredential(userName, password);
                }

                if (!existSameProfile)
                {
                    ProjectGlobal.WriteTrace("Before Test");
                    // ResolveName sends a real request with these credentials. A bad URL, login or
                    // certificate throws here and is handled below, so reaching the next lines
                    // means the server answered.
                    service.ResolveName("Test");
                    ProjectGlobal.WriteTrace("After Test");
                    this.result = string.Format("{0}=$={1}", true, ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageErrorMessageTestSuccessResult));
                    ProjectGlobal.WriteTrace("final this.result: " + this.result);
                }
            }
            catch (Microsoft.Exchange.WebServices.Data.ServiceRequestException se)
            {
                this.result = string.Format("{0}=$={1}", false, se.Message);
                ProjectGlobal.WriteTrace("this.result: " + this.result);
                ProjectGlobal.WriteTrace(se);
                ProjectGlobal.WriteTrace(se, "ElriFen ServiceRequestException");
            }
            catch (WebException ex)
            {
                this.result = string.Format("{0}=$={1}", false, ex.Message);
                ProjectGlobal.WriteTrace("this.result: " + this.result);
                ProjectGlobal.WriteTrace(ex);
                ProjectGlobal.WriteTrace(ex, "ElriFen WebException");
            }
            catch (Exception ex)
            {
                this.result = string.Format("{0}=$={1}", false, ex.Message);
                ProjectGlobal.WriteTrace("this.result: " + this.result);
                ProjectGlobal.WriteTrace(ex);
                ProjectGlobal.WriteTrace(ex, "ElriFen Exception");
            }
        }
        #endregion

        #region save calendar profile
        /// <summary>
        /// Validates, then writes the form into AccessorProfile and saves the whole calendar
        /// profile. The first check is for another source of any type with the same title, ignoring
        /// case. The second is the same Exchange account test used by TestConnection. Only when
        /// both pass is anything changed. Success replies True with the main settings page URL.
        /// </summary>
        private void SaveCalendarProfile()
        {
            bool existSameProfile = false;
            string calendarName = CalendarNameTextBox.Text.Trim();

            foreach (CalendarAccessorProfileBase profile in CalendarProfile.AccessorProfiles)
            {
                if (profile.ID != this.CurrentCalendarAccessorId && profile.Title.ToLower() == calendarName.ToLower())
                {
                    existSameProfile = true;
                    break;
                }
            }
            if (existSameProfile)
            {
                // The resource text is a format string whose {0} receives the typed calendar name.
                this.result = string.Format("{0}=$={1}", false, string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageErrorMessageExistCalendarNameErrorFormat), calendarName));
            }
            else
            {
                bool existSameAccount = false;
                string serviceUrl = ServiceUrlTextBox.Text.Trim();
                string userName = UserNameTextBox.Text.Trim();
                string password = PasswordTextBox.Text.Trim();
                if (!IsNewCalendar && password == StoredPasswordMask) password = this.AccessorProfile.Password;

                foreach (CalendarAccessorProfileBase profile in CalendarProfile.AccessorProfiles)
                {
                    if (profile.AccessorType == CalendarAccessorType.Exchange)
                    {
                        ExchangeAccessorProfile exchangeProfile = profile as ExchangeAccessorProfile;
                        if (profile.ID != this.CurrentCalendarAccessorId && exchangeProfile.UserName.ToLower() == userName.ToLower() && exchangeProfile.ServiceUrl.ToLower() == serviceUrl.ToLower())
                        {
                            existSameAccount = true;

                            this.result = string.Format("{0}=$={1}", false, "ExistAccount");
                            break;
                        }
                    }
                }

                if (!existSameAccount)
                {
                    AccessorProfile.Title = CalendarNameTextBox.Text.Trim();
                    // A checked box posts "on". An unchecked one posts nothing, so Request.Form
                    // gives null and the flag becomes false.
                    AccessorProfile.Enabled = Request.Form[EnabledCheckBox.UniqueID] == "on" ? true : false;
                    AccessorProfile.Readonly = Request.Form[ReadOnlyCheckBox.UniqueID] == "on" ? true : false;
                    AccessorProfile.AccessorType = CalendarAccessorType.Exchange;
                    AccessorProfile.Color = this.ColorSettingControl.Color;
                    AccessorProfile.ByDefaultColor = this.ColorSettingControl.ByDefault;
                    // A custom colour also sets a border colour derived from it and a text colour.
                    // The default colour clears the text colour and leaves BorderColor as it was.
                    if (!AccessorProfile.ByDefaultColor)
                    {
                        AccessorProfile.BorderColor = GenerateBorderColor(AccessorProfile.Color);
                        AccessorProfile.TextColor = this.ColorSettingControl.ColorOfText;
                    }
                    else
                    {
                        AccessorProfile.TextColor = string.Empty;
                    }
                    // Must run before the copy to the stored profile below, which takes StyleRules
                    // from AccessorProfile.
                    this.SaveColorScheme();
                    AccessorProfile.Version = (ExchangeVersion)Enum.Parse(typeof(ExchangeVersion), ExchangeVersionDropDownList.SelectedValue);
                    AccessorProfile.ServiceUrl = serviceUrl;
                    AccessorProfile.UseDefaultCredentials = false;
                    AccessorProfile.DomainName = this.GetDomainName(userName);
                    userName = this.GetTrueUserName(userName);

                    AccessorProfile.UserName = userName;
                    AccessorProfile.Password = password;

                    // UseOauth and TenantId change only for Exchange Online. For other versions
                    // they keep whatever values AccessorProfile already had.
                    if (AccessorProfile.Version == ExchangeVersion.ExchangeOnline)
                    {
                        AccessorProfile.UseOauth = this.UseOauthCheckBox.Checked;
                        if (AccessorProfile.UseOauth)
                        {
                            AccessorProfile.TenantId = this.TenantIdTextBox.Text.Trim();
                        }
                    }
                    string webUrl = base.Web.Url;
                    // The web part URL is key-value encoded as a query value first, then the whole
                    // address is path encoded. The view and edit pages therefore receive the web
                    // part ID and URL intact.
                    AccessorProfile.ViewItemUrl = SPHttpUtility.UrlPathEncode(string.Format("{0}/_layouts/{1}/{2}?{3}={4}&{5}={6}", webUrl, ProjectGlobal.ProjectName, DispExchangeEventPage.PageName, ProjectGlobal.WebPartIdKey, base.WebPartId, ProjectGlobal.WebPartUrlKey, SPHttpUtility.UrlKeyValueEncode(base.WebPartUrl)), true);
                    AccessorProfile.EditItemUrl = SPHttpUtility.UrlPathEncode(string.Format("{0}/_layouts/{1}/{2}?{3}={4}&{5}={6}", webUrl, ProjectGlobal.ProjectName, EditExchangeEventPage.PageName, ProjectGlobal.WebPartIdKey, base.WebPartId, ProjectGlobal.WebPartUrlKey, SPHttpUtility.UrlKeyValueEncode(base.WebPartUrl)), true);
                    AccessorProfile.ViewFields = (FieldPicker.ItemPicker.SelectedIds) as List<string>;

                    // Exchange items have fixed properties, so the title, start, end and all-day
                    // columns are always the EventColumn names, not user choices.
                    AccessorProfile.TitleColumnName = EventColumn.Subject.ToString();
                    AccessorProfile.StartDateColumnName = EventColumn.Start.ToString();
                    AccessorProfile.EndDateColumnName = EventColumn.End.ToString();
                    AccessorProfile.IsAllDayColumnName = EventColumn.AllDayEvent.ToString();
                    AccessorProfile.Modified = DateTime.UtcNow;
                    AccessorProfile.ModifiedBy = base.Web.CurrentUser.Name;
                    AccessorProfile.ShowLocationInEventBar = AdditionalInfoOptCheckBoxList.Items[0].Selected;
                    AccessorProfile.ShowOrganizerInEventBar = AdditionalInfoOptCheckBoxList.Items[1].Selected;
                    AccessorProfile.AddPermission = this.PermissionSettingControl.AddPermission;
                    AccessorProfile.EditPermission = this.PermissionSettingControl.EditPermission;
                    AccessorProfile.DeletePermission = this.PermissionSettingControl.DeletePermission;

                    // AccessorProfile was restored from its own view-state entry, so for an
                    // existing source each setting is copied onto the matching entry in
                    // CalendarProfile, which is what gets saved. TenantId is copied only when
                    // OAuth is on.
                    if (!IsNewCalendar)
                    {

                        foreach (CalendarAccessorProfileBase acc in this.CalendarProfile.AccessorProfiles)
                        {
                            if (acc.ID == this.CurrentCalendarAccessorId)
                            {
                                ExchangeAccessorProfile exchangeProfile = acc as ExchangeAccessorProfile;
                                exchangeProfile.Title = this.AccessorProfile.Title;
                                exchangeProfile.Enabled = this.AccessorProfile.Enabled;
                                exchangeProfile.Readonly = this.AccessorProfile.Readonly;
                                exchangeProfile.AccessorType = this.AccessorProfile.AccessorType;
                                exchangeProfile.Color = this.AccessorProfile.Color;
                                exchangeProfile.ByDefaultColor = this.AccessorProfile.ByDefaultColor;
                                exchangeProfile.BorderColor = this.AccessorProfile.BorderColor;
                                exchangeProfile.TextColor = this.AccessorProfile.TextColor;

                                exchangeProfile.ServiceUrl = this.AccessorProfile.ServiceUrl;
                                exchangeProfile.UseDefaultCredentials = false;
                                exchangeProfile.UserName = this.AccessorProfile.UserName;
                                exchangeProfile.Password = this.AccessorProfile.Password;
                                exchangeProfile.DomainName = this.AccessorProfile.DomainName;
                                exchangeProfile.UseOauth = this.AccessorProfile.UseOauth;
                                if (exchangeProfile.UseOauth)
                                {
                                    exchangeProfile.TenantId = this.AccessorProfile.TenantId;
                                }
                                exchangeProfile.TitleColumnName = this.AccessorProfile.TitleColumnName;
                                exchangeProfile.StartDateColumnName = this.AccessorProfile.StartDateColumnName;
                                exchangeProfile.EndDateColumnName = this.AccessorProfile.EndDateColumnName;
                                exchangeProfile.IsAllDayColumnName = this.AccessorProfile.IsAllDayColumnName;
                                exchangeProfile.StartDateIsDateOnly = this.AccessorProfile.StartDateIsDateOnly;
                                exchangeProfile.EndDateIsDateOnly = this.AccessorProfile.EndDateIsDateOnly;
                                exchangeProfile.NewItemUrl = this.AccessorProfile.NewItemUrl;
                                exchangeProfile.ViewItemUrl = this.AccessorProfile.ViewItemUrl;
                                exchangeProfile.EditItemUrl = this.AccessorProfile.EditItemUrl;
                                exchangeProfile.ViewFields = this.AccessorProfile.ViewFields;
                                exchangeProfile.Version = this.AccessorProfile.Version;
                                exchangeProfile.Modified = this.AccessorProfile.Modified;
                                exchangeProfile.ModifiedBy = this.AccessorProfile.ModifiedBy;
                                exchangeProfile.ShowLocationInEventBar = AdditionalInfoOptCheckBoxList.Items[0].Selected;
                                exchangeProfile.ShowOrganizerInEventBar = AdditionalInfoOptCheckBoxList.Items[1].Selected;
                                exchangeProfile.AddPermission = this.AccessorProfile.AddPermission;
                                exchangeProfile.EditPermission = this.AccessorProfile.EditPermission;
                                exchangeProfile.DeletePermission = this.AccessorProfile.DeletePermission;
                                exchangeProfile.StyleRules = this.AccessorProfile.StyleRules;

                                break;
                            }
                        }
                    }
                    else
                    {
                        // A new source gets a fresh ID here, so the duplicate checks above treated
                        // it as distinct from every stored source.
                        AccessorProfile.ID = Guid.NewGuid();

                        CalendarProfile.AccessorProfiles.Add(AccessorProfile);
                    }
                    base.SaveProfile(CalendarProfile);
                    // Client script receives this URL in the True reply.
                    this.result = string.Format("{0}=$={1}", true, base.BuildRedirectPageUrl(MainSettingPage.PageName));
                }
            }

        }
        #endregion
        private string GetDomainName(string userName)
        {
            string domainName = string.Empty;
            if (userName.Contains("\\") || userName.Contains("@"))
            {
                //domain\user
                if (userName.Contains("\\"))
                {
                    domainName = userName.Split('\\')[0].Trim();
                }
                //user@domain
                if (userName.Contains("@"))
                {
                    domainName = userName.Split('@')[1].Trim();
                }
            }
            return domainName;
        }
        private string GetTrueUserName(string userName)
        {
            if (userName.Contains("\\") || userName.Contains("@"))
            {
                //domain\user
                if (userName.Contains("\\"))
                {
                    userName = userName.Split('\\')[1].Trim();
                }
                //user@domain
                if (userName.Contains("@"))
                {
                    userName = userName.Split('@')[0].Trim();
                }
            }
            return userName;
        }

        #region internal event handling methods
        /// <summary>
        /// Callbacks count as postbacks, so the source is resolved from the query string only on
        /// the first request. Later requests get it from view state in Load. The version list is
        /// rebuilt on page loads and postbacks but not during callbacks.
        /// </summary>
        private void InternalOnInit(EventArgs e)
        {
            if (!this.IsPostBack)
            {
                this.InitCalendarAccessorProfile();
            }
            if (!IsCallback)
            {
                this.BuildExchangeVersionList();
            }
        }

        /// <summary>
        /// On a first request, the picker choices must exist before BindFieldPicker marks the saved
        /// ones as selected, and the column list must exist before LoadColorScheme fills the rules.
        /// On a postback, state comes back from view state instead.
        /// </summary>
        private void InternalOnLoad(EventArgs e)
        {
            if (!this.IsPostBack)
            {
                this.BuildFieldPicker();
                this.InitPermissionControl();
                this.InitColumnMappingList();

                if (!IsNewCalendar)
                {
                    this.BindAccessorProfile();
                    this.BindFieldPicker();
                }
            }
            else
            {
                this.LoadProfileState();
            }
        }

        /// <summary>
        /// SaveProfileState here stores the objects as they stand after this request, so the next
        /// postback or callback can restore them in Load.
        /// </summary>
        private void InternalOnPreRender(EventArgs e)
        {
            this.BindUI();
            this.RegisterCss();
            this.RegisterJavaScript();
            this.RegisterCallbackScript();
            this.SaveProfileState();
            this.BuildPageNavigator();
            this.SetCommonProperties();
        }

        /// <summary>
        /// Shows the admin-consent address built from the configured app ID, which an administrator
        /// opens to allow OAuth access.
        /// </summary>
        private void BindUI()
        {
            string tips = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ConsentTips);
            string url = string.Format("https://login.microsoftonline.com/organizations/adminconsent?client_id={0}", ProjectGlobal.AzureADAppId);
            this.ConsentTips.Text = tips;
            this.ConsentUrl.Text = url;
            this.ConsentUrl.NavigateUrl = url;
        }

        private void RegisterCss()
        {
            CssRegistration.Register("themev4.css");
        }

        /// <summary>
        /// Each include or startup script is registered only if its key is not yet registered. The
        /// page's own scripts get a version suffix on their URL. The delete button asks for
        /// confirmation first, and the version list passes the default Exchange Online service
        /// address to the client handler.
        /// </summary>
        private void RegisterJavaScript()
        {
            Type type = this.GetType();
            string keyJquery = "jQueryScript";
            string fileUrlJquery = "/_layouts/15/ElriFen.Calendar/jquery-1.9.1.min.js";
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(this.Page.GetType(), keyJquery))
            {
                this.Page.ClientScript.RegisterClientScriptInclude(type, keyJquery, fileUrlJquery);
            }

            string keyJqueryJson = "jquery2Json";
            string fileUrlJqueryJson = "/_layouts/15/ElriFen.Calendar/jquery.json-2.4.js";
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(this.Page.GetType(), keyJqueryJson))
            {
                this.Page.ClientScript.RegisterClientScriptInclude(this.Page.GetType(), keyJqueryJson, fileUrlJqueryJson);
            }

            string keyScript = "CalendarSettingScript";
            string fileUrl = "/_layouts/15/ElriFen.Calendar/calendarsetting.js";
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(type, keyScript))
            {
                fileUrl = ProjectGlobal.AddVersionSuffix(fileUrl);
                this.Page.ClientScript.RegisterClientScriptInclude(type, keyScript, fileUrl);
            }

            string keyReadonlyScript = "ReadonlyClickScript";
            if (!this.Page.ClientScript.IsStartupScriptRegistered(type, keyReadonlyScript))
            {
                // Links the read-only checkbox to the permission control on the client, using both
                // controls' client IDs.
                this.Page.ClientScript.RegisterStartupScript(type, keyReadonlyScript, "SPB_BindPermissionSettingToReadonly('" + this.ReadOnlyCheckBox.ClientID + "', '" + this.PermissionSettingControl.ClientID + "');", true);
            }

            string deleteScript = string.Format("if(!confirm('{0}')){{return false;}};", ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ErrorMessageConfirmDeleteCalendar));
            this.BottomDeleteButton.OnClientClick = deleteScript;

            this.ExchangeVersionDropDownList.Attributes["onclick"] = string.Format("SPB_ExchangeTypeChanged('{0}', '{1}', '{2}');", this.ExchangeVersionDropDownList.ClientID, this.ServiceUrlTextBox.ClientID, "https://outlook.office365.com/ews/exchange.asmx");

            var keyCustomizeColorRule = "CustomizeColorRule";
            var urlCustomizeColorRule = "/_layouts/15/ElriFen.Calendar/customizecolorrule.js";
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(type, keyCustomizeColorRule))
            {
                urlCustomizeColorRule = ProjectGlobal.AddVersionSuffix(urlCustomizeColorRule);
                this.Page.ClientScript.RegisterClientScriptInclude(type, keyCustomizeColorRule, urlCustomizeColorRule);
            }

            var key = "SPB_Resources";
            if (!Page.ClientScript.IsStartupScriptRegistered(type, key))
            {
                // Gives client script the localized words for yes and no.
                Page.ClientScript.RegisterStartupScript(type, key, string.Format("SPB_Resources = {{yes: '{0}', no: '{1}'}};", ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Yes), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.No)), true);
            }
        }

        /// <summary>
        /// Defines two client functions named after this control's client ID. CallServer wraps the
        /// ASP.NET callback reference, and ReceiveServerData forwards each reply to the shared
        /// client handler. The buttons and the column list are then wired to call CallServer.
        /// </summary>
        private void RegisterCallbackScript()
        {
            string clientId = this.ClientID;
            ClientScriptManager cm = this.Page.ClientScript;

            string cbReference = cm.GetCallbackEventReference(this, "arg", clientId + "ReceiveServerData", "context");
            string cbScript = "function " + clientId + "CallServer(arg, context){" + cbReference + ";}";
            cm.RegisterClientScriptBlock(this.GetType(), clientId + "CallServer", cbScript, true);

            string receiveScript = "function " + clientId + "ReceiveServerData(arg, context){SPB_ExchangeCalendarSetting_ReceiveServerData(arg, context);}";
            cm.RegisterClientScriptBlock(this.GetType(), clientId + "ReceiveServerData", receiveScript, true);

            // A two-pass template. The first Format fills the element IDs and button text, and
            // turns "{{{{" into "{{" and "{{0}}" into "{0}". The second Format, with "Save",
            // "Test" or "ColumnChanged", fills in the action and leaves an object such as {action:
            // 'Save', nameErrorLabel: document.getElementById('…'), …}.
            string testButtonClientFunction = string.Format(@"{{{{action: '{{0}}',
                                                            nameErrorLabel: document.getElementById('{0}'),
                                                            testInfoTarget: document.getElementById('{1}'),
                                                            testButton: document.getElementById('{2}'),
                                                            testButtonText: '{3}',
                                                            existEXUrlErrorLabel: document.getElementById('{4}'),
                                                            existAccountErrorLabel: document.getElementById('{5}')}}}}", this.ExistNameErrorMessageLabel.ClientID,
                this.TestInfoLabel.ClientID, this.TestButton.ClientID, ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageDataSourceSettingTestButtonText),
                                                                 this.ExistServiceUrlLabel.ClientID, this.ExistAccountErrorLabel.ClientID);
            string validateJS = string.Format(@"{{serviceUrlTarget: document.getElementById('{0}'),
                                        userNameTarget: document.getElementById('{1}'),
                                        passwordTarget: document.getElementById('{2}'),
                                        testInfoTarget: document.getElementById('{3}')}}", this.ServiceUrlTextBox.ClientID,
                                                      this.UserNameTextBox.ClientID, this.PasswordTextBox.ClientID, this.TestInfoLabel.ClientID);

            // Runs the 'Submit' validators, the client field checks and the client test-result
            // check. Only if all pass does it send the Save callback. Clearing __theFormPostData
            // and calling WebForm_InitCallback again makes the callback carry the current field
            // values rather than those captured at page load. The script always ends with return
            // false, so no full postback happens.
            string clickScript = string.Format("if (Page_ClientValidate('Submit') && SPB_ExchangeCalendarSetting_Validate({0}) && SPB_ExchangeCalendarSetting_TestResultValidate({0})){{__theFormPostData = '';__theFormPostCollection = new Array();WebForm_InitCallback();{1}CallServer('{2}', {3});}} return false;", validateJS, clientId, "Save", string.Format(testButtonClientFunction, "Save"));
            this.BottomOKButton.OnClientClick = clickScript;

            // The disabled-attribute check stops a second Test while one is running. The button
            // shows the testing text until the reply arrives.
            clickScript = string.Format("if (SPB_ExchangeCalendarSetting_Validate({0}) && this.getAttribute('disabled') !== 'disabled'){{this.value='{4}'; this.setAttribute('disabled', 'disabled');__theFormPostData = '';__theFormPostCollection = new Array();WebForm_InitCallback();{1}CallServer('{2}', {3});}} return false;", validateJS, clientId, "Test", string.Format(testButtonClientFunction, "Test"), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageDataSourceSettingTestingInfoText));
            // Changing the colour-rule column sends a ColumnChanged callback, with the same
            // refresh of posted form data.
            this.CustomizeColorSettingSection_Column.Attributes["onchange"] = string.Format("__theFormPostData = '';__theFormPostCollection = new Array();WebForm_InitCallback();{0}CallServer('{1}', {2});", clientId, "ColumnChanged", string.Format(testButtonClientFunction, "ColumnChanged"));
            this.TestButton.OnClientClick = clickScript;
            // The button's text, which its reply puts back after a test.
            this.TestButton.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageDataSourceSettingTestButtonText);
        }

        /// <summary>
        /// Two crumbs: the main settings page with its web part ID and URL, then this page with no
        /// link.
        /// </summary>
        private void BuildPageNavigator()
        {
            this.NavigatorControl.AppendNavigatorItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.MainPageTitle),
              SPHttpUtility.UrlPathEncode(string.Format(SettingPageBase.PageUrlFormat, base.Web.Url,
                ProjectGlobal.ProjectName, MainSettingPage.PageName, ProjectGlobal.WebPartIdKey, base.WebPartId, ProjectGlobal.WebPartUrlKey, SPHttpUtility.UrlKeyValueEncode(base.WebPartUrl)), true));
            this.NavigatorControl.AppendNavigatorItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageTitle), string.Empty);
        }

        /// <summary>
        /// Runs last in PreRender, so its defaults for a new calendar replace earlier bindings:
        /// default colour, enabled, not read-only, and no Delete button.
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
            UserNameTextBox.Enabled = true;
            PasswordTextBox.Enabled = true;
            this.CalendarNameTextBox.Focus();
        }

        /// <summary>
        /// Matches the query-string ID against each source's ID in its default Guid text form. On a
        /// match, both AccessorProfile and CurrentCalendarAccessorId are set. An ID that matches no
        /// source sends the user back to the main settings page. With no ID, a new empty Exchange
        /// source is created.
        /// </summary>
        private void InitCalendarAccessorProfile()
        {
            string calendarAccessorId = Request.QueryString[ProjectGlobal.CalendarAccessorIdKey];
            if (!string.IsNullOrEmpty(calendarAccessorId))
            {
                foreach (CalendarAccessorProfileBase profile in this.CalendarProfile.AccessorProfiles)
                {
                    if (profile.ID.ToString() == calendarAccessorId)
                    {
                        this.AccessorProfile = profile as ExchangeAccessorProfile;
                        CurrentCalendarAccessorId = profile.ID;
                        break;
                    }
                }

                if (AccessorProfile == null)
                {
                    base.Redirect(MainSettingPage.PageName);
                }
            }
            else
            {
                if (AccessorProfile == null)
                {
                    AccessorProfile = new ExchangeAccessorProfile();
                }
            }
        }

        /// <summary>
        /// Restores the two objects saved by SaveProfileState and re-derives the current source ID
        /// from the restored source.
        /// </summary>
        private void LoadProfileState()
        {
            if (this.ViewState[CalendarProfileViewStateKey] != null)
            {
                this.CalendarProfile = this.ViewState[CalendarProfileViewStateKey] as CalendarProfile;
            }

            if (this.ViewState[CalendarAccessorViewStateKey] != null)
            {
                this.AccessorProfile = this.ViewState[CalendarAccessorViewStateKey] as ExchangeAccessorProfile;
                this.CurrentCalendarAccessorId = this.AccessorProfile.ID;
            }

        }

        private void SaveProfileState()
        {
            this.ViewState[CalendarProfileViewStateKey] = this.CalendarProfile;
            this.ViewState[CalendarAccessorViewStateKey] = this.AccessorProfile;

        }

        /// <summary>
        /// Fills the form from the stored source. The password box receives only the mask, through
        /// its value attribute. Combined with the mask checks in TestConnection and
        /// SaveCalendarProfile, an untouched box means the stored password is kept.
        /// </summary>
        private void BindAccessorProfile()
        {
            if (AccessorProfile != null)
            {
                CalendarNameTextBox.Text = this.AccessorProfile.Title;
                EnabledCheckBox.Checked = this.AccessorProfile.Enabled;
                ReadOnlyCheckBox.Checked = this.AccessorProfile.Readonly;
                this.ColorSettingControl.ByDefault = AccessorProfile.ByDefaultColor;

                this.LoadColorScheme();
                if (this.AccessorProfile.ShowLocationInEventBar)
                {
                    this.AdditionalInfoOptCheckBoxList.Items[0].Selected = true;
                }
                if (this.AccessorProfile.ShowOrganizerInEventBar)
                {
                    this.AdditionalInfoOptCheckBoxList.Items[1].Selected = true;
                }
                if (!AccessorProfile.ByDefaultColor)
                {
                    this.ColorSettingControl.Color = AccessorProfile.Color;
                    this.ColorSettingControl.ColorOfText = AccessorProfile.TextColor;
                }
                // Matches the integer text used as item values in BuildExchangeVersionList.
                ExchangeVersionDropDownList.SelectedValue = ((int)this.AccessorProfile.Version).ToString();
                this.ServiceUrlTextBox.Text = this.AccessorProfile.ServiceUrl;
                this.UserNameTextBox.Text = AccessorProfile.Version == ExchangeVersion.ExchangeOnline ? this.AccessorProfile.UserName + "@" + AccessorProfile.DomainName : (string.IsNullOrEmpty(AccessorProfile.DomainName) ? this.AccessorProfile.UserName : AccessorProfile.DomainName + "\\" + this.AccessorProfile.UserName);
                this.PasswordTextBox.Attributes["value"] = StoredPasswordMask;
                if (AccessorProfile.Version == ExchangeVersion.ExchangeOnline)
                {
                    this.UseOauthCheckBox.Checked = this.AccessorProfile.UseOauth;
                    this.TenantIdTextBox.Text = this.AccessorProfile.TenantId;
                }
            }
        }

        /// <summary>
        /// Each item's value is the enum's integer text and its text is the localized version name.
        /// The title attribute repeats that name for the browser tooltip.
        /// </summary>
        private void BuildExchangeVersionList()
        {
            this.ExchangeVersionDropDownList.Items.Clear();
            Dictionary<int, string> items = new Dictionary<int, string>()
            {
                {(int)ExchangeVersion.Exchange2007SP1,ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Exchange2007SP1)},
                {(int)ExchangeVersion.Exchange2010,ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Exchange2010)},
                {(int)ExchangeVersion.Exchange2010SP1,ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Exchange2010SP1)},
                {(int)ExchangeVersion.Exchange2010SP2,ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Exchange2010SP2)},
                {(int)ExchangeVersion.Exchange2013,ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Exchange2013)},
                {(int)ExchangeVersion.Exchange2016,ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Exchange2016)},
                {(int)ExchangeVersion.Exchange2019,ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Exchange2019)},
                {(int)ExchangeVersion.ExchangeOnline,ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ExchangeOnline)}
            };
            foreach (var key in items.Keys)
            {
                ListItem item = new ListItem();
                item.Text = items[key];
                item.Value = key.ToString();
                item.Attributes.Add("title", item.Text);
                ExchangeVersionDropDownList.Items.Add(item);
            }
        }

        /// <summary>
        /// Offers every key of ExchangeViewFields, with its display name, as a choice in the field
        /// picker.
        /// </summary>
        private void BuildFieldPicker()
        {
            this.FieldPicker.ItemPicker.Clear();
            foreach (string key in ExchangeViewFields.Keys)
            {
                this.FieldPicker.ItemPicker.AddChoice(key, ExchangeViewFields[key], string.Empty, string.Empty);
            }
        }

        private void InitPermissionControl()
        {
            this.PermissionSettingControl.AddPermission = AccessorProfile.AddPermission;
            this.PermissionSettingControl.EditPermission = AccessorProfile.EditPermission;
            this.PermissionSettingControl.DeletePermission = AccessorProfile.DeletePermission;
        }
        /// <summary>
        /// Marks each saved view field as selected. Every saved key must be in ExchangeViewFields,
        /// because the display name is read with the indexer.
        /// </summary>
        private void BindFieldPicker()
        {
            if (AccessorProfile != null)
            {
                foreach (string viewField in AccessorProfile.ViewFields)
                {
                    this.FieldPicker.ItemPicker.AddInitialSelection(viewField, ExchangeViewFields[viewField]);
                }
            }
        }

        /// <summary>
        /// Runs once, before the type is first used, and fills the shared map with ten event
        /// columns. The keys are EventColumn names and the values are localized display names.
        /// </summary>
        static ExchangeCalendarSettingPage()
        {
            ExchangeViewFields.Clear();
            ExchangeViewFields.Add(EventColumn.Subject.ToString(), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameTitle));
            ExchangeViewFields.Add(EventColumn.Start.ToString(), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameStartTime));
            ExchangeViewFields.Add(EventColumn.End.ToString(), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameEndTime));
            ExchangeViewFields.Add(EventColumn.Location.ToString(), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameLocation));
            ExchangeViewFields.Add(EventColumn.Description.ToString(), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameDescription));
            ExchangeViewFields.Add(EventColumn.AllDayEvent.ToString(), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameAllDayEvent));
            ExchangeViewFields.Add(EventColumn.Recurrence.ToString(), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameRecurrence));
            ExchangeViewFields.Add(EventColumn.RequiredAttendees.ToString(), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameRequiredAttendees));
            ExchangeViewFields.Add(EventColumn.OptionalAttendees.ToString(), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameOptionalAttendees));
            ExchangeViewFields.Add(EventColumn.Organizer.ToString(), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameOrganizer));
        }

        #endregion

        /// <summary>
        /// Lists the colour-rule columns by display name, then prepares the value control for
        /// whichever column is selected. Single needs exactly one key equal to the selected value;
        /// the dictionary keys are unique, so this holds whenever the list has items.
        /// </summary>
        private void InitColumnMappingList()
        {
            CustomizeColorSettingSection_Column.Items.Clear();

            foreach (string key in colorableTypes.Keys)
            {
                string displayName = ExchangeViewFields[key];
                CustomizeColorSettingSection_Column.Bind(displayName, key, colorableTypes[key]);
            }

            CustomizeColorSettingSection_Value.Items.Clear();

            if (CustomizeColorSettingSection_Column.Items.Count > 0)
            {
                var selectedField = colorableTypes.Keys.Single(f => f == CustomizeColorSettingSection_Column.SelectedValue);
                DecideColorSchemeValueControl(selectedField);
            }
        }

        /// <summary>
        /// Boolean columns get the list with Yes "1" and No "0". Any other type gets the text box,
        /// tagged with a bind-type attribute holding the column key for client script. Callers
        /// clear the list first, so the two items are not added twice.
        /// </summary>
        private void DecideColorSchemeValueControl(string selectedField)
        {
            if (string.Equals(colorableTypes[selectedField], "Boolean"))
            {
                CustomizeColorSettingSection_Value.Items.Add(new ListItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Yes), "1"));
                CustomizeColorSettingSection_Value.Items.Add(new ListItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.No), "0"));
                SwitchColorValueControlTo(CustomizeColorSettingSection_Value.ID);
            }
            else
            {
                SwitchColorValueControlTo(CustomizeColorSettingSection_Input.ID);

                CustomizeColorSettingSection_Input.Attributes["bind-type"] = selectedField;
            }
        }

        /// <summary>
        /// Empties the text box and the list selection, then leaves visible only the control whose
        /// ID matches.
        /// </summary>
        private void SwitchColorValueControlTo(string id)
        {
            CustomizeColorSettingSection_Input.Text = "";
            CustomizeColorSettingSection_Value.ClearSelection();
            CustomizeColorSettingSection_Input.Visible = id == CustomizeColorSettingSection_Input.ID;
            CustomizeColorSettingSection_Value.Visible = id == CustomizeColorSettingSection_Value.ID;
        }

        /// <summary>
        /// An empty hidden field leaves AccessorProfile.StyleRules unchanged. Otherwise the JSON is
        /// parsed, and each rule's condition value is converted from the user's regional format to
        /// the invariant form used for storage.
        /// </summary>
        private void SaveColorScheme()
        {
            if (!string.IsNullOrEmpty(StyleRulesField.Value))
            {
                AccessorProfile.StyleRules = CalendarUtility.Deserialise<List<CalendarItemStyleRule>>(StyleRulesField.Value);

                foreach (CalendarItemStyleRule rule in AccessorProfile.StyleRules)
                {
                    rule.Condition.ToInvariantValue(RegionalSettings);
                }
            }
        }

        /// <summary>
        /// Reverse of SaveColorScheme. It drops rules whose column is not a known view field, sets
        /// each rule's display name, converts condition values to the user's regional format, and
        /// writes the list back into the hidden field as JSON for the client.
        /// </summary>
        private void LoadColorScheme()
        {
            if (AccessorProfile.StyleRules != null)
            {
                this.AccessorProfile.StyleRules.RemoveAll(item => !ExchangeViewFields.Keys.Contains(item.Condition.Column));
                this.AccessorProfile.StyleRules.ForEach(item =>
                {
                    item.Condition.DisplayName = ExchangeViewFields[item.Condition.Column];
                    item.Condition.ToCulturedValue(this.RegionalSettings);
                });

                StyleRulesField.Value = JsonSerializer<List<CalendarItemStyleRule>>.Serialize(AccessorProfile.StyleRules);
            }
        }
        #endregion
    }
}
