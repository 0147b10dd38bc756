/*
 * Writes a list item's file to the current HTTP response as PDF content. The list and item ID are
 * fixed when the action is built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.SharePoint;
using ElriFen.ListManagement.Core.Utils;
using ElriFen.ListManagement.Core.Status;
using System.Web;

namespace ElriFen.ListManagement.BatchEdit.Action
{
	public class GetPdfStreamAction:IAction, ICommand
	{
		private SPList list;
		private int itemId;

		public GetPdfStreamAction(SPList list, int itemId)
		{
			this.list = list;
			this.itemId = itemId;
		}

		public object Execute()
		{
			Stream stream = list.GetItemById(itemId).File.OpenBinaryStream();
			BinaryReader reader = new BinaryReader(stream);

			HttpResponse rsp = HttpContext.Current.Response;
			rsp.ContentType = "application/pdf";
			// Clears buffered output first, so only the file's bytes follow.
			rsp.ClearContent();

			stream.CopyTo(rsp.OutputStream, stream.Length);

			// The file reaches the client through the response, so nothing is returned.
			return null;
		}
	}
}
