/*
 * Provides the server side of a pop-up event editor with a title box, start and end date pickers,
 * an all-day check box, a calendar drop-down, a save button and a more-detail link. Children get
 * fixed IDs in the constructor, join the control tree in OnInit, and receive their calendar type,
 * locale and localized texts in CreateChildControls. Callers fill the drop-down through
 * SetCalendarAccessors, which keeps only calendars the user may add events to. Render then writes
 * a "no calendar" dialog when the drop-down is empty, or otherwise the full form built from a
 * string template. Validate checks the entered values and returns error messages keyed by field.
 */
using Microsoft.SharePoint;
using ElriFen.Calendar.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint.Utilities;

using ElriFen.SharePoint.WebControls;
using ElriFen.SharePoint;

namespace ElriFen.Calendar.WebControls
{
    public class EventEditControl : CompositeControl
    {
        protected System.Web.UI.WebControls.Image CloseImage = new System.Web.UI.WebControls.Image();

        protected global::ElriFen.SharePoint.WebControls.DatePicker StartTimeDatePicker = new global::ElriFen.SharePoint.WebControls.DatePicker();

        protected global::ElriFen.SharePoint.WebControls.DatePicker EndTimeDatePicker = new global::ElriFen.SharePoint.WebControls.DatePicker();

        protected CheckBox AllDayEventCheckBox = new CheckBox();

        protected TextBox EventTitleTextBox = new TextBox();

        protected DropDownList CalendarsDropdownList = new DropDownList();

        protected Button SaveButton = new Button();

        protected HyperLink EditMoreDetailLink = new HyperLink();

        protected Label EditorTitleLabel = new Label();

        protected Label StartTimeLabel = new Label();

        protected Label EndTimeLabel = new Label();

        protected Label EventTitleLabel = new Label();

        protected Label CalendarLabel = new Label();

        /// <summary>
        /// Read from SPContext.Current while the control is being constructed, so a current
        /// SharePoint context must exist at that point; CreateChildControls takes the pickers'
        /// calendar type from it.
        /// </summary>
        private SPRegionalSettings regionalSettings = SPContext.Current.RegionalSettings;

        private static DateTime maxEventTime = new DateTime(8900, 12, 31);
        private static DateTime minEventTime = new DateTime(1900, 1, 1);

        /// <summary>
        /// Setting a value also marks the picker valid, so a date assigned in code clears an
        /// earlier parse failure that Validate would otherwise report under "starttime".
        /// </summary>
        public DateTime StartTime {
            get {
                return this.StartTimeDatePicker.SelectedDate;
            }
            set {
                this.StartTimeDatePicker.IsValid = true;
                this.StartTimeDatePicker.SelectedDate = value;
            }
        }

        /// <summary>
        /// Works like StartTime: assigning resets the picker's valid flag before the date is
        /// stored, which affects the "endtime" check in Validate.
        /// </summary>
        public DateTime EndTime
        {
            get
            {
                return this.EndTimeDatePicker.SelectedDate;
            }
            set
            {
                this.EndTimeDatePicker.IsValid = true;
                this.EndTimeDatePicker.SelectedDate = value;
            }
        }

        public string EventTitle
        {
            get
            {
                return this.EventTitleTextBox.Text;
            }
            set
            {
                this.EventTitleTextBox.Text = value;
            }
        }

