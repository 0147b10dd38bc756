/* Calendar Rollup (009): the source's colour setting (ColorSettingControl): by default, or custom, whose colour pickers
   (background and text) are shown in its panel only while custom is chosen (value 1). */
function SPB_ColorSettingControl_ColorTypeChanged(list, panelId) {
    var panel = document.getElementById(panelId), chosen = list.querySelector('input:checked');
    if (panel && chosen) panel.style.display = chosen.value === '1' ? '' : 'none';
}
