// The ribbon command choice (RibbonUISelectionControl): a click on an icon turns its command off or on again; the
// disabled icons are greyed ("elrifen-cui-disabled" on the icon's "_Float" span) and their commands are kept in
// the hidden field "<control>_enabled", joined by ";#".
function ElriFen_PermissionBoost_RibbonIconClick(disabledCommandsFieldId, iconId) {
    var field = document.getElementById(disabledCommandsFieldId);
    var icon = document.getElementById(iconId);
    var image = document.getElementById(iconId + "_Float");
    var command = icon.getAttribute("_command");
    var commands = field.value == "" ? [] : field.value.split(";#");
    var index = commands.indexOf(command);
    if (index >= 0) {
        commands.splice(index, 1);
        image.className = image.className.replace(/\s*elrifen-cui-disabled/g, "");
    } else {
        commands.push(command);
        image.className += " elrifen-cui-disabled";
    }
    field.value = commands.join(";#");
}
