using System.Collections.Generic;

namespace ElriFen.PermissionBoost
{
    /// <summary>
    /// User control (DoubleGroupedPickerControl.ascx) holding a <see cref="DoubleGroupedItemPicker"/>.
    /// </summary>
    public class DoubleGroupedPickerControl : System.Web.UI.UserControl, IStartupScriptControl
    {
        /// <summary>
        /// Item picker of this control.
        /// </summary>
        public DoubleGroupedItemPicker ItemPicker;

        /// <summary>
        /// The picker's set-up, run by the client after a callback has drawn this control (as GroupedPickerControl's).
        /// </summary>
        public List<string> StartUpScripts
        {
            get { return new List<string> { ItemPicker.InitializeScript }; }
        }
    }
}
