/*
 * Holds one permission association, made of a version, an enabled flag and a list of
 * PermissionPart rules, that is stored as XML and converted into a PermissionSetting of a single
 * kind. Serialize writes it through XmlSerializerT. Deserialize reads it with XmlSerializer and,
 * on InvalidOperationException, retries after EscapeSettingXml has turned backslash sequences into
 * real characters. GetUpdatedPermissionSetting picks item, column (form) or view conversion from
 * the parts. Each conversion builds one PermissionSettingPart per PermissionPart and copies the
 * people through UpdatePermissionPartPeopleSelection.
 */
using System;
using ElriFen.Util.Xml;
using ElriFen.PermissionBoost;
using System.Collections.Generic;
using System.Text;

namespace Rentanor.SharePoint.Together.Permission
{
    public class PermissionAssociationDataV1
    {
        public static readonly string RENTANOR_SHAREPOINT_TOGETHER_PERMISSION_SETTING = "RentaNor_SharePoint_Together_Permission_";
        public static readonly string RENTANOR_SHAREPOINT_TOGETHER_VIEW_PERMISSION_SETTING = "RentaNor_SharePoint_Together_View_Permission_";

        /// <summary>
        /// These initial values stay in place for new instances and for XML that omits the matching
        /// elements.
        /// </summary>
        private string version = "V10";
        private bool enabled = true;
        private List<PermissionPart> permissionParts = new List<PermissionPart>();
        private PermissionSetting permissionSetting2;

        /// <summary>
        /// Static map from a two-character backslash sequence to the single character it names,
        /// shared by all instances and read by EscapeSettingXml.
        /// </summary>
        private static readonly Dictionary<string, char> EscapeStringDic = new Dictionary<string, char>();

        public PermissionAssociationDataV1()
        {
            // The static escape map is filled only here, so EscapeSettingXml leaves its input
            // unchanged until at least one instance has been constructed.
            InitializeEscapeStringDictionary();
        }

        #region Properties
        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public List<PermissionPart> PermissionParts
        {
            get { return permissionParts; }
            set { permissionParts = value; }
        }

        public PermissionSetting PermissionSetting2
        {
            get { return permissionSetting2; }
            set { permissionSetting2 = value; }
        }
        #endregion

        public string Serialize()
        {
            return Serialize(this);
        }

        public static PermissionAssociationDataV1 Deserialize(string xml)
        {
            System.Xml.Serialization.XmlSerializer s = new System.Xml.Serialization.XmlSerializer(typeof(PermissionAssociationDataV1));
            System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(new System.IO.StringReader(xml));
            // With XmlResolver set to null, the reader does not resolve external DTDs or entities
            // referenced by the XML.
            reader.XmlResolver = null;
            PermissionAssociationDataV1 instance = null;

            try
            {
                // XmlSerializer reports malformed or unexpected XML as InvalidOperationException,
                // which leads to the second attempt on unescaped text below.
                instance = s.Deserialize(reader) as PermissionAssociationDataV1;
            }
            catch (System.InvalidOperationException)
            {
                try
                {
                    // Example: a setting containing a backslash followed by t is parsed again with
                    // a real tab character in that place.
                    string escapedXml = EscapeSettingXml(xml);
                    reader = new System.Xml.XmlTextReader(new System.IO.StringReader(escapedXml));
                    reader.XmlResolver = null;
                    // If the unescaped text also fails, the error is dropped and instance stays
                    // null.
                    instance = s.Deserialize(reader) as PermissionAssociationDataV1;
                }
                catch
                {
                }
            }
            catch (System.Exception)
            {
            }

            // Null when both attempts fail or when any other exception occurs, so callers must
            // check for it.
            return instance;
        }

        public static string Serialize(PermissionAssociationDataV1 data)
        {
            return XmlSerializerT<PermissionAssociationDataV1>.Serialize(data);
        }

        #region PermissionSetting and ViewPermissionSetting

