/*
 * Holds a list's permission choices as simple parts and turns them into a PermissionSetting of one
 * of three kinds: item, column (form field) or view permission. Instances round-trip through XML
 * with XmlSerializer. When the first parse fails, Deserialize retries once after turning backslash
 * escape sequences into real characters. GetUpdatedPermissionSetting picks which builder to run
 * from the first part that has any content. Each builder maps every part to a numbered
 * PermissionSettingPart and shares the same people-selection mapping. PermissionSetting2 carries a
 * built or edited setting and is serialized along with the parts.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Xml.Serialization;
using System.Xml;
using System.IO;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using ElriFen.Util.Xml;


namespace ElriFen.PermissionBoost
{
    public class PermissionAssociationDataV1
    {
        /// <summary>
        /// Prefixes of property-bag keys under which serialized settings are stored;
        /// PermissionSettingPage appends the list ID to form the web-level key.
        /// </summary>
        public static readonly string ELRIFEN_PERMISSIONBOOST_PERMISSION_SETTING = "RentaNor_SharePoint_Together_Permission_";
        public static readonly string ELRIFEN_PERMISSIONBOOST_VIEW_PERMISSION_SETTING = "RentaNor_SharePoint_Together_View_Permission_";

        private string version = "V10";
        private bool enabled = true;
        private List<PermissionPart> permissionParts = new List<PermissionPart>();
        /// <summary>
        /// Serialized with the rest of the object, so a setting assigned here is saved and
        /// reloaded. It starts null, and PermissionSettingPage builds it on first access.
        /// </summary>
        private PermissionSetting permissionSetting2 = null;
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

        public PermissionAssociationDataV1()
        {
            // Fills the shared static escape table on the first construction only; the retry path
            // in Deserialize looks sequences up in it.
            InitializeEscapeStringDictionary();
        }

        public string Serialize()
        {
            return Serialize(this);
        }

        public static PermissionAssociationDataV1 Deserialize(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(PermissionAssociationDataV1));
            XmlTextReader reader = new XmlTextReader(new StringReader(xml));
            // Both passes prohibit DTDs, so input containing a DTD fails to parse rather than
            // being processed.
            reader.DtdProcessing = DtdProcessing.Prohibit;
            PermissionAssociationDataV1 associationData = null;
            try
            {
                associationData = serializer.Deserialize(reader) as PermissionAssociationDataV1;
            }
            catch(InvalidOperationException)
            {
                // XmlSerializer reports unparsable input as InvalidOperationException. The retry
                // turns sequences such as a backslash followed by n into the real character and
                // parses again.
                try
                {
                    string newxml = EscapeSettingXml(xml);

                    reader = new XmlTextReader(new StringReader(newxml));
                    reader.DtdProcessing = DtdProcessing.Prohibit;

                    associationData = serializer.Deserialize(reader) as PermissionAssociationDataV1;
                }
                catch(Exception)
                {
                }
            }
            catch(Exception)
            {
            }
            // Null when both attempts fail or any other exception occurs;
            // InternalLoadAssociationData replaces null with a default instance.
            return associationData;
        }

        public static string Serialize(PermissionAssociationDataV1 data)
        {
            return XmlSerializerT<PermissionAssociationDataV1>.Serialize(data);
        }

        /// <summary>
        /// Builds an item-permission setting with one part per source part, each granting that
        /// part's role names with no condition.
        /// </summary>
        public PermissionSetting UpdateItemPermissionSetting()
        {
            PermissionSetting permissionSetting = new PermissionSetting();
            permissionSetting.Enabled = this.Enabled;

            int index = 0;

            foreach (PermissionPart permissionPart in this.PermissionParts)
            {
                PermissionSettingPart permissionSettingPart = new PermissionSettingPart(Guid.NewGuid(), PermissionSettingType.ItemPermission);
                permissionSetting.PermissionParts.Add(permissionSettingPart);

                index++;

                // index is incremented first, so names run as the display name plus 1, then 2, and
                // so on.
                permissionSettingPart.Name = string.Format("{0} {1}", ProjectGlobalRes.ItemPermission_DisplayName, index.ToString());
                permissionSettingPart.Enabled = permissionPart.Enabled;
                // Forces include mode before the people mapping below, so item permissions never
                // use the all-except form. This also changes the source part itself.
                permissionPart.ExceptUsers = false;
                #region PermissionPart People

                UpdatePermissionPartPeopleSelection(permissionPart, permissionSettingPart);

                #endregion

                #region PermissionPart PermissionLevels

                PermissionGrantUnit permissionGrantUnit = new PermissionGrantUnit();
                permissionGrantUnit.EnableItemPermission = true;

                permissionGrantUnit.Condition = string.Empty;

                permissionGrantUnit.ItemPermissionRoleNames = permissionPart.RoleNames;

                // Clearing before adding leaves exactly one grant unit per part.
                permissionSettingPart.PermissionGrantSetting.PermissionGrantUnits.Clear();
                permissionSettingPart.PermissionGrantSetting.PermissionGrantUnits.Add(permissionGrantUnit);

                #endregion

            }

            return permissionSetting;
        }

        public PermissionSetting UpdateColumnPermissionSetting()
        {
            PermissionSetting permissionSetting = new PermissionSetting();
            permissionSetting.Enabled = this.Enabled;
            // True only when at least one part exists.
            permissionSetting.RelativeColummPermissionToView = this.PermissionParts.Count > 0;

            int index = 0;

            foreach (PermissionPart permissionPart in this.PermissionParts)
            {
                
                PermissionSettingPart permissionSettingPart = new PermissionSettingPart(Guid.NewGuid(), PermissionSettingType.FormPermission);
                permissionSetting.PermissionParts.Add(permissionSettingPart);

                index++;

                permissionSettingPart.Name = string.Format("{0} {1}", ProjectGlobalRes.FormPermission_DisplayName, index.ToString());
                permissionSettingPart.Enabled = permissionPart.Enabled;
                #region PermissionPart People

                UpdatePermissionPartPeopleSelection(permissionPart, permissionSettingPart);

                #endregion

                #region form's field permission

                PermissionGrantUnit permissionGrantUnit = new PermissionGrantUnit();
                // The unit is added before it is filled in, and the later settings apply to it
                // through the same reference.
                permissionSettingPart.PermissionGrantSetting.PermissionGrantUnits.Add(permissionGrantUnit);

                permissionGrantUnit.EnableColumnPermission = true;
                permissionGrantUnit.Condition = string.Empty;

                // An invisible field is hidden on the display, new and edit forms, with one
                // FieldPermissionSetting instance shared by all three lists.
                foreach (string fieldName in permissionPart.InvisibleFields)
                {
                    string fieldNameNew = GetNewFormPermissionFieldName(fieldName);

                    FieldPermissionSetting fieldPermissionSetting = new FieldPermissionSetting(fieldNameNew, PermissionLevel.Invisible);

                    permissionGrantUnit.FormPermission.DisplayFormFieldPermissionSettings.Add(fieldPermissionSetting);
                    permissionGrantUnit.FormPermission.NewFormFieldPermissionSettings.Add(fieldPermissionSetting);
                    permissionGrantUnit.FormPermission.EditFormFieldPermissionSettings.Add(fieldPermissionSetting);
                }

                foreach (string fieldName in permissionPart.ReadOnlyFields)
                {
                    string fieldNameNew = GetNewFormPermissionFieldName(fieldName);
                    
                    // A field already on the edit-form list, because it is also invisible, keeps
                    // that setting. Example: Title in both InvisibleFields and ReadOnlyFields
                    // stays invisible on all three forms.
                    if (permissionGrantUnit.FormPermission.EditFormFieldPermissionSettings.Exists(deletegateFieldPermissionSetting => deletegateFieldPermissionSetting.FieldName.Equals(fieldNameNew)))
                    {}
                    else
                    {
                        // Read-only means readable on the edit form and hidden on the new form;
                        // the display form gets no entry for the field.
                        FieldPermissionSetting fieldPermissionSetting = new FieldPermissionSetting(fieldNameNew, PermissionLevel.Read);
                        permissionGrantUnit.FormPermission.EditFormFieldPermissionSettings.Add(fieldPermissionSetting);
                        fieldPermissionSetting = new FieldPermissionSetting(fieldNameNew, PermissionLevel.Invisible);
                        permissionGrantUnit.FormPermission.NewFormFieldPermissionSettings.Add(fieldPermissionSetting);
                    }

                    
                }
                #endregion

            }
            return permissionSetting;
        }

        public PermissionSetting UpdateViewPermissionSetting()
        {
            PermissionSetting permissionSetting = new PermissionSetting();

            permissionSetting.Enabled = this.Enabled;
            // Views not listed for a part fall under the default set below, which is Visible.
            permissionSetting.RelativeColummPermissionToView = true;
            // View setting
            permissionSetting.SetDefaultViewPermissionType(DefaultViewPermissionType.Visible);

            int index = 0;

            foreach (PermissionPart permissionPart in this.PermissionParts)
            {
                PermissionSettingPart permissionSettingPart = new PermissionSettingPart(Guid.NewGuid(), PermissionSettingType.ViewPermission);
                permissionSetting.PermissionParts.Add(permissionSettingPart);

                index++;

                permissionSettingPart.Name = string.Format("{0} {1}", ProjectGlobalRes.ViewPermission_DisplayName, index.ToString());
                permissionSettingPart.Enabled = permissionPart.Enabled;
                #region PermissionPart People

                UpdatePermissionPartPeopleSelection(permissionPart, permissionSettingPart);

                #endregion

                #region View permission
                // Invisible views are added first so the read-only loop can skip views already
                // hidden.
                foreach (string viewName in permissionPart.InvisibleViews)
                {
                    ViewPermissionSettingUnit viewPermissionSettingUnit = new ViewPermissionSettingUnit();
                    viewPermissionSettingUnit.ViewName = viewName;
                    viewPermissionSettingUnit.PermissionLevel = PermissionLevel.Invisible;

                    permissionSettingPart.PermissionGrantSetting.ViewPermissionSetting.ViewPermissionUnits.Add(viewPermissionSettingUnit);
                }
                foreach (string viewName in permissionPart.ReadOnlyViews)
                {
                    if (permissionSettingPart.PermissionGrantSetting.ViewPermissionSetting.ViewPermissionUnits.Exists(deletegateViewPermissionUnit=>deletegateViewPermissionUnit.ViewName.Equals(viewName)))
                    {}
                    else
                    {
                        ViewPermissionSettingUnit viewPermissionSettingUnit = new ViewPermissionSettingUnit();
                        viewPermissionSettingUnit.ViewName = viewName;
                        // Read-only views stay readable, but the datasheet edit menu is disabled;
                        // a view also in InvisibleViews keeps Invisible.
                        viewPermissionSettingUnit.PermissionLevel = PermissionLevel.ReadAndWrite;
                        viewPermissionSettingUnit.DisableEditInDataSheetMenu = true;

                        permissionSettingPart.PermissionGrantSetting.ViewPermissionSetting.ViewPermissionUnits.Add(viewPermissionSettingUnit);
                    }
                }
                #endregion
            }

            return permissionSetting;
        }

        /// <summary>
        /// When ExceptUsers is true, everyone is selected and the part's people, anonymous flag and
        /// user fields move to the exclude side; when false, they go on the include side. Either
        /// way, user fields are marked as looked-up fields.
        /// </summary>
        private void UpdatePermissionPartPeopleSelection(PermissionPart sourcePermissionPart, PermissionSettingPart targetPermissionPart)
        {
            targetPermissionPart.IncludePeoples.SelectAllPeople = sourcePermissionPart.ExceptUsers;
            if (targetPermissionPart.IncludePeoples.SelectAllPeople)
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

        /// <summary>
        /// Scans parts in order and runs one builder over all parts, chosen by the first part with
        /// content: role names first, then field lists, then view lists. Empty parts are skipped.
        /// With no parts or no content, an empty PermissionSetting is returned. Example: parts
        /// [empty, {ReadOnlyFields: Title}] run UpdateColumnPermissionSetting over both parts.
        /// </summary>
        internal PermissionSetting GetUpdatedPermissionSetting()
        {
            PermissionSetting permissionSetting = new PermissionSetting();
            if (this.PermissionParts.Count > 0)
            {
                foreach (PermissionPart permissionPart in this.PermissionParts)
                {
                    if (permissionPart.RoleNames.Count > 0)
                    {
                        permissionSetting = UpdateItemPermissionSetting();
                        break;
                    }
                    else if (permissionPart.InvisibleFields.Count > 0 || permissionPart.ReadOnlyFields.Count > 0)
                    {
                        permissionSetting = UpdateColumnPermissionSetting();
                        break;
                    }
                    else if (permissionPart.InvisibleViews.Count > 0 || permissionPart.ReadOnlyViews.Count > 0)
                    {
                        permissionSetting = UpdateViewPermissionSetting();
                        break;
                    }
                }
            }
            return permissionSetting;
        }

        /// <summary>
        /// Maps the attachments entry to the form-permission token; other names pass through
        /// unchanged.
        /// </summary>
        private string GetNewFormPermissionFieldName(string oldFieldName)
        {
            string newFieldName = oldFieldName;
            if (oldFieldName.Equals(PermissionPart.ATTACHMENTS))
            {
                newFieldName = FormPermissionSetting.AttachmentFieldToken;
            }
            return newFieldName;
        }

        #region Special character post process
        /// <summary>
        /// Static and shared by all instances; maps each two-character backslash sequence to the
        /// character it denotes.
        /// </summary>
        private static readonly Dictionary<string, char> EscapeStringDic = new Dictionary<string, char>();
        /// <summary>
        /// Walks the string once. A backslash followed by a known letter becomes one character, and
        /// both are consumed. Otherwise the backslash is copied alone and the next character is
        /// handled on its own. Example: a\tb becomes a, tab, b; a\qb stays a\qb; a trailing
        /// backslash is copied as is.
        /// </summary>
        public static string EscapeSettingXml(string source)
        {
            StringBuilder builder = new StringBuilder(source.Length * 2);

            char c = '\0';

            int i = 0;
            while (i < source.Length)
            {
                c = source[i];
                if (c == '\\' && i + 1 < source.Length)
                {
                    string s = c + "" + source[i + 1];
                    if (EscapeStringDic.ContainsKey(s))
                    {
                        builder.Append(EscapeStringDic[s]);
                        i = i + 2;
                    }
                    else
                    {
                        builder.Append(c);
                        i = i + 1;
                    }
                }
                else
                {
                    builder.Append(c); 
                    i = i + 1;
                }
            }
            return builder.ToString();
        }

        private void InitializeEscapeStringDictionary()
        {
            // The count check makes the fill happen once; otherwise a second construction would
            // throw on duplicate keys passed to Add.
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
        #endregion
    }
}
