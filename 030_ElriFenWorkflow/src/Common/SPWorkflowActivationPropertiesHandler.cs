/*
 * Resolves workflow formula nodes that stand for special values, such as list, web and item URLs,
 * the initiator and current or workflow start times, from a running workflow's activation
 * properties. The constructors cache the list and item of those properties, and CalculateValue
 * works from the item's parent list. CanParse and CreateNodeByFormateName use NodeFormater, which
 * only the second constructor or the setter assigns, so it must be set before names are parsed.
 */
using System;
using ElriFen.SharePoint.WebControls;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser;
using ElriFen.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;

namespace ElriFen.Workflow.Common
{
    public class SPWorkflowActivationPropertiesHandler : INodeParser
    {
        private SPWorkflowActivationProperties _activationProperty;
        private SPList list;
        private SPListItem item;

        /// <summary>
        /// A null activationProperty leaves item and list null, so CalculateValue, which
        /// dereferences Item, cannot be used with a handler built that way.
        /// </summary>
        public SPWorkflowActivationPropertiesHandler(SPWorkflowActivationProperties activationProperty)
        {
            _activationProperty = activationProperty;
            if (activationProperty != null)
            {
                item = activationProperty.Item;
                list = activationProperty.List;
            }
        }

        /// <summary>
        /// Same as the first constructor, but also sets NodeFormater, which CanParse and
        /// CreateNodeByFormateName need.
        /// </summary>
        public SPWorkflowActivationPropertiesHandler(SPWorkflowActivationProperties activationProperty, SpecialPickerItemFormater formatter)
        {
            NodeFormater = formatter;
            _activationProperty = activationProperty;
            if (activationProperty != null)
            {
                item = activationProperty.Item;
                list = activationProperty.List;
            }
        }
        public SPWorkflowActivationProperties ActivationProperties
        {
            get { return _activationProperty; }
            set { _activationProperty = value; }
        }

        /// <summary>
        /// 公式节点格式化器，格式化公式节点中显示的信息和真实的数据
        /// </summary>
        public PickerItemFormater NodeFormater { get; set; }

        public SPList List
        {
            get { return list; }
        }

        public SPListItem Item
        {
            get { return item; }
        }

        #region INodeParser Members

        /// <summary>
        /// Expects a SpecialWorkflowNode; its VariableType is mapped to a SharePoint field type by
        /// SpecialColumnHandler.
        /// </summary>
        public virtual SPFieldType CalculateType(Node node)
        {
            var specialColumnType = (node as SpecialWorkflowNode).VariableType;
            return SpecialColumnHandler.GetSpecialColumnType(specialColumnType);
        }

