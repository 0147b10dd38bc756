using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Web;
using Microsoft.SharePoint.Administration;

namespace ElriFen.SharePoint.Logging
{
	/// <summary>
	/// One-stop shop for all tracing functionality.
	/// </summary>
	public class TraceUtility
	{
		#region Const & member fields

		/// <summary>
		/// ElriFen logging area.
		/// </summary>
		public const string DefaultLoggingArea = "ElriFen";

		/// <summary>
		/// The default category.
		/// </summary>
		private string defaultCategory = "General";

		/// <summary>
		/// The default Log Level.
		/// </summary>
		private TraceProvider.TraceSeverity defaultLogLevel;

		#endregion Const & member fields

		#region Properties

		/// <summary>
		/// Gets or sets the default category.
		/// </summary>
		/// <value>The default category.</value>
		public string ProductName
		{
			// Despite its name, this property holds the category that messages are written under
			// when no category is passed.
			get { return this.defaultCategory; }
			set { this.defaultCategory = value; }
		}

		/// <summary>
		/// Gets or sets the default log level.
		/// </summary>
		/// <value>The default log level.</value>
		public TraceProvider.TraceSeverity DefaultLogLevel
		{
			get
			{
				return this.defaultLogLevel;
			}

			set
			{
				this.defaultLogLevel = value;
			}
		}

		#endregion Properties

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="TraceUtility"/> class.
		/// </summary>
		internal TraceUtility()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TraceUtility"/> class.
		/// </summary>
		/// <param name="productName">Name of the product.</param>
		/// <param name="defaultLogLevel">The default log level.</param>
		internal TraceUtility(string productName, TraceProvider.TraceSeverity defaultLogLevel)
		{
			// The constructors are internal, so callers obtain instances through GetInstance.
			this.defaultCategory = productName;

			this.defaultLogLevel = defaultLogLevel;
		}

		#endregion Constructors

		#region GetInstance

		/// <summary>
		/// Create a new TraceUtility instance.
		/// </summary>
		/// <param name="productName">Prouduct name.</param>
		/// <returns>TraceUtility object.</returns>
		public static TraceUtility GetInstance(string productName)
		{
			// Without an explicit level, the instance uses Verbose.
			return new TraceUtility(productName, TraceProvider.TraceSeverity.Verbose);
		}

		/// <summary>
		/// Create a new TraceUtility instance.
		/// </summary>
		/// <param name="productName">Prouduct name.</param>
		/// <param name="defaultLogLevel">The default log level.</param>
		/// <returns>TraceUtility object.</returns>
		public static TraceUtility GetInstance(string productName, TraceProvider.TraceSeverity defaultLogLevel)
		{
			return new TraceUtility(productName, defaultLogLevel);
		}

		#endregion GetInstance

		#region Tracing

		/// <summary>
		/// Log a message with default category.
		/// </summary>
		/// <param name="message">The message to be logged.</param>
		public void WriteTrace(string message)
		{
			// Messages without a severity are written as Verbose.
			this.WriteTrace(message, TraceProvider.TraceSeverity.Verbose);
		}

		/// <summary>
		/// Logs the message.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="Severity">The severity.</param>
		public void WriteTrace(string message, TraceProvider.TraceSeverity Severity)
		{
			this.WriteTrace(message, Severity, this.defaultCategory);
		}

		/// <summary>
		/// Logs the message.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="Severity">The severity.</param>
		/// <param name="Cateogry">The cateogry.</param>
		public void WriteTrace(string message, TraceProvider.TraceSeverity Severity, string Cateogry)
		{
			// Filtering happens before anything is built or registered, so a suppressed message
			// costs only the comparison.
			if (this.ShouldLog(Severity))
			{
				// The provider is registered and unregistered around every single write, so each
				// message pays the full registration cost. Keep the three calls together and in
				// this order.
				TraceProvider.RegisterTraceProvider();
				// Each message gets a fresh GUID, so entries share no correlation id. The text is
				// prefixed with the caller name in braces, e.g. "{Namespace.Class.Method} : "
				// followed by a newline.
				TraceProvider.WriteTrace(
					0, Severity, Guid.NewGuid(), Process.GetCurrentProcess().ProcessName,
					DefaultLoggingArea, Cateogry, "{" + this.GetFQName() + "} : \n" + message);
				TraceProvider.UnregisterTraceProvider();
			}
		}

