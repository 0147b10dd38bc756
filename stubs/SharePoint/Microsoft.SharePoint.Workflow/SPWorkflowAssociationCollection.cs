// Stand-in for SharePoint (Microsoft.SharePoint.Workflow): the workflow associations of a list, a web or
// a content type, read from and written to its <WorkflowAssociations> element.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Workflow
{
    public partial class SPWorkflowAssociationCollection : IEnumerable<SPWorkflowAssociation>
    {
        private readonly XElement owner;

        // owner is the list, web or content type element; save writes the farm after a change.
        internal SPWorkflowAssociationCollection(XElement owner, Action save)
        {
            this.owner = owner;
            Save = save;
        }

        internal Action Save { get; private set; }

        private XElement Container
        {
            get
            {
                XElement container = owner.Element("WorkflowAssociations");
                if (container == null)
                {
                    container = new XElement("WorkflowAssociations");
                    owner.Add(container);
                }
                return container;
            }
        }

        private List<SPWorkflowAssociation> Items
        {
            get
            {
                List<SPWorkflowAssociation> items = new List<SPWorkflowAssociation>();
                XElement container = owner.Element("WorkflowAssociations");
                if (container != null)
                {
                    foreach (XElement element in container.Elements("WorkflowAssociation"))
                    {
                        items.Add(new SPWorkflowAssociation(element) { Collection = this });
                    }
                }
                return items;
            }
        }

        public int Count
        {
            get { return Items.Count; }
        }

        public SPWorkflowAssociation this[int index]
        {
            get { return Items[index]; }
        }

        public SPWorkflowAssociation this[Guid associationId]
        {
            get
            {
                foreach (SPWorkflowAssociation association in Items)
                {
                    if (association.Id == associationId)
                    {
                        return association;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// This stub looks associations up by base template or by id only; SharePoint's collection
        /// also has GetAssociationByName.
        /// </summary>
        public SPWorkflowAssociation GetAssociationByBaseID(Guid baseTemplateId)
        {
            foreach (SPWorkflowAssociation association in Items)
            {
                if (association.BaseId == baseTemplateId)
                {
                    return association;
                }
            }
            return null;
        }

        public SPWorkflowAssociation Add(SPWorkflowAssociation association)
        {
            if (association == null)
            {
                throw new ArgumentNullException("association");
            }
            if (this[association.Id] != null)
            {
                throw new SPException("The workflow association " + association.Name + " already exists.");
            }
            XElement element = new XElement(association.Xml);
            Container.Add(element);
            SaveChanges();
            return new SPWorkflowAssociation(element) { Collection = this };
        }

        // Writes the settings of an association read from (or a copy of one in) this collection.
        public void Update(SPWorkflowAssociation association)
        {
            if (association == null)
            {
                throw new ArgumentNullException("association");
            }
            XElement existing = Find(association.Id);
            if (existing == null)
            {
                throw new SPException("The workflow association " + association.Name + " does not exist.");
            }
            if (existing != association.Xml)
            {
                existing.ReplaceWith(association.Xml = new XElement(association.Xml));
            }
            SaveChanges();
        }

        public void Remove(SPWorkflowAssociation association)
        {
            if (association == null)
            {
                throw new ArgumentNullException("association");
            }
            Remove(association.Id);
        }

        /// <summary>
        /// Internal in this stub, while SharePoint's SPWorkflowAssociationCollection has a public
        /// Remove that takes an association id.
        /// </summary>
        internal void Remove(Guid associationId)
        {
            XElement existing = Find(associationId);
            if (existing != null)
            {
                existing.Remove();
                SaveChanges();
            }
        }

        public IEnumerator<SPWorkflowAssociation> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private XElement Find(Guid associationId)
        {
            XElement container = owner.Element("WorkflowAssociations");
            if (container == null)
            {
                return null;
            }
            foreach (XElement element in container.Elements("WorkflowAssociation"))
            {
                if (new SPWorkflowAssociation(element).Id == associationId)
                {
                    return element;
                }
            }
            return null;
        }

        private void SaveChanges()
        {
            if (Save != null)
            {
                Save();
            }
        }

        internal SPWeb ParentWeb { get; set; }

        internal SPList ParentList { get; set; }

        internal SPContentType ParentContentType { get; set; }
    }
}
