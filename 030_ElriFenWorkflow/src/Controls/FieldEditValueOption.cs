/*
 * Explicit values 1 and 2 leave the default value 0 unnamed.
 */
namespace ElriFen.Workflow.Controls
{
    public enum FieldEditValueOption
    {
        EnterValue = 1,
        CustomizeValue = 2
    }
}
