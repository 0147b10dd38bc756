using System;
using System.Collections.Generic;
using System.Xml;

namespace ElriFen.PermissionBoost
{
    /// <summary>
    /// List of field names read from a ViewFields XML element, with each name kept once in document
    /// order.
    /// </summary>
    public class SPViewFields : List<string>
    {
        public static readonly string ViewFieldsTagName = "ViewFields";
        public static readonly string FieldRefTagName = "FieldRef";

        /// <summary>
        /// Attempt to load from the xmlNode.
        ///   example string => <ViewFields><FieldRef Name='UnitName' /><FieldRef Name='UnitCode' /><FieldRef Name='Level' /><FieldRef Name='BU' /></ViewFields>
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static SPViewFields LoadFromXmlNode(XmlNode node)
        {
            SPViewFields viewFields = new SPViewFields();
            // The tag name comparison is exact and case-sensitive, and any other element yields
            // null rather than an empty list.
            if (!node.Name.Equals(SPViewFields.ViewFieldsTagName))
            {
                return null;
            }

            foreach (XmlNode child in node.ChildNodes)
            {
                // Only the first attribute is checked, so a FieldRef whose Name comes after
                // another attribute is skipped. The attribute name itself is matched without
                // regard to case.
                if (child.Name.Equals(SPViewFields.FieldRefTagName) 
                    && child.Attributes.Count > 0
                    && child.Attributes[0].Name.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
                {
                    string fieldRef = child.Attributes[0].Value;
                    // Duplicates are dropped with case-sensitive comparison, so Name='A' twice
                    // gives ["A"], while 'A' and 'a' give both.
                    if(!viewFields.Contains(fieldRef))
                    {
                        viewFields.Add(fieldRef);
                    }
                }
            }
            return viewFields;
        }
    }
}
