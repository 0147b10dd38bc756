/*
 * Stores an uploaded permission-set file as UploadPermissionSetsData/<GUID>.spb next to the
 * handler. It then reports the stored and original names, or an error, as a textarea-wrapped array
 * literal.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.SessionState;

namespace ElriFen.EnterpriseSolution.ExportImportModule
{
    public class UploadHandler : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            try
            {
                // The test is a case-sensitive search for .spb anywhere in the name, so "set.spb"
                // and "set.spb.bak" pass while "SET.SPB" does not; a missing name field throws and
                // lands in the catch.
                if (context.Request.Form["name"].IndexOf(".spb") != -1)
                {
                    string serverFileName = string.Format("{0}.spb", Guid.NewGuid());
                    string uploadFolder = context.Server.MapPath("./UploadPermissionSetsData");
                    string fullPath = string.Format(@"{0}\{1}", uploadFolder, serverFileName);

                    if (!Directory.Exists(uploadFolder))
                    {
                        Directory.CreateDirectory(uploadFolder);
                    }

                    // The upload is read as text and written back as ASCII, so any character
                    // outside ASCII is stored as '?'.
                    using (StreamReader reader = new StreamReader(context.Request.Files[0].InputStream))
                    {
                        // The GUID name gives a fresh path, so OpenOrCreate creates a new file
                        // instead of writing over another upload.
                        using (FileStream stream = File.Open(fullPath, FileMode.OpenOrCreate))
                        {
                            string content = reader.ReadToEnd();
                            stream.Write(Encoding.ASCII.GetBytes(content), 0, Encoding.ASCII.GetBytes(content).Length);
                            stream.Close();
                        }
                    }
                    context.Response.Write(string.Format("<textarea>[{{serverFileName:\"{0}\",uploadFileName:\"{1}\"}}]</textarea>", serverFileName, HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(context.Request.Form["name"]))));
                }
                else
                {
                    context.Response.Write(string.Format("<textarea>[{{errorMessage:\"Please input .spb extensions file!\"}}]</textarea>"));
                }
            }
            catch (Exception)
            {
                context.Response.Write(string.Format("<textarea>[{{errorMessage:\"Upload failed!\"}}]</textarea>"));
            }
            // Ending here stops anything further from being appended to the reply.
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
