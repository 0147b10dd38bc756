/*
 * Turns a field node of a parsed expression into text taken from the list item held by the
 * FieldNodeParser base. The node's name is looked up as a field of that item's list. A name that
 * matches no field comes back unchanged as a literal. A User field is flattened into one
 * comma-joined string, and any other field yields its stored value's ToString, or null.
 */
using Microsoft.SharePoint;
using ElriFen.SharePoint.WebControls;
using System;
using System.Collections.Generic;
using System.Linq;


namespace ElriFen.SharePoint.ExpressionParser
{
    public class FieldValueRegexParser : FieldNodeParser
    {

        public FieldValueRegexParser(SPListItem parseItem,ColumnPickerItemFormater formater)
            :base(parseItem,formater)
        {

        }
        public override object CalculateValue(Node node)
        {
            // Both lookups key on the node name: field decides the branch, while value is passed
            // only to the User branch.
            SPField field = FieldUtility.GetRelatedField(List, node.NodeName);
            object value = FieldUtility.GetRelatedValue(Item, node.NodeName);

            if (field != null)
            {
                if (field.Type == SPFieldType.User)
                {
                    // Joins with a bare comma, so users A and B give "A,B" with no space between
                    // them.
                    return string.Join(",", FieldUtility.GetMultiTextValues(Item.Web, field.Type, value).ToArray());
                }

                else
                {
                    // Reads by the matched field's Id rather than by node name, so the value comes
                    // from the exact field GetRelatedField found.
                    object val = Item[field.Id];
                    if (val != null)
                    {
                        return val.ToString();
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            else
            {
                return node.NodeName;
            }
        }

    }
}
