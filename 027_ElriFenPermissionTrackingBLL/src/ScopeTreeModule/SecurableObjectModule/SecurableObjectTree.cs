/*
 * Builds an in-memory tree of SharePoint securable objects starting from a web, and walks it with
 * visitors. BuildSecurableObjectTree recurses from webs into visible lists and sub-webs, from
 * lists into their folders, and from folders into subfolders. It counts every node it builds in
 * TreeNodeCount and checks each node's DeepLevel against MaxDeepLevel for webs and lists. Sub-webs
 * opened during the build are remembered and stay open until Dispose, because the tree nodes hold
 * them. The two TraversalSecurableObject overloads visit the tree pre-order: one stops at lists
 * and returns the visitor's ReportData, while the other also descends into folders.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.SharePoint;
using ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableOjectVisitorModule;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;

namespace ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableObjectModule
{
    internal class SecurableObjectTree : IDisposable
    {
        public SecurableObjectTree(SPWeb currentWeb, int maxDeepLevel)
        {
            CurrentWeb = currentWeb;

            MaxDeepLevel = maxDeepLevel;

           TreeNodeCount = 0;
        }

        private SPWeb CurrentWeb { get; set; }

        /// <summary>
        /// Every sub-web returned by GetSubwebsForCurrentUser during a build is added here.
        /// CurrentWeb and the root object passed in are not added, so the caller keeps ownership of
        /// those.
        /// </summary>
        private readonly List<SPWeb> openedSubWebs = new List<SPWeb>();

        /// <summary>
        /// Limit compared with each web's and list's DeepLevel. That level is computed by
        /// WebSecurableObject and ListSecurableObject relative to CurrentWeb.
        /// </summary>
        private int MaxDeepLevel { get; set; }

        /// <summary>
        /// Incremented once for each node built, including webs and lists that are later dropped
        /// for being too deep. It is never reset after construction, so repeated builds add to the
        /// total. For example, a web with two visible lists, each holding one folder, adds 1 + 2 +
        /// 2 = 5.
        /// </summary>
        public int TreeNodeCount { get; private set; }

        /// <summary>
        /// The caller must pass a securableObject whose runtime type matches treeNodeType (SPWeb,
        /// SPList or SPListItem). The object is cast with "as", and the cast result is dereferenced
        /// without a null check.
        /// </summary>
        public ISecurableObject BuildSecurableObjectTree(SPSecurableObject securableObject,
                                                         TreeNodeType treeNodeType)
        {
            switch (treeNodeType)
            {
                    #region  treeNodeType == ElriFen.PermissionTracking.SystemInterface.TreeModule.TreeNodeType.Web

                case TreeNodeType.Web:
                    {
                        TreeNodeCount += 1;
                        var web = securableObject as SPWeb;
                        ISecurableObject webSecurableObject = new WebSecurableObject(web, CurrentWeb);
                        // A web deeper than MaxDeepLevel is still counted, but it is returned as
                        // null. Because it is null, its parent does not add it, and its lists and
                        // sub-webs are not read.
                        if (webSecurableObject.DeepLevel <= MaxDeepLevel)
                        {
                            foreach (SPList spList in web.Lists)
                            {
                                try
                                {
                                    // Hidden lists are skipped. An exception while building one
                                    // list's subtree drops only that list, and the loop continues
                                    // with the next list.
                                    if (!spList.Hidden)
                                    {
                                        ISecurableObject spListSecurableObject = BuildSecurableObjectTree(spList,
                                                                                                          TreeNodeType.
                                                                                                              List);
                                        // A list is attached only if it is within the depth limit.
                                        // Its folders have already been built and counted either
                                        // way.
                                        if (spListSecurableObject.DeepLevel <= MaxDeepLevel)
                                        {
                                            webSecurableObject.AddChild(spListSecurableObject);
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }

                            // Each sub-web is recorded for disposal before its subtree is built,
                            // so it is disposed later even if the build throws and the node is
                            // dropped.
                            foreach (SPWeb subWeb in web.GetSubwebsForCurrentUser())
                            {
                                openedSubWebs.Add(subWeb);
                                try
                                {
                                    ISecurableObject securableWebObject = BuildSecurableObjectTree(subWeb,
                                                                                                   TreeNodeType.Web);
                                    if (securableWebObject != null)
                                    {
                                        webSecurableObject.AddChild(securableWebObject);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                        else
                        {
                            // A web beyond the depth limit yields null instead of a node.
                            webSecurableObject = null;
                        }

                        return webSecurableObject;
                    }

                    #endregion

                    #region  treeNodeType == ElriFen.PermissionTracking.SystemInterface.TreeModule.TreeNodeType.List || treeNodeType == ElriFen.PermissionTracking.SystemInterface.TreeModule.TreeNodeType.DocumentLibrary

                case TreeNodeType.List:
                case TreeNodeType.DocumentLibrary:
                    {
                        TreeNodeCount += 1;
                        var spList = securableObject as SPList;
                        // Only the list's first-level folders that have a list item are used. Each
                        // is built as a Folder node, whatever its content type, and with no depth
                        // check at this level.
                        var folders = spList.RootFolder.SubFolders.Cast<SPFolder>().Where(folder => folder.Item != null);

                        ISecurableObject listSecurableObject = new ListSecurableObject(spList);

                        foreach (SPFolder spFolder in folders)
                        {
                            ISecurableObject spFolderSecurableOject = BuildSecurableObjectTree(spFolder.Item,
                                                                                               TreeNodeType.Folder);
                            listSecurableObject.AddChild(spFolderSecurableOject);
                        }

                        return listSecurableObject;
                    }

                    #endregion

                    #region treeNodeType == ElriFen.PermissionTracking.SystemInterface.TreeModule.TreeNodeType.Folder || treeNodeType == ElriFen.PermissionTracking.SystemInterface.TreeModule.TreeNodeType.DocumentSet

                case TreeNodeType.Folder:
                case TreeNodeType.DocumentSet:
                    {
                        TreeNodeCount += 1;
                        var spListItem = securableObject as SPListItem;

                        // Subfolders of a folder or document set recurse as Folder nodes, so
                        // nesting continues to any depth regardless of MaxDeepLevel.
                        var folders = spListItem.Folder.SubFolders.Cast<SPFolder>().Where(folder => folder.Item != null);

                        ISecurableObject folderSecurableObject = new FolderSecurableObject(spListItem);

                        foreach (SPFolder spFolder in folders)
                        {
                            if (spFolder.Item !=null)
                            {
                                ISecurableObject spFolderSecurableOject = BuildSecurableObjectTree(spFolder.Item,
                                                                                                   TreeNodeType.Folder);
                                folderSecurableObject.AddChild(spFolderSecurableOject);
                            }
                        }

                        return folderSecurableObject;
                    }

                    #endregion
            }

            // Node types without a case here produce null without being counted.
            return null;
        }

        /// <summary>
        /// Calls Accept on each web and then recurses into its children. Lists are accepted, but
        /// their folder children are not visited, and folder nodes reached directly are ignored.
        /// The same visitor collects results across the recursion, so the ReportData from the
        /// outermost call holds the data for the whole walk.
        /// </summary>
        public DataTable TraversalSecurableObject(ISecurableObject securableObject,
                                                  ISearchSecurableObjectVisitor searchSecurableObjectVisitor)
        {
            if (securableObject is WebSecurableObject)
            {
                var webSecurableObject = securableObject as WebSecurableObject;
                webSecurableObject.Accept(searchSecurableObjectVisitor);

                foreach (ISecurableObject childSecurableObject in webSecurableObject.ChildSecurableObjects)
                {
                    TraversalSecurableObject(childSecurableObject, searchSecurableObjectVisitor);
                }
            }
            else if (securableObject is ListSecurableObject)
            {
                var listSecurableObject = securableObject as ListSecurableObject;
                listSecurableObject.Accept(searchSecurableObjectVisitor);
            }

            return searchSecurableObjectVisitor.ReportData;
        }

        /// <summary>
        /// Full pre-order walk: each web, list and folder node calls Accept before its children are
        /// visited. Objects of any other type are skipped, together with everything beneath them.
        /// </summary>
        public void TraversalSecurableObject(ISecurableObject securableObject,
                                             ISecurableObjectVisitor securableObjectVisitor)
        {
            if (securableObject is WebSecurableObject)
            {
                var webSecurableObject = securableObject as WebSecurableObject;
                webSecurableObject.Accept(securableObjectVisitor);

                foreach (ISecurableObject childSecurableObject in webSecurableObject.ChildSecurableObjects)
                {
                    TraversalSecurableObject(childSecurableObject, securableObjectVisitor);
                }
            }
            else if (securableObject is ListSecurableObject)
            {
                var listSecurableObject = securableObject as ListSecurableObject;
                listSecurableObject.Accept(securableObjectVisitor);
                foreach (ISecurableObject childSecurableObject in listSecurableObject.ChildSecurableObjects)
                {
                    TraversalSecurableObject(childSecurableObject, securableObjectVisitor);
                }
               
            }
            else if (securableObject is FolderSecurableObject)
            {
                var folderSecurableObject = securableObject as FolderSecurableObject;
                folderSecurableObject.Accept(securableObjectVisitor);
                foreach (ISecurableObject childSecurableObject in folderSecurableObject.ChildSecurableObjects)
                {
                    TraversalSecurableObject(childSecurableObject, securableObjectVisitor);
                }

            }

        }

        /// <summary>
        /// Disposes only the sub-webs opened during BuildSecurableObjectTree, then clears the list
        /// so a second Dispose does nothing. The tree's web nodes must not be used afterwards.
        /// </summary>
        public void Dispose()
        {
            foreach (SPWeb subWeb in openedSubWebs)
            {
                subWeb.Dispose();
            }
            openedSubWebs.Clear();
        }


    }
}
