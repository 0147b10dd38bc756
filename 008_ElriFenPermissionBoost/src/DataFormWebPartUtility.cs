using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;

namespace ElriFen.PermissionBoost
{
    /// <summary>
    /// Column permission on data form web parts: the columns a user may not read are taken out of the web part's XSLT.
    /// </summary>
    internal static class DataFormWebPartUtility
    {
        /// <summary>
        /// The id of the list the web part's data source reads; throws when it reads no list.
        /// </summary>
        internal static Guid GetListIDFromDataFormWebPart(DataFormWebPart dataFormWebPart)
        {
            SPDataSource dataSource = dataFormWebPart.DataSource as SPDataSource;
            if (dataSource == null || dataSource.List == null)
                throw new ArgumentException("The data form web part reads no SharePoint list.");
            return dataSource.List.ID;
        }

        /// <summary>
        /// Removes from the XSLT every element that reads a column the user may not read. True when the XSLT changed.
        /// </summary>
        internal static bool SetPermissionForXsltField(DataFormWebPart dataFormWebPart, SPWeb web, SPUser user)
        {
            if (string.IsNullOrEmpty(dataFormWebPart.Xsl))
                return false;
            SPList list;
            try
            {
                list = web.Lists[GetListIDFromDataFormWebPart(dataFormWebPart)];
            }
            catch (ArgumentException)
            {
                return false;
            }
            PermissionSetting setting = ProjectGlobal.GetColumnPermissionSetting(list);
            if (setting == null)
                return false;
            List<string> hiddenFields = new List<string>();
            foreach (SPField field in list.Fields)
            {
                if (!setting.CanReadColumnInView(field.InternalName, user, web))
                    hiddenFields.Add(field.InternalName);
            }
            if (hiddenFields.Count == 0)
                return false;

            XDocument xsl = XDocument.Parse(dataFormWebPart.Xsl);
            List<XElement> readers = xsl.Descendants()
                .Where(element => element.Attributes().Any(attribute => ReadsField(attribute.Value, hiddenFields)))
                .ToList();
            if (readers.Count == 0)
                return false;
            foreach (XElement reader in readers)
            {
                if (reader.Parent != null)
                    reader.Remove();
            }
            dataFormWebPart.Xsl = xsl.ToString();
            return true;
        }

        /// <summary>
        /// Makes the web part build its transform again from the XSLT it holds now.
        /// </summary>
        internal static void ResetXslCache(DataFormWebPart dataFormWebPart)
        {
            string xsl = dataFormWebPart.Xsl;
            dataFormWebPart.Xsl = null;
            dataFormWebPart.Xsl = xsl;
        }

        private static bool ReadsField(string xpath, List<string> fieldNames)
        {
            foreach (string fieldName in fieldNames)
            {
                int index = xpath.IndexOf("@" + fieldName, StringComparison.Ordinal);
                while (index >= 0)
                {
                    int end = index + fieldName.Length + 1;
                    if (end == xpath.Length || !(char.IsLetterOrDigit(xpath[end]) || xpath[end] == '_'))
                        return true;
                    index = xpath.IndexOf("@" + fieldName, end, StringComparison.Ordinal);
                }
            }
            return false;
        }
    }
}