		/// <summary>
		/// Log an exception without additional message.
		/// </summary>
		/// <param name="ex">The exception to be logged.</param>
		public void WriteTrace(Exception ex)
		{
			this.WriteTrace(ex, null);
		}

		/// <summary>
		/// Log an exception with additional message.
		/// </summary>
		/// <param name="ex">The exception to be logged.</param>
		/// <param name="additionalMessage">The additional message.</param>
		public void WriteTrace(Exception ex, string additionalMessage)
		{
			// Exceptions are always written at Exception severity, followed by request details
			// when an HTTP request is present.
			this.WriteTrace(this.BuildExceptionMessage(ex, additionalMessage) + this.BuildContextualInformationMessage(), TraceProvider.TraceSeverity.Exception);
		}
		#endregion Tracing

		#region Helpers

		/// <summary>
		/// Determines whether the specified log level should be logged or not.
		/// </summary>
		/// <param name="level">The log level.</param>
		/// <returns>
		/// 	<c>true</c> if the specified level should log; otherwise, <c>false</c>.
		/// </returns>
		private bool ShouldLog(TraceProvider.TraceSeverity level)
		{
			// None means no filtering: every severity is written.
			if (this.DefaultLogLevel == TraceProvider.TraceSeverity.None)
			{
				return true;
			}
			else
			{
				// Otherwise a message is written only when the numeric value of the default level
				// is at least that of the message level, so reordering the enumeration changes
				// what gets logged.
				if (this.DefaultLogLevel >= level)
					return true;
				else
					return false;
			}
		}

		/// <summary>
		/// Gets the name of the this instance's fully qualified class.
		/// </summary>
		/// <remarks>
		/// For instance: ElriFen.SharePoint.Logging.TraceUtility.GetFQName;
		/// </remarks>
		/// <returns>Fully qualified name of the class.</returns>
		private string GetFQName()
		{
			// Frame 0 is this method; frames declared in this class are skipped, so the first
			// method outside the logger is named. Called from LogStartOfMethod, it names the
			// method that called LogStartOfMethod.
			StackTrace strackTrace = new StackTrace();
			int frameIndex = 1;
			while (frameIndex < strackTrace.FrameCount - 1 && strackTrace.GetFrame(frameIndex).GetMethod().DeclaringType == typeof(TraceUtility))
			{
				frameIndex++;
			}

			StackFrame stackFrame = strackTrace.GetFrame(frameIndex);
			System.Reflection.MethodBase method = stackFrame.GetMethod();
			string className = method.DeclaringType.ToString();
			string methodName = method.Name;
			return className + "." + methodName;
		}
		#endregion

		/// <summary>
		/// Logs the start of method.
		/// </summary>
		public void LogStartOfMethod()
		{
			this.WriteTrace("Beginning of " + this.GetFQName() + " method", TraceProvider.TraceSeverity.Verbose);
		}

		/// <summary>
		/// Logs the end of method.
		/// </summary>
		public void LogEndOfMethod()
		{
			this.WriteTrace("End of " + this.GetFQName() + " method", TraceProvider.TraceSeverity.Verbose);
		}

		/// <summary>
		/// Builds and throws the logging exception.
		/// </summary>
		/// <param name="originalMessage">The original message.</param>
		/// <param name="errorLogException">The error log exception.</param>
		/// <returns>LoggingException</returns>
		private LoggingException BuildLoggingException(string originalMessage, Exception errorLogException)
		{
			string exceptionMessage = "One or more error occurred while writing messages into the log.";
			string errorLogExceptionText = "\r\nThe error while writing to the EventLog was:";
			string errorLogOriginalText = "\r\n Orginal logged message was: ";
			Exception inner = null;
			Dictionary<object, object> exceptionData = new Dictionary<object, object>();
			exceptionData["OriginalMessage"] = originalMessage;
			if (errorLogException != null)
			{
				string loggingErrorMessage = this.BuildExceptionMessage(errorLogException, null);
				exceptionMessage = exceptionMessage + errorLogExceptionText + loggingErrorMessage + errorLogOriginalText + originalMessage;
				exceptionData["ErrorLogException"] = loggingErrorMessage;
				inner = errorLogException;
			}

			LoggingException loggingException = new LoggingException(exceptionMessage, inner);
			foreach (object key in exceptionData.Keys)
			{
				loggingException.Data.Add(key, exceptionData[key]);
			}

			return loggingException;
		}

