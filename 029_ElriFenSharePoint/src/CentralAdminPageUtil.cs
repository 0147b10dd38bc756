/*
 * Marks a site map node as SPContext's current node by reflection over non-public members of
 * SharePoint's admin master page and of SPContext. SelectApplicationManagementTab goes from the
 * given master page to its top navigation site map provider, asks GetApplicationNode for the node
 * whose Id equals ApplicationPageId, and writes that node into SPContext.Current.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Reflection;
using System.Web.UI.WebControls;
using System.Web.Compilation;
using Microsoft.SharePoint;

namespace ElriFen.SharePoint
{
    public class CentralAdminPageUtil
    {
        private const string ApplicationPageId = "2002";

        public static void SelectApplicationManagementTab(MasterPage master)
        {
            // The master passed in must be an instance of this compiled page type, or reading its
            // field below fails.
            Type adminMasterType = BuildManager.GetCompiledType("~/_admin/admin.master");

            FieldInfo TopNavBarField = adminMasterType.GetField("IdTopNavBar",
                BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.IgnoreCase);

            object topNavBar = TopNavBarField.GetValue(master);

            FieldInfo topSiteMapField = TopNavBarField.FieldType.GetField("topSiteMap",
                BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.IgnoreCase);

            SiteMapDataSource topSiteMap = topSiteMapField.GetValue(topNavBar) as SiteMapDataSource;

            FieldInfo fieldCurrentNode = typeof(SPContext).GetField("m_currentNode",
                BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.IgnoreCase);

            fieldCurrentNode.SetValue(SPContext.Current, GetApplicationNode(topSiteMap.Provider));
        }

        private static System.Web.SiteMapNode GetApplicationNode(System.Web.SiteMapProvider provider)
        {
            // Only CurrentNode and its later siblings are searched, never earlier siblings or
            // children; with no match the loop ends on null and null is returned.
            System.Web.SiteMapNode node = provider.CurrentNode;
            while (node != null)
            {
                Type type = node.GetType();
                // System.Web.SiteMapNode has no Id, so the node's runtime type must expose a
                // public Id property.
                PropertyInfo property = type.GetProperty("Id",
                    BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                object id = property.GetValue(node, null);
                if (id != null)
                {
                    if (id.ToString() == ApplicationPageId)
                    {
                        break;
                    }
                }
                node = node.NextSibling;
            }
            return node;
        }
    }
}
