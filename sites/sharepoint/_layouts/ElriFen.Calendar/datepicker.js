/* Calendar Rollup (009): the toolbar's date picker (WebControls/DatePicker). The server writes the picker's link and
   its popup (hidden), and makes the client object: new SPB.CalendarRollup.DatePicker(id, day yyyy-MM-dd, view type).
   The link asks the picker's callback for the month ("ShowOrHide,<view type>,<day>"), whose reply is the month's
   markup shown in the popup; the month's arrows call the picker's moveToDate (written by the server, the same callback
   with "MoveToDate"); a day's cell calls clickDay(yyyy-MM-dd), which hides the popup and hands the day to the
   toolbar (dateChanged, set by calendartoolbar.js: the toolbar's moveToDate, as the C# sets DateChanged). A click
   elsewhere on the page hides the popup. */
var SPB = window.SPB || {};
window.SPB = SPB;
SPB.CalendarRollup = SPB.CalendarRollup || {};

SPB.CalendarRollup.DatePicker = function (id, selectedDate, viewType) {
    var picker = this;
    this.id = id;
    this.selectedDate = selectedDate;
    this.viewType = viewType;
    this.dateChanged = null;
    SPB.CalendarRollup.DatePicker.pickers.push(this);
    // Hides the popup on a click outside the picker (elements marked spbdatepicker), once it is passed to
    // attachEventHandler; a click on markup the picker has just replaced is its own.
    this.handleDocumentClick = function (e) {
        var target = e.target;
        if (!picker.popupIsShowing() || !document.documentElement.contains(target)) return;
        for (var node = target; node && node.getAttribute; node = node.parentNode) {
            if (node.getAttribute('spbdatepicker')) return;
        }
        picker.hidePopup();
    };
};
SPB.CalendarRollup.DatePicker.pickers = [];

SPB.CalendarRollup.DatePicker.prototype.popup = function () {
    return document.getElementById(this.id + '_Popup');
};

SPB.CalendarRollup.DatePicker.prototype.popupIsShowing = function () {
    var popup = this.popup();
    return !!popup && popup.style.display !== 'none';
};

SPB.CalendarRollup.DatePicker.prototype.hidePopup = function () {
    var popup = this.popup();
    if (popup) popup.style.display = 'none';
};

SPB.CalendarRollup.DatePicker.prototype.attachEventHandler = function (element, name, handler) {
    element.addEventListener(name, handler, false);
};

// The picker's callback reply: the month's markup, shown in the popup (the script block the server writes in the popup
// stays: the reply goes into a box of its own).
SPB.CalendarRollup.DatePicker.prototype.ReceiveServerData = function (arg, context) {
    var picker = context.datePicker, popup = picker.popup();
    var box = document.getElementById(picker.id + '_Month');
    if (!box) {
        box = document.createElement('div');
        box.id = picker.id + '_Month';
        box.setAttribute('spbdatepicker', picker.id);
        popup.appendChild(box);
    }
    box.innerHTML = arg;
    popup.style.display = 'block';
};

SPB.CalendarRollup.DatePicker.prototype.clickDay = function (day) {
    this.hidePopup();
    this.selectedDate = day;
    if (this.dateChanged) this.dateChanged(day);
};

// A week number's link in the month (SharePoint's picker function): the week of that day, on the picker showing it.
function MoveToDate(day) {
    var pickers = SPB.CalendarRollup.DatePicker.pickers;
    for (var i = 0; i < pickers.length; i++) {
        if (pickers[i].popupIsShowing()) pickers[i].clickDay(day);
    }
}

// The month's arrows inside the rendered months (SharePoint's picker function): hide one month's box, show the other's.
function HideUnhide(hideId, showId, currentId) {
    var hide = document.getElementById(hideId), show = document.getElementById(showId);
    if (hide) hide.style.display = 'none';
    if (show) show.style.display = 'block';
    window.g_currentID = currentId;
}
