/*
 * Holds an installer package description: a title, a logo path and an ordered list of Product
 * entries. It converts to and from XML through XmlSerializerT<Package>. The fields start as empty
 * strings and an empty list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ElriFen.Util.Xml;

namespace ElriFen.PackageInstaller
{
    public  class Package
    {
        private string packageLogo = string.Empty;
        private string packageTitle = string.Empty;
        private List<Product> products = new List<Product>();

        public Package()
        {

        }

        #region Properties

        public string PackageTitle
        {
            get { return packageTitle; }
            set { packageTitle = value; }
        }

        public string PackageLogo
        {
            get { return packageLogo; }
            set { packageLogo = value; }
        }

        public List<Product> Products
        {
            get { return products; }
            set { products = value; }
        }
        #endregion

        /// <summary>
        /// Takes the whole XML document as one string; PackageForm passes the full text of
        /// setup.xml here.
        /// </summary>
        public static Package LoadFromXml(string xml)
        {
            return XmlSerializerT<Package>.Deserialize(xml);
        }
        public string ToXml()
        {
            return XmlSerializerT<Package>.Serialize(this);
        }


    }
}
