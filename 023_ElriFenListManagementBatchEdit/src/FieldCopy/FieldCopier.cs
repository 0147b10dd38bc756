/*
 * Holds the shared state and helpers for copying one column's value into another, either within
 * one list item or between two items. Each subclass implements Copy by reading SourceListItem and
 * SourceField and writing to TargetListItem and TargetField. The constructors set these four
 * properties, and the regional settings properties also read TargetListItem, so all of them must
 * be set before use. IsValidMappedField picks a per-type CanCopy check from the source field's
 * type, which lets a mapping be checked before a copier is built. The static helpers classify
 * multiple-line text columns and build date formats from regional settings.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.ListManagement.BatchEdit.Model;
using System.Globalization;
using Microsoft.SharePoint.Utilities;


namespace ElriFen.ListManagement.BatchEdit.FieldCopy
{   
    public abstract class FieldCopier
    {
        #region define field type constend
        /// <summary>
        /// Full type names that are compared with a field's TypeAsString, because custom field
        /// types report Invalid as their Type.
        /// </summary>
        public const string CascadedLookupFullName = "Rentanor.SharePoint.LookupPro.CascadedLookup";
        public const string CrosssiteLookupFullName = "Rentanor.SharePoint.LookupPro.CrossSiteLookup";
        public const string MultiCascadedLookupFullName = "Rentanor.SharePoint.LookupPro.CascadedLookup.Multi";
        public const string MultiCrosssiteLookupFullName = "Rentanor.SharePoint.LookupPro.CrossSiteLookup.Multi";

        public const string DiscussionColumnFullName = "Rentanor.SharePoint.DiscussionColumn.DiscussionColumn";
        
        public const string HtmlFieldFullName = "Microsoft.SharePoint.Publishing.Fields.HtmlField";
        public const string ImageFieldFullName = "Microsoft.SharePoint.Publishing.Fields.ImageField";
        public const string LinkFieldFullName = "Microsoft.SharePoint.Publishing.Fields.LinkField";

        public const string SPBusinessDataFieldFullName = "Microsoft.SharePoint.SPBusinessDataField";

        public const string TaxonomyFieldFullName = "Microsoft.SharePoint.Taxonomy.TaxonomyField";
        
        /// <summary>
        /// Short type names as they appear in a field's TypeAsString.
        /// </summary>
        public const string ManagedMetaDataFieldType = "TaxonomyFieldType";
        public const string ManagedMetaDataFieldMultiType = "TaxonomyFieldTypeMulti";
        public const string BusinessDataType = "BusinessData";
        public const string PublishingHTMLFieldType = "Html";
        public const string PublishingHyperlinkFieldType = "Link";
        public const string PublishingImageFieldType = "Image";

        /// <summary>
        /// Internal column names. A Modified source makes DateTimeFieldCopier write the current
        /// time instead of the stored value. In the "By" names, "_x0020_" is SharePoint's encoding
        /// of a space.
        /// </summary>
        public const string CreatedColumnName = "Created";
        public const string ModifiedColumnName = "Modified";
        public const string CreatedByColumnName = "Created_x0020_By";
        public const string ModifiedByColumnName = "Modified_x0020_By";
        public const string AuthorColumnName = "Author";
        public const string EditorColumnName = "Editor";

        public const string IDColumnName = "ID";

        /// <summary>
        /// Display titles rather than internal names, for matching against a field's Title.
        /// </summary>
        public const string DocumentModifiedByColumnTitle = "Document Modified By";
        public const string DocumentCreatedByColumnTitle = "Document Created By";

        #endregion
        
        public abstract void Copy();

        #region property

        public SPListItem SourceListItem
        {
            get;
            set;
        }

        public SPListItem TargetListItem
        {
            get;
            set;
        }

        public SPField SourceField
        {
            get;
            set;
        }

        public SPField TargetField
        {
            get;
            set;
        }

        public Boolean AppendValue
        {
            get;
            set;
        }

        /// <summary>
        /// region setting on me or web site
        /// </summary>
        public SPRegionalSettings RegionalSettings
        {
            get
            {
                // Falls back to the web's settings when the current user has no personal regional
                // settings.
                return UserRegionalSettings != null ? UserRegionalSettings : WebRegionalSettings;
            }
        }

        public SPRegionalSettings WebRegionalSettings
        {
            get
            {
                return TargetListItem.Web.RegionalSettings;
            }
        }

        public SPRegionalSettings UserRegionalSettings
        {
            get
            {
                // When no user is resolved, or the user has no settings of their own, the result
                // is null, and RegionalSettings then uses the web's settings.
                if (TargetListItem.Web.CurrentUser != null && TargetListItem.Web.CurrentUser.RegionalSettings != null)
                {
                    return TargetListItem.Web.CurrentUser.RegionalSettings;
                }
                return null;
            }

            set
            {
                // The assignment is silently skipped when there is no current user or the user has
                // no settings, so setting a value does not always take effect.
                if (TargetListItem.Web.CurrentUser != null && TargetListItem.Web.CurrentUser.RegionalSettings != null)
                {
                    TargetListItem.Web.CurrentUser.RegionalSettings = value;
                }
            }
        }

        #endregion

        #region constructor
        /// <summary>
        /// Leaves all four properties null. They must be assigned before Copy or any regional
        /// settings property is used.
        /// </summary>
        public FieldCopier()
        {

        }

        /// <summary>
        /// Uses the same item as both source and target, for copying one column into another column
        /// of the same item.
        /// </summary>
        public FieldCopier(SPListItem listItem, SPField sourceField, SPField targetField)
        {
            TargetListItem = listItem;
            SourceListItem = listItem;
            SourceField = sourceField;
            TargetField = targetField;
        }

        public FieldCopier(SPListItem sourceListItem, SPListItem targetListItem, SPField sourceField, SPField targetField)
        {
            SourceListItem = sourceListItem;
            TargetListItem = targetListItem;
            SourceField = sourceField;
            TargetField = targetField;            
        }

        #endregion

        #region copy action

        protected virtual void InternalCopy()
        {
            // Writes the source value's text form rather than the raw value, which suits text-like
            // targets.
            TargetListItem[TargetField.InternalName] = SourceField.GetFieldValueAsText(SourceListItem[SourceField.InternalName]);
        }

        #endregion

        #region check field sync

        /// <summary>
        /// Check user filed restricted
        /// </summary>
        protected virtual Boolean FieldUserCanBeSync(SPFieldUser soruceFieldUser, SPFieldUser targetFieldUser)
        {
            // The field is compatible only when the source is at least as permissive as the target
            // in both its OnlyUser and SingleValue flags. The restriction values must also be
            // equal, unless the target's restriction is Default, which accepts any source
            // restriction.
            UserState sourceState = new UserState(soruceFieldUser);
            UserState targetState = new UserState(targetFieldUser);

            if (sourceState.OnlyUser >= targetState.OnlyUser && sourceState.SingleValue >= targetState.SingleValue)
            {
                if (sourceState.Restriceted == targetState.Restriceted || targetState.Restriceted == (int)UserFieldRestrictedType.Default)
                {
                    return true;
                }
            }
            return false;
        }


        #endregion

        #region static utilities

        public static Boolean IsValidMappedField(SPField sourceField, SPField targetField)
        {
            Boolean isValid = false;
            // Each source type is sent to the CanCopy of the copier for that type. Computed
            // sources reuse the choice check. Any type without a case stays invalid.
            switch (sourceField.Type)
            {
                case SPFieldType.Text:
                    isValid = TextFieldCopier.CanCopy(sourceField, targetField);
                    break;

                case SPFieldType.Note:
                    isValid = NoteFieldCopier.CanCopy(sourceField, targetField);
                    break;

                case SPFieldType.Choice:
                    isValid = ChoiceFieldCopier.CanCopy(sourceField, targetField);
                    break;

                case SPFieldType.Computed:
                    isValid = ChoiceFieldCopier.CanCopy(sourceField, targetField);
                    break;

                case SPFieldType.MultiChoice:
                    isValid = MultiChoiceFieldCopier.CanCopy(sourceField, targetField);
                    break;

                case SPFieldType.Counter:
                    isValid = CounterFieldCopier.CanCopy(sourceField, targetField);
                    break;

                case SPFieldType.Number :
                    isValid = NumberFieldCopier.CanCopy(sourceField, targetField);
                    break;

                case SPFieldType.Currency:
                    isValid = CurrencyFieldCopier.CanCopy(sourceField, targetField);
                    break;

                case SPFieldType.DateTime:
                    isValid = DateTimeFieldCopier.CanCopy(sourceField, targetField);
                    break;

                case SPFieldType.Boolean:
                    isValid = BooleanFieldCopier.CanCopy(sourceField, targetField);
                    break;

                case SPFieldType.User:
                    isValid = UserFieldCopier.CanCopy(sourceField, targetField);
                    break;

                case SPFieldType.URL:
                    isValid = LinkFieldCopier.CanCopy(sourceField, targetField);
                    break;

                case SPFieldType.Lookup:
                    isValid = LookupFieldCopier.CanCopy(sourceField, targetField);
                    break;

                case SPFieldType.File:
                    isValid = FileFieldCopier.CanCopy(sourceField, targetField);
                    break;

                case SPFieldType.Invalid:

                    isValid = InvalidFieldCopier.CanCopy(sourceField, targetField);

                    break;

                default :
                    
                    break;
            }
            return isValid;
        }

        #region others

        /// <summary>
        /// Get multiple line field computed type
        /// </summary>
        public static Model.MultipleLineTextType GetMultipleLineTextFieldType(SPFieldMultiLineText field)
        {
            // EnhancedRichText is the starting value and stays only when RichText is on and the
            // mode is neither Compatible nor HtmlAsIs. Any other rich text mode counts as enhanced.
            Model.MultipleLineTextType textType = Model.MultipleLineTextType.EnhancedRichText;
            if (field.RichText)
            {
                if (field.RichTextMode == SPRichTextMode.Compatible || field.RichTextMode == SPRichTextMode.HtmlAsIs)
                {
                    textType = Model.MultipleLineTextType.RichText;
                }

            }
            else
            {
                // When rich text is off, the column is plain text whatever its RichTextMode says.
                textType = Model.MultipleLineTextType.PlainText;
            }
            return textType;
        }

        public static DateTimeFormatInfo GetDateTimeFormatInfo(SPRegionalSettings regionalSettings)
        {
            // Numeric settings are turned into strings with the invariant culture, so the digits
            // that DateOptions parses do not depend on the server's current culture. The result
            // carries the locale, calendar, first day of week and Hijri adjustment that
            // DateTimeFieldCopier uses to format dates.
            DateOptions webDateOptions = new DateOptions(regionalSettings.LocaleId.ToString(CultureInfo.InvariantCulture),
                (SPCalendarType)regionalSettings.CalendarType, null, regionalSettings.FirstDayOfWeek.ToString(CultureInfo.InvariantCulture),
                regionalSettings.AdjustHijriDays.ToString(CultureInfo.InvariantCulture));
            return webDateOptions.DateTimeFormat;
        }

        #endregion
        #endregion
    }
}
