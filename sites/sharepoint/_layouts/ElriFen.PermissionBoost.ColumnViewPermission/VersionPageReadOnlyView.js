// The version history page opened from a read-only view (SiteActionAddPoint): a version's link opens the display form
// (told the view it comes from, so it stays read only); every other link to the item is disabled.
function ElriFen_PermissionBoost_DisableVersionPageAllItemLink(displayFormUrl) {
    var table = document.getElementById("VersionsTable") || document.body;
    var links = table.getElementsByTagName("a");
    for (var i = 0; i < links.length; i++) {
        var href = links[i].getAttribute("href") || "";
        if (displayFormUrl && href.indexOf(displayFormUrl) >= 0) {
            if (ElriFen_PermissionBoost_VersionPageFromView && href.indexOf(ElriFen_PermissionBoost_VersionPageFromView) < 0) {
                links[i].setAttribute("href", href + "&" + ElriFen_PermissionBoost_VersionPageFromView);
            }
        } else {
            links[i].removeAttribute("href");
            links[i].removeAttribute("onclick");
        }
    }
}