        public bool IsAllDayEvent
        {
            get
            {
                return this.AllDayEventCheckBox.Checked;
            }
            set
            {
                this.AllDayEventCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// The selected drop-down value, which SetCalendarAccessors fills with each profile's ID as
        /// a string; with no items this is empty.
        /// </summary>
        public string AccessorID
        {
            get
            {
                return this.CalendarsDropdownList.SelectedValue;
            }
        }

        /// <summary>
        /// Fixed IDs give each child a stable ID under this composite naming container, so values
        /// posted back map to the same children on the next request.
        /// </summary>
        public EventEditControl() {
            this.CloseImage.ID = "CloseImage";
            this.StartTimeDatePicker.ID = "StartTimeDatePicker";
            this.EndTimeDatePicker.ID = "EndTimeDatePicker";
            this.AllDayEventCheckBox.ID = "AllDayEventCheckBox";
            this.EventTitleTextBox.ID = "EventTitleTextBox";
            this.CalendarsDropdownList.ID = "CalendarsDropdownList";
            this.SaveButton.ID = "SaveButton";
            // Clearing PostBackUrl keeps the save button posting back to the current page.
            this.SaveButton.PostBackUrl = null;
            this.EditMoreDetailLink.ID = "EditMoreDetailLink";
            this.EditorTitleLabel.ID = "EditorTitleLabel";
            this.StartTimeLabel.ID = "tartTimeLabel";
            this.EndTimeLabel.ID = "EndTimeLabel";
            this.EventTitleLabel.ID = "EventTitleLabel";
            this.CalendarLabel.ID = "CalendarLabel";
        }

        /// <summary>
        /// Children are added during init, before view state and posted form values are loaded, so
        /// the pickers, text box, check box and drop-down get their entered values restored on
        /// postback.
        /// </summary>
        protected override void OnInit(EventArgs e) {
            base.OnInit(e);
            this.Controls.Add(CloseImage);
            this.Controls.Add(StartTimeDatePicker);
            this.Controls.Add(EndTimeDatePicker);
            this.Controls.Add(AllDayEventCheckBox);
            this.Controls.Add(EventTitleTextBox);
            this.Controls.Add(CalendarsDropdownList);
            this.Controls.Add(SaveButton);
            this.Controls.Add(SaveButton);
            this.Controls.Add(this.EditorTitleLabel);
            this.Controls.Add(this.StartTimeLabel);
            this.Controls.Add(this.EndTimeLabel);
            this.Controls.Add(this.EventTitleLabel);
            this.Controls.Add(this.CalendarLabel);
        }

        /// <summary>
        /// The children already exist from OnInit, so this only sets their display properties:
        /// calendar system, locale, close image and localized texts.
        /// </summary>
        protected override void CreateChildControls() {
            // The regional calendar type is converted to SPCalendarType by name through
            // Enum.Parse, so it must have a member of the same name there; otherwise Parse throws
            // ArgumentException.
            this.StartTimeDatePicker.Calendar = (SPCalendarType)System.Enum.Parse(typeof(SPCalendarType), regionalSettings.CalendarType.ToString());
            this.EndTimeDatePicker.Calendar = (SPCalendarType)System.Enum.Parse(typeof(SPCalendarType), regionalSettings.CalendarType.ToString());

            this.StartTimeDatePicker.LocaleId = CalendarUtility.GetCultureInfo().LCID;
            this.EndTimeDatePicker.LocaleId = CalendarUtility.GetCultureInfo().LCID;

            this.EditorTitleLabel.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewEventEditorTitle);

            this.CloseImage.ImageUrl = "/_layouts/15/images/CLOSEI.GIF";
            this.CloseImage.Height = 9;
            this.CloseImage.Width = 9;
            this.CloseImage.CssClass = "editorCloser";
            this.EditMoreDetailLink.Style.Add(HtmlTextWriterStyle.PaddingLeft, "5px");

            this.EventTitleLabel.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewEventTitleText);
            this.StartTimeLabel.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewStartTimeTitle);
            this.EndTimeLabel.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewEndTimeTitle);
            this.CalendarLabel.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewCalendarsText);

            this.SaveButton.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewCreate);
            this.EditMoreDetailLink.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewEditMoreDetail);
            this.AllDayEventCheckBox.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewAllDayEventText);
        }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
        }
        /// <summary>
        /// Normal child rendering is bypassed: the value ProjectGlobal.RenderControl returns for
        /// each child is dropped into a string.Format template, and the result is written in one
        /// piece.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            string content = string.Empty;
            // An empty drop-down means SetCalendarAccessors was not called or filtered out every
            // profile. The dialog then offers only the close image and a "no calendar available"
            // message, with no form to submit.
            if(this.CalendarsDropdownList.Items.Count == 0)
            {
                content = string.Format(@"<div id=""{0}"" class=""PopUpDialogContainer EventEditorDialogContainer"" style=""text-align:left;"">
                                            <div class=""EventEditorDialog"">
           
                                                <table class=""EventEditorDialogHeader"">
                                                    <tbody>
                                                        <tr>
                                                            <td class=""EventEditorDialogTitle""> 
                                                            </td>
                                                            <td style=""text-align:right;"">
                                                               {1}
                                                            </td>
                                                        </tr>
                                                    </tbody>
                                                </table>
                                                <table class=""EditorFormContainer EventEditorDialogTopBorder"" >
                                                    <tbody class=""EditorFormContainerBody"">
                                                        <tr class=""EditorListItem LastRow"">
                                                            <td style=""text-align: center;height:200px;white-space:nowrap;"" colspan=""2"">
                                                                {2}
                                                            </td>
                                                        </tr>
                                                    </tbody>
                                                </table>
                                            </div>
                                        </div>", 
                                                this.ClientID,
                                                ProjectGlobal.RenderControl(CloseImage),
                                                ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewHaveNoCalendarAvailable));
            }
            else
            {
                // Placeholders are numbered by argument position, not by their order in the
                // markup. {13} is the outer div id, {0} and {1} fill the header, {7} to {10} the
                // title and calendar rows, {2} to {6} the time rows and the all-day box, and
                // {11}{12} the buttons. The ErrorMessageRow rows are written empty and hidden. Any
                // literal brace added to this template must be doubled, or string.Format throws
                // FormatException.
                content = string.Format(@"<div id=""{13}"" class=""PopUpDialogContainer EventEditorDialogContainer"" style=""text-align:left;"">
            <div class=""EventEditorDialog"">
           
                <table class=""EventEditorDialogHeader"">
                    <tbody>
                        <tr>
                            <td class=""EventEditorDialogTitle"">
                                <h3>
                                    {0}</h3>
                            </td>
                            <td style=""text-align:right;"">
                               {1}
                            </td>
                        </tr>
                    </tbody>
                </table>
                <table class=""EditorFormContainer EventEditorDialogBottomBorder"">
                    <tbody class=""EditorFormContainerBody"">
                        <tr class=""EditorListItem WhatRow"">
                            <td class=""EditorLabel WhatLabelRow"">
                                {7}
                            </td>
                            <td class=""EditorListItem _WhatInput"">
                               {8}
                            </td>
                        </tr>
                        <tr class=""EditorListItem ErrorMessageRow"" style=""display:none"">
                            <td>
                            </td>
                            <td class=""EditorListItem"">
                            </td>
                        </tr>
                        <tr class=""EditorListItem"">
                            <td class=""EditorLabel"">
                               {9}
                            </td>
                            <td class=""EditorListItem CalendarPicker"" style=""text-align:left;"">
                                {10}
                            </td>
                        </tr>
                    </tbody>
                </table>
                 
                <table class=""EditorFormContainer EventEditorDialogTopBorder"">
                    <tbody class=""EditorFormContainerBody"">
                        <tr class=""EditorListItem StartDateTime"">
                            <td class=""EditorLabel"">
                                {2}
                            </td>
                            <td class=""EditorListItem"">
                                {3}
                            </td>
                        </tr>
                       <tr class=""EditorListItem ErrorMessageRow"" style=""display:none"">
                            <td>
                            </td>
                            <td class=""EditorListItem"">
                            </td>
                        </tr>
                        <tr class=""EditorListItem LastRow EndDateTime"">
                            <td class=""EditorLabel"">
                               {4}
                            </td>
                            <td class=""EditorListItem"">
                                {5}
                            </td>
                        </tr>
                        <tr class=""EditorListItem ErrorMessageRow"" style=""display:none"">
                            <td>
                            </td>
                            <td class=""EditorListItem"">
                            </td>
                        </tr>
                        <tr class=""EditorListItem AllDay LastRow"">
                            <td class=""EditorLabel"">
                                &nbsp;
                            </td>
                            <td class=""EditorListItem"" id="""" style=""text-align:left;"">
                               {6}
                            </td>
                        </tr>
                    </tbody>
                </table>
               
                <div class=""bottomButtons"">
                <table class=""EditorFormContainer"">
                    <tbody>
                        <tr>
                            <td class=""EditorLabel"">
                               
                            </td>
                            <td class=""EditorListItem"">
                               {11}{12}
                            </td>
                        </tr>
                    </tbody>
                </table>
                </div>
            </div>
        </div>",
        ProjectGlobal.RenderControl(EditorTitleLabel),//0
        ProjectGlobal.RenderControl(CloseImage),//1
        ProjectGlobal.RenderControl(StartTimeLabel),//2
        ProjectGlobal.RenderControl(StartTimeDatePicker),//3
        ProjectGlobal.RenderControl(EndTimeLabel),//4
        ProjectGlobal.RenderControl(EndTimeDatePicker),//5
        ProjectGlobal.RenderControl(AllDayEventCheckBox),//6
        ProjectGlobal.RenderControl(EventTitleLabel),//7
        ProjectGlobal.RenderControl(EventTitleTextBox),//8
        ProjectGlobal.RenderControl(CalendarLabel),//9
        ProjectGlobal.RenderControl(CalendarsDropdownList),//10
        ProjectGlobal.RenderControl(SaveButton),//11
        ProjectGlobal.RenderControl(EditMoreDetailLink),//12
        this.ClientID);//13
            }
            
            // WriteLineNoTabs writes the template without the writer's indentation, so the markup
            // keeps the spacing it has in the string.
            writer.WriteLineNoTabs(content);
        }

        /// <summary>
        /// Returns an empty dictionary when the input passes; otherwise it holds one message under
        /// each failing key, from the set title, starttime, endtime and time. Each key is added at
        /// most once, so Add never meets a duplicate.
        /// </summary>
        public Dictionary<string, string> Validate() {
            Dictionary<string, string> errors = new Dictionary<string, string>();
            bool hasDateError = false;
            // A title of spaces only counts as missing, because it is trimmed before the check.
            if (string.IsNullOrEmpty(EventTitle.Trim())) {
                errors.Add("title", ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewRequiredFieldErrorText));
            }
            if (!StartTimeDatePicker.IsValid)
            {
                hasDateError = true;
                errors.Add("starttime", StartTimeDatePicker.ErrorMessage);
            }

            if(!EndTimeDatePicker.IsValid)
            {
                hasDateError = true;
                errors.Add("endtime", EndTimeDatePicker.ErrorMessage);
            }

            // The order check runs only when both pickers parsed, because an unparsed picker's
            // SelectedDate is not the user's date. Equal start and end pass. For example, a start
            // at 10:00 with an end at 09:00 the same day adds only the "time" error.
            if (EndTime < StartTime && !hasDateError)
            {
                errors.Add("time", ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewEventTimeErrorMes));
            }

            return errors;
        }

        /// <summary>
        /// Items are appended in list order and nothing is cleared first, so calling this twice
        /// lists each kept calendar twice; a null list throws in the foreach.
        /// </summary>
        public void SetCalendarAccessors(List<CalendarAccessorProfileBase> profiles)
        {
            foreach (CalendarAccessorProfileBase profile in profiles)
            {
                if (IsAvaliableProfile(profile))
                {
                    // The profile ID is stored as the item value, and that is what AccessorID
                    // later returns.
                    CalendarsDropdownList.Items.Add(new ListItem() { Text = profile.Title, Value = profile.ID.ToString() });
                }
            }
        }

        /// <summary>
        /// Returns false when CalendarUtility.DoesUserCanAddEvent rejects the profile. Otherwise it
        /// returns true, except for SPList profiles whose base template is DocumentLibrary or
        /// XMLForm.
        /// </summary>
        private bool IsAvaliableProfile(CalendarAccessorProfileBase profile) {
            bool isAvaliable = true;
            if (CalendarUtility.DoesUserCanAddEvent(profile))
            {
                if(profile.AccessorType == CalendarAccessorType.SPList)
                {
                    // Assumes every profile of type SPList is an SPListAccessorProfile; for any
                    // other object the as cast yields null and reading ListBaseTemplate throws
                    // NullReferenceException.
                    int template = (profile as SPListAccessorProfile).ListBaseTemplate;
                    if(template == (int)SPListTemplateType.DocumentLibrary || template == (int)SPListTemplateType.XMLForm)
                    {
                        isAvaliable = false;
                    }
                }
            }else
            {
                isAvaliable = false;
            }
            return isAvaliable;
        }
    }
}
