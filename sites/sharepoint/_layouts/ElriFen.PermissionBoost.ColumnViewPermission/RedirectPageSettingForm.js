// The view rules' redirect page setting (RedirectPageSettingControl): the message boxes are usable only while the
// redirect page is enabled.
function BS_PU_EnableRedirectPageSetting(checkBoxId, viewUnavailableId, allViewUnavailableId, nextViewButtonId, homePageButtonId) {
    var checkBox = document.getElementById(checkBoxId);
    if (!checkBox) return;
    var ids = [viewUnavailableId, allViewUnavailableId, nextViewButtonId, homePageButtonId];
    for (var i = 0; i < ids.length; i++) {
        var box = document.getElementById(ids[i]);
        if (box) box.readOnly = !checkBox.checked;
    }
}
