namespace ElriFen.SharePoint.WebControls
{
    /// <summary>
    /// A column offered by a picker, with the site, web, list and field it comes from.
    /// </summary>
    public class ColumnPickerItem : PickerItem
    {
        public string SiteID { get; set; }

        public string WebID { get; set; }

        public string ListID { get; set; }

        public string FieldID { get; set; }

        public string FieldTitle { get; set; }

        public string FieldType { get; set; }
    }
}
