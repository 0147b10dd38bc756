/*
 * Renders a list-style breadcrumb that extends ListSiteMapPath with extra entries supplied by the
 * caller. CreateControlHierarchy lets the base class build its items, then discards them and
 * rebuilds. The rebuilt trail has the ancestors of the entry-point node (or of the request's node)
 * up to ParentLevelsDisplayed levels, then that node, then each AddNode entry. InitializeItem
 * counts the non-separator items so that matching closing tags can be appended at the end. Entries
 * appear only if AddNode runs before the hierarchy is built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebControls;

namespace ElriFen.Common.UI
{
    public class ListSiteMapPathControl : ListSiteMapPath
    {
        /// <summary>
        /// Counts every non-separator item passed through InitializeItem for the custom
        /// hierarchy; it sets how many closing tags are written at the end.
        /// </summary>
        int nodeCount = 0;
        List<SiteMapNodeData> nodeDataList;

        [Category("Behavior")]
        [DefaultValue("")]
        public string EntryPointUrl
        {
            get
            {
                // Kept in view state, so it survives postbacks. When unset it reads as an empty
                // string, and the lookup below then falls back to the request context.
                object entryPointUrl = ViewState["EntryPointUrl"];
                if (entryPointUrl != null)
                {
                    return entryPointUrl.ToString();
                }
                return string.Empty;
            }
            set
            {
                ViewState["EntryPointUrl"] = value;
            }
        }

        public List<SiteMapNodeData> NodeDataList
        {
            get
            {
                // Created lazily and not kept in view state, so AddNode entries last only for the
                // current request.
                if (nodeDataList == null)
                {
                    nodeDataList = new List<SiteMapNodeData>();
                }
                return nodeDataList;
            }
        }

        protected override void InitializeItem(SiteMapNodeItem item)
        {
            base.InitializeItem(item);

            if (item.ItemType != SiteMapNodeItemType.PathSeparator)
            {
                nodeCount++;
            }
        }

        protected override void CreateControlHierarchy()
        {
            try
            {
                base.CreateControlHierarchy();
            }
            catch
            {
            }

            // Drops whatever the base call added and resets the count, so only the items built
            // here are rendered and counted. The empty catch above lets this rebuild go ahead even
            // if the base build throws.
            Controls.Clear();
            nodeCount = 0;

            int index = 0;

            SiteMapNode currentNode = null;
            currentNode = Provider.FindSiteMapNode(EntryPointUrl);
            if (currentNode == null)
            {
                currentNode = Provider.FindSiteMapNode(Context);
            }
            // A page with no entry point and no site map node renders no breadcrumb.
            if (currentNode == null)
            {
                return;
            }
            SiteMapNode parentNode = currentNode.ParentNode;
            if (parentNode != null)
            {
                CreateControlHierarchyRecursive(ref index,
                    parentNode, ParentLevelsDisplayed);
            }

            // With no extra entries this node is the end of the trail. Otherwise it becomes a
            // parent, and the last added entry takes the Current role.
            if (NodeDataList.Count == 0)
            {
                CreateItem(index++, SiteMapNodeItemType.Current,
                    currentNode);
            }
            else
            {
                CreateItem(index++, SiteMapNodeItemType.Parent,
                    currentNode);
            }

            foreach (SiteMapNodeData item in NodeDataList)
            {
                // index advances both before and after each CreateItem call. For example, entering
                // with index 3, the first entry gets 4 and index leaves at 5.
                index++;
                SiteMapNode node = new SiteMapNode(Provider, "",
                    item.Url, item.Title);
                SiteMapNodeItemType itemType;
                if (NodeDataList.IndexOf(item) == NodeDataList.Count - 1)
                {
                    itemType = SiteMapNodeItemType.Current;
                }
                else
                {
                    itemType = SiteMapNodeItemType.Parent;
                }
                CreateItem(index++, itemType,
                    node);
            }

            Literal divClosure = new Literal();
            StringBuilder strB = new StringBuilder();
            // Writes nodeCount - 1 closing pairs. For example, two ancestors, the node and one
            // entry give nodeCount 4 and three pairs; a nodeCount of 0 or 1 writes none.
            for (int i = 0; i < nodeCount - 1; i++)
            {
                strB.Append("</ul></li>");
            }
            divClosure.Text = strB.ToString();
            divClosure.Mode = LiteralMode.Transform;
            Controls.Add(divClosure);
        }

        /// <summary>
        /// Recurses up first and creates items on the way back, so items are created root-first. A
        /// negative parentLevels such as -1 never reaches zero, so every ancestor is shown.
        /// </summary>
        private void CreateControlHierarchyRecursive(ref int index,
       SiteMapNode node, int parentLevels)
        {
            if (parentLevels != 0)
            {
                SiteMapNode parentNode = node.ParentNode;
                if (parentNode != null)
                {
                    CreateControlHierarchyRecursive(ref index,
                        parentNode, parentLevels - 1);

                    CreateItem(index++, SiteMapNodeItemType.Parent,
                        node);
                }
                else
                {
                    CreateItem(index++, SiteMapNodeItemType.Root,
                        node);
                }

                CreateItem(index, SiteMapNodeItemType.PathSeparator, null);
            }
        }

        private ListSiteMapNodeItem CreateItem(
            int itemIndex, SiteMapNodeItemType itemType, SiteMapNode node)
        {
            if ((itemType == SiteMapNodeItemType.PathSeparator)
                && (String.IsNullOrEmpty(PathSeparator)))
            {
                return null;
            }

            ListSiteMapNodeItem item = new ListSiteMapNodeItem(
                itemIndex, itemType);
            // With CurrentToRoot each item is inserted at position 0, so the item created last
            // renders first. Otherwise -1 appends the item at the end.
            int position = (PathDirection == PathDirection.CurrentToRoot)
                ? 0 : -1;
            SiteMapNodeItemEventArgs e = new SiteMapNodeItemEventArgs(item);

            // The node is attached only for initialization, the events and data binding. It is
            // then detached, with view state off.
            item.SiteMapNode = node;
            InitializeItem(item);
            OnItemCreated(e);
            this.Controls.AddAt(position, item);
            item.DataBind();
            OnItemDataBound(e);
            item.SiteMapNode = null;
            item.EnableViewState = false;

            return item;
        }


        private void ChangeProvider()
        {
            Provider = SiteMap.Providers[SiteMapProviders];
        }

        /// <summary>
        /// Entries follow the site-map node in the order they are added. title and url are stored
        /// as given.
        /// </summary>
        public void AddNode(string title, string url)
        {
            SiteMapNodeData item = new SiteMapNodeData(title, url);
            NodeDataList.Add(item);
        }
    }

    public class SiteMapNodeData
    {
        string title;
        string url;

        public string Title { get { return title; } }
        public string Url { get { return url; } }

        public SiteMapNodeData(string title, string url)
        {
            this.title = title;
            this.url = url;
        }
    }
}
