/*
 * Renders the single-value cascaded lookup edit control, whose choices are narrowed by filter
 * values. Each configured filter pair links a source-list field (First) to a parent column on the
 * form (Second). If that parent is found on the page, its client control ID is passed to script so
 * the lookup can follow its value. If it is not found, a drop-down filled with that source field's
 * values is built in PanelFilters instead. Edit mode creates those drop-downs before the base
 * controls and fills them after the base data. LookupResourceInfo then serializes both kinds of
 * filter, gathered in filterControls, into a RegisterCascadedLookupContext script call.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using ElriFen.CascadedLookup.Utilities;
using ElriFen.CrossSiteLookup.Service;
using ElriFen.CrossSiteLookup.Utilities;
using ElriFen.CrossSiteLookup.WebControls;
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
    public class CascadedLookupField : CrossSiteLookupField
    {
        /// <summary>
        /// Found lazily in the template container. A null result is not cached, so the next read
        /// searches again.
        /// </summary>
        private Panel panelFilters = null;
        protected Panel PanelFilters
        {
            get
            {
                if (panelFilters == null)
                {
                    if (TemplateContainer != null)
                    {
                        panelFilters = TemplateContainer.FindControl("PanelFilters") as Panel;
                    }
                }
                return panelFilters;
            }
        }

        /// <summary>
        /// Alert label found lazily the same way as PanelFilters.
        /// </summary>
        private Label noItemsMatchAlert = null;
        protected Label NoItemsMatchAlert
        {
            get
            {
                if (noItemsMatchAlert == null)
                {
                    if (TemplateContainer != null)
                    {
                        noItemsMatchAlert = TemplateContainer.FindControl("NoItemsMatchAlert") as Label;
                    }
                }
                return noItemsMatchAlert;
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if the bound field is not a CascadedLookup.
        /// LookupResourceInfo reads lookupField directly only after CurrentField has set it.
        /// </summary>
        private CascadedLookup lookupField = null;
        protected CascadedLookup CurrentField
        {
            get
            {
                if (lookupField == null)
                {
                    lookupField = (CascadedLookup)Field;
                }
                return lookupField;
            }
        }

        /// <summary>
        /// Source-list fields that get their own filter drop-down because no parent form field
        /// drives them. Built once and cached, even when empty.
        /// </summary>
        private List<SPField> lonelySourceFields = null;

        /// <summary>
        /// Maps a source-field GUID (pair First) to the parent FormField found on the form.
        /// </summary>
        private Dictionary<Guid, FormField> parentFields = null;

        /// <summary>
        /// Client filter descriptors from both CreateFilterControls and GetCascadedInfo. Both must
        /// add to it before LookupResourceInfo serializes it.
        /// </summary>
        private List<ClientFilterFieldInfo> filterControls = new List<ClientFilterFieldInfo>();

        /// <summary>
        /// Drop-downs made in CreateFilterControls and filled later in FillDataForFilters.
        /// </summary>
        private List<DropDownList> lonelyFilterCollection = new List<DropDownList>();
        #region object override

        protected override string DefaultTemplateName
        {
            get { return "ElriFen_CascadedLookupField"; }
        }

        protected override string ProjectName
        {
            get { return "ElriFen.CascadedLookup"; }
        }

        /// <summary>
        /// A pair counts as lonely when its parent GUID is empty or no ParentFields entry wraps a
        /// field with that ID. For example, (A, Guid.Empty) adds field A, while (B, P) with P found
        /// on the form is skipped. Source fields missing from the list are dropped, and a null
        /// SourceList yields an empty list.
        /// </summary>
        protected List<SPField> LonelySourceFields
        {
            get
            {
                if (lonelySourceFields == null)
                {
                    lonelySourceFields = new List<SPField>();
                    var sourceList = CurrentField.SourceList;
                    if (sourceList != null)
                    {
                        foreach (var item in CurrentField.FilterParentFields)
                        {
                            // new Guid(string) throws FormatException when the stored value is not
                            // a GUID string.
                            Guid parentFieldID = new Guid(item.Second.ToString());

                            // On a dictionary, FirstOrDefault returns a default KeyValuePair whose
                            // Value is null, and that null is how "no parent on the form" is
                            // detected.
                            if (parentFieldID == Guid.Empty || ParentFields.FirstOrDefault(p => p.Value.Field.Id == parentFieldID).Value == null)
                            {
                                SPField field = sourceList.Fields.TryGetFieldByID(new Guid(item.First.ToString()));
                                if (field != null)
                                {
                                    lonelySourceFields.Add(field);
                                }
                            }
                        }
                    }

                }
                return lonelySourceFields;
            }
        }

        /// <summary>
        /// Pairs with an empty parent GUID, or whose parent is not found under Parent, are left
        /// out. Add throws ArgumentException if two pairs share the same source-field GUID.
        /// </summary>
        protected Dictionary<Guid, FormField> ParentFields
        {
            get
            {
                if (parentFields == null)
                {
                    parentFields = new Dictionary<Guid, FormField>();
                    var sourceList = CurrentField.SourceList;
                    foreach (var item in CurrentField.FilterParentFields)
                    {
                        Guid parentFieldID = new Guid(item.Second.ToString());

                        if (parentFieldID != Guid.Empty)
                        {

                            FormField parentFormField = CascadedUtility.FindFormField(Parent, parentFieldID);
                            if (parentFormField != null)
                            {
                                parentFields.Add(new Guid(item.First.ToString()), parentFormField);
                            }
                        }
                    }

                }

                return parentFields;
            }
        }

        /// <summary>
        /// Emitted to script as Multi:"False".
        /// </summary>
        protected override bool IsMulti
        {
            get
            {
                return false;
            }
        }


        #endregion

        /// <summary>
        /// Filter drop-downs are created and added to filterControls first, then the base edit
        /// controls are built.
        /// </summary>
        protected override void Internal_CreateControlsForEditMode()
        {
            CreateFilterControls();
            base.Internal_CreateControlsForEditMode();
        }

        /// <summary>
        /// The reverse of creation order: base data first, then the filter drop-down items.
        /// </summary>
        protected override void FillDataToEditControls()
        {
            base.FillDataToEditControls();
            FillDataForFilters();
        }

        public override void Validate()
        {
            base.Validate();
        }

        /// <summary>
        /// Overrides the base step with an empty body.
        /// </summary>
        protected override void FillViewFilters()
        {
        }

        /// <summary>
        /// Always returns an empty list, so this path yields no source items.
        /// </summary>
        protected override System.Collections.Generic.List<LookupValue> GetItemsFromSourceList()
        {
            return new List<LookupValue>();
        }

        /// <summary>
        /// Each include is registered under a fixed key with the page type, so several fields on
        /// one page add each script once.
        /// </summary>
        protected override void RegisterJavascript()
        {
            Type type = Page.GetType();

            Page.ClientScript.RegisterClientScriptInclude(type, "SPB_LOOKUP_JQUERY", ProjectGlobal.AddVersionSuffix(string.Format("/_layouts/15/{0}/jquery.js", ProjectName)));
            Page.ClientScript.RegisterClientScriptInclude(type, "SPB_CASCADEDLOOKUP", ProjectGlobal.AddVersionSuffix(string.Format("/_layouts/15/{0}/CascadedLookupField.min.js", ProjectName)));
        }

        /// <summary>
        /// GetCascadedInfo runs first so parent filters are in filterControls before serialization.
        /// Keys are written as key:"value", each followed by a comma, with Filters last. Booleans
        /// format as "True" or "False", so IsMulti false becomes Multi:"False".
        /// </summary>
        protected override void LookupResourceInfo()
        {
            SPList lookupList = CurrentField.SourceList;
            GetCascadedInfo(lookupList);

            StringBuilder context = new StringBuilder();
            context.Append("RegisterCascadedLookupContext({");

            context.AppendFormat("{0}:\"{1}\",", "SiteId", SPContext.Current.Site.ID.ToString("B"));
            context.AppendFormat("{0}:\"{1}\",", "WebId", lookupField.LookupWebId.ToString("B"));
            if (lookupList != null)
            {
                context.AppendFormat("{0}:\"{1}\",", "ListId", lookupList.ID.ToString("B"));
                // Lists that cannot be added through a dialog form send their default view URL.
                // Other lists send the new-item form URL.
                if (!CanBeAddedInDialogForm(lookupList.BaseTemplate))
                {
                    string _defaultViewUrl = lookupList.DefaultViewUrl;
                    context.AppendFormat("{0}:\"{1}\",", "SourceListDefaultViewUrl", _defaultViewUrl);
                }
                else
                {
                    string _formUrl = lookupList.Forms[PAGETYPE.PAGE_NEWFORM].ServerRelativeUrl;
                    context.AppendFormat("{0}:\"{1}\",", "SourceListNewFormUrl", _formUrl);
                }

                // Handler URL built under the current web, sent under the key CurrentWebUrl.
                context.AppendFormat("{0}:\"{1}\",", "CurrentWebUrl", Web.Url + string.Format("/_layouts/15/{0}/LookupHander.ashx", this.ProjectName));

            }
            context.AppendFormat("{0}:\"{1}\",", "ViewId", CurrentField.ViewFilterId.ToString("B"));
            context.AppendFormat("{0}:\"{1}\",", "ViewSort", CurrentField.SortedByView);
            context.AppendFormat("{0}:\"{1}\",", "LookupField", lookupField.LookupField);
            context.AppendFormat("{0}:\"{1}\",", "RemoveDuplicated", lookupField.RemoveDuplicateItems);
            context.AppendFormat("{0}:\"{1}\",", "ContentControlId", SelectValueControl.ClientID);
            context.AppendFormat("{0}:\"{1}\",", "Multi", IsMulti);
            context.AppendFormat("{0}:\"{1}\",", "CreateItemLinkId", CreateItemHyperLink.ClientID);
            context.AppendFormat("{0}:\"{1}\",", "IsDefaultValueNone", CurrentField.IsDefaultValueNone);
            // Inverted flag: ShowAllItemNoMatch is "True" when ShowEmptyWhenNoItemsMatch is false.
            context.AppendFormat("{0}:\"{1}\",", "ShowAllItemNoMatch", !CurrentField.ShowEmptyWhenNoItemsMatch);
            context.AppendFormat("{0}:\"{1}\",", "NoMatchAlertId", NoItemsMatchAlert.ClientID);
            // JSON array with no trailing comma, because it is the last property before the
            // closing brace.
            context.AppendFormat("{0}:{1}", "Filters", JsonSerializer<List<ClientFilterFieldInfo>>.Serialize(filterControls));
            context.Append("});");

            // Keyed by this control's ClientID, so each field instance on the page registers its
            // own context block.
            Page.ClientScript.RegisterClientScriptBlock(Page.GetType(), ClientID, context.ToString(), true);


            // The alert starts hidden with display:none; only its text is set here.
            NoItemsMatchAlert.Text = Resources.ElriFen_CascadedLookup.Message_AllItemDisplayedForNoFilter;
            NoItemsMatchAlert.Style.Add(HtmlTextWriterStyle.Display, "none");

        }

        /// <summary>
        /// Adds one ClientFilterFieldInfo per parent mapping whose source field exists in the
        /// lookup list. Parents the current user cannot access are skipped. Lookup parents also
        /// carry their lookup web and list. If the user cannot edit the parent, the control ID is
        /// replaced by the parent's internal name and the type is set to "Text".
        /// </summary>
        private void GetCascadedInfo(SPList lookupList)
        {
            // Permission checks run against the list that holds this cascaded field.
            var columnPermission = Integration.Permission.PermissionFactory.Create<Integration.Permission.IColumnPermission>(CurrentField.ParentList);

            if (lookupList != null)
            {
                if (ParentFields != null)
                {
                    foreach (var item in ParentFields)
                    {
                        SPField sourceField = lookupList.Fields.TryGetFieldByID(item.Key);
                        if (sourceField != null)
                        {
                            FormField formField = item.Value;
                            if (formField != null)
                            {
                                //check if user has permission to access the field
                                if (!columnPermission.DoesUserHavePermissionToAccessField(SPContext.Current.Web.CurrentUser, formField.Field.Id))
                                {
                                    continue;
                                }

                                string parentColumnInternal = null;
                                // parentColumnInternal receives the type keyword chosen by
                                // GetClientControlID, such as "splookup" or "choice", not a column
                                // name.
                                string parentClientID = GetClientControlID(formField, out parentColumnInternal);
                                ClientFilterFieldInfo info = new ClientFilterFieldInfo(sourceField.InternalName, parentColumnInternal, parentClientID);

                                SPFieldLookup parentLookupField = formField.Field as SPFieldLookup;
                                if (parentLookupField != null)
                                {
                                    info.LookupWeb = parentLookupField.LookupWebId.ToString("B");
                                    info.LookupList = parentLookupField.LookupList;
                                }

                                // Access was already confirmed above; this narrower edit check
                                // only changes how the parent is described to script.
                                if (!columnPermission.DoesUserHavePermissionToEditField(SPContext.Current.Web.CurrentUser, formField.Field.Id))
                                {
                                    info.FieldControlId = formField.Field.InternalName;
                                    info.FieldType = "Text";
                                }

                                filterControls.Add(info);
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one div per lonely field, holding a label and a drop-down. IDs combine ClientID
        /// and the internal name, so ClientID "ctl00_f" and field "Status" give
        /// "ctl00_f_Status_filter". Each drop-down is also registered for script with the type
        /// keyword "lonelyFilter".
        /// </summary>
        private void CreateFilterControls()
        {
            var sourceList = CurrentField.SourceList;

            var filterFields = LonelySourceFields;
            HtmlGenericControl lastFilter = null;

            foreach (SPField field in filterFields)
            {
                HtmlGenericControl filterContainer = new HtmlGenericControl("div");
                filterContainer.Style.Add(HtmlTextWriterStyle.PaddingBottom, "10px");

                Label filterTitle = new Label();
                filterTitle.ID = string.Format("{0}_{1}_message", this.ClientID, field.InternalName);
                // Label text is rendered without encoding, so the field title is HTML-encoded
                // before formatting.
                filterTitle.Text = string.Format(Resources.CascadedLookupFieldEditorRes.FilterByField, HttpUtility.HtmlEncode(field.Title));

                DropDownList ddlFilters = new DropDownList();
                ddlFilters.ID = string.Format("{0}_{1}_filter", this.ClientID, field.InternalName);
                // FillDataForFilters and the empty-value text read these attributes back.
                ddlFilters.Attributes["sourceField"] = field.InternalName;
                ddlFilters.Attributes["fieldTitle"] = field.Title;
                filterContainer.Controls.Add(filterTitle);
                filterContainer.Controls.Add(ddlFilters);
                PanelFilters.Controls.Add(filterContainer);

                lonelyFilterCollection.Add(ddlFilters);
                filterControls.Add(new ClientFilterFieldInfo(field.InternalName, "lonelyFilter", ddlFilters.ClientID));
                lastFilter = filterContainer;
            }

            // Only the final filter container has its bottom padding reduced from 10px to 5px.
            if (lastFilter != null)
            {
                lastFilter.Style[HtmlTextWriterStyle.PaddingBottom] = "5px";
            }
        }

        /// <summary>
        /// Every drop-down gets a width of 250. A drop-down whose field has no entry in
        /// filterValues is left with no items. Otherwise it gets a "no filter" item with value "0",
        /// then the values sorted with the default string comparer.
        /// </summary>
        private void FillDataForFilters()
        {
            var filterValues = ProjectGlobal.LookupValueServices.GetFilterValues(CurrentField, LonelySourceFields.Select(p => p.InternalName));

            foreach (DropDownList filter in lonelyFilterCollection)
            {
                filter.Width = new Unit(250);
                string fieldName = filter.Attributes["sourceField"];
                if (filterValues.ContainsKey(fieldName))
                {
                    var valuesSet = filterValues[fieldName].ToList();
                    valuesSet.Sort();

                    filter.Items.Add(new ListItem(Resources.CascadedLookupFieldEditorRes.NoFilter, "0"));
                    foreach (string p in valuesSet)
                    {
                        string filterText = p;

                        // An empty value keeps an empty item value but shows formatted text built
                        // from the lowercased field title.
                        if (string.IsNullOrEmpty(p))
                        {
                            filterText = string.Format(Resources.CascadedLookupFieldEditorRes.EmptyFieldValueFormat, filter.Attributes["fieldTitle"].ToLowerInvariant());
                        }

                        filter.Items.Add(new ListItem(filterText, p));
                    }
                }
            }
        }

        /// <summary>
        /// Maps the parent field's type name to a client type keyword and the client ID of its
        /// input control. Unknown types get "text". If no ID is found, the fallback is
        /// "{InternalName}_{Id}_", so field Region becomes "Region_&lt;guid&gt;_".
        /// </summary>
        private string GetClientControlID(FormField parentFormField, out string fieldType)
        {
            string clientId = "";
            switch (parentFormField.Field.TypeAsString)
            {
                case "Lookup":
                    fieldType = "splookup";
                    clientId = GetClientIdInLookupField(parentFormField);
                    break;
                case "LookupMulti":
                    fieldType = "splookupmulti";
                    clientId = GetClientIdInMultipleLookupField(parentFormField);
                    // Multi lookups first fall back to a "_SelectResult"-suffixed ID before the
                    // general fallback below.
                    if (string.IsNullOrEmpty(clientId))
                    {
                        clientId = string.Format("{0}_{1}_SelectResult", parentFormField.Field.InternalName, parentFormField.Field.Id.ToString());
                    }
                    break;
                // OutcomeChoice is handled exactly like Choice.
                case "OutcomeChoice":
                case "Choice":
                    fieldType = "choice";
                    clientId = GetClientIdInChoiceField(parentFormField);
                    break;
                case "MultiChoice":
                    fieldType = "multichoice";
                    clientId = GetClientIdInMultiChoiceField(parentFormField);
                    // Multi-choice fields first fall back to a "_MultiChoiceOption"-suffixed ID.
                    if (string.IsNullOrEmpty(clientId))
                    {
                        clientId = string.Format("{0}_{1}_MultiChoiceOption", parentFormField.Field.InternalName, parentFormField.Field.Id.ToString());
                    }
                    break;
                // The cross-site and cascaded types share finders, one for single and one for
                // multi, but send different type keywords.
                case "Rentanor.SharePoint.LookupPro.CrossSiteLookup":
                    fieldType = "spbCrossSite";
                    clientId = GetClientIdInCrossSiteLookup(parentFormField);
                    break;
                case "Rentanor.SharePoint.LookupPro.CrossSiteLookup.Multi":
                    fieldType = "spbCrossSiteMulti";
                    clientId = GetClientIdInCrossSiteLookupMulti(parentFormField);
                    break;
                case "Rentanor.SharePoint.LookupPro.CascadedLookup":
                    fieldType = "spbCascaded";
                    clientId = GetClientIdInCrossSiteLookup(parentFormField);
                    break;
                case "Rentanor.SharePoint.LookupPro.CascadedLookup.Multi":
                    fieldType = "spbCascadedMulti";
                    clientId = GetClientIdInCrossSiteLookupMulti(parentFormField);
                    break;
                default:
                    fieldType = "text";
                    clientId = "";
                    break;
            }
            if (string.IsNullOrEmpty(clientId))
            {
                clientId = string.Format("{0}_{1}_", parentFormField.Field.InternalName, parentFormField.Field.Id.ToString());
            }
            return clientId;
        }

        /// <summary>
        /// Returns the ID of the first TextBox or DropDownList the search finds, or "" when none is
        /// found.
        /// </summary>
        private string GetClientIdInLookupField(FormField formField)
        {
            Control control = formField.FindControlRecursivly(c => c is TextBox || c is DropDownList);
            if (control != null)
            {
                return control.ClientID;
            }
            return "";
        }

        /// <summary>
        /// Finds the control whose ID is "SelectResult"; returns "" if absent.
        /// </summary>
        private string GetClientIdInMultipleLookupField(FormField parentFormField)
        {
            Control control = parentFormField.FindControlRecursivly(p => p.ID == "SelectResult");
            if (control != null)
            {
                return control.ClientID;
            }
            return "";
        }

        /// <summary>
        /// A RadioButton match yields one option's ID, not a group ID.
        /// </summary>
        private string GetClientIdInChoiceField(FormField parentFormField)
        {
            Control control = parentFormField.FindControlRecursivly(p => p is RadioButton || p is DropDownList);
            if (control != null)
            {
                return control.ClientID;
            }
            return "";
        }

        /// <summary>
        /// Returns the first CheckBox found, so only one option's ID is reported.
        /// </summary>
        private string GetClientIdInMultiChoiceField(FormField parentFormField)
        {
            Control control = parentFormField.FindControlRecursivly(p => p is CheckBox);
            if (control != null)
            {
                return control.ClientID;
            }
            return "";
        }

        /// <summary>
        /// Used for both single cross-site and cascaded parents; matches the "SPBDropdown" ID.
        /// </summary>
        private string GetClientIdInCrossSiteLookup(FormField parentFormField)
        {
            Control control = parentFormField.FindControlRecursivly(p => p.ID == "SPBDropdown");
            if (control != null)
            {
                return control.ClientID;
            }
            return "";
        }

        /// <summary>
        /// Used for both multi variants; matches the "MultiLookupPickerControl" ID.
        /// </summary>
        private string GetClientIdInCrossSiteLookupMulti(FormField parentFormField)
        {
            Control control = parentFormField.FindControlRecursivly(p => p.ID == "MultiLookupPickerControl");
            if (control != null)
            {
                return control.ClientID;
            }
            return "";
        }
    }
}
