// Stand-in for Microsoft.SharePoint.SPFieldMultiChoiceValue, which no registry serves: several choices,
// stored as ";#a;#b;#".
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldMultiChoiceValue
    {
        public const string Delimiter = ";#";

        private readonly List<string> choices = new List<string>();

        public SPFieldMultiChoiceValue()
        {
        }

        public SPFieldMultiChoiceValue(string fieldValue)
        {
            if (string.IsNullOrEmpty(fieldValue))
                return;
            choices.AddRange(fieldValue.Split(new[] { ";#" }, System.StringSplitOptions.RemoveEmptyEntries));
        }

        internal SPFieldMultiChoiceValue(IEnumerable<string> values)
        {
            choices.AddRange(values);
        }

        public int Count { get { return choices.Count; } }

        public string this[int index] { get { return choices[index]; } }

        public void Add(string choice)
        {
            choices.Add(choice);
        }

        public override string ToString()
        {
            return choices.Count == 0 ? string.Empty : ";#" + string.Join(";#", choices) + ";#";
        }
    }
}
