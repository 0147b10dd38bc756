// The people named in the item's own person columns (UserFieldRecipientControl): the advanced choice asks the server
// for the column check boxes again (callback answered as {DataFieldID, DataFieldValue, UserFieldCheckBoxsDivID,
// UserFieldCheckBoxsValue}); the list of check boxes scrolls when it is long.
function ElriFen_PG_ChangeUserFieldAdvanedCheckBox(result, context) {
    var data = eval("(" + result + ")");
    document.getElementById(data.DataFieldID).value = data.DataFieldValue;
    document.getElementById(data.UserFieldCheckBoxsDivID).innerHTML = data.UserFieldCheckBoxsValue;
    ElriFen_PG_DynamicChangeUserListHeight(data.UserFieldCheckBoxsDivID);
}

function ElriFen_PG_DynamicChangeUserListHeight(divId) {
    var div = document.getElementById(divId);
    if (!div) return;
    div.style.height = "";
    div.style.overflowY = "";
    if (div.scrollHeight > 150) {
        div.style.height = "150px";
        div.style.overflowY = "auto";
    }
}
