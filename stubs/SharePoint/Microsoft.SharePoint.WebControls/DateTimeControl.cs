// Stand-in for Microsoft.SharePoint.WebControls.DateTimeControl, which no registry serves:
// a date text box (ID + "Date") with hour and minute lists (ID + "DateHours", ID + "DateMinutes"),
// read and written in the short date format of LocaleId.
using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebControls
{
    public partial class DateTimeControl : Control, INamingContainer
    {
        private TextBox dateBox;
        private DropDownList hours;
        private DropDownList minutes;
        private bool isValid = true;

        public DateTimeControl()
        {
            LocaleId = CultureInfo.CurrentCulture.LCID;
        }

        public bool DateOnly { get; set; }
        public bool HoursMode24 { get; set; }
        public int LocaleId { get; set; }
        public SPCalendarType Calendar { get; set; }
        public string ErrorMessage { get; set; }
        public bool IsRequiredField { get; set; }

        /// <summary>
        /// The Calendar property is never read. Dates are parsed and written in the default
        /// calendar of LocaleId's culture, whereas SharePoint shows them in the chosen calendar
        /// type.
        /// </summary>
        private CultureInfo Culture
        {
            get
            {
                try { return new CultureInfo(LocaleId); }
                catch (ArgumentException) { return CultureInfo.InvariantCulture; }
            }
        }

        public bool IsDateEmpty
        {
            get
            {
                EnsureChildControls();
                return dateBox.Text.Trim().Length == 0;
            }
        }

        public bool IsValid
        {
            get
            {
                EnsureChildControls();
                if (!isValid)
                    return false;
                if (IsDateEmpty)
                {
                    if (IsRequiredField)
                        ErrorMessage = "You must specify a value for this required field.";
                    return !IsRequiredField;
                }
                DateTime parsed;
                if (!DateTime.TryParse(dateBox.Text.Trim(), Culture, DateTimeStyles.None, out parsed))
                {
                    ErrorMessage = "Enter a valid date.";
                    return false;
                }
                return true;
            }
            set { isValid = value; }
        }

        public void Validate()
        {
            isValid = true;
            isValid = IsValid;
        }

        public DateTime SelectedDate
        {
            get
            {
                EnsureChildControls();
                DateTime date;
                if (IsDateEmpty || !DateTime.TryParse(dateBox.Text.Trim(), Culture, DateTimeStyles.None, out date))
                    return DateTime.MinValue;
                date = date.Date;
                if (!DateOnly)
                    date = date.AddHours(int.Parse(hours.SelectedValue)).AddMinutes(int.Parse(minutes.SelectedValue));
                return date;
            }
            set
            {
                EnsureChildControls();
                if (value == DateTime.MinValue)
                {
                    ClearSelection();
                    return;
                }
                dateBox.Text = value.ToString("d", Culture);
                hours.SelectedValue = value.Hour.ToString(CultureInfo.InvariantCulture);
                minutes.SelectedValue = (value.Minute - value.Minute % 5).ToString(CultureInfo.InvariantCulture);
            }
        }

        public void ClearSelection()
        {
            EnsureChildControls();
            dateBox.Text = string.Empty;
            hours.SelectedIndex = 0;
            minutes.SelectedIndex = 0;
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            dateBox = new TextBox();
            dateBox.ID = ID + "Date";
            dateBox.CssClass = "ms-input";
            dateBox.MaxLength = 45;
            Controls.Add(dateBox);

            hours = new DropDownList();
            hours.ID = ID + "DateHours";
            for (int hour = 0; hour < 24; hour++)
            {
                string text = HoursMode24
                    ? hour.ToString("00", CultureInfo.InvariantCulture)
                    : ((hour % 12 == 0 ? 12 : hour % 12).ToString(CultureInfo.InvariantCulture) + (hour < 12 ? " AM" : " PM"));
                hours.Items.Add(new ListItem(text, hour.ToString(CultureInfo.InvariantCulture)));
            }
            Controls.Add(hours);

            minutes = new DropDownList();
            minutes.ID = ID + "DateMinutes";
            for (int minute = 0; minute < 60; minute += 5)
                minutes.Items.Add(new ListItem(minute.ToString("00", CultureInfo.InvariantCulture), minute.ToString(CultureInfo.InvariantCulture)));
            Controls.Add(minutes);
        }

        /// <summary>
        /// Only the date box and the hour and minute lists are written; SharePoint's control also
        /// puts a date picker button beside the date box.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            EnsureChildControls();
            writer.Write("<span class=\"ms-dtinput\" id=\"" + ClientID + "\">");
            dateBox.RenderControl(writer);
            if (!DateOnly)
            {
                writer.Write(" ");
                hours.RenderControl(writer);
                writer.Write(" ");
                minutes.RenderControl(writer);
            }
            if (!isValid && !string.IsNullOrEmpty(ErrorMessage))
                writer.Write("<br/><span class=\"ms-formvalidation\">" + System.Web.HttpUtility.HtmlEncode(ErrorMessage) + "</span>");
            writer.Write("</span>");
        }
    }
}
