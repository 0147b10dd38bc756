// The people section of a rule part (PeopleSelectionControl): "all users" hides the parts that name people, "the
// following people" shows them.
function ElriFen_PG_HidePeopleSelectionSection(peoplePanelId, userFieldPanelId, listFieldPanelId, anonymousPanelId) {
    var ids = [peoplePanelId, userFieldPanelId, listFieldPanelId, anonymousPanelId];
    for (var i = 0; i < ids.length; i++) {
        var panel = document.getElementById(ids[i]);
        if (panel) panel.style.display = "none";
    }
}

function ElriFen_PG_ShowPeopleSelectionSection(peoplePanelId, userFieldPanelId, listFieldPanelId, anonymousPanelId) {
    var ids = [peoplePanelId, userFieldPanelId, listFieldPanelId, anonymousPanelId];
    for (var i = 0; i < ids.length; i++) {
        var panel = document.getElementById(ids[i]);
        if (panel) panel.style.display = "";
    }
}
