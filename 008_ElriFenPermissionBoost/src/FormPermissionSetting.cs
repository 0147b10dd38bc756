using System;
using System.Collections.Generic;

namespace ElriFen.PermissionBoost
{
    /// <summary>
    /// Form permission setting.
    /// </summary>
    public class FormPermissionSetting
    {
        /// <summary>
        /// The attachment field token.
        /// </summary>
        public static readonly string AttachmentFieldToken = Microsoft.SharePoint.SPBuiltInFieldId.Attachments.ToString();

        /// <summary>
        /// All three forms are enabled by default, so a new setting applies to display, new and
        /// edit.
        /// </summary>
        private FormType formType = ElriFen.PermissionBoost.FormType.DisplayForm | ElriFen.PermissionBoost.FormType.NewForm | ElriFen.PermissionBoost.FormType.EditForm;

        /// <summary>
        /// Gets or sets the type of the form.
        /// </summary>
        /// <value>The type of the form.</value>
        public int FormType
        {
            // Exposed as int, presumably for serialization; the setter accepts any int and does no
            // range check.
            get
            {
                return Convert.ToInt32(formType);
            }
            set
            {
                formType = (FormType)value;
            }
        }

        private List<FieldPermissionSetting> dispalyFormFieldPermissionSettings = new List<FieldPermissionSetting>();

        /// <summary>
        /// Gets or sets the dispaly form field permission settings.
        /// </summary>
        /// <value>The dispaly form field permission settings.</value>
        public List<FieldPermissionSetting> DisplayFormFieldPermissionSettings
        {
            get { return dispalyFormFieldPermissionSettings; }
            set { dispalyFormFieldPermissionSettings = value; }
        }

        private List<FieldPermissionSetting> newFormFieldPermissionSettings = new List<FieldPermissionSetting>();

        /// <summary>
        /// Gets or sets the new form field permission settings.
        /// </summary>
        /// <value>The new form field permission settings.</value>
        public List<FieldPermissionSetting> NewFormFieldPermissionSettings
        {
            get { return newFormFieldPermissionSettings; }
            set { newFormFieldPermissionSettings = value; }
        }

        private List<FieldPermissionSetting> editFormFieldPermissionSettings = new List<FieldPermissionSetting>();
        /// <summary>
        /// Gets or sets the edit form field permission settings.
        /// </summary>
        /// <value>The edit form field permission settings.</value>
        public List<FieldPermissionSetting> EditFormFieldPermissionSettings
        {
            get { return editFormFieldPermissionSettings; }
            set { editFormFieldPermissionSettings = value; }
        }

        /// <summary>
        /// Gets a value indicating whether enable display form permission
        /// </summary>
        /// <value>
        /// <c>true</c> if enable display form permission; otherwise, <c>false</c>.
        /// </value>
        public bool EnableDisplayFormPermission
        {
            get
            {
                // True only when the display bit is set, whatever the other bits are.
                return ElriFen.PermissionBoost.FormType.DisplayForm == (formType & ElriFen.PermissionBoost.FormType.DisplayForm);
            }
        }

        /// <summary>
        /// Gets a value indicating whether [enable new form permission].
        /// </summary>
        /// <value>
        /// <c>true</c> if [enable new form permission]; otherwise, <c>false</c>.
        /// </value>
        public bool EnableNewFormPermission
        {
            get
            {
                return ElriFen.PermissionBoost.FormType.NewForm == (formType & ElriFen.PermissionBoost.FormType.NewForm);
            }
        }

        /// <summary>
        /// Gets a value indicating whether [enable edit form permission].
        /// </summary>
        /// <value>
        /// <c>true</c> if [enable edit form permission]; otherwise, <c>false</c>.
        /// </value>
        public bool EnableEditFormPermission
        {
            get
            {
                return ElriFen.PermissionBoost.FormType.EditForm == (formType & ElriFen.PermissionBoost.FormType.EditForm);
            }
        }

