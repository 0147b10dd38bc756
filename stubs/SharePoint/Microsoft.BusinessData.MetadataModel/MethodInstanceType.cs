// Stand-in for Microsoft.BusinessData.MetadataModel.MethodInstanceType, which no registry serves.
namespace Microsoft.BusinessData.MetadataModel
{
    public enum MethodInstanceType
    {
        Finder = 1,
        SpecificFinder = 2,
        IdEnumerator = 4,
        Creator = 6,
        Updater = 7,
        Deleter = 8,
    }
}
