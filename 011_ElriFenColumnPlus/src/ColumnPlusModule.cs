/*
 * Hooks request start and end so that selected list web service calls get a ColumnPlusHandler that
 * can rewrite the response. A per-request GUID key in HttpContext.Items links the two events to a
 * handler kept in a static dictionary, which is shared across the application and guarded by one
 * lock. BeginRequest filters the request, starts the handler and registers it. EndRequest looks
 * the handler up, runs it and removes it whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Microsoft.SharePoint;

namespace ElriFen.ColumnPlus
{
  internal class ColumnPlusModule : IHttpModule
  {
    /// <summary>
    /// Name of the request item that carries the handler key from BeginRequest to EndRequest (kept in
    /// HttpContext.Items: request headers can only be changed under IIS's integrated pipeline).
    /// </summary>
    static readonly string handlerMark = "disDA";

    /// <summary>
    /// Shared by every request in the application and guarded by handlerLock; an entry lives from
    /// BeginRequest until its EndRequest removes it.
    /// </summary>
    static Dictionary<Guid, IHttpModuleHandler> handlerCollection = new Dictionary<Guid, IHttpModuleHandler>();

    static readonly object handlerLock = new object();

    /// <summary>
    /// Because the dictionary is static, clearing it drops handlers registered by every module
    /// instance in the application.
    /// </summary>
    public void Dispose()
    {
      lock (handlerLock)
        handlerCollection.Clear();
    }

    public void Init(HttpApplication context)
    {
      context.BeginRequest += new EventHandler(context_BeginRequest);
      context.EndRequest += new EventHandler(context_EndRequest);
    }

    void context_EndRequest(object sender, EventArgs e)
    {
      HttpApplication context = sender as HttpApplication;
      string handlerKey = context.Context.Items[handlerMark] as string;
      // The key is removed before the lookup, so the item does not linger even when no handler is
      // found.
      context.Context.Items.Remove(handlerMark);

      if (!string.IsNullOrEmpty(handlerKey))
      {
        // Parsing throws FormatException for a non-GUID string; in this module the item is only
        // ever set from id.ToString().
        Guid id = new Guid(handlerKey);
        IHttpModuleHandler handler;
        bool found;
        lock (handlerLock)
          found = handlerCollection.TryGetValue(id, out handler);
        if (found)
        {
          // Exceptions from the handler are swallowed so the request still completes, and the
          // finally block removes the entry either way so the shared dictionary does not keep it.
          try
          {
            handler.OnEndRequest(context, e);
          }
          catch (Exception)
          {
          }
          finally
          {
            lock (handlerLock)
              handlerCollection.Remove(id);
          }
        }
      }
    }

    void context_BeginRequest(object sender, EventArgs e)
    {
      HttpApplication context = sender as HttpApplication;

      if (CheckNeedHandle(context))
      {
        string handlerKey = context.Context.Items[handlerMark] as string;

        // A key that is already present means a handler is registered for this request, so a
        // second one is not created.
        if (!string.IsNullOrEmpty(handlerKey))
          return;

        Uri currentUri = context.Request.Url;
        // Built from scheme, host and raw path plus query, so any explicit port number is not part
        // of the resulting URL.
        IHttpModuleHandler handler = new ColumnPlusHandler(string.Format("{0}://{1}{2}", currentUri.Scheme, currentUri.Host, context.Request.RawUrl));
        try
        {
          // The handler runs before anything is registered, so if OnBeginRequest throws, no key is
          // stored and EndRequest does nothing for this request.
          handler.OnBeginRequest(context, e);
          Guid id = Guid.NewGuid();
          // The key is put into Items before the dictionary entry is added; Items belongs to this
          // request alone, so it needs no lock.
          context.Context.Items[handlerMark] = id.ToString();
          lock (handlerLock)
            handlerCollection.Add(id, handler);
        }
        catch (Exception)
        {
        }
      }
    }

    static bool CheckNeedHandle(HttpApplication context)
    {
      // Returns true only if the request has an X-Office-Version header or a User-Agent with the
      // checked prefix, its path ends with /_vti_bin/Lists.asmx in any letter case, SOAPAction is
      // non-empty, and one of the branches below matches that action and client.
      bool needHandle = false;
      string path = context.Request.Url.AbsolutePath;
      string presence = context.Request.Headers["X-Office-Version"];
      string userAgent = context.Request.Headers["User-Agent"];

      if (!string.IsNullOrEmpty(presence)
        || (!string.IsNullOrEmpty(userAgent) && userAgent.StartsWith("Microsoft Office")))
      {
        string soapAction = context.Request.Headers["SOAPAction"];
        if (path.EndsWith("/_vti_bin/Lists.asmx", StringComparison.InvariantCultureIgnoreCase)
          && !string.IsNullOrEmpty(soapAction))
        {
          // 如果是Getlistitemchanges且客户端为Access2007
          if ("http://schemas.microsoft.com/sharepoint/soap/GetListItemChangesSinceToken".Equals(soapAction))
          {
            // Only an agent that IsUserAgentAccess2007 accepts qualifies for change-token
            // requests; any other client leaves needHandle false.
            if (ColumnPlusUtility.IsUserAgentAccess2007(userAgent))
            {
              needHandle = true;
            }
          }
          //如果是Excel的话，无论Excel2003/2007/2010且getlistitem全部处理
          else if ("http://schemas.microsoft.com/sharepoint/soap/GetListItems".Equals(soapAction)
            && ColumnPlusUtility.IsUserAgentExcel(userAgent))
          {
            needHandle = true;
          }
          //无论客户端，处理getlist/getlistandview/getlistcontenttype
          else if ("http://schemas.microsoft.com/sharepoint/soap/GetListAndView".Equals(soapAction)
            || "http://schemas.microsoft.com/sharepoint/soap/GetListContentType".Equals(soapAction)
            || "http://schemas.microsoft.com/sharepoint/soap/GetList".Equals(soapAction))
          {
            needHandle = true;
          }
        }
      }
      return needHandle;
    }
  }
}
