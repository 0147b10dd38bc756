/*
 * On load, streams a download of the users of the site collection named by the SiteId query
 * string, in place of normal page output. The GetUserDetail query value picks the content. Three
 * values return the root web's SiteUsers, Users or AllUsers XML. Any other value gives a
 * tab-separated list of licence users with ID, name, login name and the Created value of their
 * user information list item. The work runs inside SecurityUtility.RunWithElevatedPrivileges for
 * the site id, and the delegate writes the file straight to the Response and ends it.
 */
using ElriFen.SharePoint.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ElriFen.SharePoint;
using ElriFen.License.Resources;
using Microsoft.SharePoint;

namespace ElriFen.License.Management
{
    public class DownLoadUserDetail : PageBase
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Without SiteId nothing is exported and the page continues normally. A SiteId that is
            // not a GUID throws here, outside ExportUser's catch.
            if (!string.IsNullOrEmpty(Request.QueryString["SiteId"]))
            {
                Guid webId = new Guid(Request.QueryString["SiteId"]);
                ExportUser(Request.QueryString["GetUserDetail"], webId);
            }
        }

        private void ExportUser(string type, Guid siteId)
        {
            try
            {
                Guid id = siteId;
                // The delegate receives the site object from RunWithElevatedPrivileges, and all
                // output is built and sent inside it.
                SecurityUtility.CodeToRunElevatedWithSite deleForWebsite = delegateSite =>
                {
                    // Defaults for the tab-separated branch; each XML branch replaces the
                    // extension and content type, and two of them also replace the name prefix.
                    string title = "SiteCollectionUsers_";
                    string fileName = ".csv";
                    string fileType = "application/vnd.ms-excel";
                    StringBuilder sb = new StringBuilder();
                    if (type == "siteusersxml")
                    {
                        sb.Append(delegateSite.RootWeb.SiteUsers.Xml);   
                        fileName = ".xml";
                        fileType = "text/xml";
                    }
                    else if (type == "usersxml")
                    {
                        sb.Append(delegateSite.RootWeb.Users.Xml);
                        fileName = ".xml";
                        fileType = "text/xml";
                        title = "WebUsers_";
                    }
                    else if (type == "allusersxml")
                    {
                        sb.Append(delegateSite.RootWeb.AllUsers.Xml);
                        fileName = ".xml";
                        fileType = "text/xml";
                        title = "AllUsers_";
                    }
                    else
                    {
                        // Every field is quoted and fields are separated by tabs; header labels
                        // come from DownLoadUserDetailRes.
                        string strHeader = string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\""
                                                         , DownLoadUserDetailRes.FileHeader_ID
                                                         , DownLoadUserDetailRes.FileHeader_Name
                                                         , DownLoadUserDetailRes.FileHeader_LoginName
                                                         , DownLoadUserDetailRes.FileHeader_AddTime);
                        sb.AppendLine(strHeader);
                        IList<SPUser> usersCollection = LicenseUtilityEx.GetLicenseUsers(delegateSite);
                        SPList list = delegateSite.RootWeb.SiteUserInfoList;
                        string addTime = string.Empty;
                        foreach (SPUser user in usersCollection)
                        {
                            addTime = string.Empty;
                            // Created is read from the site's user information list by user ID. If
                            // the lookup fails, the time stays empty and the row is still written.
                            try
                            {
                                addTime = list.GetItemById(user.ID)[SPBuiltInFieldId.Created].ToString();
                            }
                            catch
                            {
                                
                            }
                            // A login name containing '|' keeps only the segment after the first
                            // '|'; for example, "p|q" becomes "q".
                            string loginName = user.LoginName.IndexOf('|') >-1? user.LoginName.Split('|')[1]:user.LoginName;
                            // Quotes inside the name and login are escaped with a backslash so the
                            // surrounding quoting holds; ID and added time are written as they
                            // are.
                            string strRow = string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"", user.ID, user.Name.Replace("\"", "\\\"")
                                                                                                    , loginName.Replace("\"", "\\\"")
                                                                                                    , addTime);
                            sb.AppendLine(strRow);
                        }
                    }
                    
                    Response.Clear();
                    Response.ClearHeaders();
                    Response.Buffer = true;
                    Response.ContentType = fileType;
                    Response.Charset = "utf-8";
                    Response.HeaderEncoding = System.Text.Encoding.UTF8;
                    this.EnableViewState = false;
                    // The file name joins the prefix, the current local time in yyyyMMddhhmmss
                    // form and the extension.
                    string FileName = title + DateTime.Now.ToString("yyyyMMddhhmmss") + fileName;
                    Response.AppendHeader("Content-disposition", string.Format("attachment;filename={0}",FileName));
                    //signed with file encoding
                    Response.BinaryWrite(new byte[] { 255, 254 });
                    
                    // The text is encoded with Encoding.Unicode, matching the two leading bytes
                    // written just before it.
                    byte[] nameBytes = System.Text.Encoding.Unicode.GetBytes(sb.ToString());
                    
                    Response.BinaryWrite(nameBytes);
                    // Ends the response so that no page markup follows the file body.
                    Response.End();

                };
                SecurityUtility.RunWithElevatedPrivileges(id, deleForWebsite);
            }
            catch
            {
                
            }
        }

    }
}
