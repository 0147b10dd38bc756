/*
 * Names Exchange server versions with fixed integer values.
 */
namespace ElriFen.Calendar.Model
{
    /// <summary>
    /// Exchange server version.
    /// </summary>
    public enum ExchangeVersion
    {
        Exchange2007SP1 = 0,
        Exchange2010 = 1,
        Exchange2010SP1 = 2,
        Exchange2010SP2 = 3,
        Exchange2013 = 4,
        /// <summary>
        /// Values jump from 4 to 6 and then to 9, so stored numbers must not be treated as a dense
        /// range.
        /// </summary>
        Exchange2016 = 6,
        Exchange2019 = 9,
        ExchangeOnline = 100
    }
}
