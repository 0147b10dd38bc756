/*
 * Holds the site-wide display defaults of the calendar: the initial view, which toolbar features
 * show, agenda options, column renames and a fallback color scheme. Source profiles whose
 * ByDefaultColor is set take these BackgroundColor, TextColor and BorderColor values when
 * ColorByDefault is false. The class is marked Serializable and exposes public get/set members, so
 * it can round-trip through serializers.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ElriFen.Calendar.Model
{
    [Serializable]
    public class BasicSettingProfile
    {
        public CalendarViewType DefaultView
        {
            get => this.defaultView;
            set => this.defaultView = value;
        }

        public bool ShowDataSourceFilter
        {
            get => this.showDataSourceFilter;
            set => this.showDataSourceFilter = value;
        }

        public bool ShowPrint
        {
            get => this.showPrint;
            set => this.showPrint = value;
        }

        public bool ShowTooltip
        {
            get => this.showTooltip;
            set => this.showTooltip = value;
        }

        /// <summary>
        /// Defaults to true, which gives profiles that ask for default colors no explicit colors at
        /// all.
        /// </summary>
        public bool ColorByDefault { get; set; } = true;

        public bool AutoRefreshCheck { get; set; }

        public bool ExpandAll { get; set; }

        public string RefreshTime { get; set; }

        /// <summary>
        /// Month is the view used when nothing else is stored.
        /// </summary>
        private CalendarViewType defaultView = CalendarViewType.Month;

        private bool showDataSourceFilter = true;

        private bool showPrint = true;

        private bool showTooltip = true;

        public AgendViewShow AgendViewShowMode { get; set; }

        public List<AgendaColumnRenameItem> AgendaColumnRenameItems
        {
            get => this.agendaColumnRenameItems;
            set => this.agendaColumnRenameItems = value;
        }

        private List<AgendaColumnRenameItem> agendaColumnRenameItems;

        public string BackgroundColor { get; set; }

        public string TextColor { get; set; }

        public string BorderColor { get; set; }
    }
}
