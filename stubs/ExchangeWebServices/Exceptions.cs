// Stand-in for the Exchange Web Services managed API: the errors part 009 (Calendar Rollup) catches.
using System;

namespace Microsoft.Exchange.WebServices.Data
{
    public class ServiceRequestException : Exception
    {
        public ServiceRequestException(string message) : base(message) { }
    }

    public class ServiceResponseException : Exception
    {
        public ServiceResponseException(ServiceError errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public ServiceError ErrorCode { get; private set; }
    }
}
