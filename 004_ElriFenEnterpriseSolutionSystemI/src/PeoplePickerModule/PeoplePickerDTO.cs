/*
 * Result of resolving one input name: the name as passed in and its matching entries. Both are set
 * only through the constructor.
 */
using System.Collections.Generic;

namespace ElriFen.EnterpriseSolution.SystemInterface.PeoplePickerModule
{
    public class PeoplePickerDTO
    {
        public PeoplePickerDTO(string passInName, IList<PeoplePickerEntry> entries)
        {
            PassInName = passInName;
            Entries = entries;
        }

        public string PassInName { get; private set; }

        public IList<PeoplePickerEntry> Entries { get; private set; }
    }
}