        /// <summary>
        /// Switches on the node's VariableType and builds the value from the cached item's parent
        /// list, its web and site, or the activation properties; types not handled here return
        /// null.
        /// </summary>
        public virtual object CalculateValue(Node node)
        {
            object value = null;
            var workflowListItem = this.Item;
            var dstList = workflowListItem.ParentList;
            var specialFieldType = (node as SpecialWorkflowNode).VariableType;

            switch (specialFieldType)
            {
                case SpecialFieldType.ListTitle:
                    value = dstList.Title;
                    break;
                case SpecialFieldType.ListAbsoluteUrl:
                    // Host part of the site URL plus the list's default view path, path-encoded,
                    // with a trailing space appended.
                    value = SPHttpUtility.UrlPathEncode(dstList.ParentWeb.Site.Url.GetHostUrl() + dstList.DefaultViewUrl, false) + " ";
                    break;
                case SpecialFieldType.ListLink:
                    // The link reuses the ListAbsoluteUrl value computed through
                    // SpecialColumnHandler for the same item, with the list title as link text.
                    string listUrl = SpecialColumnHandler.GetSpecialFieldValue(this.item, SpecialFieldType.ListAbsoluteUrl.ToString());
                    value = FieldUtility.ConvertUrlToLink(listUrl, dstList.Title);
                    break;
                case SpecialFieldType.WebTitle:
                    value = dstList.ParentWeb.Title;
                    break;
                case SpecialFieldType.WebAbsoluteUrl:
                    value = dstList.ParentWeb.Url + " ";
                    break;
                case SpecialFieldType.WebLink:
                    string webUrl = SpecialColumnHandler.GetSpecialFieldValue(this.item, SpecialFieldType.WebAbsoluteUrl.ToString());
                    value = FieldUtility.ConvertUrlToLink(webUrl, dstList.ParentWeb.Title);
                    break;
                case SpecialFieldType.ItemDispUrl:
                    var displayForm = dstList.GetFormByType(PAGETYPE.PAGE_DISPLAYFORM);
                    if (dstList.ParentWeb != null && dstList.ParentWeb.Site != null && displayForm != null)
                    {
                        var siteVirtualPath = dstList.ParentWeb.Site.ServerRelativeUrl;
                        var hostUrl = dstList.ParentWeb.Site.Url;
                        if (!string.Equals(siteVirtualPath, "/"))
                        {
                            hostUrl = hostUrl.Replace(siteVirtualPath, string.Empty);
                        }
                        value = string.Format("{0}{1}?ID={2}", hostUrl, displayForm.ServerRelativeUrl, item.ID);
                    }
                    else
                    {
                        value = string.Empty;
                    }
                    break;
                case SpecialFieldType.ItemEditUrl:
                    // Built like the display form URL, but from the edit form; an empty string
                    // results when the form, web or site is missing.
                    var editForm = dstList.GetFormByType(PAGETYPE.PAGE_EDITFORM);
                    if (dstList.ParentWeb != null && dstList.ParentWeb.Site != null && editForm != null)
                    {
                        var siteVirtualPath = dstList.ParentWeb.Site.ServerRelativeUrl;
                        var hostUrl = dstList.ParentWeb.Site.Url;
                        if (!string.Equals(siteVirtualPath, "/"))
                        {
                            hostUrl = hostUrl.Replace(siteVirtualPath, string.Empty);
                        }
                        value = string.Format("{0}{1}?ID={2}", hostUrl, editForm.ServerRelativeUrl, item.ID);
                    }
                    else
                    {
                        value = string.Empty;
                    }
                    break;
                // Returns the originator SPUser object itself; the value stays null when there are
                // no activation properties or no originator.
                case SpecialFieldType.Initiator:
                    if (ActivationProperties != null)
                    {
                        var user = ActivationProperties.OriginatorUser;
                        if (user != null)
                        {
                            value = user;
                        }
                    }
                    break;
                case SpecialFieldType.InitiatorDisplayName:
                    // Unlike Initiator, this case falls back to an empty string rather than null.
                    value = string.Empty;
                    if (ActivationProperties != null)
                    {
                        var user = ActivationProperties.OriginatorUser;
                        if (user != null)
                        {
                            value = user.Name;
                        }
                    }
                    break;
                case SpecialFieldType.ItemID:
                    // Reads ActivationProperties without a null check, so it requires the handler
                    // to hold activation properties.
                    value = ActivationProperties.ItemId;
                    break;
                case SpecialFieldType.Today:
                case SpecialFieldType.Now:
                    // Now gives the server time for the web as a full string and Today its short
                    // date string; when the list has no parent web the raw DateTime is returned
                    // instead.
                    var web = dstList.ParentWeb;
                    var serverNow = SPUtility.GetServerNow(web);
                    if (web != null)
                    {
                        if (specialFieldType == SpecialFieldType.Now)
                        {
                            value = serverNow.ToString();
                        }
                        else if (specialFieldType == SpecialFieldType.Today)
                        {
                            value = serverNow.ToShortDateString();
                        }
                        else
                        {
                            value = serverNow;
                        }
                    }
                    else
                    {
                        value = serverNow;
                    }

                    break;

                case SpecialFieldType.WorkflowStartTime:
                case SpecialFieldType.WorkflowStartDate:
                    // Without activation properties the value is the machine's local DateTime.Now;
                    // otherwise the workflow's Created time is formatted for the list's web, its
                    // date part with the DateTime format for WorkflowStartDate, or the time alone
                    // for WorkflowStartTime.
                    value = DateTime.Now;
                    var relevantWeb = dstList.ParentWeb;
                    if (ActivationProperties != null)
                    {
                        DateTime workflowCreateTime = ActivationProperties.Workflow.Created;
                        value = workflowCreateTime;
                        if (specialFieldType == SpecialFieldType.WorkflowStartDate)
                        {
                            value = SPUtility.FormatDate(relevantWeb, workflowCreateTime.Date, SPDateFormat.DateTime);
                        }
                        else if (specialFieldType == SpecialFieldType.WorkflowStartTime)
                        {
                            value = SPUtility.FormatDate(relevantWeb, workflowCreateTime, SPDateFormat.TimeOnly);
                        }
                    }
                    break;
                default:
                    break;
            }

            return value;
        }

        public bool CanParse(string nodeName)
        {
            // A node name is parseable exactly when NodeFormater.IsCaptived returns true for it.
            return NodeFormater.IsCaptived(nodeName);
        }

        public virtual Node CreateNodeByFormateName(string nodeName, SPWeb currentWeb)
        {
            // Returns a SpecialWorkflowNode built from the full formatted name with this handler
            // as its parser, or null for names not recognised.
            if (CanParse(nodeName))
            {
                NodeFormater.GetOriginalText(nodeName);
                return new SpecialWorkflowNode(nodeName, this, currentWeb);
            }
            return null;
        }

        #endregion
    }
}
