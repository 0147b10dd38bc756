/*
 * Turns one text, note or multi-choice argument into a collection of SharePoint user values for an
 * expression. CalculateType only checks the argument count and type and reports User. Calculate
 * repeats those checks and evaluates the argument for the item. GetUserNameList then splits the
 * result into names, and GetUserValueCollection resolves each name in the item's web. If a list
 * item's names match nobody, the result is an error rather than an empty user value.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;
using ElriFen.Common;
using Microsoft.SharePoint.WorkflowActions;
using Microsoft.SharePoint.Workflow.Navigation;
using System.Workflow.ComponentModel;

namespace ElriFen.SharePoint.ExpressionParser.Function
{
    /// <summary>
    /// TOPEOPLE(string)
    /// </summary>
    public class ToPeopleFunction : FunctionNode
    {
        /// <summary>
        /// Nothing is evaluated here. Exactly one argument of type Text, Note or MultiChoice gives
        /// User. Any other type throws ParameterTypeNotMatchException, and any other argument count
        /// throws ParameterCountException.
        /// </summary>
        public override SPFieldType CalculateType(SPList list)
        {
            CheckNode();
            if (this.Parameters.Count == 1)
            {
                Expression parameter = this.Parameters[0];
                SPFieldType parameterType = parameter.CalculateType();
                if (parameterType == SPFieldType.Text
                    || parameterType == SPFieldType.Note
                    || parameterType == SPFieldType.MultiChoice)
                {
                    return SPFieldType.User;
                }
                else
                {
                    throw new ParameterTypeNotMatchException(this);
                }
            }
            else
            {
                throw new ParameterCountException(this);
            }
        }

        public override object Calculate(SPListItem item)
        {
            CheckNode();
            if (this.Parameters.Count == 1)
            {
                Expression parameter = this.Parameters[0];
                SPFieldType parameterType = parameter.CalculateType();
                if (parameterType == SPFieldType.Text
                    || parameterType == SPFieldType.Note
                    || parameterType == SPFieldType.MultiChoice)
                {
                    // The argument is evaluated once here, and its declared type decides how the
                    // names are split.
                    List<string> userNames = GetUserNameList(parameter, parameterType, item);
                    SPFieldUserValueCollection userCollection = GetUserValueCollection(item.Web, userNames);
                    // No resolvable name, including an empty or null argument that splits into no
                    // names, ends in ParameterResultException.
                    if (userCollection.Count == 0)
                    {
                        throw new ParameterResultException(this);
                    }

                    return userCollection;
                }
                else
                {
                    throw new ParameterTypeNotMatchException(this);
                }
            }
            else
            {
                throw new ParameterCountException(this);
            }
        }

        /// <summary>
        /// Works in two passes. Names that PeopleUtility.GetPeople resolves are added in input
        /// order during the first pass. Names it cannot resolve, but for which GetPrincipalInfos
        /// returns exactly one match, are held in principalInfos and added in the second pass.
        /// Those users therefore follow all directly resolved ones: for names ["a", "b"], where
        /// only "b" resolves directly and "a" has one principal info, the result is [b, a]. Nothing
        /// removes duplicate users.
        /// </summary>
        public static SPFieldUserValueCollection GetUserValueCollection(SPWeb web, List<string> userNames)
        {
            SPFieldUserValueCollection userCollection = new SPFieldUserValueCollection();

            List<SPPrincipalInfo> principalInfos = new List<SPPrincipalInfo>();

            foreach (string userName in userNames)
            {
                TryCatch.Run(delegate()
                {
                    SPPrincipal person = PeopleUtility.GetPeople(web, userName);
                    if (person != null)
                    {
                        SPFieldUserValue user = new SPFieldUserValue(web, person.ID, person.Name);
                        userCollection.Add(user);
                    }
                    else
                    {
                        IList<SPPrincipalInfo> pis = PeopleUtility.GetPrincipalInfos(web, userName);
                        // Only an unambiguous lookup is kept. A name with zero or several
                        // principal infos is dropped.
                        if (pis.Count == 1)
                        {
                            principalInfos.AddRange(pis);
                        }
                    }
                });
            }

            foreach (SPPrincipalInfo principalInfo in principalInfos)
            {
                TryCatch.Run(delegate()
                {
                    SPFieldUserValue user = new SPFieldUserValue(web, principalInfo.PrincipalId, principalInfo.DisplayName);
                    userCollection.Add(user);
                });
            }
            return userCollection;
        }

        /// <summary>
        /// Text values are split here. Note and MultiChoice values go to
        /// FieldUtility.GetMultiTextValues with the item's web. Calculate has already checked the
        /// type, so the default case is reached only for types it rejects.
        /// </summary>
        private List<string> GetUserNameList(Expression userNamesExpression, SPFieldType type, SPListItem item)
        {
            object userNamesValue = userNamesExpression.Calculate(item);
            switch (type)
            {
                case SPFieldType.Text:
                    string names = Convert.ToString(userNamesValue);
                    // Splits on commas and semicolons and drops empty parts, but does not trim
                    // spaces: "a; b,,c" gives ["a", " b", "c"]. A null value converts to an empty
                    // string and gives an empty list.
                    string[] splitNames = names.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                    List<string> list = new List<string>();
                    foreach (string s in splitNames)
                    {
                        list.Add(s);
                    }
                    return list;
                case SPFieldType.Note:
                    return FieldUtility.GetMultiTextValues(item.Web, SPFieldType.Note, userNamesValue);
                case SPFieldType.MultiChoice:
                    return FieldUtility.GetMultiTextValues(item.Web, SPFieldType.MultiChoice, userNamesValue);
                default:
                    throw new ParameterTypeNotMatchException(this);
            }
        }
    }
}
