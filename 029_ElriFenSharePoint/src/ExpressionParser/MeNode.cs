/*
 * Leaf node for the [Me] token, typed as User and evaluated to the name of the web's current user.
 */
using ElriFen.SharePoint.ExpressionParser.ExpressionException;
using SPFieldType = Microsoft.SharePoint.SPFieldType;
using SPList = Microsoft.SharePoint.SPList;
using SPListItem = Microsoft.SharePoint.SPListItem;
using SPPrincipal = Microsoft.SharePoint.SPPrincipal;

namespace ElriFen.SharePoint.ExpressionParser
{
    /// <summary>
    /// Represent Me field in formula
    /// </summary>
    public class MeNode : Node
    {
        public static readonly string NodeName = "Me";

        protected void CheckNode()
        {
            // Same leaf rule as FieldNode: a child node raises MoreNodeException.
            if (LeftNode != null || RightNode != null)
            {
                throw new MoreNodeException(this);
            }
        }

        public override SPFieldType CalculateType(SPList list)
        {
            CheckNode();
            return SPFieldType.User;
        }

        public override object Calculate(SPListItem item)
        {
            CheckNode();
            // Returns the user's Name as text, not a user object, although the node's type is
            // User.
            return item.Web.CurrentUser.Name;
        }

        public override string ToString()
        {
            return "[" + NodeName + "]";
        }
    }
}
