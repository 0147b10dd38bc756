/*
 * Holds the user field recipient choice: a flag for related lookup fields and the names of the
 * selected fields. UserFieldRecipientControl serializes it as XML.
 */
using System.Collections.Generic;

namespace ElriFen.PermissionBoost
{
    public class UserFieldRecipientSetting
    {
        private bool isLookupedFields;

        public bool IsLookupedFields
        {
            get { return isLookupedFields; }
            set { isLookupedFields = value; }
        }

        /// <summary>
        /// Starts as an empty list, so a new setting has no selected fields.
        /// </summary>
        private List<string> userFields = new List<string>();

        public List<string> UserFields
        {
            get { return userFields; }
            set { userFields = value; }
        }
    }
}
