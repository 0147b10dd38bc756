// The CVP import page (ImportPermission.aspx): once the page has imported its file (window.contextSetting), the
// console that opened the page in a frame is told and closes it.
window.addEventListener("load", function () {
    if (window.contextSetting && window.contextSetting.upload && window.contextSetting.success) {
        window.parent.postMessage({ imported: true }, "*");
    }
});
