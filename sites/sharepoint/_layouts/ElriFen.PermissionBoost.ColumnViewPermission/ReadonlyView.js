// A view the person may see but not edit (ViewSelectorAddPoint): its items open in the display form, told which view
// they come from (fromview), and nothing on it opens an item's edit form.
var ElriFen_PermissionBoost_ReadOnlyViews = window.ElriFen_PermissionBoost_ReadOnlyViews || {};

ElriFen_PermissionBoost_ReadOnlyViews.EnsureView = function (viewId) {
    var links = document.getElementsByTagName("a");
    for (var i = 0; i < links.length; i++) {
        var href = links[i].getAttribute("href") || "";
        var match = /\/EditForm\.aspx\?(?:.*&)?ID=(\d+)/i.exec(href);
        if (match && typeof ElriFen_PermissionBoost_ReadonlyViewContext_DisplayForm != "undefined") {
            href = ElriFen_PermissionBoost_ReadonlyViewContext_DisplayForm + match[1];
        }
        if (/\/DispForm\.aspx\?/i.test(href) && !/[?&]fromview=/i.test(href)) {
            links[i].setAttribute("href", href + "&fromview=" + encodeURIComponent(viewId));
        }
    }
};
