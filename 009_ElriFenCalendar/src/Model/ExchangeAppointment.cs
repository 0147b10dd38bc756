/*
 * Carries an Exchange Web Services Appointment with its recurrence type, a recurrence info string
 * and the ID of its master appointment, all settable.
 */
using Microsoft.Exchange.WebServices.Data;

namespace ElriFen.Calendar.Model
{
    public class ExchangeAppointment
    {
        public Appointment Appointment
        {
            get;
            set;
        }

        public RecurrenceType RecurrenceType
        {
            get;
            set;
        }

        public string RecurrenceInfo
        {
            get;
            set;
        }

        public string MasterAppointmentId
        {
            get;
            set;
        }
    }
}
