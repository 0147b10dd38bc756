<%@ WebService Language="C#" Class="Microsoft.SharePoint.SoapServer.Lists" %>
// Stand-in for SharePoint's Lists web service (_vti_bin/Lists.asmx), which the host does not have: GetList answers
// with the list's schema (its fields as SharePoint writes them), so that Office clients' calls reach Column Plus'
// HTTP module (011).
using System.Web.Services;
using System.Xml;
using Microsoft.SharePoint;

namespace Microsoft.SharePoint.SoapServer
{
    [WebService(Namespace = "http://schemas.microsoft.com/sharepoint/soap/")]
    public class Lists : WebService
    {
        [WebMethod]
        public XmlNode GetList(string listName)
        {
            SPWeb web = SPContext.Current.Web;
            SPList list = FindList(web, listName);
            System.Text.StringBuilder fields = new System.Text.StringBuilder();
            foreach (SPField field in list.Fields)
                fields.Append(field.SchemaXml);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(string.Format("<List xmlns=\"http://schemas.microsoft.com/sharepoint/soap/\" ID=\"{0}\" Title=\"{1}\"><Fields>{2}</Fields></List>",
                list.ID.ToString("B").ToUpperInvariant(), System.Security.SecurityElement.Escape(list.Title), fields));
            return doc.DocumentElement;
        }

        static SPList FindList(SPWeb web, string listName)
        {
            System.Guid id;
            if (System.Guid.TryParse(listName, out id))
                return web.Lists[id];
            return web.Lists[listName];
        }
    }
}
