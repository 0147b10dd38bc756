// The menu that opens on a view's hide-action-menu cell (HideActionMenuControl): ActionMenuControl's hidden menu is
// shown at the pointer, its check boxes call the given scripts, and it closes on a click outside once the pointer
// has left the cell.
var ElriFen_PG_ContextMenu = {
    Current: null,
    HideAllMenusOnClick: false,

    // menuData: {ValueFieldID}; menuItems: [{ItemElementID, CheckBoxElementID, FunctionName}].
    Show: function (event, tableId, menuId, menuData, menuItems, initializeScript, clearScript) {
        var self = ElriFen_PG_ContextMenu;
        self.Hide();
        var menu = document.getElementById(menuId);
        if (!menu) return;
        self.Current = { Table: document.getElementById(tableId), Menu: menu, Data: menuData, Items: menuItems, ClearScript: clearScript };
        for (var i = 0; i < menuItems.length; i++) {
            var checkBox = document.getElementById(menuItems[i].CheckBoxElementID);
            if (checkBox) checkBox.onclick = new Function(menuItems[i].FunctionName);
        }
        eval(initializeScript);
        if (menu.parentNode !== document.body) document.body.appendChild(menu);
        menu.style.left = (event.pageX + 2) + "px";
        menu.style.top = (event.pageY + 2) + "px";
        menu.style.visibility = "visible";
        menu.onmouseenter = self.RemoveHideAllMenus;
        menu.onmouseleave = self.AddHideAllMenus;
        self.HideAllMenusOnClick = false;
        if (event.stopPropagation) event.stopPropagation();
    },

    Hide: function () {
        var self = ElriFen_PG_ContextMenu;
        if (!self.Current) return;
        eval(self.Current.ClearScript);
        self.Current.Menu.style.visibility = "hidden";
        self.Current = null;
    },

    AddHideAllMenus: function () {
        ElriFen_PG_ContextMenu.HideAllMenusOnClick = true;
    },

    RemoveHideAllMenus: function () {
        ElriFen_PG_ContextMenu.HideAllMenusOnClick = false;
    },

    attachEventForElementID: function (elementId, eventName, handler, useCapture) {
        var element = document.getElementById(elementId);
        if (element) element.addEventListener(eventName, handler, !!useCapture);
    }
};

document.addEventListener("mousedown", function () {
    if (ElriFen_PG_ContextMenu.HideAllMenusOnClick) ElriFen_PG_ContextMenu.Hide();
}, false);
