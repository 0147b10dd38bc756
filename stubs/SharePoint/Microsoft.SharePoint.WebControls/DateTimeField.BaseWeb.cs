// Stand-in for Microsoft.SharePoint.WebControls.DateTimeField, which no registry serves (added by base-web for 024's
// and 023's field validation): the field control of date and time columns; its value is the date in its text box.
using System;
using System.Globalization;

namespace Microsoft.SharePoint.WebControls
{
    public partial class DateTimeField : BaseFieldControl
    {
        /// <summary>The date typed in the control, or null when it is empty or no date.</summary>
        public override object Value
        {
            get
            {
                object value = base.Value;
                string text = value as string;
                if (text == null)
                    return value;
                DateTime date;
                if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out date))
                    return date;
                return null;
            }
            set { base.Value = value; }
        }
    }
}
