using ElriFen.Calendar.Model;

namespace ElriFen.Calendar.DataAccess
{
    /// <summary>
    /// Factory that turns a stored profile into a working accessor; the profile's AccessorType
    /// decides which data source is used.
    /// </summary>
    interface ICalendarAccessorManager
    {
        /// <summary>
        /// Creates the accessor.
        /// </summary>
        /// <param name="profile">The profile.</param>
        /// <returns>Calendar accessor.</returns>
        ICalendarAccessor CreateAccessor(ICalendarAccessorProfile profile);
    }
}
