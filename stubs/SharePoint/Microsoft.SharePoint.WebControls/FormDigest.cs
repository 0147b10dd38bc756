// Stand-in for Microsoft.SharePoint.WebControls.FormDigest, which no registry serves:
// writes the request digest (a hash of the web, the user and the time) in the hidden field __REQUESTDIGEST.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class FormDigest : Control
    {
        public const string FieldName = "__REQUESTDIGEST";

        /// <summary>
        /// SharePoint's FormDigest writes a digest that the server issues and later validates. This
        /// stub hashes the web ID, user name and current time itself.
        /// </summary>
        private static string GetDigest()
        {
            HttpContext context = HttpContext.Current;
            string user = context != null && context.User != null && context.User.Identity != null ? context.User.Identity.Name : string.Empty;
            SPContext spContext = context == null ? null : SPContext.Current;
            string web = spContext != null && spContext.Web != null ? spContext.Web.ID.ToString() : string.Empty;
            string time = DateTime.UtcNow.ToString("R");
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(web + "|" + user + "|" + time));
                return "0x" + BitConverter.ToString(hash).Replace("-", string.Empty) + "," + time;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<input type=\"hidden\" name=\"" + FieldName + "\" id=\"" + FieldName + "\" value=\"");
            writer.Write(HttpUtility.HtmlAttributeEncode(GetDigest()));
            writer.Write("\" />");
        }
    }
}
