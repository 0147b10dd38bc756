/*
 * Leaf expression node for the [Today] constant. It is typed DateTime and evaluates to today's
 * date at midnight in the regional time zone of the item's web.
 */
using System;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

using ElriFen.SharePoint.ExpressionParser.ExpressionException;

namespace ElriFen.SharePoint.ExpressionParser
{
    public class TodayNode : Node
    {
        public static readonly string NodeName = "Today";

        /// <summary>
        /// The name of the constant in a formula, [Today].
        /// </summary>
        public static readonly string ConstantNodeName = NodeName;

        /// <summary>
        /// A constant takes no operands, so any left or right child makes the node invalid for both
        /// typing and evaluation.
        /// </summary>
        protected void CheckNode()
        {
            if (LeftNode != null || RightNode != null)
            {
                throw new MoreNodeException(this);
            }
        }

        public override SPFieldType CalculateType(SPList list)
        {
            CheckNode();

            return SPFieldType.DateTime;
        }

        public override object Calculate(SPListItem item)
        {
            CheckNode();

            DateTime now = DateTime.UtcNow;
            // The current UTC time is converted to the web's regional time zone before Date is
            // taken, so near midnight the result follows the site's day, not the server's.
            return item.Web.RegionalSettings.TimeZone.UTCToLocalTime(now).Date;
        }

        public override string ToString()
        {
            return "[" + NodeName + "]";
        }
    }
}
