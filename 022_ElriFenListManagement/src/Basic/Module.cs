/*
 * Builds one module from a Module XML node by reading its attributes and child elements, and loads
 * its ribbon definition file when one is named. IsEnabled checks the current site collection's
 * features on every read, so it must run within a request context.
 */
using System;
using System.IO;
using System.Web;
using System.Xml;
using ElriFen.ListManagement.Core.Utils;

namespace ElriFen.ListManagement.Basic
{
    /// <summary>
    /// Represent sub management solution, it will be added to the library command bar on demand.
    /// </summary>
    public class Module
    {
        public Module(XmlNode modNode)
        {
            if (modNode.Attributes["IsDefault"] != null)
            {
                // Any casing of "true" enables it; any other value gives false, as does a missing
                // attribute.
                IsDefault = modNode.Attributes["IsDefault"].Value.ToLower() == "true";
            }

            // FeatureID and Title are required; a missing node or a malformed GUID throws, and
            // SolutionDescription then skips this module.
            FeatureId = new Guid(modNode.SelectSingleNode("FeatureID").InnerText.Trim());
            Title = modNode.SelectSingleNode("Title").InnerText.Trim();
            ImageSrc = modNode.SelectSingleNode("ImageSrc") != null ? modNode.SelectSingleNode("ImageSrc").InnerText.Trim() : "";
            // A missing Sequence becomes 0; non-numeric text throws a FormatException.
            Sequence =Convert.ToInt32(modNode.SelectSingleNode("Sequence")!=null? modNode.SelectSingleNode("Sequence").InnerText.Trim() : "0");

            if (modNode.SelectSingleNode("RibbonDefinition") != null)
            {
                string xml = string.Empty;

                // The Foundation definition replaces the standard one only when the server is not
                // the standard version and that node exists; otherwise RibbonDefinition is used.
                // Both paths are mapped through the current HttpContext.
                if (!Core.Utils.ServerUtility.IsSharepointStandardVersion 
                    && modNode.SelectSingleNode("RibbonDefinitionFoundation") != null)
                {
                    xml = File.ReadAllText(HttpContext.Current.Server.MapPath(modNode.SelectSingleNode("RibbonDefinitionFoundation").InnerText.Trim())).ResolveResource();
                }
                else
                {
                    xml = File.ReadAllText(HttpContext.Current.Server.MapPath(modNode.SelectSingleNode("RibbonDefinition").InnerText.Trim())).ResolveResource();
                }
                RibbonDoc = new XmlDocument();
                // A null resolver stops external entities and DTDs from being fetched while the
                // XML loads.
                RibbonDoc.XmlResolver = null;
                RibbonDoc.LoadXml(xml);
            }
        }

        /// <summary>
        /// Title of the sub solution, will be shown in the library ribbon command.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Feature Guid represent the solution
        /// </summary>
        public Guid FeatureId { get; set; }

        /// <summary>
        /// Indicate is the solution has been activated on current site, if yes then it will be registered.
        /// </summary>
        public bool IsEnabled { get { return Microsoft.SharePoint.SPContext.Current.Site.Features[FeatureId] != null; } }

        /// <summary>
        /// Indicate if the feature is configurated to be a default module.
        /// </summary>
        public bool IsDefault { get; set; }

        /// <summary>
        /// Sort order of the module within its group.
        /// </summary>
        public int Sequence { get; set; }

        public string ImageSrc { get; set; }

        /// <summary>
        /// Stays null when no RibbonDefinition node is present; RibbonRegister skips such modules.
        /// </summary>
        public XmlDocument RibbonDoc { get; set; }
    }
}
