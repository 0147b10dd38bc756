/*
 * Holds who a permission setting applies to (account names, a user field setting, list field
 * units, and select-all and anonymous flags) and turns these into SharePoint principals. Every
 * collection starts empty rather than null, though the setters accept any value. Each Get method
 * builds a new list by appending members from one source in order, without removing duplicates.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using Microsoft.SharePoint;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebControls;
using ElriFen.Common;
using ElriFen.SharePoint;

namespace ElriFen.PermissionBoost
{
    public class PeopleSelectionSetting
    {
        private List<string> peoples = new List<string>();

        private UserFieldRecipientSetting userFieldRecipientSetting = new UserFieldRecipientSetting();

        private List<ListFieldsUnit> externalListUserFields = new List<ListFieldsUnit>();

        private bool selectAllPeople = false;

        private bool allowAnonymous = false;

        public List<String> Peoples
        {
            get { return peoples; }
            set { peoples = value; }
        }

        public UserFieldRecipientSetting UserFieldRecipientSetting
        {
            get { return userFieldRecipientSetting; }
            set { userFieldRecipientSetting = value; }
        }

        public List<ListFieldsUnit> ExternalListUserFields
        {
            get { return externalListUserFields; }
            set { externalListUserFields = value; }
        }

        /// <summary>
        /// Sums the user field counts across all units, skipping units without a
        /// UserFieldRecipientSetting. Units with 2 and 3 fields plus one without give 5; an empty
        /// list gives 0.
        /// </summary>
        public int ExternalListUserFieldNumber
        {
            get
            {
                int fieldCount = 0;
                foreach (var item in externalListUserFields)
                {
                    if (item.UserFieldRecipientSetting != null)
                        fieldCount += item.UserFieldRecipientSetting.UserFields.Count;
                }

                return fieldCount;
            }
        }

        public bool AllowAnonymous
        {
            get { return allowAnonymous; }
            set { allowAnonymous = value; }
        }

        public bool SelectAllPeople
        {
            get { return selectAllPeople; }
            set { selectAllPeople = value; }
        }

        /// <summary>
        /// Resolves each account through PeopleUtility.GetPeople and adds whatever it returns, one
        /// entry per account.
        /// </summary>
        public List<SPPrincipal> GetMemebersFromPeople(SPWeb web)
        {
            List<SPPrincipal> members = new List<SPPrincipal>();

            SPPrincipal member;
            foreach (string people in this.Peoples)
            {
                member = PeopleUtility.GetPeople(web, people);
                members.Add(member);
            }
            return members;
        }

        public List<SPPrincipal> GetMembersFromUserFields(SPListItem item)
        {
            List<SPPrincipal> members = new List<SPPrincipal>();
            members.AddRange(ProjectGlobal.GetMembersFromUserFields(item, this.UserFieldRecipientSetting));
            return members;
        }

        /// <summary>
        /// Passes the item to each unit's GetMembers; the overload below passes a whole list
        /// instead.
        /// </summary>
        public List<SPPrincipal> GetMembersFromListFieldsUnits(SPListItem item)
        {
            List<SPPrincipal> members = new List<SPPrincipal>();
            foreach (ListFieldsUnit field in this.ExternalListUserFields)
            {
                members.AddRange(field.GetMembers(item));
            }
            return members;
        }

        public List<SPPrincipal> GetMembersFromListFieldsUnits(SPList list)
        {
            List<SPPrincipal> members = new List<SPPrincipal>();
            foreach (ListFieldsUnit field in this.ExternalListUserFields)
            {
                members.AddRange(field.GetMembers(list));
            }
            return members;
        }

        /// <summary>
        /// Calls PeopleUtility.EnsurePeople on the given web for each account, in list order.
        /// </summary>
        internal void EnsureUser(SPWeb web)
        {
            foreach (string people in this.Peoples)
            {
                PeopleUtility.EnsurePeople(web, people);
            }
        }
    }
}
