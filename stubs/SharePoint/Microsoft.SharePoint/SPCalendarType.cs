// Stand-in for Microsoft.SharePoint.SPCalendarType, which no registry serves.
namespace Microsoft.SharePoint
{
    public enum SPCalendarType { None = 0, Gregorian = 1, Japan = 3, Taiwan = 4, Korea = 5, Hijri = 6, Thai = 7, Hebrew = 8, GregorianMEFrench = 9, GregorianArabic = 10, GregorianXLITEnglish = 11, GregorianXLITFrench = 12, ChineseLunar = 15, SakaEra = 16 }
}
