// Batch Edit (023): the script of TagAndNotePage.aspx, which writes "new SPB.ListManagement.TagsAndNotes(options)".
// Save sends the page's callbacks (its RaiseCallbackEvent): "Tag" with the tags typed in DataFrameManager$ctl06
// ("name|id;name|id"; a typed keyword has no id yet) and the private and append switches, then the note's text; the
// answer is shown on the page.
var SPB = window.SPB || {};
SPB.ListManagement = SPB.ListManagement || {};
SPB.ListManagement.TagsAndNotes = function (options) {
    var self = this;
    this.options = options;
    this.form = document.forms[0];
    this.status = document.createElement('p');
    options.saveButton.parentNode.appendChild(this.status);
    var append = document.getElementById(options.appendChangeCheckboxId);
    var label = document.createElement('label');
    label.htmlFor = options.appendChangeCheckboxId;
    label.textContent = options.res.appendLabelText;
    append.parentNode.insertBefore(label, append.nextSibling);
    options.saveButton.onclick = function () { self.save(); };
};

// The tags as the page reads them: "name|id" each, ";" between.
SPB.ListManagement.TagsAndNotes.prototype.tagValue = function () {
    var box = this.form.elements['DataFrameManager$ctl06'];
    var tags = [];
    var parts = box.value.split(';');
    for (var i = 0; i < parts.length; i++) {
        var tag = parts[i].replace(/^\s+|\s+$/g, '');
        if (tag) tags.push(tag.indexOf('|') > 0 ? tag : tag + '|00000000-0000-0000-0000-000000000000');
    }
    return tags.join(';');
};

// An ASP.NET callback to the page: its form fields with __CALLBACKID and __CALLBACKPARAM.
SPB.ListManagement.TagsAndNotes.prototype.callback = function (argument, done) {
    var self = this;
    var fields = [];
    for (var i = 0; i < this.form.elements.length; i++) {
        var field = this.form.elements[i];
        if (!field.name || field.type == 'button' || field.type == 'submit') continue;
        if ((field.type == 'checkbox' || field.type == 'radio') && !field.checked) continue;
        var value = field.name == 'DataFrameManager$ctl06' ? this.tagValue() : field.value;
        fields.push(encodeURIComponent(field.name) + '=' + encodeURIComponent(value));
    }
    fields.push('__CALLBACKID=__Page', '__CALLBACKPARAM=' + encodeURIComponent(argument));
    var request = new XMLHttpRequest();
    request.open('POST', this.form.action);
    request.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
    request.onload = function () {
        var failed = request.status != 200 || request.responseText.charAt(0) == 'e';
        done(failed ? request.responseText.replace(/^e/, '') : null);
    };
    request.send(fields.join('&'));
};

SPB.ListManagement.TagsAndNotes.prototype.save = function () {
    var self = this, res = this.options.res;
    var tags = this.tagValue();
    var note = this.form.elements['Note'].value;
    var shown = [];
    this.options.saveButton.disabled = true;
    this.status.textContent = res.workingText;
    function finish(error) {
        self.options.saveButton.disabled = false;
        self.status.textContent = error || shown.join(' ');
    }
    function sendNote() {
        if (!note) return finish();
        self.callback(note, function (error) {
            if (error) return finish(error);
            shown.push(res.noteResult);
            self.form.elements['Note'].value = '';
            finish();
        });
    }
    if (!tags) return sendNote();
    this.callback('Tag', function (error) {
        if (error) return finish(error);
        shown.push(res.tagResult);
        sendNote();
    });
};
