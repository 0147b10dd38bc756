/*
 * Injects ribbon command definitions from a Ribbon.xml text into the current page's SharePoint
 * ribbon. OnInit hooks Page.PreRender, and from there InitRibbon fetches the page ribbon. For
 * document libraries, generic lists and issue lists it registers each selected CommandUIDefinition
 * as a data extension. The XML comes from RibbonXmlFilter via GenericSingleton. It passes through
 * XmlAfterReplace, which swaps $Resources tokens for localized strings, and is then parsed into
 * CustomAction nodes. Nodes are kept only when their RegistrationId lists the current list's
 * template number. The edit-all button definition is also dropped when the permission check fails.
 */
using Microsoft.SharePoint.WebControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using System.Xml;
using ElriFen.ListManagement.BatchEdit;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Taxonomy;
using ElriFen.ListManagement.Core;
using System.Globalization;
using ElriFen.ListManagement.BatchEdit.Resource;

namespace ElriFen.ListManagement.BatchEdit.Ribbon
{
    public class RibbonRegister : WebControl
    {
        /// <summary>
        /// Assigned in InitRibbon from SPRibbon.GetCurrent and used only inside that call.
        /// </summary>
        private SPRibbon ribbon;
        private uint cid = (uint)CultureInfo.CurrentUICulture.LCID;
        /// <summary>
        /// 控件初始化： 
        /// </summary>
        protected override void OnInit(EventArgs e)
        {            
            base.OnInit(e);
            // Registration is deferred to the page's PreRender, when the page ribbon and the list
            // context it depends on are expected to exist.
            this.Page.PreRender += new EventHandler(Page_PreRender);
        }

        /// <summary>
        /// Ribbon初始化
        /// </summary>
        private void Page_PreRender(object sender, EventArgs e)
        {
            InitRibbon();
        }
        
        /// <summary>
        /// 初始化 Ribbon
        /// </summary>
        private void InitRibbon()
        {
            // Both guards matter: a page without a ribbon, or a request outside any list,
            // registers nothing and returns quietly.
            ribbon = SPRibbon.GetCurrent(Page);
            if (ribbon == null || SPContext.Current.List == null) return;

            // Only these three base types get the extensions; other list kinds, such as discussion
            // or survey base types, are skipped.
            if (SPContext.Current.List.BaseType == SPBaseType.DocumentLibrary
                || SPContext.Current.List.BaseType == SPBaseType.GenericList
                || SPContext.Current.List.BaseType == SPBaseType.Issue)
            {
                // The returned nodes are CommandUIDefinition elements, already filtered by list
                // template and edit-all permission.
                var nodes = LoadModuleRibbon();      
                // Timeline task lists show their item commands on a tab whose location starts with
                // Ribbon.Tasks. The location prefix is rewritten; for example,
                // Ribbon.ListItem.Actions.Controls._children becomes
                // Ribbon.Tasks.Actions.Controls._children.
                if (SPContext.Current.List.BaseTemplate == SPListTemplateType.TasksWithTimelineAndHierarchy)
                {
                    nodes.ForEach(node => ribbon.RegisterDataExtension(node.FirstChild, node.Attributes["Location"].Value.Replace("Ribbon.ListItem", "Ribbon.Tasks")));
                }
                else
                {
                    // The element inside each CommandUIDefinition is registered at the Location
                    // attribute declared on that definition. A definition without Location would
                    // throw here.
                    nodes.ForEach(node => ribbon.RegisterDataExtension(node.FirstChild, node.Attributes["Location"].Value));
                }
            }
        }

        /// <summary>
        /// 获得 Ribbon 节点
        /// </summary>
        private List<XmlNode> LoadModuleRibbon()
        {
            // Collects matching definitions across all CustomAction elements in document order.
            var xElements = new List<XmlNode>();
            // Token replacement and parsing happen on every call, using the XML text held by the
            // RibbonXmlFilter instance.
            var resultNodes = GenerateRibbonNodes(GenericSingleton<RibbonXmlFilter>.Current.RibbonXml);
            foreach (var node in resultNodes)
            {
                // RegistrationId is split on commas and matched exactly against the template
                // number as text. With "100,101", list template 101 matches, but "100, 101" would
                // not, because the space is kept. Every CustomAction must carry RegistrationId, or
                // this line throws.
                if (node.Attributes["RegistrationId"].Value.Split(',').Contains(ServerTemplateId))
                {
                    // The ".//" path finds CommandUIDefinition elements at any depth under this
                    // CustomAction.
                    var childNodes = node.SelectNodes(".//CommandUIDefinition");
                    foreach (var childNode in childNodes.Cast<XmlNode>())
                    {
                        // Each definition's first child is checked. When that child has attributes
                        // it must also have an Id attribute, or the comparison throws.
                        if (childNode.FirstChild.Attributes != null && childNode.FirstChild.Attributes["Id"].Value == "ListManagementButton.SharePoint.Ribbon.CustomTabDocLib.CommonGroup.Controls.EditAllRibbonButton")
                        {
                            // The same permission check as in CustomEditMetadata. Without it, the
                            // edit-all button definition is left out and never registered.
                            if (ProjectGlobal.UserIsHasEditAllPermission(SPContext.Current.List))
                                xElements.Add(childNode);
                        }
                        else
                        {
                            xElements.Add(childNode);
                        }
                    }
                }
            }
            // An empty list is valid and simply makes InitRibbon register nothing.
            return xElements;
        }
        
        //获取registrationId
        private string ServerTemplateId
        {
            get
            {
                // Casts the list's template enum to its integer and formats it as text, for
                // example "101" for a document library, so it can be compared with RegistrationId
                // entries.
                return ((int)SPContext.Current.List.BaseTemplate).ToString();
            }
        }

