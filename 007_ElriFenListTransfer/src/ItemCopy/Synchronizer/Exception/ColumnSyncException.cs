/*
 * Declares an exception type that adds no members to System.Exception.
 */
using System;

using Microsoft.SharePoint;

namespace ElriFen.ListTransfer.ItemCopy.Synchronizer.Exceptions
{
	public class ColumnSyncException : System.Exception
	{
	}
}
