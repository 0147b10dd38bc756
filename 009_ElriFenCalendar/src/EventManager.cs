/*
 * Collects calendar items from every enabled accessor profile, applying the shared Conditions and
 * FilterLogic to each source, and returns them as serialized text. Retrieve appends to the
 * caller's list and reports failures through errorResult; RetrieveAsJsonString wraps it to produce
 * one string. A failure in one source is traced and recorded without stopping the other sources.
 */
using System;
using System.Collections.Generic;
using ElriFen.Calendar.DataAccess;
using ElriFen.Calendar.Model;
using ElriFen.Calendar.CalendarException;

namespace ElriFen.Calendar
{
    /// <summary>
    /// This class used to retreive all events from target data source
    /// </summary>
    public class EventManager
    {
        private IList<CalendarAccessorProfileBase> calendarAccessorProfiles;

        public FilterLogicType FilterLogic = FilterLogicType.NONE;

        /// <summary>
        /// Constructor
        /// </summary>
        public EventManager(IList<CalendarAccessorProfileBase> calendarAccessorProfiles)
        {
            this.calendarAccessorProfiles = calendarAccessorProfiles;
        }

        /// <summary>
        /// Retrieve the calendar items from associated data source
        /// </summary>
        public virtual void Retrieve(DateTime selectedDate, CalendarViewType viewType, DateTime modified, ref List<ICalendarItem> calendarItems, ref string errorResult)
        {
            List<string> errMsgList = new List<string>();
            ICalendarAccessorManager calendarAccessorManager = CalendarAccessorManager.Create();
            foreach (CalendarAccessorProfileBase calendarAccessorProfile in calendarAccessorProfiles)
            {
                try
                {
                    // Disabled profiles, and profiles for which no accessor is created, are
                    // skipped silently.
                    if (calendarAccessorProfile.Enabled)
                    {
                        var calendarAccessor = calendarAccessorManager.CreateAccessor(calendarAccessorProfile);
                        if (calendarAccessor != null)
                        {
                            calendarItems.AddRange(calendarAccessor.Retrieve(selectedDate, viewType, modified,Conditions,FilterLogic));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Per-profile failures are traced and their messages kept, so items from other
                    // sources are still returned.
                    ProjectGlobal.WriteTrace(ex);
                    errMsgList.Add(ex.Message);
                }
            }

            // errorResult is assigned only when something failed. It then holds the serialized
            // items already gathered followed by the messages, so two failures give
            // items=$=msgA;msgB. On success it keeps whatever the caller passed in.
            if (errMsgList.Count > 0)
            {
                //the result format is items=$=message;message
                errorResult = string.Format("{0}=$={1}", CalenadrItemSerializer.Serialize(calendarItems), string.Join(";", errMsgList.ToArray()));
            }
        }

        /// <summary>
        /// Retrieve the calendar items from associated data source
        /// </summary>
        public virtual string RetrieveAsJsonString(DateTime selectedDate, CalendarViewType viewType, DateTime modified)
        {
            List<ICalendarItem> calendarItems = new List<ICalendarItem>();
            string errorResult = string.Empty;
            try
            {
                Retrieve(selectedDate, viewType, modified, ref calendarItems, ref errorResult);
                // An empty errorResult means no source failed, so the plain serialized item list
                // is returned; otherwise the combined items-and-errors string is returned as is.
                if (string.IsNullOrEmpty(errorResult))
                    errorResult = CalenadrItemSerializer.Serialize(calendarItems);
            }
            catch (RetrieveEventFailedException)
            {
                // no need to do anything.
            }
            // If RetrieveEventFailedException escapes Retrieve or the serialization, errorResult
            // is still empty and an empty string is returned.
            return errorResult;
        }

        public IList<FilterCondition> Conditions
        {
            get;
            set;
        }
    }
}
