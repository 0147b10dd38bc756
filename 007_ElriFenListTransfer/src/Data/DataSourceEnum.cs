/*
 * Lists hierarchy node kinds, from site down to item, and two target selection modes.
 */
using System.Collections.Generic;

namespace ElriFen.ListTransfer.Data
{
    internal enum NodeType
    {
        Site,
        Web,
        List,
        Folder,
        Item,
    }

    internal enum TargetSelectType
    {
        Dropdown = 1,
        Input = 2
    }
}
