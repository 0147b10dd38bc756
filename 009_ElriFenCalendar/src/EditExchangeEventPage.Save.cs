/*
 * Writes the edit form to an Exchange calendar. SaveAppointment normalises the start and end from
 * the form and asks BuildRecurrence for a pattern when recurrence is ticked. It then adds a new
 * appointment, or updates the opened one or its series, through CalendarUtility. BuildRecurrence
 * maps the recurrence section's choices to an Exchange pattern and range end, and Number turns
 * each numeric text box into a positive count that defaults to 1.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.UI.WebControls;
using Microsoft.Exchange.WebServices.Data;

namespace ElriFen.Calendar
{
    public partial class EditExchangeEventPage
    {
        /// <summary>
        /// Saves the form to the Exchange calendar: a new appointment, the opened one, or (when the series is being
        /// edited) its series. The recurrence comes from the recurrence section: daily (every n days or every
        /// weekday), weekly (days of the week), monthly (a day of the month or the n-th weekday), yearly; from the
        /// range's start, with no end, an end after n occurrences, or an end date.
        /// </summary>
        private void SaveAppointment()
        {
            // A read-only profile saves nothing, and nothing is reported here.
            if (this.AccessorProfile.Readonly)
            {
                return;
            }
            bool isAllDay = this.AllDayEventCheckBox.Checked;
            DateTime start = this.StartDatePicker.SelectedDate;
            DateTime end = this.EndDatePicker.SelectedDate;
            // All-day times are whole days with an exclusive end: picking 3 to 4 May sends 3 May
            // 00:00 to 5 May 00:00.
            if (isAllDay)
            {
                start = start.Date;
                end = end.Date.AddDays(1);
            }
            // The recurrence is built from the start after it has been cut to midnight for an
            // all-day event.
            Recurrence recurrence = this.RecurrenceCheckBox.Checked ? this.BuildRecurrence(start) : null;
            if (recurrence != null)
            {
                // A series' appointment is its first occurrence: the start day with the times of the form.
                end = start.Date + (end - end.Date) + TimeSpan.FromDays(end.Date > start.Date && isAllDay ? 1 : 0);
                // The end's time of day is moved onto the start's date, plus one day for an
                // all-day event so its exclusive end is kept; 5 May 00:00 to 6 May 00:00 stays as
                // it is. For 23:00 to 01:00 the next day, the moved end of 01:00 falls before the
                // start, so the end becomes 23:30.
                if (end <= start)
                {
                    end = start.AddMinutes(30);
                }
            }

            string id = string.Empty;
            // A new appointment keeps an empty ID. Editing the series uses the master's ID when
            // one is known, and otherwise the opened appointment's ID.
            if (!this.IsNewAppointment)
            {
                id = this.IsEditSerisesEvents && !string.IsNullOrEmpty(this.ExchangeAppointment.MasterAppointmentId)
                    ? this.ExchangeAppointment.MasterAppointmentId
                    : this.ExchangeAppointment.Appointment.Id.UniqueId;
            }
            // An empty ID creates a new appointment instead of updating one, even when an
            // appointment was opened.
            if (string.IsNullOrEmpty(id))
            {
                CalendarUtility.AddExchangeEvent(this.AccessorProfile, this.TitleTextBox.Value, start, end,
                    this.LocationTextBox.Value, this.DescriptionTextArea.Value, isAllDay, recurrence);
            }
            else
            {
                CalendarUtility.UpdateExchangeEvent(this.AccessorProfile, id, this.TitleTextBox.Value, start, end,
                    this.LocationTextBox.Value, this.DescriptionTextArea.Value, isAllDay, recurrence);
            }
        }

        private Recurrence BuildRecurrence(DateTime start)
        {
            // An unset range start (DateTime.MinValue) falls back to the appointment's start day.
            DateTime rangeStart = this.DateRangeStartDatePicker.SelectedDate == DateTime.MinValue
                ? start.Date : this.DateRangeStartDatePicker.SelectedDate.Date;
            Recurrence recurrence;
            // Index 1 is weekly, 2 monthly and 3 yearly; any other index, including no selection,
            // is daily.
            switch (this.RecurrenceTypeRadioButtonList.SelectedIndex)
            {
                case 1:
                    var days = new List<DayOfTheWeek>();
                    foreach (ListItem item in this.WeeklyMultiDaysCheckBoxList.Items)
                    {
                        if (item.Selected)
                        {
                            days.Add((DayOfTheWeek)Enum.Parse(typeof(DayOfTheWeek), item.Value));
                        }
                    }
                    // With no weekday ticked, the series repeats on the range start's weekday,
                    // taken by number from DayOfWeek.
                    if (days.Count == 0)
                    {
                        days.Add((DayOfTheWeek)(int)rangeStart.DayOfWeek);
                    }
                    recurrence = new Recurrence.WeeklyPattern(rangeStart, Number(this.WeekFrequencyTextBox.Value), days.ToArray());
                    break;
                case 2:
                    if (this.MonthlyType1RadioButton.Checked)
                    {
                        // The week of the month is the position of the chosen option, cast to
                        // DayOfTheWeekIndex.
                        recurrence = new Recurrence.RelativeMonthlyPattern(rangeStart, Number(this.MonthlyByDayMonthFrequencyTextBox.Value),
                            (DayOfTheWeek)Enum.Parse(typeof(DayOfTheWeek), this.MonthlyByDayDaySelect.SelectedValue),
                            (DayOfTheWeekIndex)this.MonthlyByDayWeekOfMonthSelect.SelectedIndex);
                    }
                    else
                    {
                        recurrence = new Recurrence.MonthlyPattern(rangeStart, Number(this.MonthFrequencyTextBox.Value), Number(this.MonthDayTextBox.Value));
                    }
                    break;
                case 3:
                    if (this.YearlyType1RadioButton.Checked)
                    {
                        // The month is the option's value read as a number, so an unreadable value
                        // becomes 1; the weekday and the week of the month are parsed by name.
                        recurrence = new Recurrence.RelativeYearlyPattern(rangeStart,
                            (Month)Number(this.YearlyByDayMonthSelect.SelectedValue),
                            (DayOfTheWeek)Enum.Parse(typeof(DayOfTheWeek), this.YearlyByDayDaySelect.SelectedValue),
                            (DayOfTheWeekIndex)Enum.Parse(typeof(DayOfTheWeekIndex), this.YearlyByDayWeekOfMonthSelect.SelectedValue));
                    }
                    else
                    {
                        recurrence = new Recurrence.YearlyPattern(rangeStart, (Month)Number(this.YearlyMonthSelect.SelectedValue), Number(this.YearlyDayTextBox.Value));
                    }
                    break;
                default:
                    if (this.DailyType1RadioButton.Checked)
                    {
                        // "Every weekday" is a weekly pattern on Monday to Friday with an interval
                        // of 1; the day-frequency box is not read for it.
                        recurrence = new Recurrence.WeeklyPattern(rangeStart, 1, DayOfTheWeek.Monday, DayOfTheWeek.Tuesday,
                            DayOfTheWeek.Wednesday, DayOfTheWeek.Thursday, DayOfTheWeek.Friday);
                    }
                    else
                    {
                        recurrence = new Recurrence.DailyPattern(rangeStart, Number(this.DailyDayFrequencyTextBox.Value));
                    }
                    break;
            }
            // End type 1 ends after a count of occurrences, and type 2 on a date when one is
            // picked; otherwise the pattern has no end.
            if (this.DateRangeEndType1RadioButton.Checked)
            {
                recurrence.NumberOfOccurrences = Number(this.RepeatInstancesTextBox.Value);
            }
            else if (this.DateRangeEndType2RadioButton.Checked && this.DateRangeEndDatePicker.SelectedDate != DateTime.MinValue)
            {
                recurrence.EndDate = this.DateRangeEndDatePicker.SelectedDate.Date;
            }
            return recurrence;
        }

        private static int Number(string text)
        {
            int value;
            // Parses in the current culture and returns 1 for empty, unreadable, zero or negative
            // text: "3" gives 3, while "0", "-2" or "abc" give 1.
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value) && value > 0 ? value : 1;
        }
    }
}
