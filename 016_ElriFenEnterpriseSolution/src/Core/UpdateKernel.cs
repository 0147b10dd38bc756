/*
 * Loads /Configuration/Update.xml into an Update object when it is constructed, and Save writes
 * the current Update back to the same file. The constructor throws if the file is missing or not
 * valid XML.
 */
using System.Web;
using System.Xml;
using ElriFen.Core.Xml;

namespace ElriFen.EnterpriseSolution.Core
{
    internal class UpdateKernel
    {
        private string UpdateFileName { get;  set; }

        public Update Update { get; set; }

        public UpdateKernel(HttpServerUtility httpServerUtility)
        {
            // MapPath turns the site-relative path into a physical path, which Save reuses so
            // reading and writing hit one file.
            UpdateFileName = httpServerUtility.MapPath("/Configuration/Update.xml");
            var xmlDocument = new XmlDocument();
            xmlDocument.Load(UpdateFileName);
            Update = XmlSerializerT.Deserialize<Update>(xmlDocument.OuterXml);
        }

        public void Save()
        {
            var xmlDocument = new XmlDocument();
            // Whatever Update holds at call time, including a replaced instance, overwrites the
            // file entirely.
            xmlDocument.LoadXml(XmlSerializerT.Serialize(Update));
            xmlDocument.Save(UpdateFileName);
        }
    }
}
