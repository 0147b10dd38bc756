/*
 * Loads ribbon command UI fragments from the product's ribbon.xml under the layouts folder and
 * serves them grouped by tab id. One instance is built on first access to Instance, which parses
 * the file once; afterwards GetRibbonCommandUIDefinitions and Tabs only read the dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml;

namespace ElriFen.ListTransfer.Ribbon
{
    internal class RibbonManager
    {
        #region key info from file
        private static readonly string RibbonUICommandPath =
                    string.Format("/_layouts/15/{0}/ribbon.xml", ProjectGlobal.ProjectName);
        #endregion

        #region singleton
        private static RibbonManager _instance;
        private static volatile object synObj = new object();

        /// <summary>
        /// Double-checked locking: the outer test skips the lock once the instance exists, and the
        /// inner test stops two threads that both saw null from each building an instance.
        /// </summary>
        public static RibbonManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (synObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new RibbonManager();
                        }
                    }
                }
                return _instance;
            }
        }

        #endregion

        private Dictionary<string, List<RibbonCommandUIDefinition>> commandUiDefinitions;

        private RibbonManager()
        {
            commandUiDefinitions = new Dictionary<string, List<RibbonCommandUIDefinition>>();
            // MapPath needs the current HTTP request, so Instance must first be read while a
            // request is being handled.
            string path = HttpContext.Current.Request.MapPath(RibbonUICommandPath);
            Init(path);
        }

        private void Init(string ribbonPath)
        {
            XmlDocument document = new XmlDocument();
            document.Load(ribbonPath);
            // Each Tab is keyed by its Id attribute; a second tab with the same Id makes
            // Dictionary.Add throw, the exception leaves the constructor, and Instance stays null
            // so the next access parses the file again.
            XmlNodeList tabs = document.SelectNodes("Ribbon/Tabs/Tab");
            foreach (XmlElement tabElement in tabs)
            {
                string tabId = tabElement.GetAttribute("Id");
                List<RibbonCommandUIDefinition> ribbonCommandUIList = new List<RibbonCommandUIDefinition>();
                XmlNodeList locations = tabElement.SelectNodes("Locations/Location");
                foreach (XmlElement locationElment in locations)
                {
                    string locationId = locationElment.GetAttribute("LocationId");
                    // Only the first child node of each Location is used, and only when it is an
                    // element; a leading comment node causes that location to be skipped.
                    XmlElement commandUIElement = locationElment.FirstChild as XmlElement;
                    if (commandUIElement != null)
                    {
                        RibbonCommandUIDefinition definition = new RibbonCommandUIDefinition();
                        definition.LocationId = locationId;
                        definition.UiDefinitionElement = commandUIElement;
                        ribbonCommandUIList.Add(definition);
                    }
                }
                commandUiDefinitions.Add(tabId, ribbonCommandUIList);
            }

        }

        public List<RibbonCommandUIDefinition> GetRibbonCommandUIDefinitions(string tab)
        {
            // An unknown tab id returns null, not an empty list; a known one returns the stored
            // list itself, which all callers share.
            if (commandUiDefinitions.ContainsKey(tab))
            {
                return commandUiDefinitions[tab];
            }
            else
                return null;
        }

        public string[] Tabs
        {
            get
            {
                return commandUiDefinitions.Keys.ToArray();
            }
        }
    }

    class RibbonCommandUIDefinition
    {
        private string _locationId;
        private XmlElement _uiDefinitionElement;

        public string LocationId
        {
            get
            {
                return _locationId;
            }
            set
            {
                _locationId = value;
            }
        }

        public XmlElement UiDefinitionElement
        {
            get
            {
                return _uiDefinitionElement;
            }
            set
            {
                _uiDefinitionElement = value;
            }
        }
    }
}
