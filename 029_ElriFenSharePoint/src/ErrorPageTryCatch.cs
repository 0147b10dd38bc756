/*
 * Runs a delegate through Common.TryCatch with a handler that writes any caught exception in
 * detailed style and passes that text to SharePoint's error page, swallowing failures of that
 * handoff.
 */
using System;
using System.Web.UI;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.SharePoint
{
	public static class ErrorPageTryCatch
	{
		private static readonly Common.TryCatch.CatchCode ErrorPageCatchCode = delegate(Exception ex)
		{
			// 防止再次發生 Exception
			try
			{
				TransferToErrorPage(ex);
			}
			catch
			{
			}
		};

		public static void Run(Common.TryCatch.CodeToRun codeToRun)
		{
		    Common.TryCatch.Run(codeToRun, ErrorPageCatchCode);
		}

		private static void TransferToErrorPage(Exception error)
		{
			var errorWriter = new Common.ErrorWriter(Common.ErrorStyle.Detail);
			errorWriter.Write(error);

#pragma warning disable 618
			// Warning 618 flags use of an obsolete member; it is turned off so this call builds
			// without it.
			SPUtility.TransferToErrorPage(errorWriter.ToString());
		}
	}
}
