/*
 * Edits and displays a single lookup into an item of a source list through a templated select
 * control. In New and Edit mode, CreateChildControls finds the template controls and, on first
 * load or in inline edit, fills the select with encoded choices and the current value. OnPreRender
 * then includes the scripts, writes one page-wide client context, and writes a per-control context
 * object that points client code at the lookup handler. When the field reports throttling, the
 * edit controls are replaced by a message and nothing is registered. In Display mode, folder-mode
 * fields render a lookup grid. Virtual members let a subclass change how items are fetched, which
 * select control is used and what shape the value takes, as the multi-value field in this document
 * does.
 */
using System;
using System.Text;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System.Globalization;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ElriFen.CrossSiteLookup.Utilities;
using Microsoft.SharePoint.Utilities;
using ElriFen.SharePoint.WebControls;
using ElriFen.CrossSiteLookup.Service;

namespace ElriFen.CrossSiteLookup.WebControls
{
    public class CrossSiteLookupField : BaseFieldControl
    {
        /// <summary>
        /// Cached result of FindLookupValueSelectControl, filled on the first read made after a
        /// template container exists.
        /// </summary>
        private LookupValueSelectControl m_selectValueControl;

        /// <summary>
        /// Found in edit mode; later read by SetCreateItemHyperLink and LookupResourceInfo during
        /// pre-render, so edit-mode child controls must be created first.
        /// </summary>
        protected HyperLink CreateItemHyperLink;
        protected HtmlSelect DropdownSelect;
        /// <summary>
        /// Set only in Display mode for folder-mode fields; when set, RenderFieldForDisplay renders
        /// it instead of the default display.
        /// </summary>
        protected GridControl GridControl;

        /// <summary>
        /// IDs of template controls looked up through TemplateContainer.FindControl.
        /// </summary>
        protected static string PURCHASE_LINK = "PurchaseLink";
        protected static string VIEW_FILTER = "ViewFilter";
        protected static string SELECT_LABEL = "SelectLabel";

        /// <summary>
        /// Set as a side effect of the first read of Choices. SetFieldControlValue uses it to
        /// preselect the first item in New mode, so Choices must be read before the value is set,
        /// as FillDataToEditControls does.
        /// </summary>
        private LookupValue firstLookupValue;
        private string choices;
        /// <summary>
        /// Null until Throttled is first read; it then holds the field's flag for the rest of the
        /// request.
        /// </summary>
        private Boolean? m_throttled;
        private CrossSiteLookup currentField;

        protected CrossSiteLookup CurrentField
        {
            get
            {
                if (currentField == null)
                {
                    currentField = Field as CrossSiteLookup;
                }
                return currentField;
            }
        }

        internal bool Throttled
        {
            get
            {
                if (!m_throttled.HasValue)
                {
                    m_throttled = (this.Field as CrossSiteLookup).Throttled;
                }
                return m_throttled.Value;
            }
        }

        /// <summary>
        /// Built once per request and cached. With no source list, or when throttled, it becomes an
        /// empty string and firstLookupValue stays null. Otherwise it holds the encoded item list,
        /// and the first item is remembered.
        /// </summary>
        protected string Choices
        {
            get
            {
                if (choices == null)
                {
                    if (CurrentField.SourceList != null && !Throttled)
                    {
                        List<LookupValue> lookupDatas = GetItemsFromSourceList();
                        if (lookupDatas.Count > 0)
                        {
                            firstLookupValue = lookupDatas[0];
                        }
                        choices = LookupUtility.LookupValueEncode(lookupDatas);
                    }
                    else
                    {
                        choices = string.Empty;
                    }
                }
                return choices;
            }
        }

        protected virtual string ProjectName
        {
            get
            {
                return ProjectGlobal.ProjectName;
            }
        }

        /// <summary>
        /// A read made before the template container exists returns null, and the lookup is retried
        /// on the next read.
        /// </summary>
        protected LookupValueSelectControl SelectValueControl
        {
            get
            {

                if (m_selectValueControl == null)
                {
                    if (TemplateContainer != null)
                    {
                        m_selectValueControl = FindLookupValueSelectControl();
                    }
                }

                return m_selectValueControl;
            }
        }

        protected override string DefaultTemplateName
        {
            get
            {
                return "ElriFen_CrossSiteLookupField";
            }
        }

