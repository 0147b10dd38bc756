// The licence centre's client side: product rows, their licence details loaded by callback (getLargeSiteData), the
// register dialog, the licence rows' download and server activation.
var SPB = window.SPB || {};
SPB.LC = SPB.LC || {};
// The licence rows' buttons: a site collection's licence users as a file, a server licence's web front ends.
var PRIBENIX = window.PRIBENIX || {};
PRIBENIX.LC = PRIBENIX.LC || {};
(function (lc, rows) {
    var centre = '/_admin/elrifen.foundation/licensemanagement/';

    rows.downloadUserDetail = function (siteId) {
        window.location.href = centre + 'DownLoadUserDetail.aspx?GetUserDetail=true&SiteId=' + encodeURIComponent(siteId);
    };

    rows.activateServer = function (featureId) {
        window.location.href = centre + 'ActivateServer.aspx?featureId=' + encodeURIComponent(featureId);
    };

    lc.featureIds = lc.featureIds || [];
    lc.selectedRow = null;

    function productRows(table) {
        var rows = [];
        for (var i = 0; i < table.rows.length; i++) {
            var click = table.rows[i].getAttribute('onclick') || '';
            if (click.indexOf('selectProductRow') >= 0) rows.push(table.rows[i]);
        }
        return rows;
    }

    function tableOf(row) {
        var node = row;
        while (node && node.tagName !== 'TABLE') node = node.parentNode;
        return node;
    }

    // The register page opens in SharePoint's dialog (its result page, MessageForm.aspx, closes it); the centre then
    // shows the licences anew.
    lc.showVerifyLicenseForm = function (featureId) {
        SP.UI.ModalDialog.showModalDialog({
            url: centre + 'VerifyLicenseForm.aspx?FeatureId=' + encodeURIComponent(featureId),
            dialogReturnValueCallback: function () { window.location.reload(); }
        });
    };

    lc.selectProductRow = function (row) {
        if (lc.selectedRow) lc.selectedRow.style.backgroundColor = '';
        row.style.backgroundColor = '#e6f2fa';
        lc.selectedRow = row;
    };

    // Shows or hides the licences of the product in this row; the first time they are fetched from the page.
    lc.dynamicSubTable = function (row) {
        var details = row.nextSibling;
        while (details && details.nodeType !== 1) details = details.nextSibling;
        if (details && details.getAttribute('data-licenses') === 'true') {
            details.style.display = details.style.display === 'none' ? '' : 'none';
            return;
        }
        var index = productRows(tableOf(row)).indexOf(row);
        if (index < 0 || index >= lc.featureIds.length) return;
        getLargeSiteData(lc.featureIds[index], row);
    };

    lc.createSiteLicenseRows = function (result, row) {
        if (!result) return;
        var data = (new Function('return ' + result))();
        var details = document.createElement('tr');
        details.setAttribute('data-licenses', 'true');
        details.className = lc.siteRowClass || '';
        var cell = document.createElement('td');
        cell.colSpan = row.cells.length;
        cell.innerHTML = data.featureLicenses;
        details.appendChild(cell);
        row.parentNode.insertBefore(details, row.nextSibling);
        if (data.featureStatus) {
            var status = row.cells[row.cells.length > 3 ? 3 : row.cells.length - 1];
            status.innerHTML = data.featureStatus;
        }
    };

    lc.showError = function (message) {
        window.alert(message);
    };

    window.addEventListener('load', function () {
        if (!lc.currentFeatureId) return;
        var index = lc.featureIds.indexOf(lc.currentFeatureId);
        var tables = document.getElementsByTagName('table');
        for (var t = 0; t < tables.length && index >= 0; t++) {
            var rows = productRows(tables[t]);
            if (rows.length > index) {
                lc.selectProductRow(rows[index]);
                lc.dynamicSubTable(rows[index]);
                break;
            }
        }
    });
})(SPB.LC, PRIBENIX.LC);
window.SPB = SPB;
window.PRIBENIX = PRIBENIX;
