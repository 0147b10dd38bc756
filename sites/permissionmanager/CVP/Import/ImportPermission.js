// The CVP import page (ImportPermission.aspx): OK needs an .xml file (resource's NoFileError, NotXMLError); once the
// page has imported it (window.contextSetting), the console that opened the page in a frame is told and closes it.
function importPermissionCheckFile() {
    var file = document.getElementById("ConfigFileUpload");
    var error = document.getElementById("ErrorLabel");
    if (!file.value) { error.textContent = resource.NoFileError; return false; }
    if (!/\.xml$/i.test(file.value)) { error.textContent = resource.NotXMLError; return false; }
    return true;
}

window.addEventListener("load", function () {
    if (window.contextSetting && window.contextSetting.upload && window.contextSetting.success) {
        window.parent.postMessage({ imported: true }, "*");
    }
});
