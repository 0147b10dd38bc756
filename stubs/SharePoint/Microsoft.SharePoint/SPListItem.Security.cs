// Stand-in for Microsoft.SharePoint.SPListItem, which no registry serves: the item as a securable object, and the item
// events fired to the receivers registered on its list, web and site (sp-content's SPListItem
// calls RaiseItemEvent), in the area of sp-security.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPListItem
    {
        internal override XElement SecurableXml { get { return Element; } }

        /// <summary>The folder the item is in (its Folder attribute names it, list-relative), else the list.</summary>
        internal override SPSecurableObject SecurableParent
        {
            get
            {
                string folder = SecurityXml.Get(Element, "Folder", string.Empty).Trim('/');
                if (folder.Length == 0) return ParentList;
                int slash = folder.LastIndexOf('/');
                string parent = slash < 0 ? string.Empty : folder.Substring(0, slash);
                string name = folder.Substring(slash + 1);
                XElement folderItem = ParentList.ItemElements().FirstOrDefault(i => SecurityXml.GetInt(i, "FSObjType") == 1
                    && SecurityXml.Get(i, "Folder", string.Empty).Trim('/') == parent
                    && string.Equals(SecurityXml.Get(i, "Name"), name, StringComparison.OrdinalIgnoreCase));
                return folderItem == null ? (SPSecurableObject)ParentList : new SPListItem(ParentList, folderItem);
            }
        }

        internal override SPWeb SecurableWeb { get { return ParentList.ParentWeb; } }

        partial void RaiseItemEvent(string eventName, ref string errorMessage)
        {
            if (!SPEventReceiverBase.FiringEnabled) return;
            if (!eventName.EndsWith("ing", StringComparison.Ordinal)) Microsoft.SharePoint.Workflow.SPWorkflowHost.OnItemEvent(this, eventName);
            SPEventReceiverType type;
            if (!Enum.TryParse(eventName, out type)) return;
            SPWeb web = ParentList.ParentWeb;
            var owners = new List<XElement> { ParentList.Xml };
            for (SPWeb w = web; w != null; w = w.IsRootWeb ? null : w.ParentWeb) owners.Add(w.Xml);
            owners.Add(web.Site.Xml);
            List<SPEventReceiverDefinition> definitions = owners
                .SelectMany(o => new SPEventReceiverDefinitionCollection(o).Cast<SPEventReceiverDefinition>())
                .Where(d => d.Type == type)
                .OrderBy(d => d.SequenceNumber)
                .ToList();
            if (definitions.Count == 0) return;

            bool before = eventName.EndsWith("ing", StringComparison.Ordinal);
            MethodInfo method = typeof(SPItemEventReceiver).GetMethod(eventName, new[] { typeof(SPItemEventProperties) });
            if (method == null) return;
            var properties = new SPItemEventProperties(this, type);
            var original = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (SPField field in Fields)
            {
                object value = this[field.InternalName];
                if (value == null) continue;
                original[field.InternalName] = value;
                properties.AfterProperties[field.InternalName] = value;
            }

            foreach (SPEventReceiverDefinition definition in definitions)
            {
                SPItemEventReceiver receiver = definition.CreateReceiver() as SPItemEventReceiver;
                if (receiver == null) continue;
                try
                {
                    method.Invoke(receiver, new object[] { properties });
                }
                catch (TargetInvocationException ex)
                {
                    // An exception from an after event reaches the caller here, while SharePoint
                    // runs after events asynchronously by default and keeps their exceptions from
                    // the code that saved the item.
                    if (!before) throw ex.InnerException;
                    errorMessage = ex.InnerException.Message;
                    return;
                }
                if (before && properties.Status != SPEventReceiverStatus.Continue)
                {
                    // CancelNoError also lands here and makes the save throw with the default
                    // message, while SharePoint cancels such a request without an error.
                    errorMessage = string.IsNullOrEmpty(properties.ErrorMessage) ? "An event receiver has canceled the request." : properties.ErrorMessage;
                    return;
                }
            }

            if (before && type != SPEventReceiverType.ItemDeleting)
            {
                foreach (KeyValuePair<string, object> pair in properties.AfterProperties.Pairs)
                {
                    object old;
                    if (!original.TryGetValue(pair.Key, out old) || !Equals(old, pair.Value)) this[pair.Key] = pair.Value;
                }
            }
        }
    }
}
