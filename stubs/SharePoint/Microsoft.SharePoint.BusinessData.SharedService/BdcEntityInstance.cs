// Stand-in for the Business Data Connectivity runtime, which no registry serves: a row of an external content type in
// a local store (see BdcService.cs), and the rows a finder returns.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.BusinessData.Runtime;

namespace Microsoft.SharePoint.BusinessData.SharedService
{
    internal sealed class BdcEntityInstance : IEntityInstance
    {
        private readonly BdcEntity entity;
        private readonly BdcLobSystemInstance instance;
        private readonly XElement row;
        private readonly Identity identity;

        internal BdcEntityInstance(BdcEntity entity, BdcLobSystemInstance instance, XElement row)
        {
            this.entity = entity;
            this.instance = instance;
            this.row = new XElement(row);
            BdcField identifier = entity.Fields.FirstOrDefault(f => f.ContainsIdentifier);
            object id = identifier == null ? null : BdcField.Read(row, identifier);
            this.identity = id == null ? null : new Identity(id);
        }

        public object this[string fieldName]
        {
            get { return BdcField.Read(this.row, this.Field(fieldName)); }
            set { BdcField.Write(this.row, this.Field(fieldName).Name, value); }
        }

        /// <summary>
        /// Update and Delete here only rewrite or remove the row in the local store file and never
        /// look for an Updater or Deleter method on the entity; SharePoint runs the entity's
        /// Updater or Deleter method instance against the external system.
        /// </summary>
        public void Update()
        {
            XDocument store = this.instance.Load();
            XElement stored = this.StoredRow(store);
            stored.ReplaceWith(new XElement(this.row));
            this.instance.Save(store);
        }

        public void Delete()
        {
            XDocument store = this.instance.Load();
            this.StoredRow(store).Remove();
            this.instance.Save(store);
        }

        private XElement StoredRow(XDocument store)
        {
            XElement stored = this.identity == null ? null : this.entity.FindRow(store, this.identity);
            if (stored == null)
            {
                throw new ObjectNotFoundException("The " + this.entity.Name + " is no longer in the external store.");
            }
            return stored;
        }

        private BdcField Field(string fieldName)
        {
            BdcField field = this.entity.Fields.FirstOrDefault(f => f.Name == fieldName);
            if (field == null)
            {
                throw new ArgumentException("The external content type " + this.entity.Name + " has no field " + fieldName + ".");
            }
            return field;
        }
    }

    internal sealed class BdcEntityInstanceEnumerator : IEntityInstanceEnumerator
    {
        private readonly List<IEntityInstance> rows;
        private int position = -1;

        internal BdcEntityInstanceEnumerator(List<IEntityInstance> rows)
        {
            this.rows = rows;
        }

        public IEntityInstance Current
        {
            get { return this.rows[this.position]; }
        }

        object System.Collections.IEnumerator.Current
        {
            get { return this.Current; }
        }

        public bool MoveNext()
        {
            if (this.position + 1 >= this.rows.Count)
            {
                this.position = this.rows.Count;
                return false;
            }
            this.position++;
            return true;
        }

        public void Reset()
        {
            this.position = -1;
        }

        public void Dispose()
        {
        }
    }
}
