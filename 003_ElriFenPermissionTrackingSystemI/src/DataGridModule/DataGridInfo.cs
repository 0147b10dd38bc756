/*
 * Grid payload that pairs a type label with its rows and column layout entries.
 */
using System.Collections.Generic;

namespace ElriFen.PermissionTracking.SystemInterface.DataGridModule
{
    public class DataGridInfo<T>
    {
        public string DataGridType;
        public List<T> Items;
        public List<DataGridStructure> Structure;
    }
}
