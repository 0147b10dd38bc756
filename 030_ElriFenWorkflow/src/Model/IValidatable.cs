/*
 * Single-method contract: Validate reports whether the implementer is valid.
 */
namespace ElriFen.Workflow.Model
{
    public interface IValidatable
    {
        bool Validate();
    }
}
