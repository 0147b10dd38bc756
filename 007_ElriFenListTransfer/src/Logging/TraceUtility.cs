/*
 * Writes messages and formatted exception reports to the SharePoint trace log through
 * SPDiagnosticsService.Local. GetInstance returns a new instance each call, holding a category
 * name (ProductName) and a severity threshold. Every WriteTrace overload ends in
 * WriteTrace(message, severity, category). That method checks ShouldLog, resolves the category
 * with FindAndEnsureCategory and then writes. Exception reports come from BuildExceptionMessage,
 * which recurses through WriteExceptionDetails with one tab per nesting level.
 * BuildContextualInformationMessage appends request details when an HttpContext exists.
 * GetDefaultTraceSeverity separately reads a threshold from farm properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.SharePoint.Administration;
using System.Diagnostics;
using System.Reflection;
using System.Web;
using System.Globalization;

namespace ElriFen.ListTransfer.Logging
{
    /// <summary>
    /// A logging class that writes messages into the SharePoint trace log.
    /// </summary>
    public class TraceUtility
    {
        /// <summary>
        /// This is a constant which represents the name of the SharePoinr diganosticArea
        /// </summary>
        public const string DefaultLoggingArea = "ElriFen";

        /// <summary>
        /// Category name for both the cached DefaultArea and the overloads that take no category.
        /// ProductName reads and writes it.
        /// </summary>
        private string defaultCategory = "General";

        // Default trace level if no other level was specified
        private TraceSeverity defaultLogLevel = TraceSeverity.Verbose;

        /// <summary>
        /// Built once, on the first DefaultArea read, and cached. Later changes to ProductName or
        /// DefaultLogLevel do not rebuild it.
        /// </summary>
        private SPDiagnosticsArea defaultArea = null;

        public string ProductName { get { return defaultCategory; } set { defaultCategory = value; } }

        public TraceSeverity DefaultLogLevel { get { return defaultLogLevel; } set { defaultLogLevel = value; } }

        public SPDiagnosticsArea DefaultArea
        {
            get
            {
                if (defaultArea == null)
                {
                    // The area always takes the DefaultLoggingArea name with one category using
                    // Error event severity. An empty category name falls back to "General" at
                    // Unexpected instead of the instance's own values.
                    if (!string.IsNullOrEmpty(defaultCategory))
                    {
                        defaultArea = new SPDiagnosticsArea(DefaultLoggingArea, new List<SPDiagnosticsCategory>() { new SPDiagnosticsCategory(defaultCategory, defaultLogLevel, EventSeverity.Error) });
                    }
                    else
                    {
                        defaultArea = new SPDiagnosticsArea(DefaultLoggingArea, new List<SPDiagnosticsCategory>() { new SPDiagnosticsCategory("General", TraceSeverity.Unexpected, EventSeverity.Error) });
                    }
                }
                return defaultArea;
            }
        }

        /// <summary>
        /// The constructors are internal, so code outside the assembly obtains instances through
        /// GetInstance. The parameterless form keeps the "General" and Verbose field defaults.
        /// </summary>
        internal TraceUtility()
        {

        }

        internal TraceUtility(string productName, TraceSeverity defaultLogLevel)
        {
            defaultCategory = productName;
            this.defaultLogLevel = defaultLogLevel;
        }

        /// <summary>
        /// 返回一个TraceUtility实例，defaultlevel = Verbose
        /// </summary>
        /// <param name="productName"></param>
        /// <returns></returns>
        public static TraceUtility GetInstance(string productName)
        {
            // No caching: every call creates a separate instance with its own lazily built area.
            return new TraceUtility(productName, TraceSeverity.Verbose);
        }

        /// <summary>
        /// 返回一个TraceUtility实例
        /// </summary>
        /// <param name="productName">产品名</param>
        /// <param name="defaultLogLevel">日志等级</param>
        /// <returns></returns>
        public static TraceUtility GetInstance(string productName, TraceSeverity defaultLogLevel)
        {
            return new TraceUtility(productName, defaultLogLevel);
        }

        #region Trace log methods

        /// <summary>
        /// 写TraceLog
        /// </summary>
        /// <param name="message">日志的信息</param>
        /// <param name="Severity">日志等级</param>
        public void WriteTrace(string message, TraceSeverity Severity)
        {
            // Passing defaultCategory makes FindAndEnsureCategory return the category from
            // DefaultArea.
            WriteTrace(message, Severity, defaultCategory);
        }

        /// <summary>
        /// 写TraceLog
        /// </summary>
        /// <param name="message">日志的信息</param>
        /// <param name="Severity">日志等级</param>
        /// <param name="Cateogry">日志流别</param>
        public void WriteTrace(string message, TraceSeverity Severity, string Cateogry)
        {
            if (ShouldLog(Severity))
            {
                SPDiagnosticsCategory scateory = FindAndEnsureCategory(Cateogry);
                // The trace is written with id 0 under the resolved category and the message's own
                // severity.
                SPDiagnosticsService.Local.WriteTrace(0, scateory, Severity, message);
            }
        }

        /// <summary>
        /// 写TraceLog
        /// </summary>
        /// <param name="message">日志的信息</param>
        public void WriteTrace(string message)
        {

            // Plain messages go out at Medium, so an instance whose threshold is High or
            // Unexpected drops them.
            WriteTrace(message, TraceSeverity.Medium);
        }

        /// <summary>
        /// 写TraceLog
        /// </summary>
        /// <param name="ex">异常</param>
        public void WriteTrace(Exception ex)
        {
            // With no custom text, the report starts with the line "An exception has occurred.".
            WriteTrace(ex, null);
        }


        /// <summary>
        /// 写TraceLog
        /// </summary>
        /// <param name="ex">异常</param>
        /// <param name="additionalMessage">附加信息</param>
        public void WriteTrace(Exception ex, string additionalMessage)
        {
            // Exception reports use Unexpected, the most severe trace level, so every threshold
            // except None writes them. Request details, when present, follow the exception text.
            this.WriteTrace(BuildExceptionMessage(ex, additionalMessage) + BuildContextualInformationMessage(), TraceSeverity.Unexpected);
        }

        /// <summary>
        /// 写执行方法开始的日志
        /// </summary>
        public void LogStartOfMethod()
        {
            // GetFQName reports the method that called LogStartOfMethod, not LogStartOfMethod
            // itself.
            WriteTrace("Beginning of " + GetFQName() + " method", TraceSeverity.Verbose);
        }

        /// <summary>
        /// 写执行方法结束的日志
        /// </summary>
        public void LogEndOfMethod()
        {
            WriteTrace("End of " + GetFQName() + " method", TraceSeverity.Verbose);
        }

        #endregion

        public static TraceSeverity GetDefaultTraceSeverity(string configurationKey)
        {
            // Medium is returned whenever the farm property is missing, null, empty or not a
            // recognised level.
            TraceSeverity defaultSeverity = TraceSeverity.Medium;
            string configuredValue = string.Empty;
            SPFarm farm = SPFarm.Local;
            if (farm.Properties.Contains(configurationKey) && (farm.Properties[configurationKey] != null))
            {
                configuredValue = farm.Properties[configurationKey].ToString();
            }
            if (!string.IsNullOrEmpty(configuredValue))
            {
                // "on" and "off" are matched in any letter case and mapped to VerboseEx and None.
                // Any other text is parsed case-insensitively as a TraceSeverity name or number,
                // and a parse failure is swallowed.
                switch (configuredValue.ToLower())
                {
                    case "on":
                        return TraceSeverity.VerboseEx;

                    case "off":
                        return TraceSeverity.None;
                }
                try
                {
                    return (TraceSeverity)Enum.Parse(typeof(TraceSeverity), configuredValue, true);
                }
                catch
                {
                }
            }
            return defaultSeverity;
        }

        private SPDiagnosticsCategory FindAndEnsureCategory(string Cateogry)
        {
            // The default category comes from the cached DefaultArea. Any other name gets a new
            // category on each call, with this instance's level and Error event severity, placed
            // in a fresh area named DefaultLoggingArea.
            if (Cateogry == defaultCategory)
            {
                return DefaultArea.Categories[defaultCategory];
            }
            else
            {
                SPDiagnosticsCategory category = new SPDiagnosticsCategory(Cateogry, defaultLogLevel, EventSeverity.Error);
                SPDiagnosticsArea area = new SPDiagnosticsArea(DefaultLoggingArea, new List<SPDiagnosticsCategory>() { category });
                return category;
            }
        }

        /// <summary>
        /// With the TraceSeverity values None 0, Unexpected 10, High 20, Medium 50, Verbose 100 and
        /// VerboseEx 200, a Medium instance writes Unexpected (10 &lt;= 50) but drops Verbose (100
        /// &gt; 50). The Verbose instance from GetInstance(productName) writes every level except
        /// VerboseEx.
        /// </summary>
        private bool ShouldLog(TraceSeverity level)
        {
            // A level of None logs nothing; otherwise a message is logged
            // when its severity is at or below the configured level.
            return DefaultLogLevel == TraceSeverity.None ? false : (DefaultLogLevel >= level);
        }

        /// <summary>
        /// 获取方法名
        /// </summary>
        /// <returns></returns>
        private string GetFQName()
        {
            System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
            // Frame 0 is GetFQName and frame 1 is LogStartOfMethod or LogEndOfMethod, so frame 2
            // is the method that called the logging method.
            StackFrame frame = stackTrace.GetFrame(2);
            MethodBase method = frame.GetMethod();
            string className = method.DeclaringType.ToString();
            string methodName = method.Name.ToString();
            return className + "." + methodName;
        }

        /// <summary>
        /// Always stores the original message under OriginalMessage in the exception's Data. When
        /// errorLogException is given, its formatted details and the original message are added to
        /// the text and to Data under ErrorLogException, and it becomes the inner exception.
        /// </summary>
        private LoggingException BuildLoggingException(string originalMessage, Exception errorLogException)
        {
            string messageForError  = "One or more error occurred while writing messages into the log.";
            string errorMessageForLogger = "\r\nThe error while writing to the EventLog was:";
            string originalMessageForLogger = "\r\n Orginal logged message was: ";
            string exceptionDetails = null;
            Exception dataException = null;
            Dictionary<object, object> exceptionData = new Dictionary<object, object>();

            exceptionData["OriginalMessage"] = originalMessage;

            // This handles the scenario where the error writing to the log contains an Exception
            // which needs to be saved
            if (errorLogException != null)
            {

                exceptionDetails = BuildExceptionMessage(errorLogException, null);
                messageForError += errorMessageForLogger + exceptionDetails + originalMessageForLogger + originalMessage;
                exceptionData["ErrorLogException"] = exceptionDetails;
                dataException = errorLogException;
            }

            // The inner exception is null when no errorLogException was passed.
            LoggingException loggingException = new LoggingException(messageForError, dataException);
            foreach (object key in exceptionData.Keys)
            {
                loggingException.Data.Add(key, exceptionData[key]);
            }

            return loggingException;
        }

        /// <summary>
        /// Extracts any available contextual information from the current HttpContext
        /// </summary>
        /// <returns>An exception containing the contextual information</returns>
        private string BuildContextualInformationMessage()
        {
            // HttpContext may be null if the caller is running in a background thread
            if (HttpContext.Current == null)
                return string.Empty;


            // Record out contextual information
            StringBuilder messageBuilder = new StringBuilder();
            messageBuilder.Append("\nAdditional Information:");

            // The "o" format writes the request timestamp in round-trip ISO 8601 form.
            messageBuilder.AppendFormat("\n\tRequest TimeStamp: '{0}'", HttpContext.Current.Timestamp.ToString("o", CultureInfo.CurrentCulture));

            // The user name line is written only when both the user and the identity exist.
            if (HttpContext.Current.User != null && HttpContext.Current.User.Identity != null)
            {
                messageBuilder.AppendFormat("\n\tUserName: '{0}'", HttpContext.Current.User.Identity.Name);
            }

            // Each request detail is added on its own line, indented by one tab under the heading.
            HttpRequest request = HttpContext.Current.Request;
            if (request != null)
            {
                messageBuilder.AppendFormat("\n\tRequest URL: '{0}'", request.Url);
                messageBuilder.AppendFormat("\n\tUser Agent: '{0}'", request.UserAgent);
                messageBuilder.AppendFormat("\n\tOriginating IP address: '{0}'", request.UserHostAddress);
            }

            return messageBuilder.ToString();
        }

        /// <summary>
        /// Builds a string representation of an exception and all child exception types.
        /// </summary>
        /// <param name="exception">
        /// The exception object
        /// </param>
        /// <param name="customErrorMessage">
        /// The custom Error Message.
        /// </param>
        /// <returns>
        /// A string representation of the 
        /// </returns>
        public string BuildExceptionMessage(Exception exception, string customErrorMessage)
        {
            StringBuilder messageBuilder = new StringBuilder();

            // A custom message replaces the default first line rather than being added to it.
            if (!string.IsNullOrEmpty(customErrorMessage))
            {
                messageBuilder.AppendLine(customErrorMessage);
            }
            else
            {
                messageBuilder.AppendLine("An exception has occurred.");
            }

            // The outer exception starts at level 1, so its lines carry one tab.
            WriteExceptionDetails(messageBuilder, exception, 1);
            return messageBuilder.ToString();
        }
        #region "WriteExceptionDetails"
        private void WriteExceptionDetails(StringBuilder messageBuilder, Exception exception, int level)
        {
            Validation.ArgumentNotNull(messageBuilder, "messageBuilder");
            Validation.ArgumentNotNull(exception, "exception");

            // Data entries and the inner exception are written at the next level, one tab deeper
            // than this exception.
            int nextLevel = level + 1;

            messageBuilder.AppendFormat("{0}ExceptionType: '{1}'\r\n", Indent(level),
                                             exception.GetType().Name);

            messageBuilder.AppendFormat("{0}ExceptionMessage: '{1}'\r\n", Indent(level),
                                             EnsureIndentation(exception.Message, level));

            messageBuilder.AppendFormat("{0}StackTrace: '{1}'\r\n", Indent(level),
                                                EnsureIndentation(exception.StackTrace, level));

            messageBuilder.AppendFormat("{0}Source: '{1}'\r\n", Indent(level),
                                             EnsureIndentation(exception.Source, level));

            try
            {
                // Note: this can throw a TypeLoadException or NotSupportedException
                messageBuilder.AppendFormat("{0}TargetSite: '{1}'\r\n", Indent(level),
                                                     EnsureIndentation(exception.TargetSite, level));
            }
            catch (TypeLoadException)
            {
                // swallow exception
            }

            if (exception.Data != null && exception.Data.Count > 0)
            {
                messageBuilder.AppendLine(Indent(level) + "Additional Data:");
                // Keys of any type are written, each through its text.
                foreach (object key in exception.Data.Keys)
                {
                    // Both levels are passed: nextLevel indents the entry label, and level sets
                    // how far its value's extra lines are indented.
                    WriteAdditionalExceptionData(level, messageBuilder, exception, key, nextLevel);
                }
            }

            if (exception.InnerException != null)
            {
                messageBuilder.AppendLine(Indent(level) + "------------------------------------------------------------");
                messageBuilder.AppendLine(Indent(level) + "Inner exception:");
                messageBuilder.AppendLine(Indent(level) + "------------------------------------------------------------");
                // Recursion follows the InnerException chain, so each inner exception sits one tab
                // deeper than the one holding it.
                WriteExceptionDetails(messageBuilder, exception.InnerException, nextLevel);
            }
        }

        private void WriteAdditionalExceptionData(int level, StringBuilder messageBuilder, Exception exception, object key, int nextLevel)
        {
            object value = exception.Data[key];

            if (value != null)
            {
                Exception valueAsException = value as Exception;

                // Special case for an exception in the data
                if (valueAsException != null)
                {
                    // An exception stored as a Data value gets a full nested report at nextLevel +
                    // 1, two levels below its owner.
                    messageBuilder.AppendFormat("{0}{1} is an exception. Exception Details:\r\n", Indent(nextLevel), key);
                    WriteExceptionDetails(messageBuilder, valueAsException, nextLevel + 1);

                }
                else
                {
                    // Other values are written as quoted key and value pairs, with any line breaks
                    // in the value re-indented.
                    messageBuilder.AppendFormat("{0}'{1}' : '{2}'\r\n", Indent(nextLevel), key,
                                                     EnsureIndentation(value, level));
                }

            }
        }

        private string EnsureIndentation(object obj, int indentationLevel)
        {
            if (obj == null)
                return string.Empty;

            // Each line after the first is indented one level deeper than the label. For example,
            // "a\nb" at level 1 becomes "a\n\t\tb".
            return obj.ToString().Replace("\n", "\n" + Indent(indentationLevel + 1));

        }

        private string Indent(int indentationLevel)
        {
            StringBuilder indentation = new StringBuilder();
            // Each level adds one tab, and a level of zero or less gives an empty string.
            for (int i = 0; i < indentationLevel; i++)
            {
                indentation.Append("\t");
            }
            return indentation.ToString();
        }
        #endregion
    }
}
