/*
 * Declares a WCF web contract that serves calendar operations over HTTP GET with JSON responses.
 * Every operation, including add, update and delete, is bound to GET, so its arguments come from
 * the query string. Dates and times travel as strings rather than DateTime values.
 */
using Newtonsoft.Json;
using ElriFen.Calendar.Model;
using ElriFen.Web;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;

namespace ElriFen.Calendar.Service
{
    /// <summary>
    /// The Namespace and Name form the contract's identity, so changing them changes what existing
    /// clients bind to.
    /// </summary>
    [ServiceContract(Namespace = "ElriFen.Calendar.Service", Name = "CalendarService")]
    public interface ICalendarService
    {
        /// <summary>
        /// Bare style writes the returned string directly as the JSON response, with no wrapping
        /// object.
        /// </summary>
        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        string GetTime();

        /// <summary>
        /// Wrapped style puts the result inside a JSON object named after the operation.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", BodyStyle = WebMessageBodyStyle.Wrapped, ResponseFormat = WebMessageFormat.Json)]
        string GetEvents(CalendarViewType viewType, string selectedDate, string modified);

        [OperationContract]
        [WebInvoke(Method = "GET", BodyStyle = WebMessageBodyStyle.Wrapped, ResponseFormat = WebMessageFormat.Json)]
        string BuildCalendarTable(CalendarViewType viewType, string selectedDate);

        [OperationContract]
        [WebInvoke(Method = "GET", BodyStyle = WebMessageBodyStyle.Wrapped, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        bool AddEvent(string title, string startTime, string endTime, bool isAllDay);

        /// <summary>
        /// accessorType picks the calendar source for accessorProfileInfo. isAllDay is required
        /// here, but ICalendarAccessor.AddOrUpdateEvent takes a nullable value.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", BodyStyle = WebMessageBodyStyle.Wrapped, ResponseFormat = WebMessageFormat.Json)]
        bool AddOrUpdateEvent(string accessorProfileInfo, CalendarAccessorType accessorType, string id, string title, string startTime, string endTime, bool isAllDay);

        [OperationContract]
        [WebInvoke(Method = "GET", BodyStyle = WebMessageBodyStyle.Wrapped, ResponseFormat = WebMessageFormat.Json)]
        bool DeleteEvent(string accessorProfileInfo, CalendarAccessorType accessorType, string id);
    }
}
