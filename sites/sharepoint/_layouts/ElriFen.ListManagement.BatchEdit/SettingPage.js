// Batch Edit (023): the script of SettingPage.aspx, the switches of a list. A switch that depends on another is
// offered only while that one is on, as the page's code-behind (SetControlVisibility) has it on load.
function SPB_SettingPage_SetSectionWidth(sectionId) {
    var section = document.getElementById(sectionId);
    if (section) section.style.width = '100%';
}

function SPB_SettingPage_Enable(box, enabled) {
    box.disabled = !enabled;
    if (box.parentNode.className == 'aspNetDisabled' && enabled) box.parentNode.className = '';
}

// The product on or off (the first choice is on): every switch follows it.
function SPB_SettingPage_FunctionSwitchCheckChanged(list, switches) {
    var on = list.getElementsByTagName('input')[0].checked;
    SPB_SettingPage_Enable(switches.checkinSwitch, on);
    SPB_SettingPage_Enable(switches.discardCheckOutSwitch, on);
    SPB_SettingPage_Enable(switches.uploadSwitch, on);
    SPB_SettingPage_Enable(switches.replaceSwitch, on && switches.uploadSwitch.checked);
    SPB_SettingPage_Enable(switches.propertySwitch, on);
    SPB_SettingPage_Enable(switches.forceInputSwitch, on && switches.propertySwitch.checked);
    SPB_SettingPage_Enable(switches.hidetitleSwitch, on && switches.propertySwitch.checked);
}

// Replacing the upload menu needs upload and edit.
function SPB_SettingPage_UploadSwitchCheckChanged(box, switches) {
    SPB_SettingPage_Enable(switches.replaceSwitch, box.checked);
}

// Required fields and hiding Title need the edit of document properties.
function SPB_SettingPage_PropertySwitchCheckChanged(box, switches) {
    SPB_SettingPage_Enable(switches.forceInputSwitch, box.checked);
    SPB_SettingPage_Enable(switches.hidetitleSwitch, box.checked);
}
