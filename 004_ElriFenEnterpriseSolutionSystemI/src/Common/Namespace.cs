// 017's LicenseManager imports this namespace; no type of the first commit lives in it.
namespace ElriFen.EnterpriseSolution.SystemInterface.Common
{
}
