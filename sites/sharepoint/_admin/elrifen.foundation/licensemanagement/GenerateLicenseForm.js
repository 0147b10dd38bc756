// The licence request: the chosen licence type and its code (server code, farm id or site collection id) downloaded
// as XML from LicenseCodeDownloadForm.aspx. ControlId and SPB_Resource come from the page.
var SPB = window.SPB || {};
SPB.GLF = {
    element: function (name) { return document.getElementById(ControlId[name]); },
    text: function (name) {
        var element = SPB.GLF.element(name);
        return element ? (element.textContent || element.innerText || '').replace(/\s+/g, '') : '';
    },
    download: function () {
        var type, code;
        if (SPB.GLF.element('ServerLicenseRadioButton').checked) {
            type = 'Server';
            code = SPB.GLF.element('ServerCodeHiddenField').value;
        } else if (SPB.GLF.element('FarmLiscenseRadioButton').checked) {
            type = 'Farm';
            code = SPB.GLF.text('FarmIdValueLabel');
        } else {
            type = 'SiteCollection';
            code = SPB.GLF.text('SiteCollectionIdValueLabel');
            if (!code) {
                SPB.GLF.element('SiteCollectionIdValidateLabel').style.display = '';
                return false;
            }
        }
        window.location.href = 'LicenseCodeDownloadForm.aspx?LicenseType=' + encodeURIComponent(type) + '&LicenseCode=' + encodeURIComponent(code);
        return false;
    }
};
window.SPB = SPB;
