/*
 * A single action whose Execute returns an untyped result.
 */
namespace ElriFen.ListManagement.Core.Status
{
    public interface ICommand
    {
        object Execute();
    }
}
