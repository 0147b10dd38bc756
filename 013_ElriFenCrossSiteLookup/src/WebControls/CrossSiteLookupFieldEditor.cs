/*
 * Edits the settings of a cross-site lookup column inside SharePoint's create-column and
 * edit-column pages, serving as the page's field editor. On the first request it does one of two
 * things. For a new column it fills the site, list and column pickers from scratch. For an
 * existing column it shows the stored source site and list as fixed labels and restores the saved
 * options. OnPreRender localizes the labels, enables or disables inputs by license state, and
 * registers client scripts that receive the controls' client IDs and a list-info service URL.
 * OnSaveChange copies the posted choices back onto the field, but only under a valid license. For
 * existing columns the page's delete button is swapped for one that clears dependent lookups
 * before deleting.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.ApplicationPages;
using Microsoft.SharePoint.Utilities;
using System.Web.UI.WebControls;
using System.Reflection;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using ElriFen.CrossSiteLookup.Pages;
using ElriFen.License;
using ElriFen.CrossSiteLookup.Utilities;
using ElriFen.CrossSiteLookup.Resource;

namespace ElriFen.CrossSiteLookup.WebControls
{
    /// <summary>
    /// Acts as the IFieldEditor for the cross-site lookup type. The host page drives it through
    /// InitializeWithField and OnSaveChange, and DisplayAsNewSection tells the page not to give it
    /// a section of its own.
    /// </summary>
    public class CrossSiteLookupFieldEditor : UserControl, IFieldEditor
    {
        /// <summary>
        /// Shown by default on every request; OnPreRender hides it in favour of PanelAccessDeny
        /// when an existing column's source cannot be resolved or the user may not access it.
        /// </summary>
        protected Panel MainPanel;
        /// <summary>
        /// For access deny
        /// </summary>
        protected Panel PanelAccessDeny;
        protected Label LabelAlert;
        protected Label LabelLookupColumnSettings;
        protected HyperLink PurchaseLink;
        protected InputFormControl SourceWebInputControl;
        protected Label LabelSourceWebTitle;
        protected DropDownList DropDownListSPWebs;
        protected Label LabelNoListInWeb;
        protected InputFormControl SourceListInputControl;
        protected Label LabelSourceListTitle;
        /// <summary>
        /// On postback its selection is read from Request.Form in SourceListID rather than from the
        /// control's Value.
        /// </summary>
        protected HtmlSelect DropDownListSourceList;
        protected RequiredFieldValidator LookupListRequiredFieldValidator;
        protected HtmlSelect DropDownListLookupField;
        protected Label LabelLookupFieldMissed;
        protected RequiredFieldValidator LookupFieldRequiredFieldValidator;
        protected CheckBox cbxAllowMultiValue;
        protected CheckBox cbxUnlimitedLengthInDocLib;
        protected CheckBox cbxConvertType;
        protected System.Web.UI.Control SpanDocLibWarning;
        protected System.Web.UI.Control SpanLengthWarning;
        protected EncodedLiteral MultiLookupWarningForDocLibSupport;
        protected Label LabelAdvanceSettings;
        protected InputFormControl ifcLabelDependentLookupFields;
        protected Panel AdditionalFieldsContainer;
        protected AdditionalFieldsControl AdditiionalFieldsList;
        protected InputFormControl InputForm_Filter;
        protected CheckBox FilterByViewCheckBox;
        protected CheckBox FolderModeCheckBox;
        protected CheckBox RemoveDuplicateItemsCheckBox;
        protected CheckBox CheckBoxCreateNewItem;
        protected Label LabelNewItemLinkText;
        protected TextBox TextBoxNewItemLinkText;
        protected CustomValidator CustomValidatorCreateItemLinkText;
        protected InputFormControl InputForm_Convert;
        protected HyperLink ConvertFromLink;
        protected InputFormControl InputFormControlDefaultValue;
        protected RadioButtonList RadioButtonListDefaultValue;

        /// <summary>
        /// Set from SPContext in Internal_OnInit.
        /// </summary>
        protected SPWeb currentWeb;
        /// <summary>
        /// Null when the field handed to InitializeWithField is not a CrossSiteLookup.
        /// </summary>
        protected CrossSiteLookup currentField;
        /// <summary>
        /// Null when a site column is being created or edited, which switches the convert link, the
        /// redirect target and the isSiteColumn script flag.
        /// </summary>
        protected SPList currentList;
        /// <summary>
        /// Set only by SetControlValueBasedOnFieldSettings, which runs on the first request for an
        /// existing column, so it stays false on postbacks.
        /// </summary>
        private bool criticalElementMissed;
 
        /// <summary>
        /// LookupRelationshipsEditor
        /// </summary>
        private LookupRelationshipsEditor lookupRelationshipsEditor;
        /// <summary>
        /// Assigned in Internal_OnInit from the loaded control template, then used by
        /// AddLookupRelationshipsEditor, CheckLicense, SetStartupScript and the save step.
        /// </summary>
        public LookupRelationshipsEditor LookupRelationshipsEditor
        {
            get
            {
                return lookupRelationshipsEditor;
            }
            set
            {
                this.lookupRelationshipsEditor = value;
            }
        }

        private LicenseUtilityEx licenseUtility;
        /// <summary>
        /// Created lazily on first read through the overridable GetLicenseUtility and reused
        /// afterwards by this instance.
        /// </summary>
        public LicenseUtilityEx LicenseUtility
        {
            get
            {
                if(licenseUtility == null)
                {
                    licenseUtility = GetLicenseUtility();
                }
                return licenseUtility;
            }
        }

        private bool? isLicenseValid;
        /// <summary>
        /// The nullable backing field makes the license check run once per instance; later reads
        /// return the cached answer.
        /// </summary>
        protected bool IsLicenseValid
        {
            get
            {
                if (!isLicenseValid.HasValue)
                {
                    isLicenseValid = LicenseUtility.LicenseValid;
                }
                return isLicenseValid.Value;
            }
        }

        /// <summary>
        /// Converting back to the built-in lookup type needs a valid license that is not a trial;
        /// CheckLicense uses this to enable cbxConvertType.
        /// </summary>
        private bool CanConvertToNormalLookup
        {
            get
            {
                return IsLicenseValid && !LicenseUtility.TrialLicense;
            }
        }

        private bool? isCreatingNewField;
        /// <summary>
        /// Any host page that is not a FieldEditPage counts as creating a new column; the answer is
        /// cached after the first read.
        /// </summary>
        protected bool IsCreatingNewField
        {
            get
            {
                if (!isCreatingNewField.HasValue)
                {
                    isCreatingNewField = !(Page is FieldEditPage);
                }
                return isCreatingNewField.Value;
            }
        }

        //Selected Web
        protected Guid SourceWebID
        {
            get
            {
                // The Guid constructor throws if the selected value is empty or not a GUID. For
                // example, an empty web list gives an empty SelectedValue.
                return new Guid(DropDownListSPWebs.SelectedValue);
            }
        }

        //Selected List
        protected Guid SourceListID
        {
            get
            {
                string selectedValue = this.DropDownListSourceList.Value;
                if (this.Page.IsPostBack)
                {
                    // On postback the raw posted value is used. If the select is absent from the
                    // form, the value is null and the Guid constructor throws.
                    selectedValue = this.Page.Request.Form[this.DropDownListSourceList.UniqueID];
                }
                return new Guid(selectedValue);
            }
        }

        //Selected Column
        protected string LookupField
        {
            get
            {
                string selectedValue = this.DropDownListLookupField.Value;
                if (this.Page.IsPostBack)
                {
                    // Returns the posted internal name on postback. It can be null or empty, which
                    // Internal_OnSaveChange turns into an SPException.
                    selectedValue = this.Page.Request.Form[this.DropDownListLookupField.UniqueID];
                }
                return selectedValue;
            }
        }

        protected virtual bool HasLookupCanBeCanverted
        {
            get
            {
                // True when the current list, or for a site column the context web, holds a column
                // that ProjectGlobal.IsValidConvertField accepts for the cross-site type. It
                // decides whether ConvertFromLink shows for new columns.
                return this.DoesLookupFieldExists(ConvertFromForm.LookupTypeCrossSite);
            }
        }

        protected bool CriticalElementMissed
        {
            get
            {
                return criticalElementMissed;
            }
        }

        private bool? doesUserHavePermission;
        public bool DoesUserHavePermission
        {
            get
            {
                if (!doesUserHavePermission.HasValue)
                {
                    // Asks LookupUtility whether the current user can access the field's stored
                    // source web and list, parsing LookupList as a GUID. The result is cached, so
                    // later reads in the same request reuse it.
                    doesUserHavePermission = LookupUtility.DoesUserCanAccessList(currentField.LookupWebId, new Guid(currentField.LookupList), SPContext.Current.Web.CurrentUser);
                }
                return doesUserHavePermission.Value;
            }
        }

        #region IFieldEditor Members
        public bool DisplayAsNewSection
        {
            get
            {
                // False keeps this editor inside the page's existing section; the relationship
                // editor is placed into the page's new-section placeholder separately.
                return false;
            }
        }

        /// <summary>
        /// Initializes the relationship editor with the field and the multi-value checkbox's client
        /// ID. It then reads the host page's non-public FieldEditorNewSection field by reflection
        /// and adds the editor to that placeholder. It depends on the host being a
        /// FieldCustomizationPage that has that field.
        /// </summary>
        private void AddLookupRelationshipsEditor(SPFieldLookup fldLookup)
        {
            FieldCustomizationPage page = this.Page as FieldCustomizationPage;
            Type type = page.GetType();
            this.LookupRelationshipsEditor.InitializeWithField(fldLookup, this.cbxAllowMultiValue.ClientID, true);
            PlaceHolder control = type.InvokeMember("FieldEditorNewSection", BindingFlags.GetField | BindingFlags.Instance | BindingFlags.NonPublic, null, page, new object[] { }) as PlaceHolder;
            control.Controls.Add(this.LookupRelationshipsEditor);
        }

        /// <summary>
        /// Fills the controls only on the first request; on postbacks their state comes from view
        /// state and the form. The relationship editor is added on every request, because
        /// dynamically added controls must be re-added each time. For existing columns it is added
        /// only when the source resolved and the user has permission. On postbacks only permission
        /// gates it, since criticalElementMissed is set on first load only.
        /// </summary>
        public virtual void InitializeWithField(SPField field)
        {
            this.currentField = field as CrossSiteLookup;

            if (!this.IsPostBack)
            {
                // load parameter values
                SPSite site = SPControl.GetContextSite(this.Context);
                SPWeb web = SPControl.GetContextWeb(this.Context);

                if (this.IsCreatingNewField)
                {
                    InitControlValue();
                }
                else
                {
                    //Only those who have access to the list/field can edit the field
                    if (this.DoesUserHavePermission)
                    {
                        // Without permission the controls stay unfilled, and OnPreRender replaces
                        // the form with the access-deny panel.
                        SetControlValueBasedOnFieldSettings();
                    }
                }
            }

            if (IsCreatingNewField)
            {
                AddLookupRelationshipsEditor(field as SPFieldLookup);
            }
            else
            {
                if (!this.CriticalElementMissed && this.DoesUserHavePermission)
                {
                    AddLookupRelationshipsEditor(field as SPFieldLookup);
                }
            }
        }

        /// <summary>
        /// Under an invalid license nothing is written to the field and the call returns without
        /// error.
        /// </summary>
        public virtual void OnSaveChange(SPField field, bool isNewField)
        {
            if (IsLicenseValid)
            {
                Internal_OnSaveChange(field, isNewField);
            }
        }
        #endregion

        /// <summary>
        /// Fields that are not CrossSiteLookup are ignored. EnsureChildControls runs first so the
        /// controls read below exist before their posted values are taken.
        /// </summary>
        protected virtual void Internal_OnSaveChange(SPField field, bool isNewField)
        {
            CrossSiteLookup lookupField = field as CrossSiteLookup;
            if (lookupField != null)
            {
                EnsureChildControls();
                // In edit mode the web picker is hidden, so the stored LookupWebId is kept
                // unchanged.
                if (this.DropDownListSPWebs.Visible
                    && this.DropDownListSPWebs.SelectedItem != null)
                {
                    lookupField.LookupWebId = this.SourceWebID;
                }

                if (this.DropDownListSourceList.Visible)
                {
                    // The "B" format writes the GUID in braces, for example
                    // {00000000-0000-0000-0000-000000000000} for an all-zero GUID. In edit mode
                    // the hidden picker leaves the stored list.
                    lookupField.LookupList = this.SourceListID.ToString("B");
                }
                else
                {
                    lookupField.LookupList = lookupField.LookupList;
                }
                
                // An empty posted column choice means the source list offers no column that can be
                // looked up, so saving is stopped with an error rather than storing an empty lookup
                // column.
                if (!string.IsNullOrEmpty(this.LookupField))
                {
                    lookupField.LookupField = this.LookupField;
                }
                else
                {
                    throw new SPException(CrossSiteLookupFieldEditorRes.InformationError);
                }
                // If CountRelated is true, the EnsureRelationship in SPFieldLookup.ValidateSchemaForUpdate leads an error.
                lookupField.CountRelated = false;

                // This and the next settings are copied from the controls as they stand on submit.
                lookupField.AllowMultipleValues = this.cbxAllowMultiValue.Checked;

                lookupField.UnlimitedLengthInDocumentLibrary = this.cbxUnlimitedLengthInDocLib.Checked;

                // Index 0 is the "none" option and index 1 is "first value", matching the item
                // texts set in Internal_OnPreRender.
                lookupField.IsDefaultValueNone = (this.RadioButtonListDefaultValue.SelectedIndex == 0);

                lookupField.AllowCreateNewItem = this.CheckBoxCreateNewItem.Checked;
                lookupField.CreateNewItemLinkText = this.TextBoxNewItemLinkText.Text;
                
                // The optional checkboxes may be absent from the markup, hence the null checks
                // here and wherever they are used.
                if (FilterByViewCheckBox != null)
                {
                    lookupField.FilterByView = FilterByViewCheckBox.Checked;
                }
                if (FolderModeCheckBox != null)
                {
                    lookupField.FolderMode = FolderModeCheckBox.Checked;
                    // Folder mode wins over view filtering because it is applied after
                    // FilterByView. For example, with both boxes ticked the column saves
                    // FolderMode true and FilterByView false.
                    if (lookupField.FolderMode)
                    {
                        lookupField.FilterByView = false;
                    }
                }
                if (RemoveDuplicateItemsCheckBox != null)
                {
                    lookupField.RemoveDuplicateItems = RemoveDuplicateItemsCheckBox.Checked;
                }

                // Runs before the dependent lookup columns are written at the end of this method.
                lookupField.RemoveOtherDisplayFields();

                if (this.cbxConvertType.Checked)
                {
                    // The checkbox is only visible when editing an existing column, so conversion
                    // happens only there.
                    lookupField.ConvertType();
                }

                if (this.lookupRelationshipsEditor != null)
                {
                    // The relationship editor's save method is non-public, so it is invoked by
                    // reflection with the field as its only argument. It is skipped when the
                    // template failed to load.
                    LookupRelationshipsEditor.GetType().InvokeMember("OnSaveChange", BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.NonPublic, null, LookupRelationshipsEditor, new object[] { lookupField });
                }

                // A new column takes the selected dependent lookups directly. An existing column
                // goes through UpdateDependentLookups so the current selection is applied against
                // what it already has.
                if (isNewField)
                {
                    lookupField.DependentLookupFields = GetSelectedDependentLookupNames();
                }
                else
                {
                    lookupField.UpdateDependentLookups(GetSelectedDependentLookupNames());
                }
            }
        }

        /// <summary>
        /// Fill control with data of all web
        /// </summary>
        private void FillDataForDropDownListSPWebs()
        {
            // Each pair's First is shown as the text and its Second becomes the value, which
            // SourceWebID parses as a GUID.
            this.DropDownListSPWebs.Items.Clear();
            List<Pair> webs = LookupUtility.GetWebsUserCanAccess(SPContext.Current.Site, SPContext.Current.Web.CurrentUser);

            foreach (Pair webinfo in webs)
            {
                this.DropDownListSPWebs.Items.Add(new ListItem(webinfo.First.ToString(), webinfo.Second.ToString()));
            }
        }

        /// <summary>
        /// The order matters. Webs are listed and the current web is selected before lists are
        /// filled, because FillDataForDropDownListSPLists reads SourceWebID. The lists must be in
        /// place before the columns are filled from SourceListID.
        /// </summary>
        protected virtual void InitControlValue()
        {
            FillDataForDropDownListSPWebs();
            SetCurrentWebSelected();
            FillDataForDropDownListSPLists();
            this.FillFieldsDataBasedOnSPList(this.SourceWebID, this.SourceListID);

            // New columns default to offering the create-new-item link, with the resource's
            // default text.
            CheckBoxCreateNewItem.Checked = true;
            TextBoxNewItemLinkText.Text = CrossSiteLookupFieldEditorRes.DefaultTextForCreateNewItemLink;
        }

        private void SetCurrentWebSelected()
        {
            // Matching is by exact string against Guid.ToString(). If nothing matches, no item is
            // marked and SourceWebID uses whatever the drop-down reports as selected.
            ListItem li = DropDownListSPWebs.Items.FindByValue(SPContext.Current.Web.ID.ToString());
            if (li != null)
            {
                li.Selected = true;
            }
        }

        /// <summary>
        /// When the list offers no lookup-able column, the LabelNoListInWeb message is shown and
        /// both the column drop-down and the additional fields are left as they were. Otherwise
        /// options are appended without clearing; it is called once per first request by
        /// InitControlValue or SetControlValueBasedOnFieldSettings.
        /// </summary>
        private void FillFieldsDataBasedOnSPList(Guid webID, Guid listID)
        {
            List<SPField> fields = LookupUtility.GetFieldsCanBeLookup(webID, listID);

            if (fields.Count == 0)
            {
                this.LabelNoListInWeb.Visible = true;
                this.LabelNoListInWeb.Text = CrossSiteLookupFieldEditorRes.NoListInSelectedWeb;
            }
            else
            {
                foreach (SPField field in fields)
                {
                    // The text joins the title and AuthoringInfo with no separator. The value is
                    // the internal name, which is what gets saved and later matched with
                    // FindByValue.
                    this.DropDownListLookupField.Items.Add(new ListItem(field.Title + field.AuthoringInfo, field.InternalName));
                }
                this.AdditiionalFieldsList.SetFields(fields);
                this.LabelNoListInWeb.Visible = false;
            }
        }

        private void FillDataForDropDownListSPLists()
        {
            this.DropDownListSourceList.Items.Clear();
            // Only lists in the selected web that the current user can read are offered; their
            // values are what SourceListID parses as GUIDs.
            List<Pair> lists = LookupUtility.GetListsUserCanRead(this.SourceWebID, SPContext.Current.Web.CurrentUser);
            
            foreach (Pair spl in lists)
            {
                this.DropDownListSourceList.Items.Add(new ListItem(spl.First.ToString(), spl.Second.ToString()));
            }
        }

        /// <summary>
        /// For an existing column the source is frozen. The web and list pickers each receive a
        /// single item for the stored source and are hidden behind text labels, so
        /// Internal_OnSaveChange keeps the stored web and list. The remaining controls are restored
        /// from the field.
        /// </summary>
        protected virtual void SetControlValueBasedOnFieldSettings()
        {
            CrossSiteLookup fldLookup = this.currentField;

            EnsureChildControls();
            if (fldLookup.SourceList != null
                && fldLookup.SourceList.ParentWeb != null)
            {
                this.DropDownListSPWebs.Items.Add(new ListItem(fldLookup.SourceList.ParentWeb.Title, fldLookup.SourceList.ParentWeb.ID.ToString()));
                this.DropDownListSPWebs.Visible = false;
                this.LabelSourceWebTitle.Visible = true;
                this.LabelSourceWebTitle.Text = fldLookup.SourceList.ParentWeb.Title;
                this.DropDownListSourceList.Items.Add(new ListItem(fldLookup.SourceList.Title, fldLookup.SourceList.ID.ToString()));
                this.DropDownListSourceList.Visible = false;
                this.LabelSourceListTitle.Visible = true;
                this.LabelSourceListTitle.Text = fldLookup.SourceList.Title;
                this.FillFieldsDataBasedOnSPList(fldLookup.SourceList.ParentWeb.ID, fldLookup.SourceList.ID);

                ListItem li = this.DropDownListLookupField.Items.FindByValue(fldLookup.LookupField);
                if (li != null)
                {
                    li.Selected = true;
                }
                else
                {
                    // The stored lookup column is no longer offered by the source list, so nothing
                    // is selected and a warning label is shown instead.
                    this.LabelLookupFieldMissed.Visible = true;
                }
                List<SPFieldAdditionalInfo> selectedDependentLookups = fldLookup.DependentLookupFields;
                this.AdditiionalFieldsList.SetFieldsAlreadySelected(selectedDependentLookups);

                this.cbxAllowMultiValue.Checked = fldLookup.AllowMultipleValues;
                this.cbxUnlimitedLengthInDocLib.Checked = fldLookup.UnlimitedLengthInDocumentLibrary;
                this.RadioButtonListDefaultValue.SelectedIndex = fldLookup.IsDefaultValueNone ? 0 : 1;

                this.CheckBoxCreateNewItem.Checked = fldLookup.AllowCreateNewItem;
                this.TextBoxNewItemLinkText.Text = fldLookup.CreateNewItemLinkText;
                if (FilterByViewCheckBox != null)
                {
                    FilterByViewCheckBox.Checked = fldLookup.FilterByView;
                }
                if (FolderModeCheckBox != null)
                {
                    FolderModeCheckBox.Checked = fldLookup.FolderMode;
                }
                if (RemoveDuplicateItemsCheckBox != null)
                {
                    RemoveDuplicateItemsCheckBox.Checked = fldLookup.RemoveDuplicateItems;
                }
            }
            else
            {
                // The source list or its parent web could not be resolved. OnPreRender then shows
                // the access-deny panel and InitializeWithField skips the relationship editor.
                this.criticalElementMissed = true;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Internal_OnInit is the overridable part of initialization and runs after the base
            // Init.
            Internal_OnInit();
        }

        protected virtual void Internal_OnInit()
        {
            currentWeb = SPContext.Current.Web;
            currentList = SPContext.Current.List;

            if (currentList != null)
            {
                // single line text: can not save > 255 characters
                this.cbxUnlimitedLengthInDocLib.Visible = this.currentList.BaseType == SPBaseType.DocumentLibrary;
                // The warnings about single-line text length apply only when the context list is a
                // document library.
                this.SpanDocLibWarning.Visible = this.currentList.BaseType == SPBaseType.DocumentLibrary;
                this.SpanLengthWarning.Visible = this.currentList.BaseType == SPBaseType.DocumentLibrary;
                // For a web at /sites/a, the result is /sites/a/_layouts/ followed by the project
                // folder and the convert page, with the list ID and the cross-site lookup type as
                // query values.
                ConvertFromLink.NavigateUrl = string.Format("{0}/_layouts/{1}/{2}?{3}={4}&{5}={6}", currentWeb.Url, ProjectGlobal.ProjectName, ConvertFromForm.PageName, ConvertFromForm.LIST, currentList.ID, ConvertFromForm.LOOKUP_TYPE, ConvertFromForm.LookupTypeCrossSite);
            }
            else
            {
                // Site columns have no list, so only the lookup type is passed.
                ConvertFromLink.NavigateUrl = string.Format("{0}/_layouts/{1}/{2}?{3}={4}", currentWeb.Url, ProjectGlobal.ProjectName, ConvertFromForm.PageName, ConvertFromForm.LOOKUP_TYPE, ConvertFromForm.LookupTypeCrossSite);
            }
            // Both URL forms already carry a query string, so "&IsDlg=1" extends it and keeps the
            // convert page in dialog mode when this page was opened as one.
            if (Request["IsDlg"] != null)
            {
                ConvertFromLink.NavigateUrl += "&IsDlg=1";
            }

            // Loaded from the control template on every request. The as-cast leaves the property
            // null if the template yields another type.
            this.LookupRelationshipsEditor = this.LoadControl("~/_controltemplates/LookupRelationshipsEditor.ascx") as LookupRelationshipsEditor;
            // Runs during Init so the replacement delete button exists in the tree before postback
            // events are raised.
            this.RegisterBtnDeleteEvent();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Both panels are reset on each request before the access check decides which one to
            // show.
            this.MainPanel.Visible = true;
            this.PanelAccessDeny.Visible = false;

            // New columns always take the normal path. An existing column whose source is missing,
            // or that the user cannot access, gets the alert and a disabled OK button instead of
            // the form.
            if (!IsCreatingNewField
                && (this.CriticalElementMissed
                    || !this.DoesUserHavePermission))
            {
                this.LabelAlert.Text = CrossSiteLookupFieldEditorRes.CriticalElementMissed;
                this.MainPanel.Visible = false;
                this.PanelAccessDeny.Visible = true;
                DisableOKButton();
            }
            else
            {
                Internal_OnPreRender();
            }
        }

        /// <summary>
        /// Localizes labels and validators, sets up the convert options for new or existing
        /// columns, then registers scripts and applies license state. The client start-up call is
        /// registered only with a valid license and a resolved source.
        /// </summary>
        protected virtual void Internal_OnPreRender()
        {
            this.LookupFieldRequiredFieldValidator.ErrorMessage = CrossSiteLookupFieldEditorRes.LookupFieldValidator;
            this.LookupListRequiredFieldValidator.ErrorMessage = CrossSiteLookupFieldEditorRes.LookupListValidator;
            this.MultiLookupWarningForDocLibSupport.Text = CrossSiteLookupFieldEditorRes.fldedit_MultiLookupWarningForDocLibSupport;
            this.SourceWebInputControl.LabelText = CrossSiteLookupFieldEditorRes.GetInformationFromSite;
            this.DropDownListSPWebs.ToolTip = CrossSiteLookupFieldEditorRes.GetInformationFromSite;
            this.SourceListInputControl.LabelText = CrossSiteLookupFieldEditorRes.GetInformationFromList;
            DropDownListSourceList.Attributes.Add("title", CrossSiteLookupFieldEditorRes.GetInformationFromList);
            InputForm_Convert.LabelText = CrossSiteLookupFieldEditorRes.ConvertLabel_Text;

            this.InputFormControlDefaultValue.LabelText = CrossSiteLookupFieldEditorRes.DefaultValueLable;
            this.RadioButtonListDefaultValue.Items[0].Text = CrossSiteLookupFieldEditorRes.DefaultValueNone;
            this.RadioButtonListDefaultValue.Items[1].Text = CrossSiteLookupFieldEditorRes.DefaultValueFirstValue;

            this.CheckBoxCreateNewItem.Text = CrossSiteLookupFieldEditorRes.CreateNewItem;
            this.LabelNewItemLinkText.Text = CrossSiteLookupFieldEditorRes.TextForCreateNewItemLink;

            this.LabelLookupColumnSettings.Text = CrossSiteLookupFieldEditorRes.LookupColumnSettings;
            this.LabelAdvanceSettings.Text = CrossSiteLookupFieldEditorRes.AdvanceSettings;

            this.CustomValidatorCreateItemLinkText.Text = CrossSiteLookupFieldEditorRes.CreateItemLinkTextValidator;
            this.LabelLookupFieldMissed.Text = CrossSiteLookupFieldEditorRes.LookupFieldMissed;

            if (IsCreatingNewField)
            {
                // A new column offers the convert-from link only when the list or web already has
                // a column that can be converted.
                ConvertFromLink.Visible = HasLookupCanBeCanverted;
                cbxConvertType.Visible = false;
                ConvertFromLink.Text = CrossSiteLookupFieldEditorRes.ConvertFromLink_Text;
                ConvertFromLink.ToolTip = CrossSiteLookupFieldEditorRes.ConvertFromLink_ToolTip;
            }
            else
            {
                ConvertFromLink.Visible = false;
                cbxConvertType.Visible = true;
                cbxConvertType.ToolTip = CrossSiteLookupFieldEditorRes.ConvertToOriginalLookupTypeToolTip;
                cbxConvertType.Text = string.Format(CrossSiteLookupFieldEditorRes.ConvertTolOriginalLookupType, ElriFen_CrossSiteLookup.TypeDisplayName);
                // Clicking the box runs the client-side ConfirmConvertType with the resource
                // warning text passed as a quoted argument.
                cbxConvertType.Attributes.Add("onclick", string.Format("ConfirmConvertType(this, '{0}')", CrossSiteLookupFieldEditorRes.ConvertToOriginalLookupTypeWarning));
            }
            // The convert row is hidden when neither convert option is visible.
            InputForm_Convert.Visible = cbxConvertType.Visible || ConvertFromLink.Visible;

            if (FilterByViewCheckBox != null)
            {
                FilterByViewCheckBox.Text = CrossSiteLookupFieldEditorRes.FilterByViewCheckBox_Text;
                FilterByViewCheckBox.ToolTip = CrossSiteLookupFieldEditorRes.FilterByViewCheckBox_ToolTip;
            }
            if (FolderModeCheckBox != null)
            {
                FolderModeCheckBox.Text = CrossSiteLookupFieldEditorRes.FolderModeCheckBox_Text;
                FolderModeCheckBox.ToolTip = CrossSiteLookupFieldEditorRes.FolderModeCheckBox_ToolTip;
            }
            if (RemoveDuplicateItemsCheckBox != null)
            {
                RemoveDuplicateItemsCheckBox.Text = CrossSiteLookupFieldEditorRes.RemoveDuplicateItemsCheckBox_Text;
                RemoveDuplicateItemsCheckBox.ToolTip = CrossSiteLookupFieldEditorRes.RemoveDuplicateItemsCheckBox_ToolTip;
            }

            RegisterJSFile();
            CheckLicense();

            if (IsLicenseValid
                && !CriticalElementMissed)
            {
                SetStartupScript();
            }
        }

        protected virtual void RegisterJSFile()
        {
            string jqueryPath = "/_layouts/ElriFen.CrossSiteLookup/jquery.js";
            // jQuery is registered before the editor script. The fixed keys keep each include to
            // one copy per page.
            Page.ClientScript.RegisterClientScriptInclude("jquery", ProjectGlobal.AddVersionSuffix(jqueryPath));

            string script1Path = "/_layouts/ElriFen.CrossSiteLookup/CrossSiteLookupFieldEditor.js";
            this.Page.ClientScript.RegisterClientScriptInclude("CrossSiteLookupFieldEditor", ProjectGlobal.AddVersionSuffix(script1Path));
        }

        /// <summary>
        /// Only in edit mode does it read FieldEditPage's non-public BtnDelete by reflection. The
        /// button is replaced at the same index in its parent with a new button that has the same
        /// ID and text. The client click asks DeleteFieldConfirmation(0) and aborts on false. The
        /// server click goes to BtnDeleteEx_Click instead of the page's own handler.
        /// </summary>
        protected void RegisterBtnDeleteEvent()
        {
            if (!IsCreatingNewField)
            {
                Type type = typeof(FieldEditPage);
                Button button = type.InvokeMember("BtnDelete", BindingFlags.GetField | BindingFlags.Instance | BindingFlags.NonPublic, null, this.Page, new object[] { }) as Button;
                if (button != null)
                {
                    Button deleteButton = new Button();
                    deleteButton.ID = "BtnDelete";
                    deleteButton.Text = button.Text;
                    deleteButton.CssClass = "ms-ButtonHeightWidth";
                    deleteButton.OnClientClick = "if (!DeleteFieldConfirmation(0)) return false;";
                    deleteButton.UseSubmitBehavior = deleteButton.UseSubmitBehavior;
                    System.Web.UI.Control parent = button.Parent;
                    // After the swap, the control at that index is the new button, so later
                    // iterations cannot match the original again.
                    for (int i = 0; i < parent.Controls.Count; i++)
                    {
                        if (parent.Controls[i] == button)
                        {
                            parent.Controls.RemoveAt(i);
                            parent.Controls.AddAt(i, deleteButton);
                            deleteButton.Click += new EventHandler(this.BtnDeleteEx_Click);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The form digest is checked first; a failed check throws an SPException with the
        /// localized security message. Only a non-dependent cross-site column is deleted, after its
        /// dependent lookups are cleared by passing an empty list. In every case that passes the
        /// check, the user is redirected afterwards.
        /// </summary>
        protected void BtnDeleteEx_Click(object sender, EventArgs e)
        {
            CrossSiteLookup crossSiteLookup = currentField;
            if (!SPUtility.ValidateFormDigest())
            {
                throw new SPException(SPResource.GetString("PageSecurityValidationFailed", new object[0]));
            }

            if (crossSiteLookup != null && !crossSiteLookup.IsDependentLookup)
            {
                crossSiteLookup.UpdateDependentLookups(new List<SPFieldAdditionalInfo>());
                crossSiteLookup.Delete();
            }
            
            Redirect();
        }

        protected void Redirect()
        {
            // The target is resolved relative to the _layouts page and passed through with the
            // CheckUrl and Static flags.
            SPUtility.Redirect(GetRedirectUrlRelativeToLayoutsPage(), SPRedirectFlags.CheckUrl | SPRedirectFlags.RelativeToLayoutsPage | SPRedirectFlags.Static, Context);
        }

        /// <summary>
        /// Get Redirect url That relative to /_layouts/ page
        /// </summary>
        /// <returns>a string</returns>
        protected string GetRedirectUrlRelativeToLayoutsPage()
        {
            // For example, a site column goes to "mngfield.aspx". A survey goes to
            // "survedit.aspx?List=" and any other list to "listedit.aspx?List=", each followed by
            // the request's List query value, URL-encoded.
            if (this.currentList == null) //Site Column
            {
                return "mngfield.aspx";
            }
            else
            {
                string url;
                if (currentList.BaseType == SPBaseType.Survey)
                {
                    url = "survedit.aspx";
                }
                else
                {
                    url = "listedit.aspx";
                }

                return url + "?List=" + SPHttpUtility.UrlKeyValueEncode(Request.QueryString.Get("List"));
            }
        }

        protected List<SPFieldAdditionalInfo> GetSelectedDependentLookupNames()
        {
            // Reads the dependent lookup columns currently chosen in the additional fields
            // control; both the save step and nothing else use it.
            return AdditiionalFieldsList.GetAdditionalFields();
        }

        private void DisableOKButton()
        {
            // Passes ReSetControl a predicate matching the ID "onetidSaveItem" and an action that
            // disables a match when it is a WebControl.
            ElriFenExtension.ReSetControl(this.Page
                , p => { return "onetidSaveItem".Equals(p.ID); }
                , op => { WebControl wc = op as WebControl; if (wc != null) { wc.Enabled = false; } }
                );
        }

        /// <summary>
        /// Returns true at the first column that ProjectGlobal.IsValidConvertField accepts for the
        /// given type. It searches the current list's fields, or the context web's fields when a
        /// site column is being created, and returns false when none qualify.
        /// </summary>
        protected bool DoesLookupFieldExists(string fieldTypeString)
        {
            bool bHasMultiValueLookup = false;
            if (null != this.currentList)
            {
                SPFieldCollection spFields = this.currentList.Fields;
                foreach (SPField spField in spFields)
                {
                    if (ProjectGlobal.IsValidConvertField(spField, fieldTypeString))
                    {
                        bHasMultiValueLookup = true;
                        break;
                    }
                }
            }
            else //Create Site Column
            {
                SPWeb currentWeb = SPControl.GetContextWeb(this.Context);
                SPFieldCollection spSiteFields = currentWeb.Fields;
                foreach (SPField spField in spSiteFields)
                {
                    if (ProjectGlobal.IsValidConvertField(spField, fieldTypeString))
                    {
                        bHasMultiValueLookup = true;
                        break;
                    }
                }
            }
            return bHasMultiValueLookup;
        }

        /// <summary>
        /// Overridable so the license source can differ; by default it uses the context web.
        /// </summary>
        protected virtual LicenseUtilityEx GetLicenseUtility()
        {
            SPWeb web = SPControl.GetContextWeb(this.Context);
            return ProjectGlobal.GetLicenseUtilForCrossSite(web);
        }

        /// <summary>
        /// The purchase link is always shown. An invalid license disables the pickers, the
        /// relationship editor and most options, puts the limit message into their tooltips and
        /// disables OK. HtmlSelect controls get a disabled attribute instead of Enabled.
        /// </summary>
        protected virtual void CheckLicense()
        {
            PurchaseLink.Visible = true;
            PurchaseLink.NavigateUrl = LicenseUtility.LicensePageUrl;
            PurchaseLink.Text = LicenseUtility.LicenseManagementMessage;

            this.DropDownListSPWebs.Enabled = IsLicenseValid;
            if (!IsLicenseValid)
            {
                DropDownListSourceList.Attributes.Add("disabled", "disabled");
                DropDownListLookupField.Attributes.Add("disabled", "disabled");
                AdditiionalFieldsList.Enabled = false;
                RadioButtonListDefaultValue.Enabled = false;
                CheckBoxCreateNewItem.Enabled = false;
                TextBoxNewItemLinkText.Enabled = false;
                LabelNewItemLinkText.Enabled = false;
                LookupRelationshipsEditor.Attributes.Add("disabled", "disabled");
            }
            else
            {
                // Removes any disabled attribute, so under a valid license the selects stay
                // usable.
                DropDownListSourceList.Attributes.Remove("disabled");
                DropDownListLookupField.Attributes.Remove("disabled");
            }

            // Enabled only with a valid, non-trial license.
            this.cbxConvertType.Enabled = CanConvertToNormalLookup;
            this.cbxAllowMultiValue.Enabled = IsLicenseValid;
            this.RemoveDuplicateItemsCheckBox.Enabled = IsLicenseValid;
            if (FilterByViewCheckBox != null)
            {
                FilterByViewCheckBox.Enabled = IsLicenseValid;
            }
            if (FolderModeCheckBox != null)
            {
                FolderModeCheckBox.Enabled = IsLicenseValid;
            }
            if (!IsLicenseValid)
            {
                this.DropDownListSPWebs.ToolTip = LicenseUtility.InvalidLimitedMessage;
                DropDownListSourceList.Attributes.Add("title", LicenseUtility.InvalidLimitedMessage);
                DropDownListLookupField.Attributes.Add("title", LicenseUtility.InvalidLimitedMessage);
                cbxConvertType.ToolTip = CrossSiteLookupFieldEditorRes.ConvertToOriginalLookupTypeToolTip + LicenseUtility.InvalidLimitedMessage;
                ConvertFromLink.ToolTip = CrossSiteLookupFieldEditorRes.ConvertFromLink_ToolTip + LicenseUtility.InvalidLimitedMessage;

                DisableOKButton();
            }
            else
            {
                // With a valid license the pickers end up with empty titles, overwriting those set
                // earlier in Internal_OnPreRender.
                this.DropDownListSPWebs.ToolTip = string.Empty;
                DropDownListSourceList.Attributes.Add("title", string.Empty);
                DropDownListLookupField.Attributes.Add("title", string.Empty);
            }
            // Runs after the invalid-license branch. So whenever conversion is unavailable,
            // including an invalid license, the tooltip ends with TrialLimitedMessage.
            if (!cbxConvertType.Enabled)
            {
                cbxConvertType.ToolTip = CrossSiteLookupFieldEditorRes.ConvertToOriginalLookupTypeToolTip + LicenseUtility.TrialLimitedMessage;
            }

            ConvertFromLink.Enabled = IsLicenseValid;
            if (!ConvertFromLink.Enabled)
            {
                // A disabled HyperLink also gets the disabled attribute and loses its underline.
                ConvertFromLink.Attributes.Add("disabled", "disabled");
                ConvertFromLink.Style["text-decoration"] = "none";
            }
        }

        /// <summary>
        /// Register useful Client Startup Script
        /// </summary>
        protected virtual void SetStartupScript()
        {
            // The page type serves as the registration key type, so each keyed script below is
            // emitted once per page.
            Type typeThis = this.Page.GetType();

            // The doubled braces write literal braces, giving a global spbResources object holding
            // the "no additional fields" text.
            string resourcesScript = string.Format("var spbResources={{noneAdditionalFields:'{0}'}};", CrossSiteLookupFieldEditorRes.HasNoAdditionalFields);
            Page.ClientScript.RegisterClientScriptBlock(typeThis, "spbResources", resourcesScript, true);

            string cancelFilterScript;

            if (FolderModeCheckBox != null)
            {
                // The script text doubles as its own key, and it is registered only when the
                // folder-mode checkbox exists.
                cancelFilterScript = string.Format("CancelOtherFilter(document.getElementById('{0}'));", FolderModeCheckBox.ClientID);
                Page.ClientScript.RegisterStartupScript(typeThis, cancelFilterScript, cancelFilterScript, true);
            }

            // A root site's "/" becomes "" to avoid a double slash. For example, "/sites/a" gives
            // /sites/a/_layouts/ followed by the project folder and SPBListInfoService.ashx, while
            // a root site gives a URL starting at /_layouts/.
            string serviceUrl = string.Format("{0}/_layouts/{1}/SPBListInfoService.ashx",
                SPContext.Current.Site.ServerRelativeUrl == "/" ? "" : SPContext.Current.Site.ServerRelativeUrl,
                ProjectGlobal.ProjectName);

            // Builds one SPBInitControls call whose object literal lists the client IDs in
            // placeholder order. defaultValueRadioName uses the radio list's UniqueID, and
            // relationshipPartID appends "_inputSectionLookupRelationships" to the editor's client
            // ID. isSiteColumn is the lowercase text "true" or "false", and editingWebID is empty
            // when there is no current field.
            string initControlsScript =
             string.Format
            (@"SPBInitControls({{webSelectControlID:'{0}',
                                                                            listSelectControlID:'{1}',
                                                                            lookupFieldSelectControlID:'{2}',
                                                                            additionalFieldsControlID:'{3}',
                                                                            unlimitedLengthInDocLibID:'{4}',
                                                                            listInfoServiceUrl:'{5}',
                                                                            currentWebID:'{6}',
                                                                            relationshipPartID:'{7}',
                                                                            cbxAllowMultiValID:'{8}',
                                                                            defaultValueRadioName:'{9}',
                                                                            cbxCreateNewItem:'{10}', 
                                                                            tbCreateNewItem:'{11}',   
                                                                            isSiteColumn:'{12}',
                                                                            editingWebID:'{13}'}});"
                , DropDownListSPWebs.ClientID
                , DropDownListSourceList.ClientID
                , this.DropDownListLookupField.ClientID
                , this.AdditionalFieldsContainer.ClientID
                , this.cbxUnlimitedLengthInDocLib.ClientID
                , serviceUrl
                , SPContext.Current.Web.ID
                , LookupRelationshipsEditor.ClientID + "_inputSectionLookupRelationships"
                , this.cbxAllowMultiValue.ClientID
                , this.RadioButtonListDefaultValue.UniqueID
                , CheckBoxCreateNewItem.ClientID
                , TextBoxNewItemLinkText.ClientID
                , (currentList == null).ToString().ToLower() //Create Site Column
                , this.currentField == null ? "" : this.currentField.LookupWebId.ToString()
            );

            // Registered as a start-up script so it runs after the controls it names exist in the
            // page.
            Page.ClientScript.RegisterStartupScript(typeThis, "initClientCodeScript", initControlsScript, true);
        }
    }
}
