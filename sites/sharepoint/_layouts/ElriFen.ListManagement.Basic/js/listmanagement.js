// List Management's client entry points: the settings menu entry (CustomSetting, "ElriFen.ListManagement.SettingHandler()")
// opens the List Management settings of the current list.
window.ElriFen = window.ElriFen || {};
ElriFen.ListManagement = ElriFen.ListManagement || {};
ElriFen.ListManagement.SettingHandler = function () {
    var list = (window._spPageContextInfo && _spPageContextInfo.pageListId) || (/[?&]List=([^&]*)/i.exec(location.search) || [])[1] || "";
    var web = (window._spPageContextInfo && _spPageContextInfo.webServerRelativeUrl) || "";
    location.href = web.replace(/\/$/, "") + "/_layouts/15/ElriFen.ListManagement.Basic/ListSetting.aspx?List=" + list;
};
