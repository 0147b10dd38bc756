/* Calendar Rollup (009): a colour picker of the colour setting (ColorPickerControl). Its swatch and link open the colour
   page (ColorPickerPage.aspx) in SharePoint's dialog; the colour it closes with (OK, #RRGGBB) goes into the picker's
   hidden value (read by the server), its swatch and the event bar's preview (background or text colour). */
function SPB_ColorPickerControl_ShowColorPicker(title, url, config) {
    SP.UI.ModalDialog.showModalDialog({
        title: title,
        url: url,
        dialogReturnValueCallback: function (result, color) {
            if (result !== SP.UI.DialogResult.OK || !color) return;
            config.valueContainer.value = color;
            config.displayer.style.backgroundColor = color;
            if (config.previewControl) config.previewControl.style[config.colorAttribute] = color;
        }
    });
    return false;
}
