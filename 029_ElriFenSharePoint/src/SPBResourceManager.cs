using System.Collections.Generic;

namespace ElriFen.SharePoint
{
    /// <summary>
    /// The resource files of one product in one language: the product's Core, Common and UI files, and any
    /// other file by name (see SPBResourceReader for where they live).
    /// </summary>
    public class SPBResourceManager
    {
        private static readonly Dictionary<string, SPBResourceManager> managers = new Dictionary<string, SPBResourceManager>();

        private readonly string product;
        private readonly uint lcid;
        private readonly Dictionary<string, SPBResourceReader> readers = new Dictionary<string, SPBResourceReader>();

        private SPBResourceManager(string product, uint lcid)
        {
            this.product = product;
            this.lcid = lcid;
        }

        public static SPBResourceManager GetManager(string product, uint lcid)
        {
            string key = product + "|" + lcid;
            lock (managers)
            {
                SPBResourceManager manager;
                if (!managers.TryGetValue(key, out manager))
                {
                    manager = new SPBResourceManager(product, lcid);
                    managers[key] = manager;
                }
                return manager;
            }
        }

        public string Product
        {
            get { return product; }
        }

        public uint LCID
        {
            get { return lcid; }
        }

        public SPBResourceReader Core
        {
            get { return GetResourceReader("Core"); }
        }

        public SPBResourceReader Common
        {
            get { return GetResourceReader("Common"); }
        }

        public SPBResourceReader UI
        {
            get { return GetResourceReader("UI"); }
        }

        /// <summary>
        /// The product's resource file of that name: the .resx named "product.fileName".
        /// </summary>
        public SPBResourceReader GetResourceReader(string fileName)
        {
            lock (readers)
            {
                SPBResourceReader reader;
                if (!readers.TryGetValue(fileName, out reader))
                {
                    reader = new SPBResourceReader(product + "." + fileName, lcid);
                    readers[fileName] = reader;
                }
                return reader;
            }
        }
    }
}
