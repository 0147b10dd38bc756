/*
 * Handles AJAX requests chosen by the "action" query-string value: uploading a .p12 file into the
 * current web's root folder, or deleting one from it by name. Both paths first require a name
 * ending in .p12 and AddAndCustomizePages permission on the current web. They then do the write
 * through SecurityUtility.RunWithSystemAccountPrivileges. An upload answers with the stored P12Key
 * as JSON, and a delete answers "True" or "False". Any other action writes nothing.
 */
using System;
using System.IO;
using Microsoft.SharePoint;
using ElriFen.SharePoint.Security;
using Microsoft.SharePoint.WebControls;
using ElriFen.Calendar.Model;

namespace ElriFen.Calendar.Layouts
{
    public class AjaxHandlerPage : UnsecuredLayoutsPageBase
    {
        protected override void OnLoad(EventArgs e)
        {
            string json = string.Empty;

            switch (Request.QueryString["action"])
            {
                case "uploadP12Key":
                    {
                        var file = Request.Files[0];
                        if (file != null
                            && SPContext.Current.Web.DoesUserHavePermissions(SPBasePermissions.AddAndCustomizePages)
                            && file.FileName.EndsWith(".p12", StringComparison.OrdinalIgnoreCase))
                        {
                            // The whole upload is read into memory, with the buffer sized from the
                            // stream length.
                            var bytes = new byte[file.InputStream.Length];
                            file.InputStream.Read(bytes, 0, bytes.Length);
                            file.InputStream.Seek(0, SeekOrigin.Begin);
                            var fileName = GetFileName(file.FileName);

                            // A fresh GUID prefixes the stored name, so uploading "key.p12" twice
                            // gives two distinct files, while Title keeps the plain "key.p12".
                            var item = new P12Key
                                           {
                                               Name = string.Format("{0}{1}", Guid.NewGuid(), fileName),
                                               Title = fileName
                                           };

                            // Set only after Files.Add returns inside the delegate, so the JSON
                            // reply is written only once the file has been stored.
                            bool isSucceed = false;

                            // Unsafe updates are enabled on both the context web and the elevated
                            // web, and each is switched off again after the write.
                            SPContext.Current.Web.AllowUnsafeUpdates = true;
                            SecurityUtility.RunWithSystemAccountPrivileges(SPContext.Current.Web, delegate(SPWeb delegateWeb)
                            {
                                delegateWeb.AllowUnsafeUpdates = true;
                                delegateWeb.RootFolder.Files.Add(item.Name, bytes);
                                delegateWeb.AllowUnsafeUpdates = false;
                                isSucceed = true;
                            });
                            SPContext.Current.Web.AllowUnsafeUpdates = false;

                            if (isSucceed)
                            {
                                json = Newtonsoft.Json.JsonConvert.SerializeObject(item);

                                // Response.End stops the page after the JSON, so no page markup is
                                // appended to the reply.
                                Response.Clear();
                                Response.BufferOutput = true;
                                Response.ContentEncoding = System.Text.Encoding.UTF8;
                                Response.Write(json);
                                Response.End();
                            }
                        }
                    }
                    break;

                case "deleteP12Key":
                    {
                        // Stays "False" when a check fails and becomes "True" only after Delete
                        // returns inside the delegate.
                        json = false.ToString();
                        var fileName = Request.QueryString["name"];
                        if (!string.IsNullOrEmpty(fileName)
                            && SPContext.Current.Web.DoesUserHavePermissions(SPBasePermissions.AddAndCustomizePages)
                            && fileName.EndsWith(".p12", StringComparison.OrdinalIgnoreCase))
                        {
                            SPContext.Current.Web.AllowUnsafeUpdates = true;
                            SecurityUtility.RunWithSystemAccountPrivileges(SPContext.Current.Web, delegate(SPWeb delegateWeb)
                            {
                                delegateWeb.AllowUnsafeUpdates = true;
                                delegateWeb.RootFolder.Files.Delete(fileName);
                                delegateWeb.AllowUnsafeUpdates = false;
                                json = true.ToString();
                            });
                            SPContext.Current.Web.AllowUnsafeUpdates = false;
                        }

                        Response.Write(json);
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Keeps the text after the last backslash, so a full client path "C:\keys\a.p12" becomes
        /// "a.p12". A name with no backslash is returned unchanged.
        /// </summary>
        private string GetFileName(string filePath)
        {
            var fileName = string.Empty;

            if (filePath.LastIndexOf(@"\") != -1)
            {
                fileName = filePath.Remove(0, filePath.LastIndexOf(@"\") + 1);
            }
            else
            {
                fileName = filePath;
            }
            return fileName;
        }
    }
}
