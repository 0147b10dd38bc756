/*
 * Finds the page's XsltListViewWebPart instances and, only when the context has a list and at
 * least one such view, adds an advanced filter to the list view. OnInit sends the license flag to
 * the client and, with a valid license, reads a command from the posted form or the query string.
 * "filter" saves the posted setting, then either redirects to the first page or hooks each view's
 * data binding so FilterSystem writes a where node into its CAML query. "reset" clears the saved
 * values. OnPreRender writes the resources, operator metadata, the permission-trimmed saved
 * setting, culture formats and the script and CSS includes. The serializer, filter, login and
 * command fields set in OnInit are read by every later step, so OnInit must run first.
 */
#region Using Directive

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using ElriFen.Integration.Permission;
using ElriFen.ListManagement.AdvancedFilter.BL;
using ElriFen.ListManagement.AdvancedFilter.Model;
using ElriFen.ListManagement.AdvancedFilter.Resource;
using ElriFen.SharePoint.Extensions;
using ElriFen.Web.Json;
using WebPart = System.Web.UI.WebControls.WebParts.WebPart;

#endregion

namespace ElriFen.ListManagement.AdvancedFilter.Controls
{
    internal class FilterControl : System.Web.UI.Control
    {
        /// <summary>
        /// Created in OnInit only after the list-page check passes. It reads the posted setting and
        /// writes every JSON value placed into the page scripts.
        /// </summary>
        private JavaScriptSerializer serializer;
        /// <summary>
        /// Login of the current user, passed with the list to every SettingHelper load and save. It
        /// stays null when the web has no current user.
        /// </summary>
        private string currentUserLoginName;
        /// <summary>
        /// Built only when the context has a list. It supplies choice options and content types to
        /// the client and writes the where node during data binding.
        /// </summary>
        private FilterSystem filter;

        /// <summary>
        /// Filled by InitListViewWebPart. An empty list makes the control skip its work in both
        /// OnInit and OnPreRender.
        /// </summary>
        private List<XsltListViewWebPart> xsltListViews = new List<XsltListViewWebPart>();

        /// <summary>
        /// Command for this request. It is written back as a hidden field, so the next post carries
        /// it again.
        /// </summary>
        private string filterCommand = string.Empty;

        /// <summary>
        /// One name serves as the form field, the query parameter and the hidden field that carry
        /// the command.
        /// </summary>
        private static readonly string commandName = "SPBAdvancedFilterCommand";

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The views must be collected before IsListPage, which depends on them.
            InitListViewWebPart();
            if (!this.IsListPage()) return;
            this.serializer = new JavaScriptSerializer();
            bool licenseValid = ProjectGlobal.LicenseUtility.LicenseValid;
            // The flag is registered before the check, so the page carries it whether or not the
            // license is valid.
            this.RegistLicenseValidJsVer(licenseValid);
            if (!licenseValid) return;
            // The posted form value wins. The query string is the fallback, and that is how the
            // command survives the GotoFirstPage redirect, which puts it in the query.
            this.filterCommand = this.Page.Request.Form[FilterControl.commandName];
            if (string.IsNullOrEmpty(this.filterCommand))
            {
                this.filterCommand = this.Page.Request.QueryString[FilterControl.commandName];
            }
            if (SPContext.Current.Web.CurrentUser != null)
            {
                this.currentUserLoginName = SPContext.Current.Web.CurrentUser.LoginName;
            }
            if (SPContext.Current.List != null)
            {
                // The current user is passed as is and may be null.
                this.filter = new FilterSystem(SPContext.Current.List, SPContext.Current.Web.CurrentUser);
            }
            // Running during Init lets Filter attach its handler before the list views data-bind.
            if (!string.IsNullOrEmpty(this.filterCommand))
            {
                this.DealRequest();
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // A list and at least one list view are both needed; otherwise no script, CSS or
            // hidden field is written.
            if (SPContext.Current.List == null || this.xsltListViews.Count == 0) return;
            this.RegistScript();
        }

