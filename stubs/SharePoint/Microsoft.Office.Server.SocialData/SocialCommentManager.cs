// Stand-in for Microsoft.Office.Server.SocialData.SocialCommentManager, which no registry serves: notes on pages and
// items, kept in the farm file's SocialData element (see SocialTagManager.cs).
using System;
using System.Xml;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.Office.Server.SocialData
{
    public partial class SocialCommentManager
    {
        /// <summary>Adds a note by the current user on the page or item at the URL.</summary>
        public void AddComment(Uri url, string comment, bool isHighPriority, string title)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }
            if (string.IsNullOrEmpty(comment))
            {
                throw new ArgumentNullException("comment");
            }
            SocialDataStore.Element(true).Add(new XElement("Comment",
                new XAttribute("Url", url.AbsoluteUri),
                new XAttribute("Title", title ?? string.Empty),
                new XAttribute("IsHighPriority", isHighPriority),
                new XAttribute("User", SocialDataStore.CurrentUser()),
                new XAttribute("LastModified", XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc)),
                comment));
            SPFarm.Local.Save();
        }
    }
}
