using System;
using System.Collections.Generic;

namespace ElriFen.Calendar.Model
{
    /// <summary>
    /// Info of the calendar accessor.
    /// </summary>
    public interface ICalendarAccessorProfile
    {
        /// <summary>
        /// Gets the unique ID.
        /// </summary>
        Guid ID { get; }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        string Title { get; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        string Description { get; }

        /// <summary>
        /// Gets the URL.
        /// </summary>
        string CalendarUrl { get; }

        /// <summary>
        /// Gets the color.
        /// </summary>
        string Color { get; }

        /// <summary>
        /// Gets a value indicating whether [by default color].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [by default color]; otherwise, <c>false</c>.
        /// </value>
        bool ByDefaultColor { get; }

        /// <summary>
        /// Gets the color of the text.
        /// </summary>
        /// <value>
        /// The color of the text.
        /// </value>
        string TextColor { get; }

        /// <summary>
        /// Gets the color of the border.
        /// </summary>
        /// <value>
        /// The color of the border.
        /// </value>
        string BorderColor { get; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ICalendarAccessorProfile"/> is enabled.
        /// </summary>
        bool Enabled { get; }

        /// <summary>
        /// Gets whether the accessor is readonly.
        /// </summary>
        bool Readonly { get; }

        /// <summary>
        /// Gets whether the accessor is default calendar.
        /// </summary>
        bool IsDefaultAccessor { get; }

        /// <summary>
        /// Gets the type of this accessor.
        /// </summary>
        CalendarAccessorType AccessorType { get; }

        /// <summary>
        /// Gets the list of view fields.
        /// </summary>
        List<string> ViewFields { get; }

        /// <summary>
        /// Gets the list of view fields and their types.
        /// </summary>
        List<FieldInfo> ViewFieldsWithTypeInfo { get; }

        /// <summary>
        /// Gets the last modified time.
        /// </summary>
        DateTime Modified { get; }

        /// <summary>
        /// Gets the last modified by.
        /// </summary>
        string ModifiedBy { get; }

        /// <summary>
        /// Gets the item form page URL.
        /// </summary>
        string NewItemUrl { get; }

        /// <summary>
        /// Gets the item form page URL.
        /// </summary>
        string ViewItemUrl { get; }

        /// <summary>
        /// Gets the item form page URL.
        /// </summary>
        string EditItemUrl { get; }

        /// <summary>
        /// Gets the name of the title column.
        /// </summary>
        /// <value>
        /// The name of the title column.
        /// </value>
        string TitleColumnName { get; }

        /// <summary>
        /// Gets the name of the desc column.
        /// </summary>
        /// <value>
        /// The name of the desc column.
        /// </value>
        string DescColumnName { get; }

        /// <summary>
        /// Gets the name of the location column.
        /// </summary>
        /// <value>
        /// The name of the location column.
        /// </value>
        string LocationColumnName { get; }

        /// <summary>
        /// Gets the name of the start date column.
        /// </summary>
        /// <value>
        /// The name of the start date column.
        /// </value>
        string StartDateColumnName { get; }

        /// <summary>
        /// Gets the name of the end date column.
        /// </summary>
        /// <value>
        /// The name of the end date column.
        /// </value>
        string EndDateColumnName { get; }

        /// <summary>
        /// Gets the name of the is all day column.
        /// </summary>
        /// <value>
        /// The name of the is all day column.
        /// </value>
        string IsAllDayColumnName { get; }

        /// <summary>
        /// Gets the name of the summary column (only for Google accessor).
        /// </summary>
        /// <value>
        /// The name of the summary column.
        /// </value>
        string SummaryColumnName { get; }

        /// <summary>
        /// Gets a value indicating whether start date column is date-only.
        /// Only for Google Calendar accessor.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [start date is date only]; otherwise, <c>false</c>.
        /// </value>
        bool StartDateIsDateOnly { get; }

        /// <summary>
        /// Gets a value indicating whether end date column is date-only.
        /// Only for Google Calendar accessor.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [end date is date only]; otherwise, <c>false</c>.
        /// </value>
        bool EndDateIsDateOnly { get; }
    }
}