        /// <summary>
        /// Builds an item-permission setting with one part per PermissionPart. Each part is named
        /// with the resource display name and a 1-based counter, so the third part becomes that
        /// name followed by 3. Each part has a single unconditional grant unit carrying the part's
        /// role names.
        /// </summary>
        public PermissionSetting UpdateItemPermissionSetting()
        {
            PermissionSetting result = new PermissionSetting();
            result.Enabled = Enabled;
            int i = 0;

            foreach (PermissionPart permissionPart in this.PermissionParts)
            {
                PermissionSettingPart settingPart = new PermissionSettingPart(Guid.NewGuid(), PermissionSettingType.ItemPermission);
                result.PermissionParts.Add(settingPart);

                i++;
                settingPart.Name = string.Format("{0} {1}", ProjectGlobalRes.ItemPermission_DisplayName, i.ToString());
                settingPart.Enabled = permissionPart.Enabled;

                // This writes back to the source part, so every item part selects its people as an
                // include list and the source's ExceptUsers value is lost.
                permissionPart.ExceptUsers = false;

                UpdatePermissionPartPeopleSelection(permissionPart, settingPart);

                PermissionGrantUnit grantUnit = new PermissionGrantUnit();
                grantUnit.EnableItemPermission = true;
                grantUnit.Condition = string.Empty;

                grantUnit.ItemPermissionRoleNames = permissionPart.RoleNames;

                // Clearing first leaves the new grant unit as the only one on the part.
                settingPart.PermissionGrantSetting.PermissionGrantUnits.Clear();
                settingPart.PermissionGrantSetting.PermissionGrantUnits.Add(grantUnit);
            }

            return result;
        }

