/*
 * Chooses from the SOAPAction header whether to capture a response. At request start it installs a
 * FieldTypeConverter as the response filter, and at request end it replaces a successful
 * response's body with the converter's rewritten text. OnBeginRequest must run before OnEndRequest
 * on the same instance, since the filter is kept in a field between them.
 */
using System;
using System.Web;

using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System.Xml.XPath;
using Microsoft.SharePoint.WebPartPages;
using System.Security.Cryptography;

namespace ElriFen.ColumnPlus
{
  internal class ColumnPlusHandler : IHttpModuleHandler
  {
    FieldTypeConverter stream;

    string spWebUrl;

    public ColumnPlusHandler(string spWebUrl)
    {
      this.spWebUrl = spWebUrl;
    }

    public void OnBeginRequest(HttpApplication context, EventArgs e)
    {
      this.stream = GetFilter(context);

      if (this.stream != null)
        context.Response.Filter = this.stream;
    }

    public void OnEndRequest(HttpApplication context, EventArgs e)
    {
      // Only status 200 responses are rewritten; a null or empty result from Resolve leaves the
      // output already written untouched.
      if (this.stream != null && context.Response.StatusCode == 200)
      {
        string rewrittenText = this.stream.Resolve(context);
        if (!string.IsNullOrEmpty(rewrittenText))
        {
          context.Response.ClearContent();
          context.Response.Write(rewrittenText);
        }
      }
    }

    private FieldTypeConverter GetFilter(HttpApplication context)
    {
      string userAgent = context.Request.Headers["User-Agent"];
      string soapAction = context.Request.Headers["SOAPAction"];

      switch (soapAction)
      {
        case "http://schemas.microsoft.com/sharepoint/soap/GetListItems":
        case "http://schemas.microsoft.com/sharepoint/soap/GetList":
        case "http://schemas.microsoft.com/sharepoint/soap/GetListAndView":
        case "http://schemas.microsoft.com/sharepoint/soap/GetListContentType":
        case "http://schemas.microsoft.com/sharepoint/soap/GetListItemChangesSinceToken":
          // The converter wraps the current filter, so output still reaches it while a copy is
          // kept for Resolve.
          return new FieldTypeConverter(context.Response.Filter);

      }

      return null;
    }
  }
}
