// Stand-in for the Exchange Web Services managed API: the enumerations part 009 (Calendar Rollup) uses.
namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>
    /// Options and kinds the stub's calls take; most mode values are accepted and ignored.
    /// </summary>
    public enum ExchangeVersion { Exchange2007_SP1, Exchange2010, Exchange2010_SP1, Exchange2010_SP2, Exchange2013, Exchange2013_SP1 }

    /// <summary>
    /// Only the calendar folder is named here.
    /// </summary>
    public enum WellKnownFolderName { Calendar }

    public enum AppointmentType { Single, Occurrence, Exception, RecurringMaster }

    public enum Sensitivity { Normal, Personal, Private, Confidential }

    public enum DeleteMode { HardDelete, SoftDelete, MoveToDeletedItems }

    public enum SendInvitationsMode { SendToNone, SendOnlyToAll, SendToAllAndSaveCopy }

    public enum SendInvitationsOrCancellationsMode { SendToNone, SendOnlyToAll, SendOnlyToChanged, SendToAllAndSaveCopy, SendToChangedAndSaveCopy }

    public enum ConflictResolutionMode { NeverOverwrite, AutoResolve, AlwaysOverwrite }

    public enum DayOfTheWeek { Sunday, Monday, Tuesday, Wednesday, Thursday, Friday, Saturday, Day, Weekday, WeekendDay }

    public enum DayOfTheWeekIndex { First, Second, Third, Fourth, Last }

    public enum Month { January = 1, February, March, April, May, June, July, August, September, October, November, December }

    public enum ServiceError { NoError, ErrorItemNotFound, ErrorMaximumValueExceeded, ErrorInvalidOperation }
}
