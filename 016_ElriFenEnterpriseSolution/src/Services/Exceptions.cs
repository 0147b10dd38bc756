/*
 * Exception types the services throw back to callers; InvalidAuthorizationException always reports
 * the fixed text "Invalid Authorization", while the others carry a message supplied by the caller.
 */
using System;

namespace ElriFen.EnterpriseSolution.Services
{
    /// <summary>
    /// 无效的授权异常
    /// </summary>
    public class InvalidAuthorizationException : Exception
    {
        /// <summary>
        /// Because Message is overridden, this type needs no message argument, and it has only the
        /// parameterless constructor.
        /// </summary>
        public override string Message
        {
            get { return "Invalid Authorization"; }
        }
    }

    /// <summary>
    /// 异常的不属于当前站点集异常
    /// </summary>
    public class NotTheCurrentSiteCollectionException : Exception
    {
        public NotTheCurrentSiteCollectionException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// 无效的导入文件异常
    /// </summary>
    public class ImportFileFormatInvalidException : Exception
    {
        public ImportFileFormatInvalidException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// 未能通过授权异常
    /// </summary>
    public class InvalidLicenseException : Exception
    {
        public InvalidLicenseException(string message)
            : base(message)
        {
        }
    }
}
