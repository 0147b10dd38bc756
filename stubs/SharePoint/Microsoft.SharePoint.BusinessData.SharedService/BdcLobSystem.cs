// Stand-in for the Business Data Connectivity runtime, which no registry serves: an external system of the farm file
// and its instances, each a local store file of rows (see BdcService.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.BusinessData.Infrastructure;
using Microsoft.BusinessData.MetadataModel;
using Microsoft.BusinessData.MetadataModel.Collections;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint.BusinessData.SharedService
{
    internal sealed class BdcLobSystem : ILobSystem, INamedLobSystemInstanceDictionary
    {
        private readonly List<KeyValuePair<string, ILobSystemInstance>> instances;

        internal BdcLobSystem(SPFarm farm, XElement xml)
        {
            this.instances = xml.Elements("LobSystemInstance")
                .Select(x => new KeyValuePair<string, ILobSystemInstance>((string)x.Attribute("Name"), new BdcLobSystemInstance(farm, x)))
                .ToList();
        }

        /// <summary>
        /// Instances are kept in file order, duplicate names included, and are reached by position;
        /// SharePoint's instance dictionary is keyed by instance name.
        /// </summary>
        public KeyValuePair<string, ILobSystemInstance> this[int index]
        {
            get { return this.instances[index]; }
        }

        public INamedLobSystemInstanceDictionary GetLobSystemInstances()
        {
            return this;
        }

        public IEnumerator<KeyValuePair<string, ILobSystemInstance>> GetEnumerator()
        {
            return this.instances.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.instances.GetEnumerator();
        }
    }

    internal sealed class BdcLobSystemInstance : ILobSystemInstance
    {
        private readonly SPFarm farm;
        private readonly XElement xml;

        internal BdcLobSystemInstance(SPFarm farm, XElement xml)
        {
            this.farm = farm;
            this.xml = xml;
        }

        internal string StorePath
        {
            get
            {
                string store = (string)this.xml.Attribute("Store");
                if (string.IsNullOrEmpty(store))
                {
                    throw new InvalidOperationException("The external system instance " + (string)this.xml.Attribute("Name") + " names no Store file.");
                }
                if (Path.IsPathRooted(store) || string.IsNullOrEmpty(this.farm.FilePath))
                {
                    return store;
                }
                return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(this.farm.FilePath)), store);
            }
        }

        /// <summary>The rows of the store; an empty store when its file does not exist yet.</summary>
        internal XDocument Load()
        {
            string path = this.StorePath;
            try
            {
                return File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("Rows"));
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new AccessDeniedException("The external store " + path + " may not be read.", ex);
            }
        }

        internal void Save(XDocument store)
        {
            string path = this.StorePath;
            try
            {
                store.Save(path);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new AccessDeniedException("The external store " + path + " may not be written.", ex);
            }
        }
    }
}