		/// <summary>
		/// Builds the contextual information message.
		/// </summary>
		/// <returns>The contextual information message.</returns>
		private string BuildContextualInformationMessage()
		{
			// Outside a web request, such as in a timer job or a console process, no context lines
			// are added.
			if (HttpContext.Current == null)
			{
				return (string.Empty);
			}
			else
			{
				StringBuilder contextualInformationMessage = new StringBuilder();

				contextualInformationMessage.Append("\nAdditional Information:");

				// The "o" round-trip format keeps full sub-second precision.
				contextualInformationMessage.AppendFormat("\n\tRequest TimeStamp: '{0}'", HttpContext.Current.Timestamp.ToString("o", CultureInfo.CurrentCulture));
				if (HttpContext.Current.User != null && HttpContext.Current.User.Identity != null)
				{
					contextualInformationMessage.AppendFormat("\n\tUserName: '{0}'", HttpContext.Current.User.Identity.Name);
				}

				HttpRequest request = HttpContext.Current.Request;
				if (request != null)
				{
					contextualInformationMessage.AppendFormat("\n\tRequest URL: '{0}'", request.Url);
					contextualInformationMessage.AppendFormat("\n\tUser Agent: '{0}'", request.UserAgent);
					contextualInformationMessage.AppendFormat("\n\tOriginating IP address: '{0}'", request.UserHostAddress);
				}

				return (contextualInformationMessage.ToString());
			}
		}


		/// <summary>
		/// Builds the exception message.
		/// </summary>
		/// <param name="exception">The exception.</param>
		/// <param name="customErrorMessage">The custom error message.</param>
		/// <returns>Exception message.</returns>
		public string BuildExceptionMessage(Exception exception, string customErrorMessage)
		{
			StringBuilder messageBuilder = new StringBuilder();

			//Append custom error message to the beginning of the exception message
			if (!string.IsNullOrEmpty(customErrorMessage))
			{
				// The output always starts with one heading line, either the custom message or a
				// generic one.
				messageBuilder.AppendLine(customErrorMessage);
			}
			else
			{
				//Add a generic error message to the beginning of the exception message
				messageBuilder.AppendLine("An exception has occurred.");

			}

			//Add details about the exception - start with the indent level set at one
			this.WriteExceptionDetails(messageBuilder, exception, 1);

			//Return the built up string
			return messageBuilder.ToString();
		}

		/// <summary>
		/// Writes the exception details.
		/// </summary>
		/// <param name="messageBuilder">The message builder.</param>
		/// <param name="exception">The exception.</param>
		/// <param name="level">The level.</param>
		private void WriteExceptionDetails(StringBuilder messageBuilder, Exception exception, int level)
		{
			Validation.ArgumentNotNull(messageBuilder, "messageBuilder");
			Validation.ArgumentNotNull(exception, "exception");

			int nextLevel = level + 1;

			// Each line starts with one tab per nesting level. Multi-line values are re-indented
			// one level deeper so that they stay under their label.
			messageBuilder.AppendFormat("{0}ExceptionType: '{1}'\r\n", this.Indent(level), exception.GetType().Name);
			messageBuilder.AppendFormat("{0}ExceptionMessage: '{1}'\r\n", this.Indent(level), this.EnsureIndentation(exception.Message, level));
			messageBuilder.AppendFormat("{0}StackTrace: '{1}'\r\n", this.Indent(level), this.EnsureIndentation(exception.StackTrace, level));
			messageBuilder.AppendFormat("{0}Source: '{1}'\r\n", this.Indent(level), this.EnsureIndentation(exception.Source, level));
			// Reading TargetSite can throw TypeLoadException when the method's type cannot be
			// loaded. The exception is swallowed so that the remaining details are still written.
			try
			{
				messageBuilder.AppendFormat("{0}TargetSite: '{1}'\r\n", this.Indent(level), this.EnsureIndentation(exception.TargetSite, level));
			}
			catch (TypeLoadException)
			{
			}

			if (exception.Data != null && exception.Data.Count > 0)
			{
				messageBuilder.AppendLine(this.Indent(level) + "Additional Data:");

				// Keys of any type are written, each through its text.
				foreach (object key in exception.Data.Keys)
				{
					this.WriteAdditionalExceptionData(level, messageBuilder, exception, key, nextLevel);
				}
			}

			if (exception.InnerException != null)
			{
				messageBuilder.AppendLine(this.Indent(level) + "------------------------------------------------------------");
				messageBuilder.AppendLine(this.Indent(level) + "Inner exception:");
				messageBuilder.AppendLine(this.Indent(level) + "------------------------------------------------------------");

				// Inner exceptions are written recursively, one indentation level deeper for each
				// level of nesting.
				this.WriteExceptionDetails(messageBuilder, exception.InnerException, nextLevel);
			}
		}

