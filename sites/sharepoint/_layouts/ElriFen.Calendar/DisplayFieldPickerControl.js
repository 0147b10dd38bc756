/* Calendar Rollup (009): the shown-fields picker (DisplayFieldPickerControl over SharePoint's GroupedItemPicker): the up
   and down buttons move the chosen field in the result list, and are usable only while one field is chosen there. The
   order is kept in the picker's hidden field (<picker id>_data, the chosen ids one a line), which the server reads. */
function SPB_Selection_OnChange(resultId, upId, downId) {
    var result = document.getElementById(resultId), index = result ? result.selectedIndex : -1;
    var up = document.getElementById(upId), down = document.getElementById(downId);
    if (up) up.disabled = index <= 0;
    if (down) down.disabled = index < 0 || index >= result.options.length - 1;
}

(function () {
    function move(resultId, upId, downId, by) {
        var result = document.getElementById(resultId), index = result.selectedIndex, to = index + by;
        if (index < 0 || to < 0 || to >= result.options.length) return false;
        var option = result.options[index];
        result.removeChild(option);
        result.insertBefore(option, result.options[to] || null);
        result.selectedIndex = to;
        var data = document.getElementById(resultId.replace(/ResultSelect$/, 'ItemPicker') + '_data');
        if (data) data.value = Array.prototype.map.call(result.options, function (o) { return o.value; }).join('\n');
        SPB_Selection_OnChange(resultId, upId, downId);
        return false;
    }

    window.SPB_SelectionMoveUp = function (resultId, upId, downId, picker) {
        return move(resultId, upId, downId, -1);
    };

    window.SPB_SelectionMoveDown = function (resultId, upId, downId, picker) {
        return move(resultId, upId, downId, 1);
    };
})();
