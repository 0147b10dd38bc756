/*
 * Builds a tree of securable-object nodes from a SharePoint web, its non-hidden lists and the
 * subwebs the current user can see, cut off at a maximum depth, then walks that tree with a
 * visitor to fill a report table. BuildSecurableObjectTree runs first, and
 * TraversalSecurableObject then visits nodes in pre-order; the visitor's ReportData is the shared
 * result. Subwebs opened during the build are kept in openedSubWebs and released by Dispose, so
 * Dispose belongs after the traversal, while nodes still reference those webs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.SharePoint;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;
using ElriFen.PermissionTracking.SystemInterface.RelationshipReportModule;

namespace ElriFen.PermissionTracking.BLL.RelationshipReportModule
{
    internal class SecurableObjectTree : IDisposable
    {
        SPWeb CurrentWeb { get; set; }

        /// <summary>
        /// Holds only subwebs this class opens itself; neither currentWeb nor the root web given to
        /// BuildSecurableObjectTree is disposed here.
        /// </summary>
        readonly List<SPWeb> openedSubWebs = new List<SPWeb>();

        int MaxDeepLevel { get; set; }
        #region constructor
        public SecurableObjectTree(SPWeb currentWeb, int maxDeepLevel)
        {
            CurrentWeb = currentWeb;
            MaxDeepLevel = maxDeepLevel;
        }
        #endregion constructor

        #region Build Securable Object Tree
        /// <summary>
        /// For the Web category, returns null when the web's node is deeper than MaxDeepLevel, so a
        /// parent simply leaves it out; the List category returns a node with no depth check, and
        /// any other category returns null.
        /// </summary>
        public ISecurableObject BuildSecurableObjectTree(SPSecurableObject securableObject, ScopeTreeNodeCategory scopeTreeNodeCategory)
        {
            if (scopeTreeNodeCategory == ScopeTreeNodeCategory.Web)
            {
                SPWeb web = securableObject as SPWeb;
                ISecurableObject webSecurableObject = new WebSecurableObject(web, CurrentWeb);
                if (webSecurableObject.DeepLevel <= MaxDeepLevel)
                {
                    foreach (SPList list in web.Lists)
                    {
                        // A failure on one list is swallowed, so the remaining lists are still
                        // added.
                        try
                        {
                            if (list.Hidden == false)
                            {
                                ISecurableObject listSecurableObject = new ListSecurableObject(list);
                                if (listSecurableObject.DeepLevel <= MaxDeepLevel)
                                {
                                    webSecurableObject.AddChild(listSecurableObject);
                                }
                            }
                        }
                        catch
                        { }
                    }

                    foreach (SPWeb childWeb in web.GetSubwebsForCurrentUser())
                    {
                        // The subweb is recorded before recursing, so Dispose still releases it if
                        // the recursive build throws and the exception is swallowed below.
                        openedSubWebs.Add(childWeb);
                        try
                        {
                            // The recursion repeats the depth test: with MaxDeepLevel 2, a subweb
                            // whose node has DeepLevel 3 comes back null and is skipped.
                            ISecurableObject childSecurableObject = BuildSecurableObjectTree(childWeb, ScopeTreeNodeCategory.Web);
                            if (childSecurableObject != null)
                            {
                                webSecurableObject.AddChild(childSecurableObject);
                            }
                        }
                        catch
                        { }
                    }
                }
                else
                {
                    webSecurableObject = null;
                }
                return webSecurableObject;
            }
            else if (scopeTreeNodeCategory == ScopeTreeNodeCategory.List)
            {
                SPList list = securableObject as SPList;
                return new ListSecurableObject(list);
            }
            return null;
        }
        #endregion Build Securable Object Tree

        #region TraversalSecurableObject
        /// <summary>
        /// Pre-order walk: a web node is visited before its children, list nodes are visited
        /// without descending further, and other node kinds are skipped. Every call returns the
        /// same visitor ReportData, so the recursive results can be ignored.
        /// </summary>
        public DataTable TraversalSecurableObject(ISecurableObject securableObject, ISecurableObjectVisitor securableObjectVisitor)
        {
            if (securableObject is WebSecurableObject)
            {
                WebSecurableObject webSecurableObject = securableObject as WebSecurableObject;
                webSecurableObject.Accept(securableObjectVisitor);
                foreach (var childSecurableObject in webSecurableObject.ChildSecurableObjects)
                {
                    this.TraversalSecurableObject(childSecurableObject, securableObjectVisitor);
                }
            }
            else if (securableObject is ListSecurableObject)
            {
                ListSecurableObject listSecurableObject = securableObject as ListSecurableObject;
                listSecurableObject.Accept(securableObjectVisitor);
            }
            return securableObjectVisitor.ReportData;
        }
        #endregion

        #region IDisposable 成员

        public void Dispose()
        {
            foreach (SPWeb subWeb in openedSubWebs)
            {
                subWeb.Dispose();
            }
            // Clearing after disposal makes a second Dispose call do nothing.
            openedSubWebs.Clear();
        }
        #endregion
    }
}
