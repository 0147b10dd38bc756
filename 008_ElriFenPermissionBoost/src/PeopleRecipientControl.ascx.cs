/*
 * Wraps a SharePoint PeopleEditor so callers load and read recipients as a list of account
 * strings: joined with commas going in, copied from Accounts coming out.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint;
using System.Collections.Generic;
using System.Text;

namespace ElriFen.PermissionBoost
{
    public partial class PeopleRecipientControl : UserControl
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Lets the editor resolve users, distribution lists, security groups and SharePoint
            // groups.
            this.PeopleEditor.SelectionSet = "User,DL,SecGroup,SPGroup";
        }

        /// <summary>
        /// Joins with commas and no spaces, e.g. ["a", "b"] becomes "a,b"; an empty list gives an
        /// empty string.
        /// </summary>
        public void SetData(List<string> peoples)
        {
            StringBuilder accounts = new StringBuilder();
            for (int i = 0; i < peoples.Count; ++i)
            {
                if (i > 0)
                    accounts.Append(',');
                accounts.Append(peoples[i]);
            }

            this.PeopleEditor.CommaSeparatedAccounts = accounts.ToString();
        }

        /// <summary>
        /// Clears and refills the list even when entries are invalid; the result is the editor's
        /// IsValid.
        /// </summary>
        public bool CollectData(List<string> peoples)
        {
            peoples.Clear();

            foreach (object people in this.PeopleEditor.Accounts)
            {
                peoples.Add(Convert.ToString(people));
            }

            return this.PeopleEditor.IsValid;
        }

        public int MaximumEntities
        {
            get
            {
                return this.PeopleEditor.MaximumEntities;
            }
            set
            {
                this.PeopleEditor.MaximumEntities = value;
            }
        }
    }
}
