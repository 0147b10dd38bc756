/*
 * Provides the field-settings editor for cascaded lookup columns, plus two data holders.
 * CascadedLookupFieldEditor extends the cross-site lookup editor. On first load it fills the
 * view-filter drop-down and checkboxes from the edited field. At render it emits JavaScript that
 * defines the resource strings, the filter data built by SetFilterInfo, and an SPBInitControls
 * call that names the client IDs of its controls. On save it writes the posted filter rows, view
 * filter and checkbox states back into the field, and CheckDeadLockField gives the page the fields
 * that depend on the edited one.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using ElriFen.CascadedLookup.Resources;
using ElriFen.CascadedLookup.Utilities;
using ElriFen.ColumnPlus;
using ElriFen.CrossSiteLookup.Pages;
using ElriFen.CrossSiteLookup.Service;
using ElriFen.CrossSiteLookup.Utilities;
using ElriFen.CrossSiteLookup.WebControls;
using ElriFen.License;
using ElriFen.SharePoint.WebControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace ElriFen.CascadedLookup.WebControls
{
    /// <summary>
    /// Plain holder for a filter field's internal name, type, client control id, lookup list and
    /// lookup web; each property maps straight onto its private field.
    /// </summary>
    public class ClientFilterFieldInfo
    {
        private string fieldInternalName;

        private string fieldType;

        private string fieldControlId;

        private string lookupList;

        private string lookupWeb;

        public string FieldInternalName
        {
            get
            {
                return fieldInternalName;
            }
            set
            {
                fieldInternalName = value;
            }
        }

        public string FieldType
        {
            get
            {
                return fieldType;
            }
            set
            {
                fieldType = value;
            }
        }

        public string FieldControlId
        {
            get
            {
                return fieldControlId;
            }
            set
            {
                fieldControlId = value;
            }
        }

        public string LookupList
        {
            get
            {
                return lookupList;
            }
            set
            {
                lookupList = value;
            }
        }

        public string LookupWeb
        {
            get
            {
                return lookupWeb;
            }
            set
            {
                lookupWeb = value;
            }
        }

        public ClientFilterFieldInfo()
        {
        }

        /// <summary>
        /// Sets only the name, type and client control id; LookupList and LookupWeb stay null until
        /// assigned.
        /// </summary>
        public ClientFilterFieldInfo(String fieldName, String type, String clientControlID)
        {
            fieldInternalName = fieldName;
            fieldType = type;
            fieldControlId = clientControlID;
        }
    }
    
    public class CascadedLookupFieldEditor : CrossSiteLookupFieldEditor, IFieldEditor
    {
        /// <summary>
        /// {0} is the product folder under _layouts/15; RegisterJSFile fills it with
        /// "ElriFen.CascadedLookup".
        /// </summary>
        protected static string CASACDED_LOOKUP_FIELD_EDITOR_JS = "/_layouts/15/{0}/CascadedLookupFieldEditor.js";

        /// <summary>
        /// {0} is the web's server-relative URL and {1} the product folder. SetStartupScript passes
        /// an empty string for a root web ("/"), so the URL begins "/_layouts/15/..." rather than
        /// "//_layouts/15/...".
        /// </summary>
        protected static string LIST_INFO_SERVICE_URL = "{0}/_layouts/15/{1}/SPBListInfoService.ashx";

        protected InputFormControl InputForm_CascadedViewFilter;

        protected HtmlSelect DdlCascadedViewFilter;

        protected CheckBox CbxSortingbySelectedView;

        protected InputFormControl InputFormFilterSettingsTitle;

        protected Label LabelFieldSettingTitle;

        protected InputFormControl InputFormFilterSettings;

        protected Label LabelFilterSettingTitle;

        protected Label LabelFieldFilterSetting;

        protected HyperLink HyperLinkAddNewFilter;

        protected CheckBox ShowEmptyValueWhenNoMatchCbx;

        /// <summary>
        /// Turns the set from CheckDeadLockField into a JavaScript array literal for the startup
        /// script.
        /// </summary>
        private System.Web.Script.Serialization.JavaScriptSerializer javaScriptSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();

        protected override bool HasLookupCanBeCanverted
        {
            get
            {
                return DoesLookupFieldExists(ElriFen.CrossSiteLookup.Pages.ConvertFromForm.LookupTypeCascaded);
            }
        }

        /// <summary>
        /// Points the convert link at ConvertFromForm in the product folder with the cascaded
        /// lookup type. When a list is being edited, its id is added as the list parameter; a site
        /// column, which has no list, gets only the type.
        /// </summary>
        protected override void Internal_OnInit()
        {
            base.Internal_OnInit();

            if (currentList != null)
            {
                this.ConvertFromLink.NavigateUrl = string.Format("{0}/_layouts/15/{1}/{2}?{3}={4}&{5}={6}", currentWeb.Url, "ElriFen.CascadedLookup", CrossSiteLookup.Pages.ConvertFromForm.PageName, CrossSiteLookup.Pages.ConvertFromForm.LIST, currentList.ID, CrossSiteLookup.Pages.ConvertFromForm.LOOKUP_TYPE, CrossSiteLookup.Pages.ConvertFromForm.LookupTypeCascaded);
            }
            else
            {
                this.ConvertFromLink.NavigateUrl = string.Format("{0}/_layouts/15/{1}/{2}?{3}={4}", currentWeb.Url, "ElriFen.CascadedLookup", CrossSiteLookup.Pages.ConvertFromForm.PageName, CrossSiteLookup.Pages.ConvertFromForm.LOOKUP_TYPE, CrossSiteLookup.Pages.ConvertFromForm.LookupTypeCascaded);
            }

            // Both URL forms already carry a query string, so the dialog flag is appended with '&'
            // and passed on to the target page.
            if(Request["IsDlg"] != null)
            {
                this.ConvertFromLink.NavigateUrl += "&IsDlg=1";
            }
        }

        /// <summary>
        /// Lets the base editor initialize the shared lookup settings first, then fills the
        /// cascaded-only controls.
        /// </summary>
        public override void InitializeWithField(SPField @field)
        {
            base.InitializeWithField(@field);
            this.Internal_InitializeWithField(@field);
        }

        /// <summary>
        /// Runs only on first load. On postback the controls keep the values the user posted, which
        /// Internal_OnSaveChange then reads.
        /// </summary>
        private void Internal_InitializeWithField(SPField @field)
        {
            if (!this.IsPostBack)
            {
                CascadedLookup cascadedLookup = @field as CascadedLookup;
                InputForm_CascadedViewFilter.LabelText = SPEncode.HtmlEncode(CascadedLookupFieldEditorRes.CascadedViewFilterTitle);
                CbxSortingbySelectedView.Text = SPEncode.HtmlEncode(CascadedLookupFieldEditorRes.UseViewSortingTitle);
                ShowEmptyValueWhenNoMatchCbx.Text = CascadedLookupFieldEditorRes.ShowEmptyCheckBox;
                // A field that is not a CascadedLookup gets the view list with nothing
                // preselected. For a cascaded field, the list is filled only when
                // DoesUserHavePermission is true, with its saved view id preselected.
                if (cascadedLookup != null)
                {
                    if (DoesUserHavePermission)
                    {
                        FillDataToViewFilterSelection(cascadedLookup.ViewFilterId.ToString());
                    }
                    ShowEmptyValueWhenNoMatchCbx.Checked = cascadedLookup.ShowEmptyWhenNoItemsMatch;
                    CbxSortingbySelectedView.Checked = cascadedLookup.SortedByView;
                    // Sorting by view needs a view, so with no view filter (Guid.Empty) the
                    // checkbox is cleared whatever SortedByView holds.
                    if (Guid.Empty == cascadedLookup.ViewFilterId)
                    {
                        CbxSortingbySelectedView.Checked = false;
                    }
                }
                else
                {
                    FillDataToViewFilterSelection(string.Empty);
                }
            }
        }


        /// <summary>
        /// Base settings are saved first; the cascaded properties are set only when the field
        /// really is a CascadedLookup.
        /// </summary>
        protected override void Internal_OnSaveChange(SPField field, bool isNewField)
        {
            base.Internal_OnSaveChange(field, isNewField);

            CascadedLookup cascadedLookup = field as CascadedLookup;
            if (cascadedLookup != null)
            {
                cascadedLookup.FilterParentFields = GetFilterSettings();

                // The select's raw posted value is read by its Name. An empty or missing value
                // stores Guid.Empty; this includes a select disabled by CheckLicense, since
                // browsers do not post disabled controls. The "None" option posts Guid.Empty's
                // text and parses to the same value, while text that is not a Guid makes the
                // constructor throw.
                if (!string.IsNullOrEmpty(Request[DdlCascadedViewFilter.Name]))
                {
                    cascadedLookup.ViewFilterId = new Guid(Request[DdlCascadedViewFilter.Name]);
                }
                else
                {
                    cascadedLookup.ViewFilterId = Guid.Empty;
                }
                cascadedLookup.ShowEmptyWhenNoItemsMatch = ShowEmptyValueWhenNoMatchCbx.Checked;
                cascadedLookup.SortedByView = CbxSortingbySelectedView.Checked;
            }
        }

        /// <summary>
        /// Builds (filter field id, parent field id) pairs from posted form fields. Each key
        /// starting with "spbFilterField" is paired with the same key using "spbParentField", e.g.
        /// "spbFilterField3" with "spbParentField3". Rows whose filter field is empty or Guid.Empty
        /// are skipped, and a row with no parent value gets Guid.Empty as its second item. Text
        /// that is not a Guid throws, and pair order follows Request.Form.AllKeys.
        /// </summary>
        public List<Pair> GetFilterSettings()
        {
            string parentFieldColumnID;
            Guid filterFieldId;
            Guid parentFieldId;

            List<Pair> filterSetting = new List<Pair>();

            foreach (var key in Request.Form.AllKeys)
            {
                if (key.StartsWith("spbFilterField"))
                {
                    parentFieldColumnID = key.Replace("spbFilterField", "spbParentField");
                    if (!string.IsNullOrEmpty(Request[key]))
                    {
                        filterFieldId = new Guid(Request[key]);
                        if (filterFieldId != Guid.Empty)
                        {
                            if (!string.IsNullOrEmpty(Request[parentFieldColumnID]))
                            {
                                parentFieldId = new Guid(Request[parentFieldColumnID]);
                                filterSetting.Add(new Pair(filterFieldId, parentFieldId));
                            }
                            else
                            {
                                filterSetting.Add(new Pair(filterFieldId, Guid.Empty));
                            }
                        }
                    }
                }
            }

            return filterSetting;
        }

        /// <summary>
        /// Rebuilds the view options from LookupUtility.GetViewsCanBeFilter for the source web and
        /// list; each Pair holds a view id in First and its display text in Second. A "None" option
        /// with Guid.Empty's value always comes first. An option is preselected only when its id
        /// text equals value exactly, so value must be in Guid.ToString() form, and string.Empty
        /// matches no view.
        /// </summary>
        private void FillDataToViewFilterSelection(string value)
        {
            List<Pair> list = LookupUtility.GetViewsCanBeFilter(base.SourceWebID, base.SourceListID);
            DdlCascadedViewFilter.Items.Clear();
            DdlCascadedViewFilter.Items.Add(new ListItem(CascadedLookupFieldEditorRes.None, Guid.Empty.ToString()));

            foreach (Pair item in list)
            {
                ListItem listItem = new ListItem();
                listItem.Text = item.Second.ToString();
                listItem.Value = item.First.ToString();
                if (listItem.Value == value)
                {
                    listItem.Selected = true;
                }

                DdlCascadedViewFilter.Items.Add(listItem);
            }
        }

        /// <summary>
        /// The license is checked against the cascaded lookup license for the web of the current
        /// HTTP context.
        /// </summary>
        protected override LicenseUtilityEx GetLicenseUtility()
        {
            SPWeb current = SPControl.GetContextWeb(Context);
            return ProjectGlobal.GetLicenseUtilForCascaded(current);
        }

        /// <summary>
        /// Labels are set after the base pre-render, so these are the texts that get rendered.
        /// </summary>
        protected override void Internal_OnPreRender()
        {
            base.Internal_OnPreRender();
            LabelFilterSettingTitle.Text = CascadedLookupFieldEditorRes.FilterSettingsTitle;
            ConvertFromLink.Text = CascadedLookupFieldEditorRes.ConvertFromLink_Text;
        }

        /// <summary>
        /// After the base license check, the cascaded controls follow IsLicenseValid. HtmlSelect
        /// has no Enabled property, so the drop-down is toggled through its disabled attribute; on
        /// a valid license, removing the attribute clears one added earlier.
        /// </summary>
        protected override void CheckLicense()
        {
            base.CheckLicense();
            ShowEmptyValueWhenNoMatchCbx.Enabled = base.IsLicenseValid;
            CbxSortingbySelectedView.Enabled = base.IsLicenseValid;
            if (base.IsLicenseValid)
            {
                DdlCascadedViewFilter.Attributes.Remove("disabled");
            }
            else
            {
                DdlCascadedViewFilter.Attributes.Add("disabled", "disabled");
            }
        }
        
        /// <summary>
        /// RegisterClientScriptBlock places spbResources and spbFilterInfo near the top of the
        /// form, while RegisterStartupScript puts the SPBInitControls call at its end. So both
        /// variables exist, and all referenced controls are rendered, when initialization runs.
        /// Registrations are keyed by page type and name, so a repeated key adds nothing.
        /// </summary>
        protected override void SetStartupScript()
        {
            Type ctype = this.Page.GetType();

            StringBuilder resourcesContext = new StringBuilder();

            // Each entry ends with a comma except the last, which keeps the object literal valid.
            resourcesContext.Append("var spbResources={");
            resourcesContext.AppendFormat("{0}:\"{1}\",", "noneAdditionalFields", CascadedLookupFieldEditorRes.HasNoAdditionalFields);
            resourcesContext.AppendFormat("{0}:\"{1}\",", "filterDesc", CascadedLookupFieldEditorRes.FilterTitleDesc);
            resourcesContext.AppendFormat("{0}:\"{1}\",", "filterFieldDesc", CascadedLookupFieldEditorRes.LinkFieldTitle);
            resourcesContext.AppendFormat("{0}:\"{1}\",", "parentFieldDesc", CascadedLookupFieldEditorRes.ParentFieldTitle);
            resourcesContext.AppendFormat("{0}:\"{1}\",", "addNewFilter", CascadedLookupFieldEditorRes.AddNewFilter);
            resourcesContext.AppendFormat("{0}:\"{1}\",", "parentFieldSameError", CascadedLookupFieldEditorRes.ParentFieldSameError);
            resourcesContext.AppendFormat("{0}:\"{1}\",", "deadlockErrorMessage", CascadedLookupFieldEditorRes.DeadlockErrorMessage);
            resourcesContext.AppendFormat("{0}:\"{1}\"", "filterFieldSameError", CascadedLookupFieldEditorRes.FilterFieldSameError);
            resourcesContext.Append("};");

            Page.ClientScript.RegisterClientScriptBlock(ctype, "spbResources", resourcesContext.ToString(), true);

            // The JSON returned by SetFilterInfo becomes the global spbFilterInfo.
            this.Page.ClientScript.RegisterClientScriptBlock(ctype, "filterInfo", "var spbFilterInfo = " + SetFilterInfo() + ";", true);

            string listInfoServiceUrl = string.Format(CascadedLookupFieldEditor.LIST_INFO_SERVICE_URL, SPContext.Current.Web.ServerRelativeUrl == "/" ? "" : SPContext.Current.Web.ServerRelativeUrl, "ElriFen.CascadedLookup");

            StringBuilder initClientContext = new StringBuilder();
            initClientContext.Append("SPBInitControls({");
            initClientContext.AppendFormat("{0}:'{1}',", "webSelectControlID", this.DropDownListSPWebs.ClientID);
            initClientContext.AppendFormat("{0}:'{1}',", "listSelectControlID", this.DropDownListSourceList.ClientID);
            initClientContext.AppendFormat("{0}:'{1}',", "lookupFieldSelectControlID", this.DropDownListLookupField.ClientID);
            initClientContext.AppendFormat("{0}:'{1}',", "additionalFieldsControlID", this.AdditionalFieldsContainer.ClientID);
            initClientContext.AppendFormat("{0}:'{1}',", "unlimitedLengthInDocLibID", this.cbxUnlimitedLengthInDocLib.ClientID);
            initClientContext.AppendFormat("{0}:'{1}',", "listInfoServiceUrl", listInfoServiceUrl);
            initClientContext.AppendFormat("{0}:'{1}',", "currentWebID", SPContext.Current.Web.ID);
            initClientContext.AppendFormat("{0}:'{1}',", "relationshipPartID", LookupRelationshipsEditor.ClientID + "_inputSectionLookupRelationships");
            initClientContext.AppendFormat("{0}:'{1}',", "cbxAllowMultiValID", this.cbxAllowMultiValue.ClientID);
            initClientContext.AppendFormat("{0}:'{1}',", "defaultValueRadioName", RadioButtonListDefaultValue.UniqueID);
            // Empty when editing a site column, since there is no current list.
            initClientContext.AppendFormat("{0}:'{1}',", "currentListId", this.currentList != null ? this.currentList.ID.ToString() : string.Empty);
            initClientContext.AppendFormat("{0}:'{1}',", "cbxCreateNewItem", this.CheckBoxCreateNewItem.ClientID);
            initClientContext.AppendFormat("{0}:'{1}',", "tbCreateNewItem", this.TextBoxNewItemLinkText.ClientID);
            // Lower-cased bool text: "true" for a site column, "false" inside a list.
            initClientContext.AppendFormat("{0}:'{1}',", "isSiteColumn", (this.currentList==null).ToString().ToLower());
            // Empty for a new field; otherwise the lookup web id stored on the edited field.
            initClientContext.AppendFormat("{0}:'{1}',", "editingWebID", this.currentField == null ? "" : this.currentField.LookupWebId.ToString());
            initClientContext.AppendFormat("{0}:'{1}',", "viewFilterSelectID", this.DdlCascadedViewFilter.ClientID);
            initClientContext.AppendFormat("{0}:'{1}',", "filterFieldSettingID", this.LabelFieldFilterSetting.ClientID);
            initClientContext.AppendFormat("{0}:'{1}',", "addNewFieldLinkID", this.HyperLinkAddNewFilter.ClientID);
            initClientContext.AppendFormat("{0}:'{1}',", "viewSortCheckBoxID", this.CbxSortingbySelectedView.ClientID);
            initClientContext.AppendFormat("{0}:'{1}',", "showEmptyWhenNoFilterCheckBoxID", this.ShowEmptyValueWhenNoMatchCbx.ClientID);
            // Not quoted, because the serializer already produces an array literal of id strings.
            initClientContext.AppendFormat("{0}:{1},", "makeDeadlockFieldIds", javaScriptSerializer.Serialize(CheckDeadLockField()));
            initClientContext.AppendFormat("{0}:'{1}'", "currentFieldId", currentField != null ? currentField.Id.ToString() : string.Empty);
            initClientContext.AppendLine("});");

            this.Page.ClientScript.RegisterStartupScript(ctype, "initClientCodeScript", initClientContext.ToString(), true);
        }

        /// <summary>
        /// Collects what the page script needs for the filter rows and returns it as JSON. The
        /// lookup list's filterable fields come from the source web, which is opened by SourceWebID
        /// and disposed by the using block. The parent candidates come from the current list, or
        /// from the web's available fields for a site column. Both lists get a "None" entry with an
        /// empty value at index 0.
        /// </summary>
        protected string SetFilterInfo()
        {
            FilterInfo filterInfo = new FilterInfo();

            SPList lookupList = null;

            using (SPWeb lookupWeb = SPContext.Current.Site.OpenWeb(this.SourceWebID))
            {
                lookupList = lookupWeb.Lists[this.SourceListID];
                filterInfo.LookupListFilterFields = CascadedUtility.GetLookupListFilterFields(lookupList);
                filterInfo.LookupListFilterFields.Insert(0, new Pair(CascadedLookupFieldEditorRes.None, string.Empty));
            }

            filterInfo.CurrentListParentFields = CascadedUtility.GetCurrentListParentFields(currentList==null ? SPContext.Current.Web.AvailableFields:currentList.Fields);
            filterInfo.CurrentListParentFields.Insert(0, new Pair(CascadedLookupFieldEditorRes.None, string.Empty));

            // FilterSetting always ends with at least one pair. An empty pair stands for one blank
            // row when the field has no saved filters or is not a cascaded lookup.
            CascadedLookup cascadedLookup = this.currentField as CascadedLookup;
            if (cascadedLookup != null)
            {
                filterInfo.FilterSetting = cascadedLookup.FilterParentFields;
                
                if (filterInfo.FilterSetting.Count <= 0)
                {
                    filterInfo.FilterSetting.Add(new Pair(string.Empty, string.Empty));
                }
            }
            else
            {
                filterInfo.FilterSetting = new List<Pair>();
                filterInfo.FilterSetting.Add(new Pair(string.Empty, string.Empty));
            }

            return JsonSerializer<FilterInfo>.Serialize(filterInfo);
        }

        /// <summary>
        /// jQuery is registered before the editor script, and includes are emitted in registration
        /// order, so the editor script loads after it. Both paths go through
        /// ProjectGlobal.AddVersionSuffix.
        /// </summary>
        protected override void RegisterJSFile()
        {
            string jsFileNameJQuery = "jquery.js";
            string targetFileName = jsFileNameJQuery;
            string targetFilePath = string.Format("/_layouts/15/{0}/{1}", "ElriFen.CascadedLookup", targetFileName);
            this.Page.ClientScript.RegisterClientScriptInclude(jsFileNameJQuery, ProjectGlobal.AddVersionSuffix(targetFilePath));

            this.Page.ClientScript.RegisterClientScriptInclude("CascadedLookupFieldEditor", ProjectGlobal.AddVersionSuffix(string.Format(CascadedLookupFieldEditor.CASACDED_LOOKUP_FIELD_EDITOR_JS, "ElriFen.CascadedLookup")));
        }

        /// <summary>
        /// True as soon as any parent id is already in the set; a null set or a null list gives
        /// false.
        /// </summary>
        private bool ContainsCollection(HashSet<Guid> cascadedIds,List<Guid> parentFields)
        {
            bool result = false;
            if (cascadedIds != null && parentFields != null)
            {
                foreach(Guid parentFieldId in parentFields)
                {
                    if(cascadedIds.Contains(parentFieldId))
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Finds the other cascaded fields in the current list that depend on the edited field,
        /// directly or through a chain of parents. Making any of them a parent would close a cycle.
        /// The set starts with the edited field's id, and each pass moves into it one map entry
        /// whose parents are already in the set. The foreach stops after one removal because
        /// changing a Dictionary during enumeration throws. Example: B has parent A (edited), C has
        /// parent B and D has parent E; the passes add B, then C, then stop, giving {B, C}.
        /// </summary>
        private HashSet<Guid> CheckDeadLockField()
        {
            HashSet<Guid> deadLockIds = new HashSet<Guid>();
            // For a site column or a field not yet created, the result is empty.
            if (currentList != null&& currentField!=null)
            {
                Dictionary<Guid, List<Guid>> map = new Dictionary<Guid, List<Guid>>();
                
                deadLockIds.Add(currentField.Id);

                foreach (SPField field in currentList.Fields)
                {
                    if (currentField.Id != field.Id && field is CascadedLookup)
                    {
                        CascadedLookup cascadedField = field as CascadedLookup;
                        List<Guid> parentFields = cascadedField.ParentFields;
                        // Fields without parents cannot sit on a dependency chain, so they stay
                        // out of the map.
                        if (parentFields != null &&  parentFields.Count > 0)
                        {
                            map.Add(cascadedField.Id, parentFields);
                        }
                    }
                }

                // count starts at 0, so an empty map never enters the loop. Otherwise, a pass that
                // removes nothing leaves count equal to map.Count, which ends the loop.
                int count = 0;

                while(count != map.Count)
                {
                    count = map.Count;

                    foreach (Guid keyId in map.Keys)
                    {
                        if (ContainsCollection(deadLockIds, map[keyId]))
                        {
                            deadLockIds.Add(keyId);
                            map.Remove(keyId);
                            break;
                        }
                    }
                }

                // The edited field's own id only seeds the search and is not returned.
                deadLockIds.Remove(currentField.Id);
            }

            return deadLockIds;
        }
    }

    /// <summary>
    /// Data handed to the page script as spbFilterInfo: the lookup list's filter fields, the
    /// current list's parent candidates and the saved filter pairs, each as a list of Pair.
    /// </summary>
    public class FilterInfo
    {
        private List<Pair> lookupListFilterFields;

        private List<Pair> currentListParentFields;

        private List<Pair> filterSetting;

        public List<Pair> LookupListFilterFields
        {
            get
            {
                return lookupListFilterFields;
            }
            set
            {
                lookupListFilterFields = value;
            }
        }

        public List<Pair> CurrentListParentFields
        {
            get
            {
                return currentListParentFields;
            }
            set
            {
                currentListParentFields = value;
            }
        }

        public List<Pair> FilterSetting
        {
            get
            {
                return filterSetting;
            }
            set
            {
                filterSetting = value;
            }
        }

        public FilterInfo()
        {
        }
    }
}
