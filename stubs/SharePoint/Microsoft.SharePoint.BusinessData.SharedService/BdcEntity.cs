// Stand-in for the Business Data Connectivity runtime, which no registry serves: an external content type of the farm
// file (see BdcService.cs) and its operations on the rows of a local store.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.BusinessData.MetadataModel;
using Microsoft.BusinessData.MetadataModel.Collections;
using Microsoft.BusinessData.Runtime;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint.BusinessData.SharedService
{
    internal sealed class BdcEntity : IEntity
    {
        internal BdcEntity(SPFarm farm, XElement xml)
        {
            this.Farm = farm;
            this.Xml = xml;
        }

        internal SPFarm Farm { get; }

        internal XElement Xml { get; }

        public long Id
        {
            get { return (long?)this.Xml.Attribute("Id") ?? 0; }
        }

        public string Name
        {
            get { return (string)this.Xml.Attribute("Name"); }
        }

        public string Namespace
        {
            get { return (string)this.Xml.Attribute("Namespace"); }
        }

        internal List<BdcField> Fields
        {
            get { return this.Xml.Elements("Field").Select(x => new BdcField(x)).ToList(); }
        }

        public ILobSystem GetLobSystem()
        {
            return new BdcLobSystem(this.Farm, this.Xml.Parent);
        }

        public IMethodInstance GetMethodInstance(string methodInstanceName, MethodInstanceType methodInstanceType)
        {
            // Only the name is checked in this stub and methodInstanceType is ignored, unlike the
            // BDC runtime, which looks the method instance up by both name and type.
            this.Method(methodInstanceName);
            return new BdcMethodInstance();
        }

        public IView GetFinderView(string methodInstanceName)
        {
            this.Method(methodInstanceName);
            return new BdcView(this);
        }

        public IView GetCreatorView(string methodInstanceName)
        {
            this.Method(methodInstanceName);
            return new BdcView(this);
        }

        public IEntityInstanceEnumerator FindFiltered(IFilterCollection filters, ILobSystemInstance lobSystemInstance)
        {
            BdcLobSystemInstance instance = (BdcLobSystemInstance)lobSystemInstance;
            XDocument store = instance.Load();
            // The filters are ignored in this stub, so every row of this entity comes back, unlike
            // the BDC runtime, which passes them to the finder to narrow the result.
            return new BdcEntityInstanceEnumerator(store.Root.Elements("Row")
                .Where(r => (string)r.Attribute("Entity") == this.Name)
                .Select(r => (IEntityInstance)new BdcEntityInstance(this, instance, r))
                .ToList());
        }

        public IEntityInstance FindSpecific(Identity identity, string specificFinderName, ILobSystemInstance lobSystemInstance)
        {
            this.Method(specificFinderName);
            BdcLobSystemInstance instance = (BdcLobSystemInstance)lobSystemInstance;
            XElement row = this.FindRow(instance.Load(), identity);
            if (row == null)
            {
                throw new ObjectNotFoundException("No " + this.Name + " has the identity " + identity + ".");
            }
            return new BdcEntityInstance(this, instance, row);
        }

        /// <summary>Adds a row with the values; an empty Guid or integer identifier gets a new value. Returns its identity.</summary>
        public Identity Create(IFieldValueDictionary fieldValueDictionary, ILobSystemInstance lobSystemInstance)
        {
            BdcLobSystemInstance instance = (BdcLobSystemInstance)lobSystemInstance;
            XDocument store = instance.Load();
            XElement row = new XElement("Row", new XAttribute("Entity", this.Name));
            BdcField identifier = this.Fields.FirstOrDefault(f => f.ContainsIdentifier);
            foreach (BdcField field in this.Fields)
            {
                object value = fieldValueDictionary[field.Name];
                if (identifier != null && field.Name == identifier.Name)
                {
                    value = this.NewIdentifier(store, field, value);
                }
                BdcField.Write(row, field.Name, value);
            }
            if (identifier != null && this.FindRow(store, new Identity(BdcField.Read(row, identifier))) != null)
            {
                throw new InvalidOperationException("A " + this.Name + " with this identifier exists already.");
            }
            store.Root.Add(row);
            instance.Save(store);
            return identifier == null ? null : new Identity(BdcField.Read(row, identifier));
        }

        internal XElement FindRow(XDocument store, Identity identity)
        {
            BdcField identifier = this.Fields.FirstOrDefault(f => f.ContainsIdentifier);
            if (identifier == null)
            {
                throw new InvalidOperationException("The external content type " + this.Name + " has no identifier.");
            }
            object wanted = BdcField.Convert(identifier.TypeName, identity.GetIdentifierValues()[0].ToString());
            return store.Root.Elements("Row").FirstOrDefault(r => (string)r.Attribute("Entity") == this.Name
                && object.Equals(BdcField.Read(r, identifier), wanted));
        }

        private object NewIdentifier(XDocument store, BdcField field, object value)
        {
            Type type = field.ClrType;
            if (type == typeof(Guid) && (value == null || (Guid)value == Guid.Empty))
            {
                return Guid.NewGuid();
            }
            if ((type == typeof(int) || type == typeof(long)) && (value == null || System.Convert.ToInt64(value) == 0))
            {
                long max = store.Root.Elements("Row").Where(r => (string)r.Attribute("Entity") == this.Name)
                    .Select(r => BdcField.Read(r, field)).Where(v => v != null).Select(v => System.Convert.ToInt64(v))
                    .DefaultIfEmpty(0).Max();
                return type == typeof(int) ? (object)(int)(max + 1) : max + 1;
            }
            return value;
        }

        private XElement Method(string name)
        {
            XElement method = this.Xml.Elements("Method").FirstOrDefault(x => (string)x.Attribute("Name") == name);
            if (method == null)
            {
                throw new ArgumentException("The external content type " + this.Name + " has no operation " + name + ".");
            }
            return method;
        }
    }
}
