using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using ElriFen.SharePoint;
using ElriFen.SharePoint.ExpressionParser;

namespace ElriFen.Workflow.Controls.Data
{
    /// <summary>
    /// Resolves a Recipient on a running workflow's item: the people chosen by name, the person
    /// columns of the item and the workflow variables ("[Variable.X]") that hold names or e-mail
    /// addresses, plus the typed addresses with their tokens replaced.
    /// </summary>
    public class RecipientHandler
    {
        public SPWeb Web { get; set; }

        public NodeParserCollection NodeParsers { get; set; }

        public SPListItem ListItem { get; set; }

        public Recipient Recipient { get; set; }

        private SPWeb CurrentWeb
        {
            get { return Web ?? (ListItem != null ? ListItem.Web : null); }
        }

        /// <summary>Login names (groups by name) of everyone the recipient names, each once.</summary>
        public List<string> GetPeopleRecipient()
        {
            List<string> logins = new List<string>();
            foreach (SPPrincipal principal in GetPrincipals())
            {
                string name = principal is SPUser ? ((SPUser)principal).LoginName : principal.Name;
                AddOnce(logins, name);
            }
            return logins;
        }

        /// <summary>E-mail addresses of everyone the recipient names, and the typed addresses (their tokens replaced by
        /// the item's values), each once.</summary>
        public List<string> GetEmailRecipient()
        {
            List<string> emails = new List<string>();
            if (Recipient == null)
            {
                return emails;
            }
            foreach (string email in Recipient.Emails)
            {
                // A typed address may hold column or variable tokens (the picker beside the box puts them in).
                AddOnce(emails, ListItem == null ? email : TokenHandler.AnalyseToken(ListItem, email, NodeParsers));
            }
            foreach (SPPrincipal principal in GetPrincipals())
            {
                if (principal is SPUser)
                {
                    AddOnce(emails, ((SPUser)principal).Email);
                }
                else if (principal is SPGroup)
                {
                    foreach (SPUser user in ((SPGroup)principal).Users)
                    {
                        AddOnce(emails, user.Email);
                    }
                }
            }
            foreach (string value in GetReferencedValues())
            {
                if (value.Contains("@"))
                {
                    AddOnce(emails, value);
                }
            }
            return emails;
        }

        private List<SPPrincipal> GetPrincipals()
        {
            List<SPPrincipal> principals = new List<SPPrincipal>();
            SPWeb web = CurrentWeb;
            if (Recipient == null || web == null)
            {
                return principals;
            }
            foreach (string people in Recipient.Peoples)
            {
                SPPrincipal principal = PeopleUtility.EnsurePeople(web, people);
                if (principal != null)
                {
                    principals.Add(principal);
                }
            }
            foreach (string value in GetReferencedValues())
            {
                if (value.Contains(";#"))
                {
                    principals.AddRange(PeopleUtility.GetPeoplesFromFieldValue(web, value));
                }
                else if (!value.Contains("@"))
                {
                    foreach (string name in value.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        SPPrincipal principal = PeopleUtility.EnsurePeople(web, name.Trim());
                        if (principal != null)
                        {
                            principals.Add(principal);
                        }
                    }
                }
            }
            return principals;
        }

        /// <summary>The values of the person columns and variables the recipient refers to, as text.</summary>
        private List<string> GetReferencedValues()
        {
            List<string> values = new List<string>();
            List<string> references = new List<string>(Recipient.UserFields);
            references.AddRange(Recipient.WorkflowVariables);
            foreach (string reference in references)
            {
                object value = new Expression(reference, NodeParsers).Calculate();
                string text = value == null ? string.Empty : value.ToString();
                if (!string.IsNullOrEmpty(text))
                {
                    values.Add(text);
                }
            }
            return values;
        }

        private static void AddOnce(List<string> values, string value)
        {
            if (!string.IsNullOrEmpty(value) && !values.Exists(v => string.Equals(v, value, StringComparison.OrdinalIgnoreCase)))
            {
                values.Add(value);
            }
        }
    }
}
