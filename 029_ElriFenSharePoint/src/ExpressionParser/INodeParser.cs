using Microsoft.SharePoint;
using ElriFen.SharePoint.WebControls;

namespace ElriFen.SharePoint.ExpressionParser
{
    /// <summary>
    /// Resolves the bracketed names of an expression (columns, workflow variables, special values) that its
    /// formatter claims: creates their nodes, and gives their type and value.
    /// </summary>
    public interface INodeParser
    {
        PickerItemFormater NodeFormater { get; set; }

        SPFieldType CalculateType(Node node);

        object CalculateValue(Node node);

        bool CanParse(string nodeName);

        Node CreateNodeByFormateName(string nodeName, SPWeb currentWeb);
    }
}