        #region method defined
        /// <summary>
        /// Determines whether [contain form type] [the specified form type].
        /// </summary>
        /// <param name="formType">Type of the form.</param>
        /// <returns>
        /// 	<c>true</c> if [contain form type] [the specified form type]; otherwise, <c>false</c>.
        /// </returns>
        internal bool ContainFormType(FormType formType)
        {
            // With a combined flag, every bit must be set; for example DisplayForm|EditForm is
            // false when only DisplayForm is on.
            return (this.FormType & (int)formType) == (int)formType;
        }

        /// <summary>
        /// Determines whether [edit form contain read only field] [the specified field name].
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>
        /// 	<c>true</c> if [edit form contain read only field] [the specified field name]; otherwise, <c>false</c>.
        /// </returns>
        internal bool ContainEditFormReadOnlyField(string fieldName)
        {
            // Read-only here means the edit form lists the column as Read: readable but not
            // ReadAndWrite.
            return EnableEditFormPermission
                && CanReadField(fieldName, ElriFen.PermissionBoost.FormType.EditForm)
                && (!CanEditField(fieldName, ElriFen.PermissionBoost.FormType.EditForm));
        }

        /// <summary>
        /// Determines whether [contain field] [the specified field name].
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="formType">Type of the form.</param>
        /// <returns>
        /// 	<c>true</c> if [contain field] [the specified field name]; otherwise, <c>false</c>.
        /// </returns>
        internal bool ContainField(string fieldName, ElriFen.PermissionBoost.FormType formType)
        {
            // Returns false for None or a combined form type, since no single list matches.
            bool containField = false;

            List<FieldPermissionSetting> fieldPermissionSettings = GetFieldPermissionSettingsByFormType(formType);
            if (fieldPermissionSettings != null)
            {
                FieldPermissionSetting fieldPermission = GetFieldPermissionByFieldName(fieldName, fieldPermissionSettings);
                containField = (null == fieldPermission) ? false : true;
            }

            return containField;
        }

        /// <summary>
        /// Determines whether [contain field] [the specified field name].
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>
        /// 	<c>true</c> if [contain field] [the specified field name]; otherwise, <c>false</c>.
        /// </returns>
        internal bool ContainField(string fieldName)
        {
            return ContainField(fieldName, ElriFen.PermissionBoost.FormType.DisplayForm)
                    || ContainField(fieldName, ElriFen.PermissionBoost.FormType.NewForm)
                    || ContainField(fieldName, ElriFen.PermissionBoost.FormType.EditForm);
        }

        /// <summary>
        /// Determines whether this instance can read field the specified field name.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="formType">Type of the form.</param>
        /// <returns>
        /// 	<c>true</c> if this instance can read field the specified field name; otherwise, <c>false</c>.
        /// </returns>
        internal bool CanReadField(string fieldName, ElriFen.PermissionBoost.FormType formType)
        {
            PermissionLevel fieldPermissionLevel;

            // A combined or None form type gives a null list, and GetFieldPermissionLevel would
            // then throw on it.
            List<FieldPermissionSetting> fieldPermissionSettings = GetFieldPermissionSettingsByFormType(formType);

            fieldPermissionLevel = GetFieldPermissionLevel(fieldName, fieldPermissionSettings);

            // A column with no entry counts as ReadAndWrite, so it is readable.
            return ((fieldPermissionLevel == PermissionLevel.Read) || (fieldPermissionLevel == PermissionLevel.ReadAndWrite));
        }

        /// <summary>
        /// Determines whether this instance can edit field the specified field name.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="formType">Type of the form.</param>
        /// <returns>
        /// 	<c>true</c> if this instance can edit field the specified field name; otherwise, <c>false</c>.
        /// </returns>
        internal bool CanEditField(string fieldName, ElriFen.PermissionBoost.FormType formType)
        {
            PermissionLevel fieldPermissionLevel;

            List<FieldPermissionSetting> fieldPermissionSettings = GetFieldPermissionSettingsByFormType(formType);

            fieldPermissionLevel = GetFieldPermissionLevel(fieldName, fieldPermissionSettings);

            return fieldPermissionLevel == PermissionLevel.ReadAndWrite;
        }

