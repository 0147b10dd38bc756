/*
 * Three license states; by declaration order Warning is 0, Error is 1 and Normal is 2.
 */
namespace ElriFen.ListManagement.Core.License
{
    public enum LicenseStatus
    {
        Warning ,
        Error ,
        Normal 
    }
}