        /// <summary>
        /// Builds a form-permission setting from the invisible and read-only field lists of each
        /// part. Column permission is marked relative to views only when there is at least one
        /// part.
        /// </summary>
        public PermissionSetting UpdateColumnPermissionSetting()
        {
            PermissionSetting result = new PermissionSetting();
            result.Enabled = Enabled;
            result.RelativeColummPermissionToView = (PermissionParts.Count > 0);

            int i = 0;
            foreach (PermissionPart permissionPart in this.PermissionParts)
            {
                PermissionSettingPart settingPart = new PermissionSettingPart(Guid.NewGuid(), PermissionSettingType.FormPermission);
                result.PermissionParts.Add(settingPart);

                i++;
                settingPart.Name = string.Format("{0} {1}", ProjectGlobalRes.FormPermission_DisplayName, i.ToString());
                settingPart.Enabled = permissionPart.Enabled;

                UpdatePermissionPartPeopleSelection(permissionPart, settingPart);

                PermissionGrantUnit grantUnit = new PermissionGrantUnit();
                settingPart.PermissionGrantSetting.PermissionGrantUnits.Add(grantUnit);

                grantUnit.EnableColumnPermission = true;
                grantUnit.Condition = string.Empty;

                foreach (string invisibleField in permissionPart.InvisibleFields)
                {
                    // The attachments placeholder becomes FormPermissionSetting's attachment
                    // token; any other field name passes through unchanged.
                    string invisibleFieldName = GetNewFormPermissionFieldName(invisibleField);

                    FieldPermissionSetting invisibleFieldSetting = new FieldPermissionSetting(invisibleFieldName, PermissionLevel.Invisible);
                    // Invisible fields are hidden on the display, new and edit forms, and the same
                    // setting object is added to all three lists.
                    grantUnit.FormPermission.DisplayFormFieldPermissionSettings.Add(invisibleFieldSetting);
                    grantUnit.FormPermission.NewFormFieldPermissionSettings.Add(invisibleFieldSetting);
                    grantUnit.FormPermission.EditFormFieldPermissionSettings.Add(invisibleFieldSetting);
                }

                foreach (string readOnlyField in permissionPart.ReadOnlyFields)
                {
                    string newFieldName = GetNewFormPermissionFieldName(readOnlyField);

                    // A field already on the edit-form list keeps its setting, so invisible wins
                    // when a field is in both lists, and a repeated read-only name is added only
                    // once.
                    if (!grantUnit.FormPermission.EditFormFieldPermissionSettings.Exists(delegate (FieldPermissionSetting deletegateFieldPermissionSetting)
                        {
                            return deletegateFieldPermissionSetting.FieldName.Equals(newFieldName);
                        }))
                    {
                        // Read-only fields become Read on the edit form and hidden on the new
                        // form; the display form gets no entry for them.
                        FieldPermissionSetting readOnlyFieldSetting = new FieldPermissionSetting(newFieldName, PermissionLevel.Read);
                        grantUnit.FormPermission.EditFormFieldPermissionSettings.Add(readOnlyFieldSetting);

                        readOnlyFieldSetting = new FieldPermissionSetting(newFieldName, PermissionLevel.Invisible);
                        grantUnit.FormPermission.NewFormFieldPermissionSettings.Add(readOnlyFieldSetting);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a view-permission setting where views are visible by default and each part lists
        /// the views it hides or restricts.
        /// </summary>
        public PermissionSetting UpdateViewPermissionSetting()
        {
            PermissionSetting result = new PermissionSetting();
            result.Enabled = Enabled;
            result.RelativeColummPermissionToView = true;
            result.SetDefaultViewPermissionType(DefaultViewPermissionType.Visible);

            int i = 0;

            foreach (PermissionPart permissionPart in this.PermissionParts)
            {
                PermissionSettingPart settingPart = new PermissionSettingPart(Guid.NewGuid(), PermissionSettingType.ViewPermission);
                result.PermissionParts.Add(settingPart);

                i++;
                settingPart.Name = string.Format("{0} {1}", ProjectGlobalRes.ViewPermission_DisplayName, i.ToString());
                settingPart.Enabled = permissionPart.Enabled;

                UpdatePermissionPartPeopleSelection(permissionPart, settingPart);

                foreach (string invisibleView in permissionPart.InvisibleViews)
                {
                    ViewPermissionSettingUnit invisibleViewUnit = new ViewPermissionSettingUnit();
                    invisibleViewUnit.ViewName = invisibleView;
                    invisibleViewUnit.PermissionLevel = PermissionLevel.Invisible;

                    settingPart.PermissionGrantSetting.ViewPermissionSetting.ViewPermissionUnits.Add(invisibleViewUnit);
                }

                foreach (string readOnlyView in permissionPart.ReadOnlyViews)
                {
                    // A view this part already hides is not added again, so Invisible takes
                    // precedence over read-only for the same view name.
                    if (!settingPart.PermissionGrantSetting.ViewPermissionSetting.ViewPermissionUnits.Exists(delegate (ViewPermissionSettingUnit deletegateViewPermissionUnit)
                        {
                            return deletegateViewPermissionUnit.ViewName.Equals(readOnlyView);
                        }))
                    {
                        // Read-only views get the ReadAndWrite level with the datasheet edit menu
                        // turned off.
                        ViewPermissionSettingUnit readOnlyViewUnit = new ViewPermissionSettingUnit();
                        readOnlyViewUnit.ViewName = readOnlyView;
                        readOnlyViewUnit.PermissionLevel = PermissionLevel.ReadAndWrite;
                        readOnlyViewUnit.DisableEditInDataSheetMenu = true;

                        settingPart.PermissionGrantSetting.ViewPermissionSetting.ViewPermissionUnits.Add(readOnlyViewUnit);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Chooses one conversion for all parts from the first part that has any role names, then
        /// field lists, then view lists, checked in that order; parts with none of these are
        /// skipped. Example: parts [empty, {InvisibleViews: V}, {RoleNames: R}] give a view setting
        /// even though a later part has roles. With no parts, or none that qualify, a fresh
        /// PermissionSetting is returned.
        /// </summary>
        internal PermissionSetting GetUpdatedPermissionSetting()
        {
            PermissionSetting result = new PermissionSetting();

            if (this.PermissionParts.Count > 0)
            {
                foreach (PermissionPart permissionPart in PermissionParts)
                {
                    if (permissionPart.RoleNames.Count > 0) // Item Permission
                    {
                        result = UpdateItemPermissionSetting();
                        break;
                    }
                    else if (permissionPart.InvisibleFields.Count > 0 || permissionPart.ReadOnlyFields.Count > 0) // Form Permission
                    {
                        result = UpdateColumnPermissionSetting();
                        break;
                    }
                    else if (permissionPart.InvisibleViews.Count > 0 || permissionPart.ReadOnlyViews.Count > 0) // View Permission
                    {
                        result = UpdateViewPermissionSetting();
                        break;
                    }
                }
            }
            return result;
        }
        #endregion

        #region Util Methods

        /// <summary>
        /// When ExceptUsers is set, the target selects everyone and moves the part's people,
        /// anonymous flag and user fields to the exclude list; otherwise they form the include
        /// list. User fields are marked as looked-up fields in both cases.
        /// </summary>
        private void UpdatePermissionPartPeopleSelection(PermissionPart sourcePermissionPart, PermissionSettingPart targetPermissionPart)
        {
            targetPermissionPart.IncludePeoples.SelectAllPeople = sourcePermissionPart.ExceptUsers;

            if (targetPermissionPart.IncludePeoples.SelectAllPeople) // Target PermissionPart except users
            {
                targetPermissionPart.EnableExcludePeople = true;
                targetPermissionPart.ExcludePeoples.Peoples = sourcePermissionPart.Peoples;
                targetPermissionPart.ExcludePeoples.AllowAnonymous = sourcePermissionPart.IncludeAnonymous;
                targetPermissionPart.ExcludePeoples.UserFieldRecipientSetting.IsLookupedFields = true;
                targetPermissionPart.ExcludePeoples.UserFieldRecipientSetting.UserFields = sourcePermissionPart.UserFields;
            }
            else
            {
                targetPermissionPart.IncludePeoples.Peoples = sourcePermissionPart.Peoples;
                targetPermissionPart.IncludePeoples.AllowAnonymous = sourcePermissionPart.IncludeAnonymous;
                targetPermissionPart.IncludePeoples.UserFieldRecipientSetting.IsLookupedFields = true;
                targetPermissionPart.IncludePeoples.UserFieldRecipientSetting.UserFields = sourcePermissionPart.UserFields;
            }
        }

        private string GetNewFormPermissionFieldName(string oldFieldName)
        {
            string newFieldName = oldFieldName;
            // Compared by exact, case-sensitive string equality with PermissionPart.ATTACHMENTS.
            if (oldFieldName.Equals(PermissionPart.ATTACHMENTS))
            {
                newFieldName = FormPermissionSetting.AttachmentFieldToken;
            }

            return newFieldName;
        }


        private void InitializeEscapeStringDictionary()
        {
            // The adds run only while the shared dictionary is empty, so later constructors skip
            // them instead of throwing on duplicate keys.
            if (EscapeStringDic.Count == 0)
            {
                EscapeStringDic.Add(@"\\", '\\');
                EscapeStringDic.Add(@"\r", '\r');
                EscapeStringDic.Add(@"\n", '\n');
                EscapeStringDic.Add(@"\t", '\t');
                EscapeStringDic.Add(@"\a", '\a');
                EscapeStringDic.Add(@"\b", '\b');
                EscapeStringDic.Add(@"\f", '\f');
                EscapeStringDic.Add(@"\v", '\v');
            }
        }

        /// <summary>
        /// Replaces recognised backslash pairs with the character they name, scanning left to
        /// right; a matched pair consumes both characters. An unknown pair keeps its backslash and
        /// the following character is then read normally, and a trailing lone backslash is copied
        /// as is. Example: backslash, backslash, n becomes backslash, n, because output is never
        /// rescanned.
        /// </summary>
        public static string EscapeSettingXml(string source)
        {
            StringBuilder escapeSourceBuilder = new StringBuilder(source.Length * 2);
            char tempChar;
            for (int i = 0; i < source.Length; )
            {
                tempChar = source[i];
                if (tempChar == '\\' && i + 1 < source.Length)
                {
                    string escapeSource = tempChar + source[i + 1].ToString();
                    if (EscapeStringDic.ContainsKey(escapeSource))
                    {
                        escapeSourceBuilder.Append(EscapeStringDic[escapeSource]);
                        i += 2;
                    }
                    else
                    {
                        escapeSourceBuilder.Append(tempChar);
                        i++;
                    }
                }
                else
                {
                    escapeSourceBuilder.Append(tempChar);
                    i++;
                }
            }

            return escapeSourceBuilder.ToString();
        }

        #endregion
    }
}
