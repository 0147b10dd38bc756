// On every list view (ViewSelectorAddPoint): what a read-only view's script stands on: attaching handlers by element
// id, and the Source appended to an item's display form link (the page reads the view from it, to show the item
// read only to a person who may not edit that view).
var ElriFen_PermissionBoost_ReadOnlyViews = window.ElriFen_PermissionBoost_ReadOnlyViews || {};

ElriFen_PermissionBoost_ReadOnlyViews.AttachEventForElementID = function (elementId, eventName, handler, useCapture) {
    var element = document.getElementById(elementId);
    if (element) element.addEventListener(eventName, handler, !!useCapture);
};

function ElriFen_PermissionBoost_LinkAppendSource(event) {
    var link = event.target;
    while (link && link.tagName != "A") link = link.parentNode;
    if (!link || typeof ElriFen_PermissionBoost_ReadonlyViewContext_DisplayForm == "undefined") return;
    var href = link.getAttribute("href") || "";
    if (href.indexOf(ElriFen_PermissionBoost_ReadonlyViewContext_DisplayForm) < 0 || /[?&]Source=/i.test(href)) return;
    link.setAttribute("href", href + "&Source=" + encodeURIComponent(window.location.href));
}
