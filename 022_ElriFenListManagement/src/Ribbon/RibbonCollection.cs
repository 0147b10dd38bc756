/*
 * Describes ribbon elements in RibbonItem and registers ribbon extensions for the current list
 * during pre-render. RibbonRegister collects CommandUIDefinition nodes from the ribbon documents
 * of enabled library modules, keeping those whose CustomAction RegistrationId names the list's
 * base template. It then hands each node's first child to the page ribbon under the Location that
 * node declares, rewritten for Tasks lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint;
using System.Web;
using Microsoft.Web.CommandUI;
using ElriFen.ListManagement.Basic;
using System.Xml;
using Microsoft.SharePoint.Administration;


namespace ElriFen.ListManagement.Ribbon
{
    public class RibbonItem
    {
        public string Id { get; set; }
        public string Sequence { get; set; }
        public string CommandName { get; set; }
        public string Image16by16 { get; set; }
        public string Image32by32 { get; set; }

        public string LabelText { get; set; }
        public string Description { get; set; }
        public string ToolTipDescription { get; set; }
        public string ToolTipTitle { get; set; }
        public string Alt { get; set; }

        public string TemplateAlias { get; set; }
        public string DisplayMode { get; set; }
        public string Location { get; set; }
    }

    public class RibbonRegister : WebControl
    {
        SPRibbon ribbon;
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Registration is skipped whenever a client script block keyed by this control's type
            // and "RibbonRegisterJsVar" is already on the page.
            if (!Page.ClientScript.IsClientScriptBlockRegistered(this.GetType(), "RibbonRegisterJsVar"))
            {
                InitRibbon();
            }
        }

        private void InitRibbon()
        {
            ribbon = SPRibbon.GetCurrent(Page);
            // Pages without a ribbon, or outside a list context, get no registration at all.
            if (ribbon==null || SPContext.Current.List==null)
            {
                return;
            }

            var nodeList =LoadModuleRibbon();
            // On this list type the Location prefix is rewritten, so "Ribbon.ListItem.Actions"
            // becomes "Ribbon.Tasks.Actions". Every other list keeps the declared Location
            // unchanged.
            if (SPContext.Current.List.BaseTemplate == SPListTemplateType.TasksWithTimelineAndHierarchy)    //Only register the Tasklist ribbon to Tasks list
            {
                nodeList.ForEach(node=>
                    ribbon.RegisterDataExtension(node.FirstChild, node.Attributes["Location"].Value.Replace("Ribbon.ListItem","Ribbon.Tasks"))
                    );
            }
            else //Register ribbon to other type of Lists.
            {
                // Each collected node needs a Location attribute, because its value is read
                // directly when registering.
                nodeList.ForEach(node=>
                    ribbon.RegisterDataExtension(node.FirstChild, node.Attributes["Location"].Value)
                    );
            }
        }

        private  List<XmlNode> LoadModuleRibbon()
        {
            var nodeList = new List<XmlNode>();
            // Only modules that are enabled and have a ribbon document contribute, and nodes are
            // gathered in LibraryModules order.
            Core.GenericSingleton<SolutionDescription>.Current.LibraryModules.Where(m=>m.RibbonDoc != null && m.IsEnabled).ToList().ForEach(delegate(Module m)
            {
                foreach (XmlNode node in m.RibbonDoc.SelectNodes(".//CustomAction"))
                {
                    // RegistrationId is split on commas with no trimming. So "100,101" matches a
                    // list whose base template number is 101, while "100, 101" does not, since the
                    // second entry is " 101".
                    string[] templates = node.Attributes["RegistrationId"].Value.Split(',');
                    if (templates.Contains<string>(((int)SPContext.Current.List.BaseTemplate).ToString()))
                    {
                        foreach (XmlNode commandUIDefinition in node.SelectNodes(".//CommandUIDefinition"))
                        {
                            nodeList.Add(commandUIDefinition);
                        }
                    }
                }
            });

            return nodeList;
        }       
    }
}