        /// <summary>
        /// Determines whether this instance can read field the specified field name.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>
        /// 	<c>true</c> if this instance can read field the specified field name; otherwise, <c>false</c>.
        /// </returns>
        internal bool CanReadField(string fieldName)
        {
            return CanReadField(fieldName, ElriFen.PermissionBoost.FormType.DisplayForm);
        }

        /// <summary>
        /// Determines whether this instance can edit field the specified field name.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>
        /// 	<c>true</c> if this instance can edit field the specified field name; otherwise, <c>false</c>.
        /// </returns>
        internal bool CanEditField(string fieldName)
        {
            // Editable only when both the edit and new forms allow writing; the display form is
            // not consulted.
            return CanEditField(fieldName, ElriFen.PermissionBoost.FormType.EditForm) && CanEditField(fieldName, ElriFen.PermissionBoost.FormType.NewForm);
        }

        /// <summary>
        /// Adds the type of the form.
        /// </summary>
        /// <param name="formType">Type of the form.</param>
        internal void AddFormType(FormType formType)
        {
            // Bitwise or, so adding a type that is already on changes nothing.
            this.formType |= formType;
        }

        /// <summary>
        /// Removes the typ of the form.
        /// </summary>
        /// <param name="formType">Type of the form.</param>
        internal void RemoveFormTyp(FormType formType)
        {
            // Xor against the three-bit mask drops only the given bits; for example removing
            // NewForm from all three leaves DisplayForm|EditForm.
            this.formType &= ((ElriFen.PermissionBoost.FormType.DisplayForm | ElriFen.PermissionBoost.FormType.EditForm | ElriFen.PermissionBoost.FormType.NewForm) ^ formType);
        }

        #endregion

        #region private methods
        private PermissionLevel GetFieldPermissionLevel(string fieldName, List<FieldPermissionSetting> fieldPermissionSettings)
        {
            // Columns not listed default to ReadAndWrite, so only restrictions need storing.
            PermissionLevel fieldPermissionLevel = PermissionLevel.ReadAndWrite;

            foreach (FieldPermissionSetting itemSetting in fieldPermissionSettings)
            {
                // Names compare case-sensitively and the first match wins when a name is listed
                // twice.
                if (itemSetting.FieldName.Equals(fieldName))
                {
                    fieldPermissionLevel = itemSetting.FieldPermissionLevel;
                    break;
                }
            }

            return fieldPermissionLevel;
        }

        private List<FieldPermissionSetting> GetFieldPermissionSettingsByFormType(ElriFen.PermissionBoost.FormType formType)
        {
            List<FieldPermissionSetting> fieldPermissionSettings = null;
            // Only single flags map to a list; any combined value takes the default branch and
            // returns null.
            switch (formType)
            {
                case ElriFen.PermissionBoost.FormType.None:
                    fieldPermissionSettings = null;
                    break;
                case ElriFen.PermissionBoost.FormType.DisplayForm:
                    fieldPermissionSettings = DisplayFormFieldPermissionSettings;
                    break;
                case ElriFen.PermissionBoost.FormType.EditForm:
                    fieldPermissionSettings = EditFormFieldPermissionSettings;
                    break;
                case ElriFen.PermissionBoost.FormType.NewForm:
                    fieldPermissionSettings = NewFormFieldPermissionSettings;
                    break;
                default:
                    fieldPermissionSettings = null;
                    break;
            }

            return fieldPermissionSettings;
        }

        private FieldPermissionSetting GetFieldPermissionByFieldName(string fieldName, List<FieldPermissionSetting> fieldPermissionSettings)
        {
            FieldPermissionSetting fieldPermission = null;

            foreach (FieldPermissionSetting itemSetting in fieldPermissionSettings)
            {
                if (itemSetting.FieldName.Equals(fieldName))
                {
                    fieldPermission = itemSetting;
                    break;
                }
            }

            return fieldPermission;
        }
        #endregion
    }
}
