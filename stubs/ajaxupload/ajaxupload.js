// Stand-in for AJAX Upload (ajaxupload.js, "new AjaxUpload(button, options)"), which no registry serves: a click on the
// button picks a file, which is posted at once to options.action as the form field options.name; options.onComplete(file
// name, reply text) gets the page's reply. Only the members the Calendar Rollup (009) pages use.
function AjaxUpload(button, options) {
    var self = this;
    this._button = typeof button === 'string' ? document.getElementById(button) : button;
    this._settings = options;
    this._input = document.createElement('input');
    this._input.type = 'file';
    this._input.style.display = 'none';
    this._button.parentNode.insertBefore(this._input, this._button.nextSibling);
    this._button.addEventListener('click', function (e) {
        e.preventDefault();
        self._input.click();
    });
    this._input.addEventListener('change', function () {
        if (self._input.files.length) self.submit();
    });
}

AjaxUpload.prototype.submit = function () {
    var settings = this._settings, file = this._input.files[0], input = this._input;
    var form = new FormData();
    form.append(settings.name || 'userfile', file, file.name);
    var request = new XMLHttpRequest();
    request.open('POST', settings.action);
    request.onload = function () {
        input.value = '';
        if (settings.onComplete) settings.onComplete.call(this, file.name, request.responseText);
    };
    request.send(form);
};
