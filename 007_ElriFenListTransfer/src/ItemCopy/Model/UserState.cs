/*
 * Captures a user field's options as integers. OnlyUser is 1 for people-only selection and -1
 * otherwise. SingleValue is 1 when one value is allowed and -1 when several are. Restriceted holds
 * the field's SelectionGroup.
 */
using Microsoft.SharePoint;

namespace ElriFen.ListTransfer.ItemCopy.Model
{    
    sealed class UserState
    {
        int onlyUser;
        int singleValue;
        int restriceted;

        public UserState(SPFieldUser fieldUser)
        {
            if (fieldUser.SelectionMode == SPFieldUserSelectionMode.PeopleOnly)
            {
                this.OnlyUser = 1;
            }
            else
            {
                this.OnlyUser = -1;
            }

            if (!fieldUser.AllowMultipleValues)
            {
                this.SingleValue = 1;
            }
            else
            {
                this.SingleValue = -1;
            }

            this.Restriceted = fieldUser.SelectionGroup;
        }

        public int OnlyUser
        {
            get { return onlyUser; }
            set { onlyUser = value; }
        }

        public int SingleValue
        {
            get { return singleValue; }
            set { singleValue = value; }
        }

        public int Restriceted
        {
            get { return restriceted; }
            set { restriceted = value; }
        }
    }
}
