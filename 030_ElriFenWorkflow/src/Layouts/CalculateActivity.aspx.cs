/*
 * Code-behind for a calculation dialog page. On save it first runs the base save. Then, when the
 * first calculation type is selected, it parses two integers and branches on the chosen operator.
 */
using System;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;
using ElriFen.License;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Controls;
using ElriFen.Workflow.Designer;
using ElriFen.Workflow.Model;

namespace ElriFen.Workflow.Layouts
{
    public class CalculateActivity : Common.DialogPageBase
    {
        protected TinyMceEditor TinyMCE;
        protected RadioButtonList Radios_Type;
        protected TextBox FirstNumberTextBox;
        protected DropDownList OperatorDropDownList;
        protected TextBox SecondNumberTextBox;
        protected TextBox DateTimeTextBox;
        protected TextBox YearTextBox;
        protected TextBox MonthTextBox;
        protected TextBox DayTextBox;
        protected TextBox HourTextBox;
        protected TextBox MinutesTextBox;
        protected TextBox SecondTextBox;

        private ConfigPageHelper configPageHelper;

        private static string ActivityId = "A3E7C810-0660-4D2B-A397-01517B100C90";

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected override void OnSave(object sender, EventArgs e)
        {
            // The base save runs before any parsing, so it happens whatever the form values are.
            base.OnSave(sender, e);

            int firstnumber = 0;
            int secondnumber = 0;

            // SelectedIndex is -1 when no option is chosen, and any index other than 0 skips the
            // parsing and the switch.
            int calType = this.Radios_Type.SelectedIndex;

            if (calType == 0)
            {
                // Int32.TryParse leaves the number at zero on empty, non-numeric or out-of-range
                // text.
                Int32.TryParse(this.FirstNumberTextBox.Text, out firstnumber);
                // For example, "12a" or "" leave secondnumber at 0.
                Int32.TryParse(this.SecondNumberTextBox.Text, out secondnumber);

                try
                {
                    switch (this.OperatorDropDownList.SelectedValue)
                    {
                        case "+":
                            break;

                        case "-":
                            break;

                        case "*":
                            break;

                        case "/":
                            // Integer division truncates toward zero, so 7 / 2 gives 3 and -7 / 2
                            // gives -3. A second number of 0, including one from unparsable text,
                            // throws DivideByZeroException, and the catch below absorbs it.
                            int quotient = firstnumber / secondnumber;
                            break;
                    }
                }
                catch
                {
                }
            }
        }
    }
}
