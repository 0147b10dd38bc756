using System;
using System.Collections.Generic;

namespace ElriFen.Calendar.Model
{
    /// <summary>
    /// Calendar item interface.
    /// </summary>
    public interface ICalendarItem
    {
        /// <summary>
        /// Gets the id of each event that displayed in oce calendar web part.
        /// </summary>
        /// <value>The id.</value>
        string ID { get; }

        /// <summary>
        /// Gets the title of each event that displayed in oce calendar web part.
        /// </summary>
        /// <value>The title.</value>
        string Title { get; }

        /// <summary>
        /// Gets the location of each event that displayed in oce calendar web part.
        /// </summary>
        /// <value>The location.</value>
        string Location { get; }

        /// <summary>
        /// Gets the description of each event that displayed in oce calendar web part.
        /// </summary>
        /// <value>The description.</value>
        string Description { get; }

        /// <summary>
        /// Gets the item's start datetime of each event that displayed in oce calendar web part.
        /// </summary>
        DateTime StartDateTime { get; }

        /// <summary>
        /// Gets the item's start date of each event that displayed in oce calendar web part.
        /// </summary>
        /// <value>The start date.</value>
        string StartDate { get; }

        /// <summary>
        /// Gets the item's start date of each event that displayed in oce calendar web part.
        /// </summary>
        /// <value>The start date.</value>
        string StartShortDate { get; }

        /// <summary>
        /// Gets the item's start time of each event that displayed in oce calendar web part.
        /// </summary>
        /// <value>The start time.</value>
        string StartTime { get; }

        /// <summary>
        /// Gets the item's end datetime of each event that displayed in oce calendar web part.
        /// </summary>
        DateTime EndDateTime { get; }

        /// <summary>
        /// Gets the item's end date of each event that displayed in oce calendar web part.
        /// </summary>
        /// <value>The end date.</value>
        string EndDate { get; }

        /// <summary>
        /// Gets the item's end date of each event that displayed in oce calendar web part.
        /// </summary>
        /// <value>The end date.</value>
        string EndShortDate { get; }

        /// <summary>
        /// Gets the item's end time of each event that displayed in oce calendar web part.
        /// </summary>
        /// <value>The end time.</value>
        string EndTime { get; }

        /// <summary>
        /// Gets a value indicating whether the item is an all-day event.
        /// </summary>
        /// <value><c>true</c> if this instance is all day event; otherwise, <c>false</c>.</value>
        bool IsAllDayEvent { get; }

        /// <summary>
        /// Gets a value indicating whether the item is recurrence.
        /// </summary>
        /// <value><c>true</c> if the item is recurrence; otherwise, <c>false</c>.</value>
        bool IsRecurrence { get; }

        /// <summary>
        /// Gets a value indicating whether the item has end date.
        /// </summary>
        /// <value><c>true</c> if the item has end date; otherwise, <c>false</c>.</value>
        bool hasEndDate { get; }

        /// <summary>
        /// Gets a value indicating whether the item is recurrence exception.
        /// </summary>
        /// <value><c>true</c> if the item is recurrence exception; otherwise, <c>false</c>.</value>
        bool IsRecurrenceException { get; }

        /// <summary>
        /// Gets the type of the calendar.
        /// </summary>
        /// <value>The type of the calendar.</value>
        int CalendarType { get; }

        /// <summary>
        /// Gets the calendar accessor id.
        /// </summary>
        /// <value>The calendar accessor id.</value>
        string CalendarAccessorId { get; }

        /// <summary>
        /// Gets the view fields for the item.
        /// </summary>
        Dictionary<string, string> ViewFields { get; }

        /// <summary>
        /// Gets the filter fields for the item.
        /// </summary>
        Dictionary<string, FilterFieldItem> FilterFields { get; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ICalendarItem"/> is readonly.
        /// </summary>
        bool ReadOnly { get; }

        /// <summary>
        /// Gets or sets the Fore ground color.
        /// </summary>
        /// <value>The color of the fore ground.</value>
        string ForegroundColor { get; set; }

        /// <summary>
        /// Gets or sets the back ground color.
        /// </summary>
        /// <value>The color of the back ground.</value>
        string BackgroundColor { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the start time is date-only.
        /// </summary>
        bool IsStartTimeDateOnly { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the end time is date-only.
        /// </summary>
        bool IsEndTimeDateOnly { get; set; }
    }
}
