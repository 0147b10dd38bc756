// The step dialogs' variable menu (VariablePicker.cs writes vp_workflowID, vp_resourse, vp_refresh and
// vp_beforesubmitjs, and its title bar calls vp_showMenu): create a variable or manage the workflow's variables in a
// dialog (SharePoint's SP.UI.ModalDialog); afterwards the page, its values first kept by vp_beforesubmitjs, is posted
// back with the VariablePicker RefreshThisPage event to show the variables.
function vp_showMenu(event, element) {
    var menu = document.getElementById('vp_menu');
    if (menu) {
        menu.parentNode.removeChild(menu);
        return;
    }
    menu = document.createElement('div');
    menu.id = 'vp_menu';
    menu.style.cssText = 'position:absolute;background:#fff;border:1px solid #888;padding:4px;z-index:100';
    var entries = [['createVariable', 'AddVariable.aspx'], ['manageVariable', 'VariablesSettings.aspx']];
    for (var i = 0; i < entries.length; i++) {
        var link = document.createElement('a');
        link.href = 'javascript:void(0)';
        link.style.display = 'block';
        link.appendChild(document.createTextNode(vp_resourse[entries[i][0]]));
        link.onclick = vp_open(entries[i][1], vp_resourse[entries[i][0]]);
        menu.appendChild(link);
    }
    element.parentNode.appendChild(menu);
    if (event.stopPropagation) {
        event.stopPropagation();
    }
}

function vp_open(page, title) {
    return function () {
        var menu = document.getElementById('vp_menu');
        menu.parentNode.removeChild(menu);
        SP.UI.ModalDialog.showModalDialog({
            url: webUrl + '/_layouts/ElriFen.Workflow/' + page + '?workflowID=' + encodeURIComponent(vp_workflowID),
            title: title,
            width: 500,
            height: 450,
            dialogReturnValueCallback: function (result) {
                if (!vp_refresh || (page == 'AddVariable.aspx' && result != SP.UI.DialogResult.OK)) {
                    return;
                }
                var decoder = document.createElement('textarea');
                decoder.innerHTML = vp_beforesubmitjs;
                eval(decoder.value);
                __doPostBack('VariablePicker', 'RefreshThisPage');
            }
        });
        return false;
    };
}
