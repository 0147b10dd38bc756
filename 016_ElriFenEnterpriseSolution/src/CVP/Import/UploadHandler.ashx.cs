/*
 * Accepts a posted file and keeps it only when the posted name ends in .xml and the content parses
 * as XML, saving a re-serialized copy under a fresh GUID name in Temp/CVPImport. Every outcome is
 * written as a textarea holding a one-element array literal, and the response is then ended.
 */
using System;
using System.Xml;
using System.Web;
using Resources;
using System.IO;

namespace ElriFen.EnterpriseSolution.CVP.Import
{
    public class UploadHandler : IHttpHandler
    {
        public UploadHandler()
        {
        }
        public void ProcessRequest(HttpContext context)
        {
            try
            {
                string userFileName = context.Request.Form["name"];
                // ToLower makes the extension test case-insensitive; a missing name field throws
                // here and is answered by the catch.
                if (userFileName.ToLower().EndsWith(".xml"))
                {
                    string serverFileName = string.Format("{0}.xml", Guid.NewGuid());
                    string uploadFolder = context.Server.MapPath("../../Temp/CVPImport");
                    string fullPath = string.Format(@"{0}\{1}", uploadFolder, serverFileName);

                    if (!Directory.Exists(uploadFolder))
                    {
                        Directory.CreateDirectory(uploadFolder);
                    }
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.XmlResolver = null;
                    // Loading before saving means a file that is not well-formed XML throws and is
                    // never stored.
                    xmlDocument.Load(context.Request.Files[0].InputStream);
                    xmlDocument.Save(fullPath);

                    // The user's name is JavaScript-escaped and then HTML-encoded, so a double
                    // quote becomes \" and then \&quot;, which the textarea displays as \".
                    context.Response.Write(string.Format("<textarea>[{{serverFileName:\"{0}\",uploadFileName:\"{1}\"}}]</textarea>", serverFileName, HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(userFileName))));
                }
                else
                {
                    context.Response.Write(string.Format("<textarea>[{{errorMessage:\"{0}\"}}]</textarea>", UIResource.CVP_UploadFileErrorMessage));
                }
            }
            catch (Exception)
            {
                context.Response.Write(string.Format("<textarea>[{{errorMessage:\"{0}\"}}]</textarea>", UIResource.CVP_UploadFileErrorMessage));
            }
            context.Response.End();
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
