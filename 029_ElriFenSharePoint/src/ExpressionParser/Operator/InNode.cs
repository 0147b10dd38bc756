/*
 * Implements a binary subset operator: the result is true when every value on the left is found
 * among the values on the right. Two User operands are compared by principal, with site groups
 * expanded into their member users. Otherwise the right operand must be Lookup, User or
 * MultiChoice, and both sides are compared as lists of strings from
 * FieldUtility.GetMultiTextValues. Missing operands raise NeedNodeException and other right-hand
 * types raise TypeNotMatchException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;

namespace ElriFen.SharePoint.ExpressionParser.Operator
{
    public class InNode : OperatorNode
    {
        public InNode()
            : base(ExpressionOperator.In)
        {
        }

        public override SPFieldType CalculateType(SPList list)
        {
            if (LeftNode != null && RightNode != null)
            {
                SPFieldType leftType = LeftNode.CalculateType(list);
                SPFieldType rightType = RightNode.CalculateType(list);

                // User on both sides is checked first because that pairing takes the principal
                // comparison in Calculate; apart from it the left type is unrestricted.
                if (leftType == SPFieldType.User && rightType == SPFieldType.User)
                {
                    return SPFieldType.Boolean;
                }

                if (rightType == SPFieldType.Lookup || rightType == SPFieldType.User ||
                    rightType == SPFieldType.MultiChoice)
                {
                    return SPFieldType.Boolean;
                }
                else
                {
                    throw new TypeNotMatchException(this);
                }
            }
            else
            {
                throw new NeedNodeException(this);
            }
        }

        public override object Calculate(SPListItem item)
        {
            if (LeftNode != null && RightNode != null)
            {

                SPFieldType leftType = LeftNode.CalculateType(item.ParentList);
                SPFieldType rightType = RightNode.CalculateType(item.ParentList);

                // Both operand values are evaluated before the type branches, so each operand's
                // evaluation runs even when the types then fail to match.
                object valueLeft = LeftNode.Calculate(item);
                object valueRight = RightNode.Calculate(item);

                if (leftType == SPFieldType.User && rightType == SPFieldType.User)
                {
                    // Each side's value is parsed from its string form into a user value
                    // collection bound to the item's web.
                    SPFieldUserValueCollection collectionLeft = new SPFieldUserValueCollection(item.Web, Convert.ToString(valueLeft));
                    SPFieldUserValueCollection collectionRight = new SPFieldUserValueCollection(item.Web, Convert.ToString(valueRight));
                    return PrincipleIn(item.Web, collectionLeft, collectionRight);
                }

                if (rightType == SPFieldType.Lookup || rightType == SPFieldType.User ||
                    rightType == SPFieldType.MultiChoice)
                {
                    List<string> stringValueLeft = FieldUtility.GetMultiTextValues(item.Web, leftType, valueLeft);

                    List<string> stringValueRight = FieldUtility.GetMultiTextValues(item.Web, rightType, valueRight);

                    //leftValue must be sub set of rightValue
                    foreach (string leftValue in stringValueLeft)
                    {
                        // List.Contains compares ordinally and case-sensitively: left [a] with
                        // right [a, b] gives true, while left [A] gives false; an empty left list
                        // skips the loop and gives true.
                        if (!stringValueRight.Contains(leftValue))
                        {
                            return false;
                        }
                    }

                    return true;
                }
                else
                {
                    throw new TypeNotMatchException(this);
                }
            }
            else
            {
                throw new NeedNodeException(this);
            }
        }

        /// <summary>
        /// Every left user value must be covered by at least one right user value; an empty left
        /// collection gives true.
        /// </summary>
        public bool PrincipleIn(SPWeb web, SPFieldUserValueCollection leftUserValues, SPFieldUserValueCollection rightUserValues)
        {
            foreach (SPFieldUserValue userValueLeft in leftUserValues)
            {
                bool hasInRight = false;
                foreach (SPFieldUserValue userValueRight in rightUserValues)
                {
                    if (PrincipleIn(web, userValueLeft, userValueRight))
                    {
                        hasInRight = true;
                        break;
                    }
                }

                if (!hasInRight)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// One value covers another when each user it expands to has a matching LoginName among the
        /// other's users. Example: group A with users x and y is covered by group B with x, y and
        /// z, but not the other way round.
        /// </summary>
        private bool PrincipleIn(SPWeb web, SPFieldUserValue leftUserValue, SPFieldUserValue rightUserValue)
        {
            List<SPUser> leftUsers = GetAllUsers(web, leftUserValue);
            List<SPUser> rightUsers = GetAllUsers(web, rightUserValue);

            // A value that names no user or site group (e.g. a deleted user) covers nothing and
            // is covered by nothing.
            if (leftUsers == null || rightUsers == null)
            {
                return false;
            }

            // A left group with no members yields an empty list, which passes this loop and counts
            // as covered.
            foreach (SPUser userLeft in leftUsers)
            {
                bool hasInRight = false;
                foreach (SPUser userRight in rightUsers)
                {
                    // LoginName is compared with ==, which is ordinal and case-sensitive.
                    if (userRight.LoginName == userLeft.LoginName)
                    {
                        hasInRight = true;
                        break;
                    }
                }

                if (!hasInRight)
                {
                    return false;
                }
            }

            return true;
        }

        private List<SPUser> GetAllUsers(SPWeb web, SPFieldUserValue userValue)
        {
            List<SPUser> users = new List<SPUser>();

            // A value that resolves to a user stands for that user alone; otherwise its
            // LookupValue is taken as a site group name and the group's members are used.
            if (userValue.User != null)
            {
                users.Add(userValue.User);
            }
            else
            {
                SPGroup group = null;
                try
                {
                    group = web.SiteGroups[userValue.LookupValue];
                }
                catch (SPException)
                {
                    // No site group has that name, so the value names no principal.
                    return null;
                }

                foreach (SPUser user in group.Users)
                {
                    users.Add(user);
                }
            }

            return users;
        }
    }
}
