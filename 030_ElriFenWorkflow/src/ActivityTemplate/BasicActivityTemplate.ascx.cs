/*
 * Holds the display values for one activity box drawn by a user control: a title, three side
 * labels and two icon URLs. ActivityIconUrl picks the warning icon whenever Valid is false and the
 * plain icon otherwise, and a designer sets all of these before it renders the control.
 */
using ElriFen.Workflow.Designer;

namespace ElriFen.Workflow.ActivityTemplate
{
    public class BasicActivityTemplate : System.Web.UI.UserControl
    {
        public string BottomText
        {
            get;
            set;
        }

        public string LeftText
        {
            get;
            set;
        }
        public string RightText
        {
            get;
            set;
        }
        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// Worked out on every read, so changing Valid switches the icon without touching either
        /// URL. Valid defaults to false, so an unset Valid shows the warning icon.
        /// </summary>
        public string ActivityIconUrl
        {
            get
            {
                if (!Valid)
                {
                    return this.ActivityIconUrlWithWarning;
                }
                return this.ActivityIconUrlNoWarning;
            }
        }

        public string ActivityIconUrlWithWarning
        {
            get;
            set;
        }

        public string ActivityIconUrlNoWarning
        {
            get;
            set;
        }

        public bool Valid
        {
            get;
            set;
        }
    }
}
