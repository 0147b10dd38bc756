// A view the person may see but not edit (ViewSelectorAddPoint): its items open in the display form, told which view
// they come from (fromview), and nothing on it opens an item's edit form. The display form's URL
// (ElriFen_PermissionBoost_ReadonlyViewContext_DisplayForm, relative to the web) is set by a script after this call,
// so the links are mended once the page is read.
var ElriFen_PermissionBoost_ReadOnlyViews = window.ElriFen_PermissionBoost_ReadOnlyViews || {};

ElriFen_PermissionBoost_ReadOnlyViews.EnsureView = function (viewId) {
    var ensure = function () {
        var displayForm = null;
        if (typeof ElriFen_PermissionBoost_ReadonlyViewContext_DisplayForm != "undefined") {
            displayForm = _spPageContextInfo.webServerRelativeUrl.replace(/\/$/, "") + "/" + ElriFen_PermissionBoost_ReadonlyViewContext_DisplayForm;
        }
        var links = document.getElementsByTagName("a");
        for (var i = 0; i < links.length; i++) {
            var href = links[i].getAttribute("href") || "";
            var match = /\/EditForm\.aspx\?(?:.*&)?ID=(\d+)/i.exec(href);
            if (match && displayForm) href = displayForm + match[1];
            if (/\/DispForm\.aspx\?/i.test(href) && !/[?&]fromview=/i.test(href)) {
                links[i].setAttribute("href", href + "&fromview=" + encodeURIComponent(viewId));
            }
        }
    };
    if (document.readyState == "loading") document.addEventListener("DOMContentLoaded", ensure);
    else ensure();
};
