/*
 * Holds a saved filter: a configuration plus operands keyed by column internal name, kept in a
 * serializable dictionary.
 */
using ElriFen.Core.Collection;

namespace ElriFen.ListManagement.AdvancedFilter.Model
{
    public class FilterSetting
    {
        private SerializableDictionary<string, Operand> values;

        public FilterConfiguration Configuration { get; set; }

        public SerializableDictionary<string,Operand> Values
        {
            get
            {
                // Created on first read, so the getter never returns null, even after Values is
                // set to null.
                return this.values ?? (this.values = new SerializableDictionary<string, Operand>());
            }

            set
            {
                this.values = value;
            }
        }
    }
}
