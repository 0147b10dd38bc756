/*
 * Pairs a field name with a permission level; the parameterless constructor leaves an empty name
 * and ReadAndWrite.
 */
namespace ElriFen.PermissionBoost
{
    public class FieldPermissionSetting
    {
        private string fieldName = string.Empty;
        private PermissionLevel fieldPermissionLevel = PermissionLevel.ReadAndWrite;

        public string FieldName
        {
            get { return fieldName; }
            set { fieldName = value; }
        }
        public PermissionLevel FieldPermissionLevel
        {
            get { return fieldPermissionLevel; }
            set { fieldPermissionLevel = value; }
        }

        public FieldPermissionSetting()
        {
        }

        /// <summary>
        /// Values are stored as given, with no checks, so a null name is kept.
        /// </summary>
        public FieldPermissionSetting(string fieldName, PermissionLevel fieldPermissionLevel)
        {
            this.fieldName = fieldName;
            this.fieldPermissionLevel = fieldPermissionLevel;
        }
    }
}
