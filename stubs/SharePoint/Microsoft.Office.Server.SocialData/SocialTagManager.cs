// Stand-in for Microsoft.Office.Server.SocialData (social tags and notes), which no registry serves.
//
// Tags and notes are kept in the farm file, in a SocialData element under the farm's root element:
//   <SocialData>
//     <Tag Url="http://host/sites/a/Docs/x.docx" TermId="{guid}" Name="I like it" Title="x.docx" IsPrivate="false"
//          User="DOMAIN\user" LastModified="2026-12-14T00:00:00Z" />
//     <Comment Url="..." Title="x.docx" IsHighPriority="false" User="DOMAIN\user" LastModified="...">text</Comment>
//   </SocialData>
// Each change is written to the farm file at once. The user is the request's user, else the farm's DefaultUser.
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Taxonomy;

namespace Microsoft.Office.Server.SocialData
{
    public partial class SocialTagManager
    {
        private readonly SPServiceContext context;

        public SocialTagManager()
        {
            this.context = SPServiceContext.Current;
        }

        /// <summary>The managed metadata session whose default keywords store holds the tag terms.</summary>
        public TaxonomySession TaxonomySession
        {
            get { return new TaxonomySession(this.context == null ? null : this.context.Site); }
        }

        /// <summary>Tags the page or item at the URL with the term for the current user; a tag the user already has
        /// on that URL is updated.</summary>
        public void AddTag(Uri url, Term term, string title, bool isPrivate)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }
            if (term == null)
            {
                throw new ArgumentNullException("term");
            }
            string user = SocialDataStore.CurrentUser();
            XElement data = SocialDataStore.Element(true);
            XElement tag = data.Elements("Tag").FirstOrDefault(x => SocialDataStore.SameUrl(x, url)
                && (string)x.Attribute("User") == user && TagTermId(x) == term.Id);
            if (tag == null)
            {
                tag = new XElement("Tag", new XAttribute("Url", url.AbsoluteUri), new XAttribute("TermId", term.Id.ToString("B")),
                    new XAttribute("User", user));
                data.Add(tag);
            }
            tag.SetAttributeValue("Name", term.Name);
            tag.SetAttributeValue("Title", title ?? string.Empty);
            tag.SetAttributeValue("IsPrivate", isPrivate);
            tag.SetAttributeValue("LastModified", XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc));
            SPFarm.Local.Save();
        }

        /// <summary>Removes the current user's tags on the URL.</summary>
        public void DeleteTags(Uri url)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }
            XElement data = SocialDataStore.Element(false);
            if (data == null)
            {
                return;
            }
            string user = SocialDataStore.CurrentUser();
            XElement[] tags = data.Elements("Tag").Where(x => SocialDataStore.SameUrl(x, url) && (string)x.Attribute("User") == user).ToArray();
            if (tags.Length > 0)
            {
                foreach (XElement tag in tags)
                {
                    tag.Remove();
                }
                SPFarm.Local.Save();
            }
        }

        private static Guid TagTermId(XElement tag)
        {
            Guid id;
            return Guid.TryParse((string)tag.Attribute("TermId"), out id) ? id : Guid.Empty;
        }
    }

    internal static class SocialDataStore
    {
        internal static XElement Element(bool create)
        {
            SPFarm farm = SPFarm.Local;
            if (farm == null || farm.Xml == null)
            {
                if (create)
                {
                    throw new InvalidOperationException("No farm is open.");
                }
                return null;
            }
            XElement data = farm.Xml.Element("SocialData");
            if (data == null && create)
            {
                data = new XElement("SocialData");
                farm.Xml.Add(data);
            }
            return data;
        }

        internal static string CurrentUser()
        {
            SPContext context = SPContext.Current;
            if (context != null && context.Web != null && context.Web.CurrentUser != null)
            {
                return context.Web.CurrentUser.LoginName;
            }
            SPFarm farm = SPFarm.Local;
            return farm == null || farm.Xml == null ? string.Empty : (string)farm.Xml.Attribute("DefaultUser") ?? string.Empty;
        }

        internal static bool SameUrl(XElement x, Uri url)
        {
            return string.Equals((string)x.Attribute("Url"), url.AbsoluteUri, StringComparison.OrdinalIgnoreCase);
        }
    }
}
