/*
 * Pairs a list of grid rows with the column layout used to show them.
 */
using System.Collections.Generic;

namespace ElriFen.EnterpriseSolution.SystemInterface.DataGridModule
{
    public struct DataGridInfo<T>
    {
        public List<T> Items { get; set; }

        public List<DataGridStructure> Structures { get; set; }
    }
}
