/*
 * Defines a SharePoint lookup field whose source list can sit on another site, and adds its own
 * settings on top of SPFieldLookup. Some settings are attributes on the field schema, read and
 * written through FieldUtility. The rest live in one serialized bag in the Customization
 * attribute, which is parsed lazily into a FieldPropertyConfig and written back after each change.
 * Boolean settings are stored as the strings TRUE and FALSE. When the field is added, dependent
 * columns queued in the bag are created, updated or deleted as sibling lookup fields in the same
 * collection, and the queue is then cleared.
 */
using System;
using System.Text;
using System.Web;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Security;
using System.Web.UI;
using ElriFen.CrossSiteLookup.Utilities;
using ElriFen.CrossSiteLookup.WebControls;
using ElriFen.SharePoint;
using System.Collections.Generic;
using ElriFen.ListTransfer.Logging;
namespace ElriFen.CrossSiteLookup
{
    /// <summary>
    /// Marked serializable like its SPFieldLookup base. The instance caches its parsed
    /// customization bag, its source list and its throttle flag, so a long-lived instance does not
    /// see schema changes made elsewhere.
    /// </summary>
    [Serializable]
    public class CrossSiteLookup : SPFieldLookup
    {
        #region constructor
		/// <summary>
		/// Both constructors keep the owning collection, because dependent lookups are created in
		/// it, found in it and deleted from it.
		/// </summary>
		public CrossSiteLookup(SPFieldCollection fields, string fieldName) : base(fields, fieldName)
		{
		    this.fields = fields;
		}

		public CrossSiteLookup(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName)
		{
		    this.fields = fields;
        }
        #endregion

        #region Static

        /// <summary>
        /// Keys used either as schema attribute names or as keys inside the Customization bag.
        /// FilterByView, FolderMode and RemoveDuplicateItems are checked in both places, attribute
        /// first.
        /// </summary>
        internal static string PROPERTY_CUSTOMIZATION = "Customization";
        internal static string PROPERTY_OTHER_DISPLAY_FIELDS = "OtherDisplayFields";
        internal static string PROPERTY_FILTER_BY_VIEW = "FilterByView";
        internal static string PROPERTY_SECONDARY_LIST = "SecondaryList";
        internal static string PROPERTY_LIST = "List";
        internal static string PROPERTY_WEB_ID = "WebId";
        internal static string PROPERTY_FOLDER_MODE = "FolderMode";
        internal static string PROPERTY_REMOVE_DUPLICATE_ITEMS = "RemoveDuplicateItems";
        internal static string PROPERTY_DEPENDENT_LOOKUP_FIELDS = "DependentLookupFields";
        internal static string PROPERTY_ISDEFAULTVALUENONE = "isDefaultValueNone";
        internal static string PROPERTY_ALLOWCREATENEWITEM = "allCreateNewItem";
        internal static string PROPERTY_TEXTOFCREATEITEM = "textOfCreateItem";
        internal static string PROPERTY_DISPLAYREFRESHBTN = "displayRefreshBtn";

        #endregion


        #region Member Fields

        /// <summary>
        /// The collection this field belongs to, used for every sibling-field operation below.
        /// </summary>
        private SPFieldCollection fields;
        /// <summary>
        /// Parsed Customization bag, loaded on first use by GetCustomization and reused for the
        /// life of this instance.
        /// </summary>
        FieldPropertyConfig config = null;
        /// <summary>
        /// Cached source list. A failed lookup is not cached, so the next access retries it.
        /// </summary>
        SPList splookupList = null;
        SPField displayField = null;
		private TraceUtility traceUtility;
        public TraceUtility TraceUtility
        {
            get
            {
                // Created on first use and reused afterwards.
                if (this.traceUtility == null)
                {
                    this.traceUtility = ProjectGlobal.GetTraceUtility();                    
                }
				return this.traceUtility;
            }
        }

