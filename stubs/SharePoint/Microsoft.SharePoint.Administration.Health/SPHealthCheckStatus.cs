// Stand-in for Microsoft.SharePoint.Administration.Health, which no registry serves: the product imports the
// namespace and uses none of its types; the result of a health rule's check is the one type kept.
namespace Microsoft.SharePoint.Administration.Health
{
    public enum SPHealthCheckStatus { Passed = 0, Failed = 1, FailedWarning = 2 }
}
