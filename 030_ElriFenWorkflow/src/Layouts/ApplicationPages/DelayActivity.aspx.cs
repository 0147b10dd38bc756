/*
 * Configuration dialog for a delay activity. It shows the stored days, hours and minutes in three
 * text boxes and, when OK is clicked, parses them into a DelayParameter that is saved through
 * ConfigPageHelper before the window closes. The OK wiring and license handling come from
 * DialogPageBase, and Page_Load must create the helper before OnSave uses it.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ElriFen.SharePoint;
using ElriFen.Workflow.Model.Activities;
using System.Web.UI.WebControls;
using ElriFen.Workflow.Designer;
using ElriFen.License;
using ElriFen.Workflow.Common;

namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public class DelayActivity : DialogPageBase
    {
        // Settings
        private static string ActivityId = "A32BBEE0-AA45-4054-99D4-3603E34712ED";

        // Properties
        private ConfigPageHelper _helper;

        // Controls
        protected TextBox DayTextBox;
        protected RangeValidator DayRangeValidator;
        protected HtmlGenericControl DayDiv;
        protected TextBox HourTextBox;
        protected RangeValidator HourRangeValidator;
        protected HtmlGenericControl HourDiv;
        protected TextBox MinuteTextBox;
        protected RangeValidator MinuteRangeValidator;
        protected HtmlGenericControl MinuteDiv;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Each box gets a client-side onblur handler, plus a ctl_msg attribute holding the
            // ClientID of its message div.
            DayTextBox.Attributes.Add("onblur", "checkNullValue(this,0)");
            DayTextBox.Attributes.Add("ctl_msg", DayDiv.ClientID);

            HourTextBox.Attributes.Add("onblur", "checkNullValue(this,0)");
            HourTextBox.Attributes.Add("ctl_msg", HourDiv.ClientID);

            MinuteTextBox.Attributes.Add("onblur", "checkNullValue(this,0)");
            MinuteTextBox.Attributes.Add("ctl_msg", MinuteDiv.ClientID);

            // A new helper is created on every request because postback handlers such as OnSave
            // run after Page_Load and depend on it.
            _helper = new ConfigPageHelper(this);
            // Only the first load fills the boxes, so on postback the posted text is kept and the
            // user's edits reach OnSave. For example, a stored config of 2 days, 0 hours and 30
            // minutes shows as "2", "0" and "30". With no stored config, a new DelayParameter
            // supplies the defaults.
            if (!IsPostBack)
            {
                DelayParameter config = _helper.GetActivityConfig<DelayParameter>();
                if (config == null)
                {
                    config = new DelayParameter();
                }

                DayTextBox.Text = config.Days.ToString();
                HourTextBox.Text = config.Hours.ToString();
                MinuteTextBox.Text = config.Minutes.ToString();
            }
        }

        protected override void OnSave(object sender, EventArgs e)
        {
            base.OnSave(sender, e);
            int day = 0;
            int hour = 0;
            int min = 0;
            // Text that int.Parse rejects, such as "" or "1.5", throws before anything is saved.
            // The catch then leaves the stored config unchanged and the dialog open.
            try
            {
                day = int.Parse(DayTextBox.Text);
                hour = int.Parse(HourTextBox.Text);
                min = int.Parse(MinuteTextBox.Text);

                DelayParameter delayParameter = new DelayParameter()
                {
                    Days = day,
                    Hours = hour,
                    Minutes = min
                };

                //Save to model
                _helper.SaveActivityConfig<DelayParameter>(delayParameter);
                _helper.CloseWindow();
            }
            catch (Exception)
            {
            }
        }
        
    }
}
