/*
 * Four version states; variable lookups load the Draft version.
 */
namespace ElriFen.Workflow.Common
{
    public enum VersionType
    {
        Draft,
        Release,
        Modify,
        Published
    }
}
