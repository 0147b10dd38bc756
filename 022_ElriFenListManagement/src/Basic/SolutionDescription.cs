/*
 * Reads Modules.xml from the layouts folder when constructed, building a list of groups and a flat
 * list of every module across them. A Module whose construction throws is dropped silently, while
 * a bad group attribute aborts the whole load. Construction needs a current HttpContext to map the
 * path.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml;

namespace ElriFen.ListManagement.Basic
{
    /// <summary>
    /// A class represent the overall packages.
    /// </summary>
    public class SolutionDescription
    {
        private List<Group> librarygroups;
        private List<Module> librarymodules;
        private string configPath;

        /// <summary>
        /// Loads  the library solutions' group.
        /// </summary>
        public List<Group> LibraryGroups
        {
            get { return librarygroups; }
        }

        /// <summary>
        /// Loads  the library solutions.
        /// </summary>
        public List<Module> LibraryModules
        {
            get { return librarymodules; }
        }

        /// <summary>
        /// Load basic folder/files ribbon.
        /// </summary>
        public string BasicRibbonDoc { get; set; }


        public SolutionDescription()
        {
            configPath = HttpContext.Current.Server.MapPath("~/_layouts/15/ElriFen.ListManagement.Basic/SolutionDescription/");
            librarygroups = new List<Group>();
            librarymodules = new List<Module>();
            InitLibModules();
        }

        /// <summary>
        /// 加载菜单项
        /// </summary>
        private void InitLibModules()
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            // A missing file or malformed XML throws out of the constructor.
            doc.Load(configPath + "\\Modules.xml");
            XmlNode menuNode = doc.DocumentElement;
            foreach (XmlNode gNode in menuNode.SelectNodes("Group"))
            {
                Group group = new Group();
                if (gNode.Attributes["GroupName"] != null)
                {
                    group.GroupName = gNode.Attributes["GroupName"].Value;
                }
                if (gNode.Attributes["ImageSrc"] != null)
                {
                    group.ImageSrc = gNode.Attributes["ImageSrc"].Value;
                }
                if (gNode.Attributes["Sequence"] != null)
                {
                    // A non-numeric Sequence throws here and, unlike module errors, is not caught.
                    group.Sequence = Convert.ToInt32(gNode.Attributes["Sequence"].Value);
                }

                // Assigned empty before the loop, so the modules added below keep file order
                // rather than Sequence order.
                group.Modules = new List<Module>();
                foreach (XmlNode modNode in gNode.SelectNodes("Module"))
                {
                    try
                    {
                        // Any exception from Module, such as a missing FeatureID node, drops only
                        // that module.
                        var module = new Module(modNode);
                        group.Modules.Add(module);
                        // The same Module instance appears in both the group and the flat list.
                        this.LibraryModules.Add(module);
                    }
                    catch
                    {
                        // ignored.
                    }
                }
                // A group is kept even when all of its modules failed to load.
                librarygroups.Add(group);
            }
        }
    }
}
