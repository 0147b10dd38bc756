/*
 * Four scopes, ordered from a day up to a year.
 */
namespace ElriFen.SharePoint
{
    public enum QueryReucrrenceScope
    {
        Day,
        Week,
        Month,
        Year
    }
}
