/*
 * Lists two SharePoint releases plus an Unknown value for any other case.
 */
namespace ElriFen.SharePoint.Administration
{
    public enum SharePointVersion
    {
        SP2007,
        SP2010,
        Unknown
    }
}
