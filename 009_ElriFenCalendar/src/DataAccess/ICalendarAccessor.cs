using ElriFen.Calendar.Model;
using System;
using System.Collections.Generic;

namespace ElriFen.Calendar.DataAccess
{
    /// <summary>
    /// Calendar event data access interface.
    /// </summary>
    interface ICalendarAccessor
    {
        /// <summary>
        /// Gets or sets the profile.
        /// </summary>
        /// <value>
        /// The profile.
        /// </value>
        ICalendarAccessorProfile Profile { get; set; }

        /// <summary>
        /// Retrieves the specified view type.
        /// </summary>
        /// <param name="selectedDate">The selected date.</param>
        /// <param name="viewType">Type of the view (day, week, month or agenda).</param>
        /// <param name="modified">Latest time when event updated.</param>
        /// <param name="conditions">Filter conditions.</param>
        /// <param name="filterLogic">Filter logic.</param>
        /// <returns>Calendar Items List</returns>
        IList<ICalendarItem> Retrieve(DateTime selectedDate, CalendarViewType viewType, DateTime modified, IList<FilterCondition> conditions, FilterLogicType filterLogic);

        /// <summary>
        ///  Gets the event according its id.
        /// </summary>
        /// <param name="id">The id of event.</param>
        /// <returns>Event item.</returns>
        ICalendarItem GetEvent(string id);

        /// <summary>
        ///  add or update the event.
        /// </summary>
        /// <param name="id">The id of event.</param>
        /// <param name="title">the title of event.</param>
        /// <param name="startTime">the start time of event.</param>
        /// <param name="endTime">the end time of event.</param>
        /// <param name="isAllDay">the indicate whether the event is all day showing.</param>
        /// <returns>true if succeed, false if failed.</returns>
        bool AddOrUpdateEvent(string id, string title, DateTime startTime, DateTime endTime, bool? isAllDay);

        /// <summary>
        ///  Deletes the inputting event.
        /// </summary>
        /// <param name="id">The id of event.</param>
        /// <returns>true if succeed, false if failed.</returns>
        bool DeleteEvent(string id);

        /// <summary>
        /// Does the user has view event permission.
        /// </summary>
        /// <returns>True if has View permission.</returns>
        bool DoesUserCanViewEvent();

        /// <summary>
        /// Does the user has add event permission.
        /// </summary>
        /// <returns>True if has Add permission.</returns>
        bool DoesUserCanAddEvent();

        /// <summary>
        /// Does the user has edit event permission.
        /// </summary>
        /// <returns>True if has Edit permission.</returns>
        bool DoesUserCanEditEvent();

        /// <summary>
        /// Does the user has delete event permission.
        /// </summary>
        /// <returns>True if has Delete permission.</returns>
        bool DoesUserCanDeleteEvent();
    }
}
