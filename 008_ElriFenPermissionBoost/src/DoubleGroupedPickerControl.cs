namespace ElriFen.PermissionBoost
{
    /// <summary>
    /// User control (DoubleGroupedPickerControl.ascx) holding a <see cref="DoubleGroupedItemPicker"/>.
    /// </summary>
    public class DoubleGroupedPickerControl : System.Web.UI.UserControl
    {
        /// <summary>
        /// Item picker of this control.
        /// </summary>
        public DoubleGroupedItemPicker ItemPicker;
    }
}
