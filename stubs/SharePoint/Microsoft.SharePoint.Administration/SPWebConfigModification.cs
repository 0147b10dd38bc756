// Stand-in for Microsoft.SharePoint.Administration.SPWebConfigModification, which no registry serves: a change to a
// web application's web.config, kept as a record (<WebConfigModification Name Path Owner Sequence Type Value>
// under the web application's <WebConfigModifications>).
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPWebConfigModification
    {
        public enum SPWebConfigModificationType { EnsureChildNode = 0, EnsureAttribute = 1, EnsureSection = 2 }

        public SPWebConfigModification() { }

        public SPWebConfigModification(string name, string xpath)
        {
            Name = name;
            Path = xpath;
        }

        public string Name { get; set; }

        public string Path { get; set; }

        public string Owner { get; set; }

        public uint Sequence { get; set; }

        public SPWebConfigModificationType Type { get; set; }

        public string Value { get; set; }

        internal XElement ToXml()
        {
            var e = new XElement("WebConfigModification");
            SecurityXml.Set(e, "Name", Name);
            SecurityXml.Set(e, "Path", Path);
            SecurityXml.Set(e, "Owner", Owner);
            SecurityXml.Set(e, "Sequence", Sequence);
            SecurityXml.Set(e, "Type", Type.ToString());
            SecurityXml.Set(e, "Value", Value);
            return e;
        }

        internal static SPWebConfigModification FromXml(XElement e)
        {
            uint sequence;
            uint.TryParse(SecurityXml.Get(e, "Sequence"), out sequence);
            return new SPWebConfigModification(SecurityXml.Get(e, "Name"), SecurityXml.Get(e, "Path"))
            {
                Owner = SecurityXml.Get(e, "Owner"),
                Sequence = sequence,
                Type = SecurityXml.GetEnum(e, "Type", SPWebConfigModificationType.EnsureChildNode),
                Value = SecurityXml.Get(e, "Value"),
            };
        }
    }

    /// <summary>The web.config modifications of a web application, written to its element as they are added and removed.</summary>
    internal sealed class SPWebConfigModificationCollection : System.Collections.ObjectModel.Collection<SPWebConfigModification>
    {
        readonly XElement owner;
        readonly bool loading;

        public SPWebConfigModificationCollection(XElement owner)
        {
            this.owner = owner;
            loading = true;
            foreach (XElement e in SecurityXml.Children(owner, "WebConfigModifications", "WebConfigModification"))
                Add(SPWebConfigModification.FromXml(e));
            loading = false;
        }

        /// <summary>
        /// Each insert, remove, replace or clear rewrites the web application's
        /// WebConfigModifications element at once. SharePoint stores the collection only when the
        /// web application's Update is called. Here Update only saves the farm file, so a change is
        /// already in the element before Update runs.
        /// </summary>
        void Write()
        {
            if (loading) return;
            XElement container = SecurityXml.Child(owner, "WebConfigModifications");
            container.RemoveNodes();
            foreach (SPWebConfigModification m in this) container.Add(m.ToXml());
        }

        protected override void InsertItem(int index, SPWebConfigModification item) { base.InsertItem(index, item); Write(); }

        protected override void RemoveItem(int index) { base.RemoveItem(index); Write(); }

        protected override void SetItem(int index, SPWebConfigModification item) { base.SetItem(index, item); Write(); }

        protected override void ClearItems() { base.ClearItems(); Write(); }
    }
}
