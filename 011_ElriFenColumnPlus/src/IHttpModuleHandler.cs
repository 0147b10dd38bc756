/*
 * Per-request hooks the module calls at BeginRequest and, once registered, at EndRequest.
 */
using System;
using System.Web;

namespace ElriFen.ColumnPlus
{
  internal interface IHttpModuleHandler
  {
    void OnBeginRequest(HttpApplication context, EventArgs e);

    void OnEndRequest(HttpApplication context, EventArgs e);
  }
}
