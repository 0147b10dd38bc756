/*
 * Defines a cascaded lookup field that extends the cross-site lookup field with settings for
 * parent fields, a view filter, sorting by view and showing an empty list when nothing matches.
 * Each getter reads the field's schema metadata first and falls back to a customization property.
 * Each setter removes the metadata entry and writes the customization property, so after any set
 * the customization property alone holds the value. ParentFields is derived from
 * FilterParentFields, and FieldRenderingControl chooses the edit control from the field's count
 * and multi-value settings.
 */
#region  using

using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.Script.Serialization;
using System.Web.UI;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;

using ElriFen.CascadedLookup.WebControls;
using ElriFen.CrossSiteLookup;
using ElriFen.CrossSiteLookup.Utilities;
using ElriFen.SharePoint;

#endregion

namespace ElriFen.CascadedLookup
{
    [Serializable]
    public class CascadedLookup : CrossSiteLookup.CrossSiteLookup
    {
        #region field static

        /// <summary>
        /// Key names shared by the metadata and customization-property lookups, so each setting is
        /// stored under the same name in both places.
        /// </summary>
        private static readonly string PARENT_FIELD_ID = "ParentFieldId";
        private static readonly string LINK_FIELD_ID = "LinkFieldId";
        private static readonly string VIEWFILTERIDKEY = "CascadedViewFilterID";
        private static readonly string PARENT_FILTER_FIELDS = "ParentFilterFields";
        private static readonly string SORTED_BY_VIEW = "NeedSortedByView";
        private static readonly string SHOW_EMPTY = "ShowEmpty";

        #endregion

        #region constructor

        // Constructor:  Called by SharePoint.

        /// <summary>
        /// SharePoint <see cref="Fields"/> acquire this custom field
        /// by calling its constructor with only these two parameters.
        /// </summary>
        public CascadedLookup(SPFieldCollection fields, string fieldName)
            : base(fields, fieldName)
        {
        }

        public CascadedLookup(SPFieldCollection fields, string typeName,
            string displayName)
            : base(fields, typeName, displayName)
        {
        }

        #endregion

        #region public property

        /// <summary>
        /// Parent field ids taken from the Second member of each pair in FilterParentFields,
        /// skipping null pairs and pairs where either id is Guid.Empty; an empty list means no
        /// parent is configured.
        /// </summary>
        public List<Guid> ParentFields
        {
            get
            {
                List<Guid> parentFieldIds = new List<Guid>();

                List<Pair> filterParentFields = this.FilterParentFields;
                if (filterParentFields != null)
                {
                    foreach (Pair parentLinkFieldPair in filterParentFields)
                    {
                        if (parentLinkFieldPair != null
                           && (Guid)parentLinkFieldPair.First != Guid.Empty
                           && (Guid)parentLinkFieldPair.Second != Guid.Empty)
                        {
                            parentFieldIds.Add((Guid)parentLinkFieldPair.Second);
                        }
                    }
                }

                return parentFieldIds;
            }
        }

        /// <summary>
        /// Pairs of (link field id, parent field id), with the link id in First and the parent id
        /// in Second.
        /// </summary>
        public List<Pair> FilterParentFields
        {
            get
            {
                List<Pair> parentLinkFieldPairs = new List<Pair>();

                string compatibleParentField = FieldUtility.GetFieldMetaValue(this, PARENT_FIELD_ID);
                // A single parent/link pair in metadata takes precedence; the customization
                // property is read only when no parent id is present in metadata. If the parent id
                // exists but the link id is missing, the list stays empty.
                if (!string.IsNullOrEmpty(compatibleParentField))
                {
                    string compatibleChildField = FieldUtility.GetFieldMetaValue(this, LINK_FIELD_ID);
                    if (!string.IsNullOrEmpty(compatibleChildField))
                    {
                        // new Guid throws a FormatException on malformed text, and this getter
                        // does not catch it.
                        parentLinkFieldPairs.Add(new Pair(new Guid(compatibleChildField), new Guid(compatibleParentField)));
                    }
                }
                else
                {
                    string propValue = this.GetCustomizationProperty(PARENT_FILTER_FIELDS);
                    if (!string.IsNullOrEmpty(propValue))
                    {
                        Dictionary<string, string> parentFieldIds = LookupUtility.FieldPropertyDictionaryDecode(propValue);
                        if (parentFieldIds != null)
                        {
                            foreach (string key in parentFieldIds.Keys)
                            {
                                // Each dictionary entry maps a link field id key to a parent field
                                // id value, giving one pair per entry.
                                parentLinkFieldPairs.Add(new Pair(new Guid(key), new Guid(parentFieldIds[key])));
                            }
                        }
                    }
                }

                return parentLinkFieldPairs;
            }

            set
            {
                // Both metadata keys are cleared so the getter's metadata branch no longer applies
                // and the customization property is read instead.
                FieldUtility.RemoveFieldMetaValue(this, PARENT_FIELD_ID);
                FieldUtility.RemoveFieldMetaValue(this, LINK_FIELD_ID);

                Dictionary<string, string> parentFieldsDictionary = new Dictionary<string, string>();
                if (value != null)
                {
                    foreach (Pair parentLinkfield in value)
                    {
                        // Dictionary.Add throws an ArgumentException if two pairs share the same
                        // First id. A null value leaves the dictionary empty.
                        parentFieldsDictionary.Add(parentLinkfield.First.ToString(), parentLinkfield.Second.ToString());
                    }
                }
                string parentFieldsValue = LookupUtility.FieldPropertyDictionaryEncode(parentFieldsDictionary);

                // If the encoded text is null or empty, the property is removed rather than stored
                // empty.
                if (!string.IsNullOrEmpty(parentFieldsValue))
                {
                    this.SetCustomizationProperty(PARENT_FILTER_FIELDS, parentFieldsValue);
                }
                else
                {
                    this.RemoveCustomizationProperty(PARENT_FILTER_FIELDS);
                }
            }
        }

