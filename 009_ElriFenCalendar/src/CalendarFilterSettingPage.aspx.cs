/*
 * Serves the filter settings page of a calendar web part: it emits the client configuration the
 * filter script works from and answers that script's validation callbacks. During PreRender it
 * labels the display checkbox and registers jQuery, a JSON plugin, the versioned filter script and
 * a DataValidate function wired to an ASP.NET client callback. Render then appends one script
 * block that defines FilterContext and spServerColumns, the filterable columns as JSON with choice
 * and taxonomy options merged in from the source lists. A callback's JSON goes to
 * RaiseCallbackEvent, is routed by data type to a validator, and the serialized verdict waits in
 * ValidateResult until GetCallbackResult returns it.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using System.Collections.Generic;
using ElriFen.Calendar.Model;
using System.Web;
using System.Globalization;
using Microsoft.SharePoint.Taxonomy;

namespace ElriFen.Calendar
{
    /// <summary>
    /// Implementing ICallbackEventHandler means ASP.NET calls RaiseCallbackEvent and then
    /// GetCallbackResult on the same page instance for each client callback; the ValidateResult
    /// field carries the answer between the two calls.
    /// </summary>
    public class CalendarFilterSettingPage : PageBase, ICallbackEventHandler
    {
        /// <summary>
        /// Server controls bound from the page markup; their ClientID values are written into
        /// FilterContext so the client script can find the rendered elements.
        /// </summary>
        protected DropDownList ColumnToSelect;
        protected DropDownList ColumnOperator;
        protected CheckBox ChkDisplayInCalendar;

        /// <summary>
        /// Localized text looked up by key on every read; FilterResources also passes it,
        /// JavaScript-encoded, as the DefaultInput entry.
        /// </summary>
        public string DefaultInput
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_DefaultInput");
            }
        }

        /// <summary>
        /// Each Resource* property returns one localized string by key on every read;
        /// ResourceDisplayInCalendar also becomes the checkbox label in ApplySettings, and the
        /// AND/OR keys are read again directly in FilterResources.
        /// </summary>
        public string ResourceAddFilter
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_AddFilter");
            }
        }

        public string ResourceSelectColumn
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_SelectColumn");
            }
        }

        public string ResourceCondition
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_Condition");
            }
        }

        public string ResourceCurrentFilter
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_CurrentFilter");
            }
        }

        public string ResourceAddCondition
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_AddCondition");
            }
        }

        public string ResourceDisplayInCalendar
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_DisplayInCalendar");
            }
        }

        public string ResourceApply
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText("Common_Actions_Apply");
            }
        }

        public string ResourceCancel
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText("Common_Actions_Cancel");
            }
        }

        public string ResourceFilterLogic
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_FilterLogic");
            }
        }

        public string ResourceFilterLogicAND
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_FilterLogicAND");
            }
        }

        public string ResourceFilterLogicOR
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_FilterLogicOR");
            }
        }

        /// <summary>
        /// Label setup and script registration happen in PreRender because client script includes
        /// and blocks must be registered before rendering starts to be emitted with the page.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            ApplySettings();
            RegisterJs();
        }

        private void ApplySettings()
        {
            this.ChkDisplayInCalendar.Text = this.ResourceDisplayInCalendar;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            // Written after the base output, so both global variables are defined at the end of
            // the page; reading MappingInfo here is what opens the source lists, once per render.
            writer.Write(string.Format("<script type=\"text/javascript\">{0} {1}</script>", this.FilterContext, this.MappingInfo));
        }

        private void RegisterJs()
        {
            // Each include is keyed by this page type plus a name, and the IsRegistered checks
            // keep a repeated call from adding the same tag twice.
            Type cstype = this.GetType();
            string key = "jQueryScript";
            String jQueryUrl = "/_layouts/15/ElriFen.Calendar/jquery-1.9.1.min.js";
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(cstype, key))
            {
                Page.ClientScript.RegisterClientScriptInclude(cstype, key, jQueryUrl);
            }

            key = "jquery2Json";
            String jquery2jsonurl = "/_layouts/15/ElriFen.Calendar/jquery.json-2.4.js";
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(cstype, key))
            {
                Page.ClientScript.RegisterClientScriptInclude(cstype, key, jquery2jsonurl);
            }

            key = "calendarFilter";
            // The product version query string gives each version its own URL, so a browser cache
            // holding the script from another version is not reused.
            String Url = "/_layouts/15/ElriFen.Calendar/calendar-filter.js?v=" + ProjectGlobal.ProductVersion;
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(cstype, key))
            {
                Page.ClientScript.RegisterClientScriptInclude(cstype, key, Url);
            }

            //用于向服务端进行数据有效性验证的callback内容
            key = "validateCallback";
            // GetCallbackEventReference builds the client call that posts arg to this page and
            // hands the server's answer, together with context, to SPBFilter.Validate; wrapping it
            // in DataValidate gives the client script a fixed function name to call.
            string data = Page.ClientScript.GetCallbackEventReference(this, "arg", "SPBFilter.Validate", "context");
            if (!Page.ClientScript.IsClientScriptBlockRegistered(cstype, key))
            {
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), key, string.Format("function DataValidate(arg,context){{{0};}}", data), true);
            }
        }

        /// <summary>
        /// Builds the JavaScript assignment of spServerColumns: three fixed calendar columns first,
        /// then the profile's view fields, with option lists attached to choice and taxonomy
        /// columns found among them.
        /// </summary>
        private string MappingInfo
        {
            get
            {
                CalendarProfile profile = this.LoadCalendarProfile();
                var columns = new List<FieldInfo>()
                {
                    new FieldInfo()
                    {
                        // The fixed entries share one internal-name suffix and one group name;
                        // Title is typed Text and both time columns DateTime.
                        DisplayName = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageDataSourceSettingColumnMappingColumnTitle),
                        InternalName = "Title_AEC58C75-7899-4BE7-A8CC-567EA55B86F6",
                        TypeAsString = "Text",
                        GroupName = ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_CalendarColGroupName")
                    },
                    new FieldInfo()
                    {
                        DisplayName = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageDataSourceSettingColumnMappingColumnStartTime),
                        InternalName = "StartTime_AEC58C75-7899-4BE7-A8CC-567EA55B86F6",
                        TypeAsString = "DateTime",
                        GroupName = ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_CalendarColGroupName")
                    },
                    new FieldInfo()
                    {
                        DisplayName = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageDataSourceSettingColumnMappingColumnEndTime),
                        InternalName = "EndTime_AEC58C75-7899-4BE7-A8CC-567EA55B86F6",
                        TypeAsString = "DateTime",
                        GroupName = ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_CalendarColGroupName")
                    }
                };

                // With no profile, or a profile without view fields, the JSON holds only the three
                // fixed columns and no source list is opened.
                if (profile != null && profile.ViewFieldsWithTypeInfo != null && profile.ViewFieldsWithTypeInfo.Count > 0)
                {
                    List<FieldInfo> untitledFields = profile.ViewFieldsWithTypeInfo;
                    // The profile's FieldInfo objects are added to the list itself, so options
                    // attached below to an entry found in columns end up on these objects.
                    columns.AddRange(untitledFields);

                    foreach (CalendarAccessorProfileBase accessorProfile in profile.AccessorProfiles)
                    {
                        // Only enabled SharePoint list accessors are read; any other accessor type
                        // contributes no options.
                        if (accessorProfile is SPListAccessorProfile && accessorProfile.Enabled)
                        {
                            SPListAccessorProfile listAccessorProfile = accessorProfile as SPListAccessorProfile;
                            //这里要获取具体的列，包括计算列：lookup
                            using (SPWeb web = this.Site.OpenWeb(listAccessorProfile.WebId))
                            {
                                SPList list = web.Lists.GetList(listAccessorProfile.ListId, true);
                                foreach (FieldInfo info in listAccessorProfile.ViewFieldsWithTypeInfo)
                                {
                                    // The stored field info only names the column; the live
                                    // SPField supplies its current type and its choices.
                                    SPField field = list.Fields.GetFieldByInternalName(info.InternalName);
                                    if (field.TypeAsString.Equals("Choice") || field.TypeAsString.Equals("MultiChoice"))
                                    {
                                        // The target column is matched by display name and type,
                                        // ignoring case, not by internal name, so columns of one
                                        // name and type from several lists share a single entry
                                        // and their options merge.
                                        FieldInfo column = columns.Find(p => string.Equals(p.DisplayName, info.DisplayName, StringComparison.InvariantCultureIgnoreCase)
                                               && string.Equals(p.TypeAsString, info.TypeAsString, StringComparison.InvariantCultureIgnoreCase));
                                        if (column != null)
                                        {
                                            // The cast covers both Choice and MultiChoice fields,
                                            // since SPFieldChoice derives from SPFieldMultiChoice.
                                            GetChoiceOptions((field as SPFieldMultiChoice), column.Options);
                                        }
                                    }
                                    else if (TaxonomyFieldHelper.EnsureTaxonomyField(field))
                                    {
                                        FieldInfo column = columns.Find(p => string.Equals(p.DisplayName, info.DisplayName, StringComparison.InvariantCultureIgnoreCase)
                                                && string.Equals(p.TypeAsString, info.TypeAsString, StringComparison.InvariantCultureIgnoreCase));
                                        if (column != null)
                                        {
                                            // Taxonomy options come from TaxonomyFieldHelper and
                                            // are appended as returned; a null result adds
                                            // nothing.
                                            TaxonomyFieldHelper helper = new TaxonomyFieldHelper(field);
                                            List<FieldOption> optitons = helper.GetFieldOptions();
                                            if (optitons != null)
                                            {
                                                column.Options.AddRange(optitons);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Serialized as IList<FieldInfo>, giving a JSON array, so with no profile fields
                // the script reads var spServerColumns=[title, start, end entries];.
                return string.Format("var spServerColumns={0};", JsonSerializer<IList<FieldInfo>>.Serialize(columns));
            }
        }

        /// <summary>
        /// Adds one option per choice of the field unless an option with the same Value already
        /// exists, compared case-sensitively; e.g. choices Red and Blue with Red already present
        /// add only Blue. DisplayName is HTML-encoded while Name and Value keep the raw text, so
        /// A&amp;B shows as A&amp;amp;B but matches as A&amp;B. A null field or list adds nothing.
        /// </summary>
        private void GetChoiceOptions(SPFieldMultiChoice field, List<FieldOption> options)
        {
            if (field != null && options != null)
            {
                foreach (string value in field.Choices)
                {
                    if (!options.Exists(p => string.Equals(p.Value, value)))
                    {
                        options.Add(new FieldOption() { DisplayName = HttpUtility.HtmlEncode(value), Name = value, Value = value });
                    }
                }
            }
        }


        /// <summary>
        /// Builds the FilterContext object literal for the client script: control ids, the fixed
        /// container ids inputControls and columnParam, an empty Conditions map, the filter cookie
        /// id derived from WebPartId, the localized texts and the current site URL.
        /// </summary>
        public string FilterContext
        {
            get
            {
                #region
                // Doubled braces are literal braces in string.Format, so Resource:{{{12}}} yields
                // Resource:{...} around the already encoded FilterResources text.
                return string.Format(@"var FilterContext = {{
                        ColumnSelector:'{0}',
                        OperationSelector:'{1}',
                        ConditionShow:'{2}',//显示已存在的Filter区域
                        InputContainer:'{3}',//存储用到的控件
                        ConditionBuilder:'{4}',//填写Condition值的区域
                        Conditions: {{}},//已存在条件
                        DateTimeCtrl: ['{5}','{6}'],//日期控件Id集合
                        TextCtrl: ['{7}','{8}'],//文本控件Id集合
                        AddCtrl:'btnAdd',//添加Button
                        DisplayInCalendar:'{9}',//是否在Calendar中显示Filter
                        WebPartId:'{10}',
                        DisplayInCalendarCtrl:'{11}',
                        Resource:{{{12}}},
                        FilterLogicAnd:'{13}',
                        FilterLogicOr:'{14}',
                        webURL:'{15}'
                    }};",
                 this.ColumnToSelect.ClientID,
                 this.ColumnOperator.ClientID,
                 "",
                 "inputControls",
                 "columnParam",
                 "",//DateStart
                 "",//DateEnd
                 "",//TextStart
                 "",//TextEnd
                 this.ChkDisplayInCalendar.ClientID,
                 CalendarUtility.GetFilterCookieID(this.WebPartId),
                 this.ChkDisplayInCalendar.ClientID,
                 this.FilterResources,
                 "",
                 "",
                 Microsoft.SharePoint.SPContext.Current.Web.Url
                 );
                #endregion
            }
        }

        #region 数据有效性验证的Callback


        /// <summary>
        /// Routes by the lower-cased Type, so Integer and integer match alike: the four numeric
        /// types go to NumberVal, datetime to DateTimeVal, and any other type to CommonVal, which
        /// only checks for empty input. An empty argument leaves ValidateResult untouched, so
        /// GetCallbackResult returns null on a fresh page instance.
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
            if (!string.IsNullOrEmpty(eventArgument))
            {
                ClientTypeData clientData = JsonSerializer<ClientTypeData>.Deserialize(eventArgument);
                switch (clientData.Type.ToLower())
                {
                    case "number":
                    case "decimal":
                    case "integer":
                    case "currency":
                        ValidateResult = JsonSerializer<ServerValidateInfo>.Serialize(NumberVal(clientData));
                        break;
                    case "datetime":
                        ValidateResult = JsonSerializer<ServerValidateInfo>.Serialize(DateTimeVal(clientData));
                        break;
                    default:
                        ValidateResult = JsonSerializer<ServerValidateInfo>.Serialize(CommonVal(clientData));
                        break;
                }
            }
        }

        /// <summary>
        /// Payload posted by the client: Values must hold two entries when IsRange is true and at
        /// least one otherwise, since the validators index them directly.
        /// </summary>
        public class ClientTypeData
        {
            public bool IsRange;
            public string Type;
            public string[] Values;
        }

        /// <summary>
        /// Reply sent back to the client: Msg always has two slots, slot 0 for the single or start
        /// value and slot 1 for the end value, and a slot stays null when its value passed.
        /// </summary>
        public class ServerValidateInfo
        {
            public bool Success;
            public string[] Msg;
        }

        /// <summary>
        /// Set by RaiseCallbackEvent and read by GetCallbackResult within the same callback
        /// request.
        /// </summary>
        protected string ValidateResult;

        public string GetCallbackResult()
        {
            return ValidateResult;
        }

        /// <summary>
        /// Only checks presence: a range needs both values non-empty, a single condition needs
        /// Values[0]. Each missing value gets the Required text in its own slot, and Success is
        /// true only when none is missing.
        /// </summary>
        private ServerValidateInfo CommonVal(ClientTypeData clientType)
        {
            ServerValidateInfo validateinfo = new ServerValidateInfo();
            validateinfo.Success = false;
            validateinfo.Msg = new string[2];
            bool success = true;

            if (clientType.IsRange)
            {
                if (string.IsNullOrEmpty(clientType.Values[0]))
                {
                    validateinfo.Msg[0] = ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_Required");
                    success = false;
                }
                if (string.IsNullOrEmpty(clientType.Values[1]))
                {
                    validateinfo.Msg[1] = ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_Required");
                    success = false;
                }

                validateinfo.Success = success;
            }
            else
            {
                if (string.IsNullOrEmpty(clientType.Values[0]))
                {
                    validateinfo.Msg[0] = ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_Required");
                    success = false;
                }

                validateinfo.Success = success;
            }
            return validateinfo;
        }

        /// <summary>
        /// Checks presence, then parses with the page culture and the number style for the type,
        /// then for a range requires start &lt;= end. E.g. an integer range 5 to 3 parses, so
        /// Msg[0] gets the Larger text; an integer 1.5 fails NumberStyles.Integer and gets the
        /// Integer type message.
        /// </summary>
        private ServerValidateInfo NumberVal(ClientTypeData clientType)
        {
            ServerValidateInfo validateinfo = new ServerValidateInfo();
            validateinfo.Success = false;
            validateinfo.Msg = new string[2];
            double start = 0, end = 0;
            bool success = true;
            // Parsing follows this culture's separators: where comma is the decimal separator, 1,5
            // parses as one and a half.
            CultureInfo ci = CalendarUtility.GetCultureInfo();

            if (clientType.IsRange)
            {
                if (string.IsNullOrEmpty(clientType.Values[0]))
                {
                    validateinfo.Msg[0] = ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_Required");
                    success = false;
                }
                else
                {
                    if (!double.TryParse(clientType.Values[0], GetNumStyleByType(clientType.Type), ci, out start))
                    {
                        validateinfo.Msg[0] = GetTypeErrorMsg(clientType.Type);
                        success = false;
                    }
                }

                if (string.IsNullOrEmpty(clientType.Values[1]))
                {
                    validateinfo.Msg[1] = ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_Required");
                    success = false;
                }
                else
                {
                    if (!double.TryParse(clientType.Values[1], GetNumStyleByType(clientType.Type), ci, out end))
                    {
                        validateinfo.Msg[1] = GetTypeErrorMsg(clientType.Type);
                        success = false;
                    }
                }
                // The order check runs only when both ends parsed, so start and end hold real
                // values; otherwise the per-field messages go back as they are, with Success still
                // false.
                if (!success)
                {
                    return validateinfo;
                }
                else
                {
                    if (start > end)
                    {
                        validateinfo.Msg[0] = ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_Larger");
                        success = false;
                    }
                }
                validateinfo.Success = success;
            }
            else
            {
                if (string.IsNullOrEmpty(clientType.Values[0]))
                {
                    validateinfo.Msg[0] = ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_Required");
                    success = false;
                }
                // An empty single value returns at once with only the Required text, skipping the
                // parse.
                if (!success)
                {
                    return validateinfo;
                }
                if (!double.TryParse(clientType.Values[0], GetNumStyleByType(clientType.Type), ci, out start))
                {
                    validateinfo.Msg[0] = GetTypeErrorMsg(clientType.Type);
                    success = false;
                }

                validateinfo.Success = success;
            }
            return validateinfo;
        }

        /// <summary>
        /// Same flow as NumberVal for dates: presence, then DateTime.TryParse with the page culture
        /// and DateTimeStyles.None, then for a range the start must not be later than the end, or
        /// Msg[0] gets the Larger text.
        /// </summary>
        private ServerValidateInfo DateTimeVal(ClientTypeData clientType)
        {
            ServerValidateInfo validateinfo = new ServerValidateInfo();
            validateinfo.Success = false;
            validateinfo.Msg = new string[2];
            CultureInfo ci = CalendarUtility.GetCultureInfo();
            DateTime start = DateTime.MinValue, end = DateTime.MinValue;
            bool success = true;

            if (clientType.IsRange)
            {
                if (string.IsNullOrEmpty(clientType.Values[0]))
                {
                    validateinfo.Msg[0] = ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_Required");
                    success = false;
                }
                else
                {
                    if (!DateTime.TryParse(clientType.Values[0], ci, DateTimeStyles.None, out start))
                    {
                        validateinfo.Msg[0] = GetTypeErrorMsg(clientType.Type);
                        success = false;
                    }
                }

                if (string.IsNullOrEmpty(clientType.Values[1]))
                {
                    validateinfo.Msg[1] = ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_Required");
                    success = false;
                }
                else
                {
                    if (!DateTime.TryParse(clientType.Values[1], ci, DateTimeStyles.None, out end))
                    {
                        validateinfo.Msg[1] = GetTypeErrorMsg(clientType.Type);
                        success = false;
                    }
                }
                if (!success)
                {
                    return validateinfo;
                }
                else
                {
                    if (start > end)
                    {
                        validateinfo.Msg[0] = ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_Larger");
                        success = false;
                    }
                }
                validateinfo.Success = success;
            }
            else
            {
                if (string.IsNullOrEmpty(clientType.Values[0]))
                {
                    validateinfo.Msg[0] = ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_Required");
                    success = false;
                }

                if (!success)
                {
                    return validateinfo;
                }

                if (!DateTime.TryParse(clientType.Values[0], ci, DateTimeStyles.None, out start))
                {
                    validateinfo.Msg[0] = GetTypeErrorMsg(clientType.Type);
                    success = false;
                }
                validateinfo.Success = success;
            }

            return validateinfo;
        }

        /// <summary>
        /// Maps the type to the NumberStyles given to TryParse: Number allows a sign, decimal point
        /// and group separators, Integer only a leading sign and white space, Currency adds the
        /// currency symbol. The None branch is not reached from NumberVal, which only receives the
        /// four numeric types.
        /// </summary>
        private NumberStyles GetNumStyleByType(string clientType)
        {
            switch (clientType.ToLower())
            {
                case "number":
                case "decimal":
                    return NumberStyles.Number;
                case "integer":
                    return NumberStyles.Integer;
                case "currency":
                    return NumberStyles.Currency;
                default:
                    return NumberStyles.None;
            }
        }

        /// <summary>
        /// Returns the type-specific text for a failed parse; an unknown type yields an empty
        /// string.
        /// </summary>
        private string GetTypeErrorMsg(string clientType)
        {
            switch (clientType.ToLower())
            {
                case "number":
                    return ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_Number");
                case "decimal":
                    return ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_Decimal");
                case "integer":
                    return ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_Integer");
                case "currency":
                    return ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_Currency");
                case "datetime":
                    return ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_DateTime");
                default:
                    return "";
            }
        }
        #endregion


        #region Resource对象的Js本地化获取
        /// <summary>
        /// Builds the body of the client Resource object: labels for column types and operators,
        /// the default input text, AND/OR labels and the Today label, each escaped by JsFormat to
        /// sit inside single quotes. Both taxonomy type labels use the same MetaData text.
        /// </summary>
        private string FilterResources
        {
            get
            {
                return JsFormat(@"
                    Tp_Text:'{0}',
                    Tp_DateTime:'{1}',
                    Tp_Choice:'{2}',
                    Tp_MultiChoice:'{3}',
                    Tp_GridChoice:'{4}',
                    Tp_Lookup:'{5}',
                    Tp_LookupMulti:'{6}',
                    Tp_Integer:'{7}',
                    Tp_Number:'{8}',
                    Tp_Decimal:'{9}',
                    Tp_Currency:'{10}',
                    Tp_User:'{11}',
                    Tp_UserMulti:'{12}',
                    Op_Range:'{13}',
                    Op_Equal:'{14}',
                    Op_Contains:'{15}',
                    DefaultInput:'{16}',
                    LogicAND:'{17}',
                    LogicOR:'{18}',
                    Tp_TaxonomyFieldType:'{19}',
                    Tp_TaxonomyFieldTypeMulti:'{20}',
                    Op_NotEqual:'{21}',
                    Op_GreaterThan:'{22}',
                    Op_LessThan:'{23}',
                    Op_GreaterThanEqual:'{24}',
                    Op_LessThanEqual:'{25}',
                    Op_NotContain:'{26}',
                    Today: '{27}'",
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_TypeText"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_TypeDateTime"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_TypeChoice"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_TypeMultiChoice"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_TypeGridChoice"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_TypeLookup"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_TypeLookupMulti"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_TypeInteger"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_TypeNumber"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_TypeDecimal"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_TypeCurrency"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_TypeUser"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_TypeUserMulti"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_OpRange"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_OpEqual"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_OpContains"),
                    this.DefaultInput,
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_FilterLogicAND"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_FilterLogicOR"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_MetaData"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_MetaData"),
                    ProjectGlobal.ResourceManager.Core.GetText("Operator_Neq"),
                    ProjectGlobal.ResourceManager.Core.GetText("Operator_Gt"),
                    ProjectGlobal.ResourceManager.Core.GetText("Operator_Lt"),
                    ProjectGlobal.ResourceManager.Core.GetText("Operator_Gte"),
                    ProjectGlobal.ResourceManager.Core.GetText("Operator_Lte"),
                    ProjectGlobal.ResourceManager.Core.GetText("Operator_Nctn"),
                    ProjectGlobal.ResourceManager.Core.GetText("DatePicker_Today")
                    );
            }
        }

        /// <summary>
        /// Encodes every argument with HttpUtility.JavaScriptStringEncode before formatting, so a
        /// translation holding an apostrophe, quote or backslash is escaped and cannot end the
        /// quoted literal early. The format string itself is not encoded, so it must supply its own
        /// quotes and double any literal brace.
        /// </summary>
        internal static string JsFormat(string format, params string[] args)
        {
            string[] encoded = new string[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                encoded[i] = HttpUtility.JavaScriptStringEncode(args[i]);
            }
            return string.Format(format, encoded);
        }
        #endregion
    }
}