        private List<XmlNode> GenerateRibbonNodes(string xml)
        {
            // Tokens are replaced in the raw text before parsing, so each resource string is
            // inserted into the markup as-is and must be valid XML text there.
            xml = XmlAfterReplace(xml);
            List<XmlNode> ribbonNodes = null;
            var xmlDocument = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities that the XML
            // might reference.
            xmlDocument.XmlResolver = null;
            xmlDocument.LoadXml(xml);
            // Gathers CustomAction elements anywhere in the document, not only under the root.
            var customActionNodes = xmlDocument.SelectNodes(".//CustomAction");
            if (customActionNodes != null)
            {
                // Turns the node list into a List so callers can enumerate it with foreach.
                ribbonNodes = customActionNodes.OfType<XmlNode>().ToList();
            }
            return ribbonNodes;
        }

        private string XmlAfterReplace(string xml)
        {
            // Order matters where one token is the start of another. The TipDescription token is
            // replaced before the Tip token. Otherwise "...UploadAndEditTip" would match inside
            // "...UploadAndEditTipDescription" and leave "Description" appended to the tip text.
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,RibbonGroupMetadataUploadAndEditTipDescription", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataUploadAndEditTipDescription);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,RibbonGroupMetadataUploadAndEditTip", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataUploadAndEditTip);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,RibbonGroupMetadataUploadAndEditText", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataUploadAndEditText);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,RibbonGroupMetadataUploadAndEditDescription", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataUploadAndEditDescription);


            // Each token is the full $Resources reference, including the resource file name before
            // the comma, so text that does not match it exactly is left untouched.
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,RibbonGroupMetadataSplitButtonText", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataSplitButtonText);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,RibbonGroupMetadataSplitButtonTipTitle", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataSplitButtonTipTitle);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,RibbonGroupMetadataSplitButtonTipDescription", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataSplitButtonTipDescription);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,RibbonGroupMetadataSplitButtonMetadataTipTitle", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataSplitButtonMetadataTipTitle);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,RibbonGroupMetadataSplitButtonMetadataDescripttion", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataSplitButtonMetadataDescripttion);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,RibbonGroupMetadataSplitButtonMetadataText", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataSplitButtonMetadataText);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,RibbonGroupMetadataSplitButtonEditOnebyOneText", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataSplitButtonEditOnebyOneText);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,RibbonGroupMetadataSplitButtonEditOnebyOneTipDescription", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataSplitButtonEditOnebyOneTipDescription);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,RibbonGroupMetadataSplitButtonEditOnebyOneDescription", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataSplitButtonEditOnebyOneDescription);

            // EditAllTipDescription again comes before EditAllTip for the same prefix reason as
            // the upload tokens.
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,RibbonGroupMetadataEditAllTipDescription", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataEditAllTipDescription);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,RibbonGroupMetadataEditAllTip", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataEditAllTip);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,RibbonGroupMetadataEditAllText", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataEditAllText);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,RibbonGroupMetadataEditAllDescription", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataEditAllDescription);


            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,Ribbon_Organize_GroupTitle", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.Ribbon_Organize_GroupTitle);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,Ribbon_Organize_GroupDescription", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.Ribbon_Organize_GroupDescription);


            // ApprovalRejectTipDescription is also replaced before its prefix ApprovalRejectTip.
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,RibbonGroupMetadataApprovalRejectTipDescription", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataApprovalRejectTipDescription);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,RibbonGroupMetadataApprovalRejectTip", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataApprovalRejectTip);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,RibbonGroupMetadataApprovalRejectText", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataApprovalRejectText);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,RibbonGroupMetadataApprovalRejectDescription", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataApprovalRejectDescription);



            // None of these check-in tokens is a prefix of another, so their order among
            // themselves does not change the result.
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,RibbonBulkCheckInTip", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonBulkCheckInTip);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,RibbonBuklCheckTipDescription", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonBuklCheckTipDescription);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,RibbonBulkCheckInText", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonBulkCheckInText);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,RibbonBulkCheckInDescription", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonBulkCheckInDescription);



            // The ListRibbon tokens differ from the RibbonGroup ones right after the comma, so
            // earlier replacements cannot alter them.
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,ListRibbonGroupMetadataSplitButtonTipDescription", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.ListRibbonGroupMetadataSplitButtonTipDescription);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,ListRibbonGroupMetadataSplitButtonMetadataDescripttion", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.ListRibbonGroupMetadataSplitButtonMetadataDescripttion);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,ListRibbonGroupMetadataSplitButtonMetadataDescripttion", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.ListRibbonGroupMetadataSplitButtonMetadataDescripttion);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,ListRibbonGroupMetadataSplitButtonEditOnebyOneTipDescription", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.ListRibbonGroupMetadataSplitButtonEditOnebyOneTipDescription);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,ListRibbonGroupMetadataSplitButtonEditOnebyOneDescription", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.ListRibbonGroupMetadataSplitButtonEditOnebyOneDescription);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,ListRibbonGroupMetadataEditAllTipDescription", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.ListRibbonGroupMetadataEditAllTipDescription);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,ListRibbonGroupMetadataEditAllDescription", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.ListRibbonGroupMetadataEditAllDescription);

            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,cui_ButApproveReject", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.cui_ButApproveReject);
            xml = xml.Replace("$Resources:SPB_ElriFen_ListManagement_BatchEdit_Common,cui_STT_ButItemApproveReject", PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.cui_STT_ButItemApproveReject);
            
            // Any $Resources token not listed above stays in the returned XML as literal text.
            return xml;
        }
    }
}