        public Guid ViewFilterId
        {
            get
            {
                // The catch covers the Guid constructor failing on null or malformed text, so a
                // missing or bad id yields Guid.Empty instead of an exception.
                try
                {
                    string viewFilterId = FieldUtility.GetFieldMetaValue(this, VIEWFILTERIDKEY);

                    if (string.IsNullOrEmpty(viewFilterId))
                    {
                        viewFilterId = this.GetCustomizationProperty(VIEWFILTERIDKEY);
                    }

                    return new Guid(viewFilterId);
                }
                catch
                {
                    return Guid.Empty;
                }
            }

            set
            {
                FieldUtility.SetFieldMetaValue(this, VIEWFILTERIDKEY, value.ToString("B"));
                // Afterwards only the customization property holds the id. Guid.Empty removes it,
                // which the getter again reports as Guid.Empty.
                FieldUtility.RemoveFieldMetaValue(this, VIEWFILTERIDKEY);
                if (value == Guid.Empty)
                {
                    this.RemoveCustomizationProperty(VIEWFILTERIDKEY);
                }
                else
                {
                    // The "B" format writes the id in braces, for example
                    // {00000000-0000-0000-0000-000000000001}, which the getter's Guid constructor
                    // accepts.
                    this.SetCustomizationProperty(VIEWFILTERIDKEY, value.ToString("B"));
                }
            }
        }

        public bool SortedByView
        {
            get
            {
                string propertyValue = FieldUtility.GetFieldMetaValue(this, SORTED_BY_VIEW);
                if (string.IsNullOrEmpty(propertyValue))
                {
                    propertyValue = this.GetCustomizationProperty(SORTED_BY_VIEW);
                }
                // Only "TRUE", compared case-insensitively, gives true. A missing value, "FALSE"
                // or any other text gives false.
                return "TRUE".Equals(propertyValue, StringComparison.OrdinalIgnoreCase);
            }

            set
            {
                FieldUtility.RemoveFieldMetaValue(this, SORTED_BY_VIEW);
                // The setter always writes an explicit "TRUE" or "FALSE", so once set, the value
                // no longer depends on the default.
                this.SetCustomizationProperty(SORTED_BY_VIEW, (value ? "TRUE" : "FALSE"));
            }
        }

        public bool ShowEmptyWhenNoItemsMatch
        {
            get
            {
                string propertyValue = FieldUtility.GetFieldMetaValue(this, SHOW_EMPTY);
                if (string.IsNullOrEmpty(propertyValue))
                {
                    propertyValue = this.GetCustomizationProperty(SHOW_EMPTY);
                }
                // Reads the same way as SortedByView: metadata first, then the customization
                // property, and true only for "TRUE".
                return "TRUE".Equals(propertyValue, StringComparison.OrdinalIgnoreCase);
            }

            set
            {
                FieldUtility.RemoveFieldMetaValue(this, SHOW_EMPTY);
                this.SetCustomizationProperty(SHOW_EMPTY, (value ? "TRUE" : "FALSE"));
            }
        }

        /// <summary>
        /// Type names for the single-value and multi-value forms of the field, overriding the base
        /// class's names.
        /// </summary>
        protected override string InternalTypeForNonMultiValues
        {
            get
            {
                return "Rentanor.SharePoint.LookupPro.CascadedLookup";
            }
        }

        protected override string InternalTypeForMultiValues
        {
            get
            {
                return "Rentanor.SharePoint.LookupPro.CascadedLookup.Multi";
            }
        }

        public override BaseFieldControl FieldRenderingControl
        {
            get
            {
                BaseFieldControl fieldControl = null;

                // Fields that count related items get a read-only computed display. Otherwise the
                // multi-value setting picks between the single and multiple cascaded edit
                // controls.
                if (!CountRelated)
                {
                    if (!base.AllowMultipleValues)
                    {
                        fieldControl = new CascadedLookupField();
                    }
                    else
                    {
                        fieldControl = new CascadedMultipleLookupField();
                    }
                }
                else
                {
                    fieldControl = new ComputedField();
                }

                // Binding the control to the field's internal name lets it locate this field when
                // it renders.
                fieldControl.FieldName = this.InternalName;
                return fieldControl;
            }
        }

        #endregion
    }
}
