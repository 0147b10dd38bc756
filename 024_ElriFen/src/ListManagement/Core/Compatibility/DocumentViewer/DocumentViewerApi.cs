/*
 * Works out, once per AppDomain, whether a document viewer component is deployed and which script
 * it exposes. A lazily created singleton, guarded by a double-checked lock, holds the result. The
 * Existed and ScriptUrl getters each run EnsureInitialize first. That method looks for an XML file
 * under the versioned setup path, reads the src attribute of its Script element and joins it to
 * productPath.
 */
using System.IO;
using System.Xml;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.ListManagement.Core.Compatibility.DocumentViewer
{
    public class DocumentViewerApi
    {
        private static object lockObj = new object();
        private static DocumentViewerApi instance;
        private DocumentViewerApi() { }
        const string productPath = "_layouts/15/GarriRex.ECM.DocumentViewer";
        const string configPath = @"\TEMPLATE\LAYOUTS\GarriRex.ECM.DocumentViewer\Service\api.xml";
        bool initialized;
        bool exist;
        string scriptUrl;

        public static DocumentViewerApi Instance
        {
            get
            {
                if (instance == null)
                {
                    // The second null check inside the lock stops two threads that both saw null
                    // from creating two instances.
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new DocumentViewerApi();
                        }
                    }
                }
                return instance;
            }
        }

        public bool Existed
        {
            get
            {
                EnsureInitialize();
                return exist;
            }
        }

        public string ScriptUrl
        {
            get
            {
                EnsureInitialize();
                return scriptUrl;
            }
        }
        static string DocumentViewerPageFilePath
        {
            get
            {
                // Resolves configPath under the SharePoint setup folder for compatibility level
                // 15.
                return SPUtility.GetVersionedGenericSetupPath(configPath, 15);
            }
        }

        private void EnsureInitialize()
        {
            if (!initialized)
            {
                FileInfo fi = new FileInfo(DocumentViewerPageFilePath);
                // When the file is missing, exist is false, scriptUrl stays null and nothing else
                // is read.
                exist = fi.Exists;
                if (exist)
                {
                    XmlDocument doc = new XmlDocument();
                    // A null resolver stops the load from fetching external DTDs or entities.
                    doc.XmlResolver = null;
                    doc.Load(DocumentViewerPageFilePath);
                    XmlNode root = doc.DocumentElement;
                    XmlNode script = root.SelectSingleNode("Script");
                    // The script src is joined to the product path, e.g. "a.js" gives
                    // "_layouts/15/GarriRex.ECM.DocumentViewer/a.js".
                    scriptUrl = string.Format("{0}/{1}", productPath, script.Attributes["src"].Value);
                }
                // This flag is set only after the steps above finish, so if reading or parsing
                // throws, the next property access tries again.
                initialized = true;
            }
        }
    }
}
