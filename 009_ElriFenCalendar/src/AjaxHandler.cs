/*
 * Serves an AJAX request that checks a pair of numeric range bounds and answers with JSON.
 * ProcessRequest reads the rule from the ct query value. For "number" it passes ty, p1 and p2 to
 * NumberVal. NumberVal parses each bound with the culture and number style from CalendarUtility
 * and fills an AjaxResult with per-bound flags, error messages and the accepted input strings.
 * That result is serialized and written with a JSON content type.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using System.Globalization;

namespace ElriFen.Calendar
{
    public class AjaxHandler : IHttpHandler, IRequestResources
    {

        public void ProcessRequest(HttpContext context)
        {
            string resultStr;
            string ctRule = context.Request.QueryString["ct"];
            // Stays empty unless a case fills it, so a ct of "date", a missing ct or any other
            // value yields an empty response body.
            string result = string.Empty;
            switch (ctRule)
            {
                case "number":
                    string startVal = context.Request.QueryString["p1"];
                    string endVal = context.Request.QueryString["p2"];
                    string type = context.Request.QueryString["ty"];
                    resultStr = JsonSerializer<AjaxResult>.Serialize(NumberVal(type, startVal, endVal));
                    result = resultStr;
                    break;
                case "date":
                    break;
            }
            context.Response.ContentType = "application/json";
            context.Response.Write(result);

        }

        /// <summary>
        /// Each bound is parsed on its own, then the end is compared with the begin. Example: p1
        /// "10" and p2 "5" both parse, so Vals becomes ["10"] and VerifiedVal1 true. The check 10
        /// &lt;= 5 then fails, so VerifiedVal1 turns false with the "Larger" message, VerifiedVal2
        /// stays false and "10" remains in Vals.
        /// </summary>
        private AjaxResult NumberVal(string numType, string beginNum, string endNum)
        {
            AjaxResult retResult = new AjaxResult();
            retResult.VerifiedVal1 = false;
            retResult.VerifiedVal2 = false;
            retResult.Vals = new List<string>();

            // Zero stays in beginD when the begin value is empty or fails to parse, so the end
            // value is then compared with 0.
            double beginD = 0.0;
            double endD = 0.0;
            CultureInfo cultureInfo = CalendarUtility.GetCultureInfo();
            if (!String.IsNullOrEmpty(beginNum))
            {
                if (Double.TryParse(beginNum, CalendarUtility.GetNumStyleByType(numType), cultureInfo, out beginD))
                {
                    // Vals keeps the input strings, begin first. When only one bound is valid it
                    // holds one entry, so its index alone does not tell which bound it came from.
                    retResult.Vals.Add(beginNum);
                    retResult.VerifiedVal1 = true;
                }
                else
                {
                    retResult.ErrMsgVal1 = CalendarUtility.GetTypeErrorMsg(numType);
                    retResult.VerifiedVal1 = false;
                }
            }
            if (!String.IsNullOrEmpty(endNum))
            {
                if (Double.TryParse(endNum, CalendarUtility.GetNumStyleByType(numType), cultureInfo, out endD))
                {
                    if (beginD <= endD)
                    {
                        retResult.Vals.Add(endNum);
                        retResult.VerifiedVal2 = true;
                    }
                    else
                    {
                        if (retResult.VerifiedVal1)
                        {
                            retResult.ErrMsgVal1 = ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_Larger");
                            retResult.VerifiedVal1 = false;
                        }
                    }
                }
                else
                {
                    retResult.ErrMsgVal2 = CalendarUtility.GetTypeErrorMsg(numType);
                    retResult.VerifiedVal2 = false;
                }
            }
            return retResult;
        }

        public RequestResources RequestResources
        {
            get { return RequestResources.ScriptManager; }
        }

        public Guid RequestViewGuid
        {
            get { return Guid.Empty; }
        }

        public bool IsReusable
        {
            // False makes ASP.NET create a new handler instance for each request instead of
            // pooling this one.
            get { return false; }
        }
    }

    public class AjaxResult
    {
        public bool VerifiedVal1;
        public bool VerifiedVal2;
        public string ErrMsgVal1;
        public string ErrMsgVal2;
        public List<string> Vals;
    }
}