        /// <summary>
        /// Creat the javascript namespace for ElriFen.ListManagement.AdvancedFilter
        /// </summary>
        private void RegistScriptNameSpace()
        {
            // Each level uses "|| {}", so running the block again keeps any object already on the
            // namespace.
            StringBuilder namespaceScript = new StringBuilder(@"window.ElriFen = window.ElriFen || {};");
            namespaceScript.Append(@"window.ElriFen.ListManagement = window.ElriFen.ListManagement || {};");
            namespaceScript.Append(@"window.ElriFen.ListManagement.AdvancedFilter = window.ElriFen.ListManagement.AdvancedFilter || {};");
            // A fixed type and key register the block once per page, even though
            // RegistLicenseValidJsVer and RegistScript both call this.
            this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), @"advancedFilterNamespace", namespaceScript.ToString(), true);
        }

        /// <summary>
        /// Regist the license valid js version
        /// </summary>
        private void RegistLicenseValidJsVer(bool valid)
        {
            this.RegistScriptNameSpace();
            // A bool formats as "True" or "False", so the client receives a quoted string rather
            // than a JavaScript boolean.
            var script = string.Format(@"ElriFen.ListManagement.AdvancedFilter.LicenseValid='{0}';", valid);
            this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), @"advancedFilterLicenseValid", script, true);
        }

        /// <summary>
        /// Regist the js
        /// </summary>
        private void RegistScript()
        {
            this.RegistScriptNameSpace();
            var resources = SPBClassifierAdvancedFilterUIRes.GetResources().ToJson();
            StringBuilder scriptString = new StringBuilder();
            scriptString.AppendFormat(@"ElriFen.ListManagement.AdvancedFilter.Resources={0};", resources);

            scriptString.AppendFormat(@"ElriFen.ListManagement.AdvancedFilter.operatorsInfo={0};", this.serializer.Serialize(this.GenerateOperatorInfo()));
            // LoadFilterSetting has already removed the columns and values the user may not
            // display.
            scriptString.AppendFormat(@"ElriFen.ListManagement.AdvancedFilter.FilterSetting={0};", this.serializer.Serialize(this.LoadFilterSetting()));
            scriptString.AppendFormat(@"ElriFen.ListManagement.AdvancedFilter.currentWebUrl='{0}';", SPContext.Current.Web.ServerRelativeUrl);
            scriptString.AppendFormat(@"ElriFen.ListManagement.AdvancedFilter.currentListId='{0}';", SPContext.Current.List.ID);
            // Without a list-backed FilterSystem, ExternalData is an empty object.
            scriptString.AppendFormat(@"ElriFen.ListManagement.AdvancedFilter.ExternalData={0};",
                                      this.filter != null ?
                                      this.serializer.Serialize(new
                                                                    {
                                                                        ChoiceOptions = this.filter.GetAllChoiceOptions(),
                                                                        ContentTypes = this.filter.GetAllContentTypes()
                                                                    })
                                      : @"{}");
            // The culture comes from the web's regional locale id, not from the request thread.
            CultureInfo cultureInfo = CultureInfo.GetCultureInfo((int)SPContext.Current.Web.RegionalSettings.LocaleId);
            // The date pattern is lower-cased, the year cut to "yy", then "m" and "d" are
            // collapsed and re-doubled, so single and double letters both end as two. For example,
            // "M/d/yyyy" becomes "m/d/yyyy", then "m/d/yy", then "mm/d/yy", then "mm/dd/yy".
            // "dd/MM/yyyy" also ends as "dd/mm/yy".
            scriptString.AppendFormat(@"ElriFen.ListManagement.AdvancedFilter.Culture={0};",
                                                    this.serializer.Serialize(new
                                                    {
                                                        NumSeperator = cultureInfo.NumberFormat.NumberGroupSeparator,
                                                        DecSeperator = cultureInfo.NumberFormat.NumberDecimalSeparator,
                                                        DateFormat =
                                                            cultureInfo.DateTimeFormat.ShortDatePattern
                                                            .ToLower()
                                            .Replace(@"yyyy", @"yy")
                                            .Replace(@"mm", @"m")
                                            .Replace(@"m", @"mm")
                                            .Replace(@"dd", @"d")
                                            .Replace(@"d", @"dd")
                                                    }));

            this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), @"scripts", scriptString.ToString(), true);

            // An include is skipped when the same key is already registered, for example by
            // another control using Constants.JQuery.
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(Constants.JQuery))
            {
                this.Page.ClientScript.RegisterClientScriptInclude(this.GetType(), Constants.JQuery, "/_layouts/ElriFen.ListManagement.Basic/js/jquery.js");
            }
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(Constants.JQueryUi))
            {
                this.Page.ClientScript.RegisterClientScriptInclude(this.GetType(), Constants.JQueryUi, "/_layouts/ElriFen.ListManagement.Basic/js/jquery-ui-1.8.13.custom.min.js");
            }

            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(@"dropdownCheckList"))
            {
                this.Page.ClientScript.RegisterClientScriptInclude(this.GetType(), @"dropdownCheckList", @"/_layouts/ElriFen.ListManagement.AdvancedFilter/scripts/ui.dropdownchecklist.js");
            }

            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(@"advancedFilterRibbonJs"))
            {
                this.Page.ClientScript.RegisterClientScriptInclude(this.GetType(), @"advancedFilterRibbonJs", @"/_layouts/ElriFen.ListManagement.AdvancedFilter/scripts/ribbon_command.js");
            }
            // Stylesheets go through RegisterCss, which emits link tags as script blocks.
            this.RegisterCss(@"filtercss", @"ElriFen.ListManagement.AdvancedFilter/css/filter.css");
            this.RegisterCss(Constants.JQueryUiCss, @"elrifen.listmanagement.Basic/css/jquery-ui.css");
            this.RegisterCss(@"dropdownchecklistthemeroller", @"ElriFen.ListManagement.AdvancedFilter/css/ui.dropdownchecklist.themeroller.css");

            // The field starts empty on each render. SaveFilterSetting reads the value back from
            // the next request.
            this.Page.ClientScript.RegisterHiddenField(@"SPBSerializedString", string.Empty);
            this.Page.ClientScript.RegisterHiddenField(FilterControl.commandName, this.filterCommand);
        }

        /// <summary>
        /// Deal with the request
        /// </summary>
        [SuppressMessage(@"Microsoft.Design", @"CA1062", Justification = "nobody call it.")]
        private void DealRequest()
        {
            // Any command other than "filter" or "reset" does nothing.
            switch (this.filterCommand)
            {
                case @"filter":
                    // The setting is saved before either branch, so the redirected request loads
                    // the new values.
                    this.SaveFilterSetting();
                    // Only the exact string "true" triggers the redirect. Otherwise this same
                    // request filters the list view.
                    if (!string.IsNullOrEmpty(this.Page.Request[@"SPBFilterClick"]) && this.Page.Request[@"SPBFilterClick"] == @"true")
                    {
                        this.GotoFirstPage();
                        break;
                    }
                    this.Filter();
                    break;
                case @"reset":
                    // A reset without the click flag only clears the values. Filter is not called,
                    // so the view renders unfiltered.
                    this.ResetData();
                    if (!string.IsNullOrEmpty(this.Page.Request[@"SPBResetClick"]) && this.Page.Request[@"SPBResetClick"] == @"true")
                    {
                        this.GotoFirstPage();
                        break;
                    }
                    break;
            }
        }

        private void GotoFirstPage()
        {
            // The current command becomes the query value, so the redirected request repeats it.
            string queryKey = this.filterCommand;
            HttpRequest request = this.Page.Request;
            var queryParams = HttpUtility.ParseQueryString(request.QueryString.ToString());
            // Removing the list view's paging parameters sends the user back to the first page of
            // results.
            queryParams.Remove(@"Paged");
            queryParams.Remove(@"PageFirstRow");
            queryParams.Set(FilterControl.commandName, queryKey);
            string redirectUrl = request.Url.AbsoluteUri;
            // Everything after '?' is rebuilt from queryParams. For example,
            // ".../AllItems.aspx?Paged=TRUE&PageFirstRow=31" becomes
            // ".../AllItems.aspx?SPBAdvancedFilterCommand=filter".
            if (redirectUrl.Contains(@"?"))
            {
                redirectUrl = redirectUrl.Remove(redirectUrl.IndexOf('?') + 1);
            }
            else
            {
                redirectUrl = redirectUrl + @"?";
            }
            // Response.Redirect with one argument ends the response, so nothing after it runs in
            // this request.
            this.Page.Response.Redirect(redirectUrl + queryParams.ToString());
        }

        /// <summary>
        /// Generates the operator info.
        /// </summary>
        private Dictionary<string, object> GenerateOperatorInfo()
        {
            // Each entry is keyed by the enum name and carries a localized name, an icon path and
            // operator2. operator2 is the enum's GetHashCode, which for an int-based enum equals
            // its value, so Equal is 0 and Between is 6.
            Dictionary<string, object> operatorsInfo = new Dictionary<string, object>();
            string path = @"/_layouts/ElriFen.ListManagement.AdvancedFilter/img/";
            operatorsInfo.Add(Operator.Begins.ToString(), new
            {
                name = SPBClassifierAdvancedFilterUIRes.OpBegins,
                img = path + @"f_begins.png",
                operator2 = Operator.Begins.GetHashCode()
            });
            operatorsInfo.Add(Operator.Contains.ToString(), new
            {
                name = SPBClassifierAdvancedFilterUIRes.OpContains,
                img = path + @"f_contains.png",
                operator2 = Operator.Contains.GetHashCode()
            });
            // Equal also carries the custom number and custom date labels and icons.
            operatorsInfo.Add(Operator.Equal.ToString(), new
            {
                name = SPBClassifierAdvancedFilterUIRes.OpEquals,
                img = path + @"f_equal.png",
                customNumberName = SPBClassifierAdvancedFilterUIRes.OpCustomNumber,
                customNumberImg = path + @"f_num.png",
                customDateTimeName = SPBClassifierAdvancedFilterUIRes.OpCustomDate,
                customDateTimeImg = path + @"f_date.png",
                operator2 = Operator.Equal.GetHashCode()
            });
            operatorsInfo.Add(Operator.Nequal.ToString(), new
            {
                name = SPBClassifierAdvancedFilterUIRes.OpNequal,
                img = path + @"f_notEqual.png",
                operator2 = Operator.Nequal.GetHashCode()
            });
            // LessThan and GreatThan have no icon, and add a date-specific title.
            operatorsInfo.Add(Operator.LessThan.ToString(), new
            {
                name = SPBClassifierAdvancedFilterUIRes.OpLessThan,
                img = string.Empty,
                titleDateTimeName = SPBClassifierAdvancedFilterUIRes.OpBeforeThan,
                operator2 = Operator.LessThan.GetHashCode()
            });
            operatorsInfo.Add(Operator.GreatThan.ToString(), new
            {
                name = SPBClassifierAdvancedFilterUIRes.OpGreatThan,
                img = string.Empty,
                titleDateTimeName = SPBClassifierAdvancedFilterUIRes.OpLaterThan,
                operator2 = Operator.GreatThan.GetHashCode()
            });
            // Between has no plain name; it offers only the custom number-range and date-range
            // forms.
            operatorsInfo.Add(Operator.Between.ToString(), new
            {
                customNumberName = SPBClassifierAdvancedFilterUIRes.OpCustomNumberRange,
                customNumberImg = path + @"f_numRange.png",
                customDateTimeName = SPBClassifierAdvancedFilterUIRes.OpCustomDateRange,
                customDateTimeImg = path + @"f_dateRange.png",
                operator2 = Operator.Between.GetHashCode()
            });
            // The relative date operators have names but empty icons.
            operatorsInfo.Add(Operator.Last7Days.ToString(), new
            {
                name = SPBClassifierAdvancedFilterUIRes.OpLast7Days,
                img = string.Empty,
                operator2 = Operator.Last7Days.GetHashCode()
            });
            operatorsInfo.Add(Operator.LastWeek.ToString(), new
            {
                name = SPBClassifierAdvancedFilterUIRes.OpLastWeek,
                img = string.Empty,
                operator2 = Operator.LastWeek.GetHashCode()
            });
            operatorsInfo.Add(Operator.Last14Days.ToString(), new
            {
                name = SPBClassifierAdvancedFilterUIRes.OpLast14Days,
                img = string.Empty,
                operator2 = Operator.Last14Days.GetHashCode()
            });
            operatorsInfo.Add(Operator.ThisMonth.ToString(), new
            {
                name = SPBClassifierAdvancedFilterUIRes.OpThisMonth,
                img = string.Empty,
                operator2 = Operator.ThisMonth.GetHashCode()
            });
            operatorsInfo.Add(Operator.Last30Days.ToString(), new
            {
                name = SPBClassifierAdvancedFilterUIRes.OpLast30Days,
                img = string.Empty,
                operator2 = Operator.Last30Days.GetHashCode()
            });
            operatorsInfo.Add(Operator.LastMonth.ToString(), new
            {
                name = SPBClassifierAdvancedFilterUIRes.OpLastMonth,
                img = string.Empty,
                operator2 = Operator.LastMonth.GetHashCode()
            });
            return operatorsInfo;
        }

        /// <summary>
        /// Save the filter setting
        /// </summary>
        private void SaveFilterSetting()
        {
            // Request[] looks in the query, the form, cookies and server variables. An empty value
            // leaves the saved setting untouched.
            string serializedString = this.Page.Request[@"SPBSerializedString"];
            if (string.IsNullOrEmpty(serializedString)) return;
            FilterSetting filterSetting = this.serializer.Deserialize<FilterSetting>(serializedString);
            foreach (var operand in filterSetting.Values)
            {
                // Values whose column is not found skip conversion and are only HTML-decoded.
                var column = filterSetting.Configuration.Columns.Find(item => item.InternalName == operand.Key);
                for (int i = 0; i < operand.Value.Values.Count; i++)
                {
                    string value = operand.Value.Values[i];
                    // Values are normalized to invariant forms before saving. Dates become
                    // "M/dd/yyyy", and numbers and integers become invariant strings, so "12,5"
                    // typed under a comma-decimal culture is stored as "12.5". A value that fails
                    // to parse becomes empty.
                    if (column != null && !string.IsNullOrEmpty(value))
                    {
                        try
                        {
                            if (column.ColumnType == @"DateTime")
                            {
                                value = DateTime.Parse(value).ToString(@"M/dd/yyyy", CultureInfo.InvariantCulture);
                            }
                            else if (column.ColumnType == @"Number" || column.ColumnType == @"Currency")
                            {
                                value = double.Parse(value).ToString(CultureInfo.InvariantCulture);
                            }
                            else if (column.ColumnType == @"Integer" || column.ColumnType == @"Count")
                            {
                                value = int.Parse(value).ToString(CultureInfo.InvariantCulture);
                            }
                        }
                        catch (Exception)
                        {
                            value = string.Empty;
                        }
                    }
                    // Decoding runs after conversion and applies to every value, including those
                    // left unconverted.
                    operand.Value.Values[i] = SPHttpUtility.HtmlDecode(value);
                }
            }
            // Saved under the current list and the current user's login.
            SettingHelper.Save(SPContext.Current.List, filterSetting, this.currentUserLoginName);
        }

        /// <summary>
        /// Loads the filter setting.
        /// </summary>
        private FilterSetting LoadFilterSetting()
        {
            var permission = PermissionFactory.Create<IColumnPermission>(SPContext.Current.List);
            var filterSetting = SettingHelper.Load(SPContext.Current.List, this.currentUserLoginName);

            //Filter display options by permission control before get the filter value
            if (filterSetting != null && filterSetting.Configuration != null)
            {
                var columnPermissionFilteredList = new List<ColumnSetting>();
                foreach (var columnSetting in filterSetting.Configuration.Columns)
                {
                    // Columns the user cannot display are dropped from the configuration and their
                    // values removed, so neither reaches the client.
                    if (!permission.DoesUserHavePermissionToAccessField(SPContext.Current.Web.CurrentUser, SPControlMode.Display, columnSetting.InternalName))
                    {
                        if (filterSetting.Values.ContainsKey(columnSetting.InternalName))
                        {
                            filterSetting.Values.Remove(columnSetting.InternalName);
                        }
                        continue;
                    }
                    columnPermissionFilteredList.Add(columnSetting);
                    // Permitted columns with no stored values stay in the configuration and skip
                    // conversion.
                    if (!filterSetting.Values.ContainsKey(columnSetting.InternalName)) continue;
                    var values = filterSetting.Values[columnSetting.InternalName];
                    var columnType = columnSetting.ColumnType;

                    for (int i = 0; i < values.Values.Count; i++)
                    {
                        var valStr = values.Values[i];
                        // Blank or whitespace-only values are left as they are.
                        if (string.IsNullOrEmpty(valStr.Trim())) continue;
                        try
                        {
                            // This reverses SaveFilterSetting: invariant strings are rewritten in
                            // the current culture, so "12.5" shows as "12,5" under a comma
                            // culture. A value that fails to parse is kept unchanged, and Integer
                            // and Count values are not converted here.
                            if (columnType == @"DateTime")
                            {
                                values.Values[i] = DateTime.Parse(valStr, CultureInfo.InvariantCulture).ToShortDateString();
                            }
                            else if (columnType == @"Number" || columnType == @"Currency")
                            {
                                values.Values[i] = double.Parse(valStr, CultureInfo.InvariantCulture).ToString();
                            }
                        }
                        catch
                        {}
                    }
                }

                // Replaces the columns with only the permitted ones, keeping their order.
                filterSetting.Configuration.Columns = columnPermissionFilteredList;
            }

            return filterSetting;
        }

        /// <summary>
        /// Reset the data
        /// </summary>
        private void ResetData()
        {
            // A missing setting becomes a new empty one, which is then saved.
            var filterSetting = SettingHelper.Load(SPContext.Current.List, this.currentUserLoginName) ?? new FilterSetting();

            // Operands and configuration are kept; only their value lists are emptied.
            foreach (var item in filterSetting.Values)
            {
                item.Value.Values = new List<string>();
            }
            SettingHelper.Save(SPContext.Current.List, filterSetting, this.currentUserLoginName);
        }

        /// <summary>
        /// Fitler the list
        /// </summary>
        private void Filter()
        {
            // Only views bound to the context list get the handler, which runs when each view
            // data-binds later in the page lifecycle.
            foreach (XsltListViewWebPart xl in this.xsltListViews)
            {
                if (xl.ListId == SPContext.Current.ListId)
                {
                    xl.DataBinding += this.XsltListViewWebPart_DataBinding;
                }
            }
        }

        /// <summary>
        /// Dataforms the web part data binding.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void XsltListViewWebPart_DataBinding(object sender, EventArgs e)
        {
            var xl = sender as XsltListViewWebPart;
            // Only views backed by an SPDataSource are changed.
            if (xl != null && xl.DataSource is SPDataSource)
            {
                var ds = xl.DataSource as SPDataSource;
                var xmlDoc = new XmlDocument();
                // A null resolver stops the parser from fetching external resources referenced in
                // the select command.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(ds.SelectCommand);
                // The Query child of the root element is handed to FilterSystem, which writes the
                // where node into it. The edited XML then replaces the data source's command.
                XmlNode root = xmlDoc.DocumentElement.SelectSingleNode(@"Query");
                this.filter.GenerateWhereNode(root);
                ds.SelectCommand = xmlDoc.OuterXml;
                // The view's own column filtering is turned off while this filter applies.
                xl.DisableColumnFiltering = true;
            }
        }

        /// <summary>
        /// Filters the web parts.
        /// </summary>
        /// <param name="webParts">The web parts.</param>
        private static List<T> FilterWebParts<T>(WebPartCollection webParts) where T : WebPart
        {
            var retList = new List<T>();
            foreach (WebPart wp in webParts)
            {
                // An exact type match is required, so subclasses of T are not collected.
                if (!wp.GetType().Equals(typeof(T))) continue;
                retList.Add(wp as T);
            }
            return retList;
        }

        private void RegisterCss(string key, string url)
        {
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(key))
            {
                // The key is checked and registered under the Page's type. The link joins the
                // web's absolute URL with the _layouts path, and addScriptTags is false because
                // the block is already markup.
                this.Page.ClientScript.RegisterClientScriptBlock(this.Page.GetType(), key,
                    string.Format(
                        @"<link href='{0}/_layouts/{1}' type='text/css' rel='stylesheet' />",
                        SPContext.Current.Web.Url,
                        url), false);
            }
        }

        private void InitListViewWebPart()
        {
            SPWebPartManager manager = null;
            try
            {
                // The manager is read through reflection from a non-public SPWebPartManager
                // property on WebPartPage. Any exception is swallowed, leaving the manager null
                // and the view list empty.
                manager = typeof(WebPartPage).InvokeMember(@"SPWebPartManager",
                              BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.NonPublic, null, this.Page,
                              null) as SPWebPartManager;
            }
            catch {}
            if (manager == null) return;
            WebPartCollection allWebparts = manager.WebParts;

            this.xsltListViews.AddRange(FilterWebParts<XsltListViewWebPart>(allWebparts));
        }

        private bool IsListPage()
        {
            // Both a context list and at least one collected list view are required.
            return SPContext.Current.List != null && this.xsltListViews.Count > 0;
        }
    }
}