        /// <summary>
        /// The posted SelectValue is parsed only on postback, so on first load the getter returns
        /// null whatever the item holds. For example, "12" gives a boxed 12, while "" or "0" gives
        /// null. A value that is not a number makes int.Parse throw.
        /// </summary>
        public override object Value
        {
            get
            {
                EnsureChildControls();
                int selectedId = 0;
                if (SelectValueControl != null)
                {
                    if (Page.IsPostBack)
                    {
                        string selectedValue = SelectValueControl.SelectValue;
                        selectedId = string.IsNullOrEmpty(selectedValue) ? 0 : int.Parse(selectedValue, CultureInfo.InstalledUICulture);
                    }
                }

                if (selectedId == 0)
                {
                    return null;
                }
                else
                {
                    return selectedId;
                }
            }
            set
            {
                // Child controls must exist so that SelectValueControl can be found before the
                // value is written.
                EnsureChildControls();
                this.SetFieldControlValue(value);
            }
        }

        protected virtual bool IsMulti
        {
            get
            {
                return false;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.EnsureChildControls();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Scripts and client context are registered only in New and Edit mode when not
            // throttled. This matches Internal_CreateChildControls, which builds no edit controls
            // when throttled.
            if (ControlMode == SPControlMode.New || ControlMode == SPControlMode.Edit)
            {
                if (!Throttled)
                {
                    Internal_OnPreRender();
                }
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            this.EnsureChildControls();
            Internal_CreateChildControls();
        }

        /// <summary>
        /// A required field fails only when no positive ID is selected and the source list exists
        /// and has items. An empty or missing source list lets an empty required value pass.
        /// Display mode and controls already marked invalid are skipped.
        /// </summary>
        public override void Validate()
        {
            if (this.ControlMode != SPControlMode.Display && this.IsValid)
            {
                int iValue = 0;

                if (Value != null)
                {
                    iValue = ((int)Value);
                }

                if (iValue <= 0 && this.Field.Required)
                {
                    if (CurrentField.SourceList != null && CurrentField.SourceList.ItemCount != 0)
                    {
                        this.IsValid = false;
                        this.ErrorMessage = Microsoft.SharePoint.SPResource.GetString("MissingRequiredField", new object[0]);
                    }
                }
            }
        }

        protected override void RenderFieldForDisplay(HtmlTextWriter output)
        {
            if (GridControl != null)
            {
                GridControl.RenderControl(output);
            }
            else
            {
                base.RenderFieldForDisplay(output);
            }
        }

        /// <summary>
        /// Fills the text of the optional purchase link; a template without that control is left as
        /// is.
        /// </summary>
        protected virtual void SetControlResources()
        {
            HyperLink hyperLink = (HyperLink)TemplateContainer.FindControl(PURCHASE_LINK);
            if (hyperLink != null)
            {
                hyperLink.Text = Resource.CrossSiteLookupFieldEditorRes.PurchaseLinkText;
            }
        }

        /// <summary>
        /// Resource text is applied first, then the create-item link is located. On first load or
        /// in inline edit, choices and the value are filled. On an ordinary postback, the control
        /// keeps what the browser posted.
        /// </summary>
        protected virtual void Internal_CreateControlsForEditMode()
        {
            CrossSiteLookup crosssiteField = (CrossSiteLookup)Field;

            SetControlResources();

            CreateItemHyperLink = (HyperLink)TemplateContainer.FindControl("CreateItemHyperLink");

            // Render New/Display, Fill "Choices" to dropdownselect
            // Render Edit in PostBack, Don't Fill Choices
            if (!Page.IsPostBack || (Microsoft.SharePoint.SPContext.Current.ViewContext.View != null && Microsoft.SharePoint.SPContext.Current.ViewContext.View.InlineEdit == "TRUE"))
            {
                FillDataToEditControls();
            }
        }

        protected virtual void FillDataToEditControls()
        {
            // Reading Choices here sets firstLookupValue before SetFieldControlValue needs it.
            SelectValueControl.OptionResources = Choices;

            // Set field control value,Just run at: !Page.IsPostBack; inline edit mode
            SetFieldControlValue(ListItemFieldValue);

            FillViewFilters();
        }

        /// <summary>
        /// Empty hook; the multi-value subclass emits its picker CSS here.
        /// </summary>
        protected virtual void RegisterCSS()
        {
        }

        /// <summary>
        /// Fixed keys make several lookup fields on one page include each file only once. Both URLs
        /// are passed through ProjectGlobal.AddVersionSuffix.
        /// </summary>
        protected virtual void RegisterJavascript()
        {
            Type type = Page.GetType();
            Page.ClientScript.RegisterClientScriptInclude(type, "SPB_LOOKUP_JQUERY", ProjectGlobal.AddVersionSuffix(string.Format("/_layouts/{0}/jquery.js", ProjectName)));
            Page.ClientScript.RegisterClientScriptInclude(type, "SPB_CROSSSITE_FORM", ProjectGlobal.AddVersionSuffix(string.Format("/_layouts/{0}/CrossSiteLookupField.min.js", ProjectName)));
        }

        /// <summary>
        /// Writes an ID and display text into the select control. A value that is not an
        /// SPFieldLookupValue, including null, falls back to ID "0" and the default none text.
        /// </summary>
        protected virtual void SetFieldControlValue(object value)
        {
            SPFieldLookupValue lookupvalue = value as SPFieldLookupValue;
            CrossSiteLookup currentCrossSiteField = (CrossSiteLookup)Field;
            if (SelectValueControl != null)
            {
                // Set value and choices:
                // Run at: (First load/inlineEdit Mode) collect data and fill
                if (Page != null && !Page.IsPostBack || (Page != null && Microsoft.SharePoint.SPContext.Current.ViewContext.View != null && Microsoft.SharePoint.SPContext.Current.ViewContext.View.InlineEdit == "TRUE"))
                {
                    //if no value, set value "0"
                    string valueID = "0";

                    string valueText = Resource.CrossSiteLookupFieldEditorRes.DefaultValueNone;

                    // if is not none and has select value; parse it to get value fields
                    if (lookupvalue != null)
                    {
                        valueID = lookupvalue.LookupId.ToString();
                        valueText = this.Field.GetFieldValueAsText(lookupvalue);
                        // Collapses doubled semicolons in the display text, for example "a;;b"
                        // becomes "a;b".
                        valueText = valueText.Replace(";;", ";");
                    }

                    //new mode: fill first lookuped field
                    if (!(currentCrossSiteField.IsDefaultValueNone) && this.ControlMode == SPControlMode.New && firstLookupValue != null)
                    {
                        // This replaces any value taken from the item, so in New mode, when
                        // IsDefaultValueNone is false and a first source item exists, that item is
                        // always selected.
                        valueID = firstLookupValue.ID;
                        valueText = firstLookupValue.Name;
                    }

                    // to fill data
                    SelectValueControl.SelectValue = valueID;
                    SelectValueControl.SelectText = valueText;
                }
            }
        }

        /// <summary>
        /// Returns no items here, so Choices encodes an empty list unless a subclass overrides this
        /// method.
        /// </summary>
        protected virtual List<LookupValue> GetItemsFromSourceList()
        {
            return new List<LookupValue>();
        }

        protected virtual LookupValueSelectControl FindLookupValueSelectControl()
        {
            return TemplateContainer.FindControl("SPBDropdown") as LookupValueSelectControl;
        }

        /// <summary>
        /// Rebuilds the view filter list from scratch. A No filter entry with an empty value comes
        /// first. When FilterByView is on and the source list exists, each non-hidden view follows,
        /// keyed by its ID string. The label and the dropdown are shown only when FilterByView is
        /// on.
        /// </summary>
        protected virtual void FillViewFilters()
        {
            Label selectLabel = TemplateContainer.FindControl(SELECT_LABEL) as Label;
            if (selectLabel != null)
            {
                selectLabel.Text = Resource.CrossSiteLookupFieldEditorRes.FilterByView;
            }
            DropDownList ddlView = TemplateContainer.FindControl(VIEW_FILTER) as DropDownList;
            if (ddlView != null)
            {
                ddlView.Items.Clear();
                ddlView.Items.Add(new ListItem(Resource.CrossSiteLookupFieldEditorRes.NoFilter, string.Empty));
                CrossSiteLookup crossSiteField = Field as CrossSiteLookup;
                // If filterbyview show view list
                if (crossSiteField.FilterByView)
                {
                    SPList sourceList = crossSiteField.SourceList;
                    if (sourceList != null)
                    {
                        SPView view;
                        foreach (SPView tempView in sourceList.Views)
                        {
                            view = tempView;
                            if (!view.Hidden)
                            {
                                ddlView.Items.Add(new ListItem(view.Title, view.ID.ToString()));
                            }
                        }
                    }

                    selectLabel.Visible = true;
                    ddlView.Visible = true;
                }
                else
                {
                    selectLabel.Visible = false;
                    ddlView.Visible = false;
                }
            }
        }

        /// <summary>
        /// Emits a script block that calls RegisterCrossSiteLookupContext with an object literal.
        /// Every entry ends in a comma, and the closing end:'end' entry keeps that last comma
        /// valid. The block is keyed by this control's ClientID, so each field on the page
        /// registers its own context.
        /// </summary>
        protected virtual void LookupResourceInfo()
        {
            CrossSiteLookup lookupField = this.CurrentField;
            SPList lookupList = lookupField.SourceList;

            StringBuilder sb = new StringBuilder();
            sb.Append("RegisterCrossSiteLookupContext({");
            // The "B" format wraps GUIDs in braces, for example
            // {00000000-0000-0000-0000-000000000000} style text.
            sb.AppendFormat("{0}:\"{1}\",", "SiteId", SPContext.Current.Site.ID.ToString("B"));
            sb.AppendFormat("{0}:\"{1}\",", "WebId", lookupField.LookupWebId.ToString("B"));
            string sourceListUrl;
            if (lookupList != null)
            {
                sb.AppendFormat("{0}:\"{1}\",", "ListId", lookupList.ID.ToString("B"));
                // Lists that can't take the new-item dialog send their default view URL; the
                // others send their new form URL. The client receives exactly one of the two keys,
                // and only when the source list exists.
                if (!CanBeAddedInDialogForm(lookupList.BaseTemplate))
                {
                    sourceListUrl = lookupList.DefaultViewUrl;
                    sb.AppendFormat("{0}:\"{1}\",", "SourceListDefaultViewUrl", sourceListUrl);
                }
                else
                {
                    sourceListUrl = lookupList.Forms[PAGETYPE.PAGE_NEWFORM].ServerRelativeUrl;
                    sb.AppendFormat("{0}:\"{1}\",", "SourceListNewFormUrl", sourceListUrl);
                }
                // Handler address built from the current web's URL, not the lookup web's.
                sb.AppendFormat("{0}:\"{1}\",", "CurrentWebUrl", this.Web.Url + string.Format("/_layouts/{0}/LookupHander.ashx", ProjectGlobal.ProjectName));
            }
            sb.AppendFormat("{0}:\"{1}\",", "LookupField", lookupField.LookupField);
            sb.AppendFormat("{0}:\"{1}\",", "FolderMode", lookupField.FolderMode);
            sb.AppendFormat("{0}:\"{1}\",", "RemoveDuplicated", lookupField.RemoveDuplicateItems);
            // These client IDs let client script find the select control, the create-item link and
            // the view filter dropdown.
            sb.AppendFormat("{0}:\"{1}\",", "ContentControlId", SelectValueControl.ClientID);
            sb.AppendFormat("{0}:\"{1}\",", "Multi", IsMulti);
            sb.AppendFormat("{0}:\"{1}\",", "CreateItemLinkId", CreateItemHyperLink.ClientID);
            sb.AppendFormat("{0}:\"{1}\",", "IsDefaultValueNone", CurrentField.IsDefaultValueNone);
            DropDownList ddlView = TemplateContainer.FindControl(VIEW_FILTER) as DropDownList;
            sb.AppendFormat("{0}:\"{1}\",", "ViewFilterId", ddlView.ClientID);
            sb.Append("end:'end'});");
            Page.ClientScript.RegisterClientScriptBlock(Page.GetType(), this.ClientID, sb.ToString(), true);
        }

        /// <summary>
        /// Returns false for surveys and for template number 432, and true for every other
        /// template.
        /// </summary>
        protected bool CanBeAddedInDialogForm(SPListTemplateType template)
        {
            if (template == SPListTemplateType.Survey)
            {
                return false;
            }
            int templateNumber = Convert.ToInt32(template);
            if (templateNumber == 432)
            {
                return false;
            }
            return true;
        }

        private void Internal_CreateChildControls()
        {
            if (ControlMode != SPControlMode.Display)
            {
                // A throttled edit form drops the template controls and shows only the throttle
                // message.
                if (Throttled)
                {
                    this.Controls.Clear();
                    AlertUserAboutThrottled();
                }
                else
                {
                    Internal_CreateControlsForEditMode();
                }
            }
            else
            {
                CrossSiteLookup currentLookupField = Field as CrossSiteLookup;
                // In Display mode, only folder-mode fields get a grid; all others use the base
                // display rendering.
                if (currentLookupField.FolderMode)
                {
                    GridControl = CrossSiteLookupUtility.CreateLookupGrid(this.ListItem, currentLookupField);
                    this.Controls.Add(GridControl);
                }
            }
        }

        /// <summary>
        /// Visibility of the view filter is reapplied on every render, including postbacks where
        /// FillViewFilters is skipped.
        /// </summary>
        private void Internal_OnPreRender()
        {
            DropDownList ddlView = TemplateContainer.FindControl(VIEW_FILTER) as DropDownList;
            Label selectLabel = TemplateContainer.FindControl(SELECT_LABEL) as Label;
            if (ddlView != null && selectLabel != null)
            {
                if (CurrentField.FilterByView)
                {
                    ddlView.Visible = true;
                    selectLabel.Visible = true;
                }
                else
                {
                    ddlView.Visible = false;
                    selectLabel.Visible = false;
                }
            }

            RegisterJavascript();
            RegisterCSS();
            SetCreateItemHyperLink(CurrentField, CurrentField.SourceList);

            // The page-wide SPBLookup_ClientContext variable is written once per page, even with
            // several lookup fields. Its values come from whichever field registers first.
            if (!Page.ClientScript.IsClientScriptBlockRegistered("SPBLookup_ClientContext"))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("var SPBLookup_ClientContext ={");
                sb.AppendFormat("{0}:\"{1}\",", "controlMode", this.ControlMode.ToString());
                sb.AppendFormat("{0}:\"{1}\",", "isPagePostBack", Page.IsPostBack);
                sb.AppendFormat("{0}:\"{1}\",", "webUrl", this.Web.Url);
                // InlineEdit is emitted only when a view is in context; otherwise the key is
                // absent on the client.
                if (Microsoft.SharePoint.SPContext.Current.ViewContext.View != null)
                    sb.AppendFormat("{0}:\"{1}\",", "InlineEdit", Microsoft.SharePoint.SPContext.Current.ViewContext.View.InlineEdit);
                sb.Append("end:'end'};");
                Page.ClientScript.RegisterClientScriptBlock(Page.GetType(), "SPBLookup_ClientContext", sb.ToString(), true);
            }

            // The per-control context comes last, after the script includes and the shared
            // context.
            LookupResourceInfo();
        }

        /// <summary>
        /// Picks the required or optional throttle message and fills in the web application's item
        /// limit in invariant format. The message is HTML-encoded and wrapped in a vertically
        /// centred span.
        /// </summary>
        private void AlertUserAboutThrottled()
        {
            string message;
            uint thresholdValue = this.Web.Site.WebApplication.MaxItemsPerThrottledOperation;
            if (this.Field.Required)
            {
                message = Microsoft.SharePoint.SPResource.GetString("RequiredLookupThrottleMessage", new object[] { thresholdValue.ToString(CultureInfo.InvariantCulture) });
            }
            else
            {
                message = Microsoft.SharePoint.SPResource.GetString("LookupThrottleMessage", new object[] { thresholdValue.ToString(CultureInfo.InvariantCulture) });
            }

            Literal messageLiteral = new Literal();
            messageLiteral.Text = SPHttpUtility.HtmlEncode(message);

            Literal spanStart = new Literal();
            spanStart.Text = "<span style=\"vertical-align:middle\">";
            Literal spanEnd = new Literal();
            spanEnd.Text = "</span>";

            this.Controls.Add(spanStart);
            this.Controls.Add(messageLiteral);
            this.Controls.Add(spanEnd);
        }

        /// <summary>
        /// The link is shown only when the field allows new items and the user may add items to the
        /// source list. With no source list, visibility stays as AllowCreateNewItem sets it. The
        /// link itself navigates nowhere; its ClientID reaches client script through
        /// LookupResourceInfo. Its text is HTML-encoded, or empty when none is configured.
        /// </summary>
        private void SetCreateItemHyperLink(CrossSiteLookup lookupField, SPList lookupList)
        {
            CreateItemHyperLink.Visible = lookupField.AllowCreateNewItem;
            if (lookupList != null)
            {
                if (CreateItemHyperLink.Visible)
                {
                    if (lookupList == null || !lookupList.DoesUserHavePermissions(SPBasePermissions.AddListItems))
                    {
                        CreateItemHyperLink.Visible = false;
                    }
                    else
                    {
                        var viewUrl = lookupList.Forms[PAGETYPE.PAGE_NEWFORM].ServerRelativeUrl;
                        if (CreateItemHyperLink != null)
                        {
                            CreateItemHyperLink.NavigateUrl = "javascript:void(0);";
                        }
                        if (lookupField.CreateNewItemLinkText != null)
                        {
                            CreateItemHyperLink.Text = SPEncode.HtmlEncode(lookupField.CreateNewItemLinkText);
                        }
                        else
                        {
                            CreateItemHyperLink.Text = string.Empty;
                        }
                    }
                }
            }
        }
    }
}
