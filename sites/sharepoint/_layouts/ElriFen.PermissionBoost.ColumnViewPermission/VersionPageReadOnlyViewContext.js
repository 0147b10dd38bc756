// The version history page opened from a read-only view (SiteActionAddPoint): the view it came from, as the page was
// given it (fromview, else the view page in Source).
var ElriFen_PermissionBoost_VersionPageFromView = (function () {
    var match = /[?&]fromview=([^&]*)/i.exec(window.location.search) || /[?&]Source=([^&]*)/i.exec(window.location.search);
    return match ? (/fromview=/i.test(match[0]) ? "fromview=" : "Source=") + match[1] : "";
})();
