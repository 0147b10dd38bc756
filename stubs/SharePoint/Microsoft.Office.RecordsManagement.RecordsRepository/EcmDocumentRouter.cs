// Stand-in for Microsoft.Office.RecordsManagement.RecordsRepository.EcmDocumentRouter, which no registry serves: applies
// the Content Organizer rules of a web (see EcmDocumentRoutingWeb.cs). The product calls its non-public
// RouteFileToFinalLocationNowAsSystem by reflection.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint;

namespace Microsoft.Office.RecordsManagement.RecordsRepository
{
    public partial class EcmDocumentRouter
    {
        private readonly SPWeb web;

        internal EcmDocumentRouter(SPWeb web)
        {
            this.web = web;
        }

        /// <summary>Moves the item's file, with the values of the columns the target library has too, to the folder of
        /// the first enabled rule for its content type (or to finalDestination when one is given). True when the file
        /// was moved.</summary>
        private bool RouteFileToFinalLocationNowAsSystem(SPListItem item, SPWeb web, SPUser user, string comment, string finalDestination, object currentDestination)
        {
            if (item == null || item.File == null)
            {
                return false;
            }
            string target = string.IsNullOrEmpty(finalDestination) ? this.FindTarget(item.ContentType == null ? null : item.ContentType.Name) : finalDestination;
            if (string.IsNullOrEmpty(target))
            {
                return false;
            }
            SPFolder folder = this.web.GetFolder(target);
            if (!folder.Exists)
            {
                return false;
            }
            SPFile file = item.File;
            SPListItem moved = folder.Files.Add(file.Name, file.OpenBinary(), true).Item;
            Dictionary<string, SPField> targetFields = new Dictionary<string, SPField>();
            foreach (SPField field in moved.Fields)
            {
                targetFields[field.InternalName] = field;
            }
            foreach (SPField field in item.Fields)
            {
                SPField targetField;
                if (!field.ReadOnlyField && targetFields.TryGetValue(field.InternalName, out targetField) && !targetField.ReadOnlyField)
                {
                    moved[field.InternalName] = item[field.InternalName];
                }
            }
            moved.Update();
            file.Delete();
            return true;
        }

        private string FindTarget(string contentTypeName)
        {
            XElement rules = this.web.Xml.Elements("List").FirstOrDefault(l => string.Equals((string)l.Attribute("Url"), "RoutingRules", StringComparison.OrdinalIgnoreCase));
            if (rules == null || contentTypeName == null)
            {
                return null;
            }
            return rules.Elements("Items").Elements("Item")
                .Where(i => Value(i, "RoutingEnabled") != "0"
                    && string.Equals(Value(i, "RoutingContentType"), contentTypeName, StringComparison.OrdinalIgnoreCase)
                    && !string.IsNullOrEmpty(Value(i, "RoutingTargetPath")))
                .OrderBy(i => double.Parse(Value(i, "RoutingPriority") ?? "5", CultureInfo.InvariantCulture))
                .Select(i => Value(i, "RoutingTargetPath"))
                .FirstOrDefault();
        }

        private static string Value(XElement item, string name)
        {
            XElement value = item.Elements("Value").FirstOrDefault(v => (string)v.Attribute("Name") == name);
            return value == null ? null : value.Value;
        }
    }
}
