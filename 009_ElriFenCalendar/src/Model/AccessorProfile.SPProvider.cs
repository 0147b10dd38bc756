/*
 * A serializable calendar accessor profile that points at a SharePoint list through web, list and
 * view identifiers and URLs. CurrentWebUrl joins the current site's root web URL with
 * WebRelativeUrl when a SharePoint context exists. ListRelativeUrl is derived from ListUrl and
 * WebRelativeUrl. ViewFieldsWithTypeInfo opens the web by WebId on first access, keeps the view
 * fields the list contains other than the title, start and end columns, and maps each to a type
 * name for the agenda view. Each computed value is cached on the instance after its first read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;

namespace ElriFen.Calendar.Model
{
    [Serializable]
    public class SPListAccessorProfile : CalendarAccessorProfileBase
    {
        /// <summary>
        /// Enabled starts false through its backing field.
        /// </summary>
        public override bool Enabled { get { return enabled; } set { enabled = value; } }

        public Guid WebId { get; set; }

        /// <summary>
        /// Excluded from XML and script serialization. The value is computed once and cached, and
        /// setting it to null makes the next read compute it again.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [System.Web.Script.Serialization.ScriptIgnore]
        public string CurrentWebUrl
        {
            get
            {
                if (this.currentWebUrl == null)
                {
                    // Without a current site and root web, the stored WebUrl is used as it is.
                    if (SPContext.Current == null || SPContext.Current.Site == null || SPContext.Current.Site.RootWeb == null)
                    {
                        this.currentWebUrl = this.WebUrl;
                    }
                    else
                    {
                        // A WebRelativeUrl of / or empty means the root web; otherwise a root URL
                        // R with /teams gives R/teams.
                        if (string.Equals(this.WebRelativeUrl, "/") || string.IsNullOrEmpty(this.WebRelativeUrl))
                        {
                            this.currentWebUrl = SPContext.Current.Site.RootWeb.Url;
                        }
                        else
                        {
                            this.currentWebUrl = SPContext.Current.Site.RootWeb.Url + this.WebRelativeUrl;
                        }
                    }
                }
                return this.currentWebUrl;
            }
            set
            {
                this.currentWebUrl = value;
            }
        }

        /// <summary>
        /// Starts empty so ListRelativeUrl computes it on first read; a computed value that is
        /// empty is computed again on every read.
        /// </summary>
        private string listRelativeUrl = string.Empty;

        public string WebUrl { get; set; }
        public string WebRelativeUrl { get; set; }
        public string WebName { get; set; }
        public string ListName { get; set; }
        public Guid ListId { get; set; }
        public Guid ViewId { get; set; }
        public string ViewName { get; set; }
        public string ListUrl { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public string ListRelativeUrl
        {
            get
            {
                if (string.IsNullOrEmpty(this.listRelativeUrl))
                {
                    this.listRelativeUrl = ProjectGlobal.GetListRelativeUrl(this.ListUrl, this.WebRelativeUrl);
                }
                return listRelativeUrl;
            }
        }

        public int ListBaseTemplate { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        [System.Web.Script.Serialization.ScriptIgnore]
        public override List<FieldInfo> ViewFieldsWithTypeInfo
        {
            get
            {
                // An empty list is cached before loading, so if loading fails that empty list is
                // returned on later reads without a retry.
                if (viewFieldsWithTypeInfo == null)
                {
                    viewFieldsWithTypeInfo = new List<FieldInfo>();
                    // Opens the web by WebId within the current site, which needs
                    // SPContext.Current; the using block disposes it.
                    using (SPWeb web = SPContext.Current.Site.OpenWeb(this.WebId))
                    {
                        // Access-denied handling is switched off here and restored in finally, so
                        // an access-denied error surfaces as an exception, is traced, and leaves
                        // the list empty.
                        var oldCatchAccessDeniedException = SPSecurity.CatchAccessDeniedException;
                        SPSecurity.CatchAccessDeniedException = false;
                        try
                        {
                            // The list URL is resolved against the opened web's server-relative
                            // URL, not the stored WebRelativeUrl.
                            SPList list = web.GetList(ProjectGlobal.GetListRelativeUrl(ListUrl, web.ServerRelativeUrl));
                            // Keeps view order, but only for fields found by static name that are
                            // not the title, start or end columns. Each field's title becomes its
                            // display name.
                            viewFieldsWithTypeInfo = ViewFields.Where(v => list.Fields.ContainsFieldWithStaticName(v) && v != TitleColumnName
                                 && v != StartDateColumnName && v != EndDateColumnName).Select(
                              v => new FieldInfo
                              {
                                  InternalName = v,
                                  TypeAsString = ConvertToAgentViewType(list.Fields.GetFieldByInternalName(v)),
                                  DisplayName = list.Fields.GetFieldByInternalName(v).Title
                              }).ToList();

                            // The all-day column, when present, is relabeled All Day Event with
                            // type Mapping, which the agenda column page matches to give it its
                            // localized name.
                            if (IsAllDayColumnName != "" && viewFieldsWithTypeInfo.SingleOrDefault(p => p.InternalName == IsAllDayColumnName) != null)
                            {
                                var field = viewFieldsWithTypeInfo.SingleOrDefault(p => p.InternalName == IsAllDayColumnName);
                                field.DisplayName = "All Day Event";
                                field.TypeAsString = "Mapping";
                            }


                        }
                        catch (Exception ex)
                        {
                            ProjectGlobal.WriteTrace(ex);
                        }
                        finally
                        {
                            SPSecurity.CatchAccessDeniedException = oldCatchAccessDeniedException;
                        }
                    }

                }
                return viewFieldsWithTypeInfo;
            }
        }

        List<FieldInfo> viewFieldsWithTypeInfo;
        string currentWebUrl = null;
        bool enabled = false;

        /// <summary>
        /// Maps field types to agenda type names: multi-line text to Text, multi-choice to Choice,
        /// user to User, both taxonomy types to TaxonomyFieldType, and other lookups to Lookup. Any
        /// other field keeps its TypeAsString. The user and taxonomy checks come before the lookup
        /// check because those field classes derive from SPFieldLookup.
        /// </summary>
        private string ConvertToAgentViewType(SPField field)
        {
            var result = field.TypeAsString;
            if (field is SPFieldMultiLineText)
            {
                result = "Text";
            }
            else if (field is SPFieldMultiChoice)
            {
                result = "Choice";
            }
            else if (field is SPFieldUser)
            {
                result = "User";
            }
            else if (field.TypeAsString == "TaxonomyFieldTypeMulti" || field.TypeAsString == "TaxonomyFieldType")
            {
                result = "TaxonomyFieldType";
            }
            else if (field is SPFieldLookup)
            {
                result = "Lookup";
            }

            return result;
        }

    }

}
