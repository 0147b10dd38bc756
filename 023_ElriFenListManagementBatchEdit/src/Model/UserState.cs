/*
 * Captures three settings of a SharePoint user field as integers, with 1 meaning yes and -1
 * meaning no for the first two.
 */
using Microsoft.SharePoint;

namespace ElriFen.ListManagement.BatchEdit.Model
{
    internal sealed class UserState
    {
        public UserState(SPFieldUser fieldUser)
        {
            // PeopleOnly gives OnlyUser 1; any other selection mode gives -1.
            if (fieldUser.SelectionMode == SPFieldUserSelectionMode.PeopleOnly)
            {
                this.OnlyUser = 1;
            }
            else
                this.OnlyUser = -1;

            // A field that does not allow multiple values gives SingleValue 1; a multi-value field
            // gives -1.
            if (fieldUser.AllowMultipleValues == false)
            {
                this.SingleValue = 1;
            }
            else
                this.SingleValue = -1;

            // Restriceted holds the field's SelectionGroup value unchanged.
            Restriceted = fieldUser.SelectionGroup;
        }
        private int onlyUser;
        public int OnlyUser
        {
            get { return onlyUser; }
            set { onlyUser = value; }
        }

        private int singleValue;
        public int SingleValue
        {
            get { return singleValue; }
            set { singleValue = value; }
        }

        private int restriceted;
        public int Restriceted
        {
            get { return restriceted; }
            set { restriceted = value; }
        }
    }
}
