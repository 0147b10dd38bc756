/*
 * Serializable filter settings: the configured columns, how their conditions are joined, and
 * whether the filter panel state is kept.
 */
using System;
using System.Collections.Generic;
namespace ElriFen.ListManagement.AdvancedFilter.Model
{
    [Serializable]
    public class FilterConfiguration
    {
        List<ColumnSetting> columns;
        public List<ColumnSetting> Columns
        {
            get
            {
                // Created on first read, so the getter never returns null, even after null is
                // assigned.
                if (columns == null)
                    columns = new List<ColumnSetting>();
                return columns;
            }
            set { columns = value; }
        }
        public MatchTypes MatchType { get; set; }
        public bool RememberFilterPanelStatus { get; set; }
    }
}