		/// <summary>
		/// Writes the additional exception data.
		/// </summary>
		/// <param name="level">The level.</param>
		/// <param name="messageBuilder">The message builder.</param>
		/// <param name="exception">The exception.</param>
		/// <param name="key">The key.</param>
		/// <param name="nextLevel">The next level.</param>
		private void WriteAdditionalExceptionData(int level, StringBuilder messageBuilder, Exception exception, object key, int nextLevel)
		{
			Object data = exception.Data[key];

			if (data != null)
			{
				// An exception stored in Data is expanded in full, two levels deeper than the
				// exception that owns it.
				Exception dataException = data as Exception;
				if (dataException != null)
				{
					messageBuilder.AppendFormat("{0}{1} is an exception. Exception Details:\r\n", this.Indent(nextLevel), key);
					this.WriteExceptionDetails(messageBuilder, dataException, nextLevel + 1);
				}
				else
				{
					messageBuilder.AppendFormat("{0}'{1}' : '{2}'\r\n", this.Indent(nextLevel), key, this.EnsureIndentation(data, level));
				}
			}
		}

		/// <summary>
		/// Ensures the indentation.
		/// </summary>
		/// <param name="obj">The obj.</param>
		/// <param name="indentationLevel">Indentation level.</param>
		/// <returns>String that contains the indentation.</returns>
		/// <remarks>
		/// .ToString() is used because objects such as HttpContext.Current.Request return string.Empty when the
		/// runtime determines that ToString() should be called even when it calls .ToString() explicity in code.
		/// </remarks>
		private string EnsureIndentation(object obj, int indentationLevel)
		{
			// Null becomes an empty string, so a missing value such as StackTrace prints as ''.
			if (obj == null)
			{
				return (string.Empty);
			}
			else
			{
				// Example: at level 1, "a\nb" becomes "a\n\t\tb", so continuation lines sit one
				// tab deeper than the label.
				return (obj.ToString().Replace("\n", "\n" + this.Indent(indentationLevel + 1)));
			}
		}

		/// <summary>
		/// Return a string with Indentation.
		/// <example>
		/// If `100` is passed, the function will return a string with 100 tabs. 
		/// </example>
		/// </summary>
		/// <param name="indentationLevel">Indentation level.</param>
		/// <returns>String that contains the indentation.</returns>
		private string Indent(int indentationLevel)
		{
			StringBuilder indent = new StringBuilder();
			// Indent(3) returns three tab characters. Zero or a negative level returns an empty
			// string.
			for (int i = 0; i < indentationLevel; i++)
			{
				indent.Append("\t");
			}

			return (indent.ToString());
		}
	}

	#region Exceptions

	/// <summary>
	/// Logging Exception
	/// </summary>
	[Serializable]
	public class LoggingException : Exception
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="LoggingException"/> class.
		/// </summary>
		public LoggingException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LoggingException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		public LoggingException(string message) : base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LoggingException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="inner">The inner.</param>
		public LoggingException(string message, Exception inner) : base(message, inner)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LoggingException"/> class.
		/// </summary>
		/// <param name="info">The info.</param>
		/// <param name="context">The context.</param>
		protected LoggingException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}
		#endregion
	}
	#endregion
}
