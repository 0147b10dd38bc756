// A rule part (PermissionPartControl): the people to exclude are shown while "exclude people" is ticked.
function ElriFen_PermissionBoost_CheckExcludePeopleCheckBoxChanged(checkBoxId, excludePeopleTableId) {
    var checkBox = document.getElementById(checkBoxId);
    var table = document.getElementById(excludePeopleTableId);
    if (checkBox && table) table.style.display = checkBox.checked ? "" : "none";
}
