using System;
using System.Collections.Generic;

namespace ElriFen.Calendar.Model
{
    /// <summary>
    /// One event from any calendar source, with its dates kept both as DateTime values and as
    /// display strings.
    /// </summary>
    class CalendarItem : ICalendarItem
    {
        
        #region Public properties

        /// <summary>
        /// ID of event
        /// </summary>
        public String ID
        {
            get;
            set;
        }

        /// <summary>
        /// Title of event
        /// </summary>
        public String Title
        {
            get;
            set;
        }

        /// <summary>
        /// Event location
        /// </summary>
        public String Location
        {
            get;
            set;
        }

        /// <summary>
        /// Detailed description of event
        /// </summary>
        public String Description
        {
            get;
            set;
        }

        /// <summary>
        /// StartDateTime that in DateTime format
        /// </summary>
        public DateTime StartDateTime
        {
            get;
            set;
        }
        
        /// <summary>
        /// Start date for display
        /// </summary>
        public String StartDate
        {
            get;
            set;
        }

        public String StartShortDate
        {
            get;
            set;
        }

        public String StartTime
        {
            get;
            set;
        }

        /// <summary>
        /// End Datetime of event in datetime format
        /// </summary>
        public DateTime EndDateTime
        {
            get;
            set;
        }

        /// <summary>
        /// End date for display
        /// </summary>
        public String EndDate
        {
            get;
            set;
        }

        public String EndShortDate
        {
            get;
            set;
        }

        /// <summary>
        /// EndTime of event for display
        /// </summary>
        public String EndTime
        {
            get;
            set;
        }
        /// <summary>
        /// Mark the event is all day event
        /// </summary>
        public Boolean IsAllDayEvent
        {
            get;
            set;
        }

        /// <summary>
        /// Mark the event is recurrence event
        /// </summary>
        public Boolean IsRecurrence
        {
            get;
            set;
        }

        /// <summary>
        /// Kept apart from EndDateTime, which as a non-nullable DateTime cannot itself show that an
        /// event has no end.
        /// </summary>
        public Boolean hasEndDate
        {
            get;
            set;
        }

        /// <summary>
        /// Mark the event is a recurrence exception
        /// </summary>
        public Boolean IsRecurrenceException
        {
            get;
            set;
        }

        /// <summary>
        /// Mark calendar type of event
        /// </summary>
        public Int32 CalendarType
        {
            // Stored as a raw integer, so any mapping to a calendar system lives with the code
            // that sets it.
            get;
            set;
        }

        /// <summary>
        /// Id of calendar accessor that result for the event
        /// </summary>
        public String CalendarAccessorId
        {
            get;
            set;
        }

        /// <summary>
        /// Value of viewfields( internal name, and value pair without recurrence field)
        /// </summary>
        public Dictionary<String, String> ViewFields
        {
            get;
            set;
        }

        /// <summary>
        /// value of view field that used to render in control filter.
        /// </summary>
        public Dictionary<String, FilterFieldItem> FilterFields
        {
            get;
            set;
        }

        /// <summary>
        /// Mark the event is readonly or not. 
        /// Event wiil be readonly if calendar accessor belong to current event is readonly, or 
        /// event owner disallow edit events out of permission.
        /// </summary>
        public Boolean ReadOnly
        {
            get;
            set;
        }

        /// <summary>
        /// Date only fields.
        /// </summary>
        public List<String> DateOnlyFields
        {
            get;
            set;
        }

        #region For exchange accessor
        /// <summary>
        /// Filled only for events from a mail server source; left null for other sources.
        /// </summary>
        public List<MailAddressItem> RequiredAttendees
        {
            get;
            set;
        }

        public List<MailAddressItem> OptionalAttendees
        {
            get;
            set;
        }

        public MailAddressItem Organizer
        {
            get;
            set;
        }

        /// <summary>
        /// These two colours are stored per event, apart from the CalendarItemStyleRule set for the
        /// whole calendar.
        /// </summary>
        public string ForegroundColor { get; set; }

        public string BackgroundColor { get; set; }
        #endregion
        #endregion

        #region Private properties
        private Boolean isStartTimeDateOnly;

        /// <summary>
        /// Set when the start value came from a date-only field, so no time of day should be shown
        /// for it.
        /// </summary>
        public Boolean IsStartTimeDateOnly
        {
            get
            {
                return this.isStartTimeDateOnly;
            }
            set
            {
                this.isStartTimeDateOnly = value;
            }
        }

        private Boolean isEndTimeDateOnly;

        /// <summary>
        /// Same as IsStartTimeDateOnly, for the end value.
        /// </summary>
        public Boolean IsEndTimeDateOnly
        {
            get
            {
                return this.isEndTimeDateOnly;
            }
            set
            {
                this.isEndTimeDateOnly = value;
            }
        }
        #endregion
    }
}
