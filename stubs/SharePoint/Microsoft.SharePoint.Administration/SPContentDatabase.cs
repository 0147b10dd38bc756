// Stand-in for Microsoft.SharePoint.Administration.SPContentDatabase, which no registry serves: the content
// database of a web application (one per web application: its ContentDatabase and ContentDatabaseId attributes).
using System;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPContentDatabase
    {
        internal SPContentDatabase(SPWebApplication webApplication) { WebApplication = webApplication; }

        public SPWebApplication WebApplication { get; }

        public Guid Id
        {
            get
            {
                Guid id = SecurityXml.GetGuid(WebApplication.Xml, "ContentDatabaseId");
                if (id == Guid.Empty)
                {
                    id = Guid.NewGuid();
                    WebApplication.Xml.SetAttributeValue("ContentDatabaseId", id);
                }
                return id;
            }
        }

        public string Name { get { return SecurityXml.Get(WebApplication.Xml, "ContentDatabase", "WSS_Content"); } }

        /// <summary>The web application's ContentDatabaseConnectionString attribute, else a SQL Server connection string to the database by name.</summary>
        public string DatabaseConnectionString
        {
            get
            {
                return SecurityXml.Get(WebApplication.Xml, "ContentDatabaseConnectionString")
                    ?? "Data Source=" + SecurityXml.Get(WebApplication.Xml, "DatabaseServer", "localhost") + ";Initial Catalog=" + Name + ";Integrated Security=True";
            }
        }

        public SPSiteCollection Sites { get { return WebApplication.Sites; } }
    }
}
