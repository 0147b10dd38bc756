/*
 * Contract for getting a workflow variable's SharePoint field type and its value by name.
 */
using Microsoft.SharePoint;

namespace ElriFen.SharePoint.ExpressionParser
{
    public interface IWorkflowVariable
    {
        SPFieldType GetVariableType(string variableName);
        object GetVariableValue(string variableName);
    }
}
