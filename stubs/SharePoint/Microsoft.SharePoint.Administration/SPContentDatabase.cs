// Stand-in for Microsoft.SharePoint.Administration.SPContentDatabase, which no registry serves: the content
// database a site collection is in: the ContentDatabase attribute of its <Site>, else of its <WebApplication>,
// else "WSS_Content".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPContentDatabase
    {
        readonly SPSite site;

        internal SPContentDatabase(SPSite site) { this.site = site; }

        public string Name
        {
            get { return SecurityXml.Get(site.Xml, "ContentDatabase") ?? SecurityXml.Get(site.WebApplication.Xml, "ContentDatabase", "WSS_Content"); }
        }

        /// <summary>A GUID made from the database name, the same for every site collection in it.</summary>
        internal Guid Id
        {
            get
            {
                using (MD5 md5 = MD5.Create())
                    return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(Name.ToUpperInvariant())));
            }
        }

        /// <summary>The ContentDatabaseConnectionString attribute (site, then web application), else a SQL Server connection string to the database by name.</summary>
        public string DatabaseConnectionString
        {
            get
            {
                return SecurityXml.Get(site.Xml, "ContentDatabaseConnectionString")
                    ?? SecurityXml.Get(site.WebApplication.Xml, "ContentDatabaseConnectionString")
                    ?? "Data Source=" + SecurityXml.Get(site.WebApplication.Xml, "DatabaseServer", "localhost") + ";Initial Catalog=" + Name + ";Integrated Security=True";
            }
        }

        internal SPWebApplication WebApplication { get { return site.WebApplication; } }

        /// <summary>The site collections of the web application that are in this database (the caller disposes them).</summary>
        internal IEnumerable<SPSite> Sites
        {
            get
            {
                string name = Name;
                foreach (SPSite s in WebApplication.Sites)
                {
                    if (string.Equals(s.ContentDatabase.Name, name, StringComparison.OrdinalIgnoreCase)) yield return s;
                    else s.Dispose();
                }
            }
        }

        /// <summary>The content databases of the web application (one site collection of each stands for it).</summary>
        internal static List<SPContentDatabase> Of(SPWebApplication webApplication)
        {
            var databases = new List<SPContentDatabase>();
            foreach (SPSite s in webApplication.Sites)
            {
                SPContentDatabase db = s.ContentDatabase;
                if (databases.Any(d => string.Equals(d.Name, db.Name, StringComparison.OrdinalIgnoreCase))) s.Dispose();
                else databases.Add(db);
            }
            return databases;
        }
    }
}
