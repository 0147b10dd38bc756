/*
 * Contract for turning a workflow variable name into its value as a string.
 */
namespace ElriFen.SharePoint.ExpressionParser
{
    public interface ITokenHandler
    {
        string GetWorkflowVariableValue(string variableName);
    }
}