        public SPList SourceList
	    {
		    get
		    {
				// When the list cannot be resolved, every access traces again and returns null.
				// Callers such as Throttled must therefore check for null.
				if(this.splookupList == null)
				{
					this.splookupList = CrossSiteLookupUtility.GetLookupList(this);
					if(this.splookupList == null)
					{
						this.TraceUtility.WriteTrace(string.Format("Cannot find list {0}, which is lookuplist of this field {1}",this.LookupList, this.Title));
	                    return null;
					}
				}
				return this.splookupList;
		    }
	    }

		List<SPListItem> indicateItemCollection = null;
        
	    public virtual bool NeedFilterDataOut
	    {
		    get
		    {
                // Always false here. It is virtual so that derived field types can ask for extra
                // filtering.
                return false;
		    }
	    }
		/// <summary>
		/// Latches once true, so later reads skip the list and web-application checks.
		/// </summary>
		private bool m_throttled = false;
        #endregion

        #region Properties

        public bool FilterByView
        {
            get
            {
                // Read order: the schema attribute via GetProperty first, then the Customization
                // bag. Only a case-insensitive "TRUE" counts as true, and anything else, including
                // a missing value, gives false.
                string propertyFilter = this.GetProperty(PROPERTY_FILTER_BY_VIEW);
                if (string.IsNullOrEmpty(propertyFilter))
                {
                    propertyFilter = this.GetCustomizationProperty(PROPERTY_FILTER_BY_VIEW);
                }

                if (propertyFilter != null && propertyFilter.Equals("TRUE", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                return false;
            }

            set
            {
                // The setter removes the schema attribute so the bag value becomes the only
                // source. Otherwise a stale attribute would win in the getter.
                FieldUtility.RemoveFieldMetaValue(this, PROPERTY_FILTER_BY_VIEW);
                this.SetCustomizationProperty(PROPERTY_FILTER_BY_VIEW, value ? "TRUE" : "FALSE");
            }
        }

        public bool FolderMode
        {
            get
            {
                // Same two-step read as FilterByView, but the attribute is read through
                // FieldUtility.
                string propertyFilter = FieldUtility.GetFieldMetaValue(this, PROPERTY_FOLDER_MODE);
                if (string.IsNullOrEmpty(propertyFilter))
                {
                    propertyFilter = this.GetCustomizationProperty(PROPERTY_FOLDER_MODE);
                }

                if (propertyFilter != null && propertyFilter.Equals("TRUE", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                return false;
            }

            set
            {
                // Drops the attribute so the getter falls back to the value written into the bag.
                FieldUtility.RemoveFieldMetaValue(this, PROPERTY_FOLDER_MODE);
                this.SetCustomizationProperty(PROPERTY_FOLDER_MODE, value ? "TRUE" : "FALSE");
            }
        }

        public bool RemoveDuplicateItems
        {
            get
            {
                string propertyFilter = FieldUtility.GetFieldMetaValue(this, PROPERTY_REMOVE_DUPLICATE_ITEMS);
                if (string.IsNullOrEmpty(propertyFilter))
                {
                    propertyFilter = this.GetCustomizationProperty(PROPERTY_REMOVE_DUPLICATE_ITEMS);
                }

                if (propertyFilter != null && propertyFilter.Equals("TRUE", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                return false;
            }

            set
            {
                // Clears any schema attribute first; the bag then holds the sole value.
                FieldUtility.RemoveFieldMetaValue(this, PROPERTY_REMOVE_DUPLICATE_ITEMS);
                this.SetCustomizationProperty(PROPERTY_REMOVE_DUPLICATE_ITEMS, value ? "TRUE" : "FALSE");
            }
        }

        internal List<SPFieldAdditionalInfo> DependentLookupFields
        {
            get
            {
                // A non-empty OtherDisplayFields attribute is split on ";#" with empty parts
                // dropped, so "City;#;#Phone" yields City and Phone. Otherwise the targets of the
                // existing dependent lookups are used. Each entry carries only an internal name,
                // with an empty title and zero.
                string fieldsRaw = FieldUtility.GetFieldMetaValue(this, CrossSiteLookup.PROPERTY_OTHER_DISPLAY_FIELDS);
                string[] targetFieldInternalNameArray = null;
                if (!string.IsNullOrEmpty(fieldsRaw))
                {
                    targetFieldInternalNameArray = fieldsRaw.Split(new string[] { ";#" }, StringSplitOptions.RemoveEmptyEntries);
                }
                else
                {
                    targetFieldInternalNameArray = this.GetDependentLookupTargetInternalNames().ToArray();
                }

                List<SPFieldAdditionalInfo> additionalFields = new List<SPFieldAdditionalInfo>();
                foreach (string internalName in targetFieldInternalNameArray)
                {
                    additionalFields.Add(new SPFieldAdditionalInfo(internalName, "", 0));

                }
                return additionalFields;
            }

            set
            {
                // The setter writes to the DependentLookupFields bag key, which OnAdded reads, and
                // not to the attribute the getter reads. Null removes the key instead of storing
                // an empty list.
                if (value != null)
                {
                    string encoded = LookupUtility.FieldPropertyEncode(value);
                    this.SetCustomizationProperty(CrossSiteLookup.PROPERTY_DEPENDENT_LOOKUP_FIELDS, encoded);
                }
                else
                {
                    this.RemoveCustomizationProperty(CrossSiteLookup.PROPERTY_DEPENDENT_LOOKUP_FIELDS);
                }
            }
        }

        public bool IsDefaultValueNone
        {
            get
            {
                string val = GetCustomizationProperty(PROPERTY_ISDEFAULTVALUENONE);
                // A missing or empty value counts as true, so a new field defaults to "none" until
                // FALSE is stored.
                if (string.IsNullOrEmpty(val) || val.Equals("TRUE", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                this.SetCustomizationProperty(PROPERTY_ISDEFAULTVALUENONE, value ? "TRUE" : "FALSE");
            }
        }

        public bool AllowCreateNewItem
        {
            get
            {
                string val = GetCustomizationProperty(PROPERTY_ALLOWCREATENEWITEM);
                // Unlike IsDefaultValueNone, a missing value here means false.
                if (!string.IsNullOrEmpty(val) && val.Equals("TRUE", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                this.SetCustomizationProperty(PROPERTY_ALLOWCREATENEWITEM, value ? "TRUE" : "FALSE");
            }
        }

        public string CreateNewItemLinkText
        {
            get
            {
                string val = GetCustomizationProperty(PROPERTY_TEXTOFCREATEITEM);

                // An empty or missing bag value falls back to the resource default text, so
                // setting "" restores the default.
                if (!string.IsNullOrEmpty(val))
                {
                    return val;
                }
                else
                {
                    return ElriFen.CrossSiteLookup.Resource.CrossSiteLookupFieldEditorRes.DefaultTextForCreateNewItemLink;
                }
            }
            set
            {
                this.SetCustomizationProperty(PROPERTY_TEXTOFCREATEITEM, value);
            }
        }

        public bool ShowRefreshIcon
        {
            get
            {
                string val = GetCustomizationProperty(PROPERTY_DISPLAYREFRESHBTN);
                if (!string.IsNullOrEmpty(val) && val.Equals("TRUE", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                this.SetCustomizationProperty(PROPERTY_DISPLAYREFRESHBTN, value ? "TRUE" : "FALSE");
            }
        }
        
        internal bool Throttled
        {
			get
			{
				// SPContext is reached only when the source list exists and reports throttling.
				// The flag is set only if the current user may not ignore the web application's
				// throttle.
				if (!this.m_throttled && this.SourceList != null && this.SourceList.IsThrottled && !SPContext.Current.Site.WebApplication.CurrentUserIgnoreThrottle())
				{
					this.m_throttled = true;
				}
				return this.m_throttled;
			}
        }

        new public Guid LookupWebId
        {
            get
            {
                // The getter returns the base value, while the setter writes the WebId schema
                // attribute directly.
                return base.LookupWebId;
            }

            set
            {
                FieldUtility.SetFieldMetaValue(this, PROPERTY_WEB_ID, value.ToString());
            }
        }

        new public string LookupList
        {
            get
            {
                return base.LookupList;
            }

            set
            {
                // Setting the list also removes SecondaryList from the schema, so no secondary
                // setting is kept for the new list.
                FieldUtility.SetFieldMetaValue(this, PROPERTY_LIST, value);
                FieldUtility.RemoveFieldMetaValue(this, PROPERTY_SECONDARY_LIST);
            }
        }

        new public bool AllowMultipleValues
        {
			get
			{
                return base.AllowMultipleValues;
			}
			set
			{
				// Switching to multiple values sets Mult=TRUE and Sortable=FALSE, drops
				// BaseRenderingType, and sets Type to the multi-value type name. Switching back
				// sets Mult=FALSE, removes Sortable and restores the single-value type name.
				if (value)
				{
					FieldUtility.SetFieldMetaValue(this, "Mult", "TRUE");
					FieldUtility.SetFieldMetaValue(this, "Sortable", "FALSE");
					FieldUtility.RemoveFieldMetaValue(this, "BaseRenderingType");
					FieldUtility.SetFieldMetaValue(this, "Type", this.InternalTypeForMultiValues);
				}
				else
				{
					FieldUtility.SetFieldMetaValue(this, "Mult", "FALSE");
					FieldUtility.RemoveFieldMetaValue(this, "Sortable");
					FieldUtility.SetFieldMetaValue(this, "Type", this.InternalTypeForNonMultiValues);
                }
			}
        }


        /// <summary>
        /// Type names written into the schema by the AllowMultipleValues setter. They are virtual
        /// so that derived fields can register their own type names.
        /// </summary>
        protected virtual string InternalTypeForNonMultiValues
        {
			get
			{
				return "Rentanor.SharePoint.LookupPro.CrossSiteLookup";
			}
        }

        protected virtual string InternalTypeForMultiValues
        {
			get
			{
                return "Rentanor.SharePoint.LookupPro.CrossSiteLookup.Multi";
			}
        }
        #endregion


        #region public methods

        public override string GetFieldValueAsText(object value)
        {
            try
            {
                // On the save-as-template page, the raw value's ToString is returned instead of
                // the base formatting, and null gives an empty string.
                if (IsSavingSiteTemplate())
                {
                    if (!(null == value))
                        return value.ToString();
                    else
                        return String.Empty;
                }
                else
                    return base.GetFieldValueAsText(value);
            }
            catch
            {
                // Any failure in either branch yields an empty string rather than an exception.
                return string.Empty;
            }
        }
        
        private static bool IsSavingSiteTemplate()
        {
            // The request URL's original string must end with this path for a match, and the
            // default EndsWith comparison is case-sensitive. Outside a web request the result is
            // false.
            string saveTemplatePage = "/_layouts/savetmpl.aspx";
            bool isSaveTmpl = false;
            if (HttpContext.Current != null && HttpContext.Current.Request != null && HttpContext.Current.Request.Url != null)
            {
                string url = HttpContext.Current.Request.Url.OriginalString;
                if (url.EndsWith(saveTemplatePage))
                {
                    isSaveTmpl = true;
                }
            }
            return isSaveTmpl;
        }

        public override BaseFieldControl FieldRenderingControl
        {
            get
            {
                BaseFieldControl bfc = null;

                // Count-related columns get a computed control. Otherwise the control depends on
                // the multi-value setting, so changing AllowMultipleValues changes the editor
                // shown.
                if (!this.CountRelated)
                {
                    if (!this.AllowMultipleValues)
                    {
                        bfc = new CrossSiteLookupField();
                    }
                    else
                    {
                        bfc = new CrossSiteMultiLookupField();
                    }
                }
                else        //总数列
                {
                    bfc = new ComputedField();
                }

                bfc.FieldName = this.InternalName;

                return bfc;
            }
        }

        /// <summary>
        /// Runs after the field has been added, so this.Id exists and can be used as PrimaryFieldId
        /// for the new dependents.
        /// </summary>
        public override void OnAdded(SPAddFieldOptions op)
        {
            string strFields = this.GetCustomizationProperty(PROPERTY_DEPENDENT_LOOKUP_FIELDS);
            List<SPFieldAdditionalInfo> fields = LookupUtility.FieldPropertyDecodeSPFieldAdditionalInfo(strFields);
            // Nothing happens when the bag holds no queued dependents.
            if (fields != null && fields.Count > 0)
            {
                // Applies the queue, removes the queue key from the bag, and then calls Update to
                // save the field.
                this.UpdateDependentLookups(fields);
                this.DependentLookupFields = null;
                this.Update();
            }
        }

        public void CreateDependentLookups(List<SPFieldAdditionalInfo> htSelectedItems, bool bAddToDefaultView, bool bAddToAllContentTypes)
        {
            // Stays 0 when the field has no parent list. Otherwise a survey gets
            // AddToNoContentType, a list without content types gets AddToDefaultContentType, and
            // other lists get AddToAllContentTypes only when asked.
            SPAddFieldOptions options = 0;
            SPList list = this.ParentList;
            if (list != null)
            {
                bool canBindContentTypes;
                if (list.BaseTemplate == SPListTemplateType.Survey)
                {
                    canBindContentTypes = false;
                }
                else
                {
                    canBindContentTypes = true;
                }

                if (!canBindContentTypes)
                {
                    options = SPAddFieldOptions.AddToNoContentType;
                }
                else if (!list.ContentTypesEnabled)
                {
                    options = SPAddFieldOptions.AddToDefaultContentType;
                }
                else if (bAddToAllContentTypes)
                {
                    options = SPAddFieldOptions.AddToAllContentTypes;
                }
                else
                {
                    options = SPAddFieldOptions.AddToNoContentType;
                }
            }

            foreach (SPFieldAdditionalInfo col in htSelectedItems)
            {
                var targetTitle = col.Title;
                // Titles are HTML-decoded before use. For example, this field "Customer" with
                // target title "City" gives the new column "Customer : City".
                if (!string.IsNullOrEmpty(targetTitle))
                    targetTitle = SPHttpUtility.HtmlDecode(targetTitle, true);
                string fieldName = this.Title + " : " + targetTitle;
                SPFieldLookup fieldLookup = (SPFieldLookup)this.fields.CreateNewField("Lookup", fieldName);
                if (fieldLookup == null)
                {
                    // Thrown when the collection cannot create a Lookup field. Columns already
                    // added in earlier loop passes remain.
                    throw new SPException(SPResource.GetString("CannotCreateFieldOfGivenType", new object[] { "Lookup" }));
                }

                fieldLookup.LookupList = this.LookupList;
                fieldLookup.LookupWebId = this.LookupWebId;
                // The dependent reads the target column from the same list and web. PrimaryFieldId
                // links it to this field, and it is read-only.
                fieldLookup.LookupField = col.InternalName;
                fieldLookup.PrimaryFieldId = this.Id.ToString();
                fieldLookup.ReadOnlyField = true;
                fieldLookup.AllowMultipleValues = this.AllowMultipleValues;
                fieldLookup.UnlimitedLengthInDocumentLibrary = this.UnlimitedLengthInDocumentLibrary;
                // The column is added from its schema XML, with the content-type choice made
                // above.
                this.fields.AddFieldAsXml(fieldLookup.SchemaXml, bAddToDefaultView, options);
            }
        }

        public void UpdateDependentLookups(List<SPFieldAdditionalInfo> selectedDependentLookupNames)
        {
            // This mutates the caller's list. Matched entries are removed, so what remains
            // afterwards are the targets that still need new columns.
            string[] dependentLookupInternalNames = this.GetDependentLookupInternalNames().ToArray();
            for (int i = 0; i < dependentLookupInternalNames.Length; i++)
            {
                string internalName = dependentLookupInternalNames[i];
                SPFieldLookup fieldByInternalName = (SPFieldLookup)this.fields.GetFieldByInternalName(internalName);
                if (fieldByInternalName != null && fieldByInternalName.IsDependentLookup)
                {
                    // Entries are matched by comparing each requested InternalName with the
                    // target field (LookupField) of the existing dependent column.
                    SPFieldAdditionalInfo target = selectedDependentLookupNames.Find(p => {
                        return p.InternalName == fieldByInternalName.LookupField;
                    });

                    // An existing dependent whose target was not requested is deleted. For
                    // example, with dependents for City and Phone and a request for City and
                    // Email, Phone is deleted, City is updated and Email is created.
                    if (target == null)
                    {
                        this.fields.Delete(internalName);
                    }
                    else
                    {
                        // Sealed dependents keep their settings but are still updated. Unsealed
                        // ones take this field's group, multi-value setting and unlimited-length
                        // setting.
                        if (!fieldByInternalName.Sealed)
                        {
                            fieldByInternalName.Group = this.Group;
                            fieldByInternalName.AllowMultipleValues = this.AllowMultipleValues;
                            fieldByInternalName.UnlimitedLengthInDocumentLibrary = this.UnlimitedLengthInDocumentLibrary;
                        }
                        fieldByInternalName.Update();
                        selectedDependentLookupNames.Remove(target);
                    }
                }
            }

            // New dependents go into the default view only if this field is already shown there.
            // They are always offered to all content types.
            if (selectedDependentLookupNames.Count != 0)
            {
                bool addToDefaultView = false;
                SPList list = this.ParentList;
                if (list != null)
                {
                    SPView defaultView = list.DefaultView;
                    if (defaultView != null)
                    {
                        SPViewFieldCollection viewFields = defaultView.ViewFields;
                        if (viewFields != null && viewFields.Exists(this.InternalName))
                        {
                            addToDefaultView = true;
                        }
                    }
                }

                this.CreateDependentLookups(selectedDependentLookupNames, addToDefaultView, true);
            }
        }

        /// <summary>
        /// Maps each genuine dependent lookup to the internal name of the column it shows, skipping
        /// fields that are missing or not dependent.
        /// </summary>
        private List<string> GetDependentLookupTargetInternalNames()
        {
            List<string> dependentLookupInternalNames = base.GetDependentLookupInternalNames();
            List<string> targetInternalNames = new List<string>();

            foreach (string internalName in dependentLookupInternalNames)
            {
                SPFieldLookup fieldByInternalName = (SPFieldLookup)this.fields.GetFieldByInternalName(internalName);
                if (fieldByInternalName != null && fieldByInternalName.IsDependentLookup)
                {
                    targetInternalNames.Add(fieldByInternalName.LookupField);
                }
            }
            return targetInternalNames;
        }

        public void ConvertType()
        {
            // Points Type back at the built-in Lookup or LookupMulti and drops BaseRenderingType,
            // based on the current multi-value setting.
            if (this.AllowMultipleValues)
                FieldUtility.SetFieldMetaValue(this, "Type", "LookupMulti");
            else
                FieldUtility.SetFieldMetaValue(this, "Type", "Lookup");
            FieldUtility.RemoveFieldMetaValue(this, "BaseRenderingType");
        }
        #endregion

        #region Protect


        protected FieldPropertyConfig GetCustomization()
        {

            if (this.config == null)
            {
                // The Customization property is parsed only once per instance. Later edits to that
                // attribute made by other means are not seen here.
                this.config = new FieldPropertyConfig(this.GetProperty(PROPERTY_CUSTOMIZATION));
            }
            return this.config;
        }

        protected void UpdateCustomizaton()
        {
            // Serializes the cached bag back into the Customization attribute. Nothing in this
            // method calls Update; callers such as OnAdded do that.
            if (this.config != null)
            {
                FieldUtility.SetFieldMetaValue(this, PROPERTY_CUSTOMIZATION, this.config.ToString());
            }
        }

        protected string GetCustomizationProperty(string key)
        {
            return this.GetCustomization().GetProperty(key);
        }

        protected void SetCustomizationProperty(string key, string value)
        {
            // Every bag change is written back at once, so the schema attribute and the cache stay
            // in step.
            this.GetCustomization().SetProperty(key, value);
            this.UpdateCustomizaton();
        }

        protected void RemoveCustomizationProperty(string key)
        {
            this.GetCustomization().RemoveProperty(key);
            this.UpdateCustomizaton();
        }
        #endregion

		#region Internal
        internal void RemoveOtherDisplayFields()
        {
            // Once this attribute is gone, the DependentLookupFields getter falls back to the
            // targets of the existing dependent lookups.
            FieldUtility.RemoveFieldMetaValue(this, PROPERTY_OTHER_DISPLAY_FIELDS);
        }

    	#endregion
}
}
