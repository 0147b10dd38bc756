using System.Linq;
using System.Web;
using ElriFen.Calendar.Model;

namespace ElriFen.Calendar.DataAccess
{
    /// <summary>
    /// Accessor manager.
    /// </summary>
    internal class CalendarAccessorManager : ICalendarAccessorManager
    {
        /// <summary>
        /// Prevents a default instance of the <see cref="CalendarAccessorManager"/> class from being created.
        /// </summary>
        private CalendarAccessorManager()
        { 
        }

        /// <summary>
        /// Creates this instance.
        /// </summary>
        /// <returns>A new instance of CalendarAccessorManager.</returns>
        internal static ICalendarAccessorManager Create()
        {
            // The constructor is private, so this factory is the only way to get an instance.
            return new CalendarAccessorManager();
        }

        /// <summary>
        /// Creates the accessor.
        /// </summary>
        /// <param name="profile">The profile.</param>
        /// <returns></returns>
        public ICalendarAccessor CreateAccessor(ICalendarAccessorProfile profile)
        {
            ICalendarAccessor accessor = null;
            // ExternalDB and any unknown accessor type return null, so callers must check the
            // result. A null profile throws NullReferenceException.
            switch (profile.AccessorType)
            {
                case CalendarAccessorType.SPList:
                    accessor = new SPListAccessor(profile);
                    break;
                case CalendarAccessorType.Google:
                    accessor = new GoogleAccessor(profile);
                    break;
                case CalendarAccessorType.Exchange:
                    accessor = new ExchangeAccessor(profile);
                    break;
                case CalendarAccessorType.ExternalContentType:
                    accessor = new ECTAccessor(profile);
                    break;
                case CalendarAccessorType.ExternalDB:
                    break;
            }
            return accessor;
        }
    }
}
