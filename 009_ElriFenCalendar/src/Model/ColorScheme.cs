/*
 * Holds background, front and border color strings as plain auto-properties with no defaults.
 */
using System;
using System.Web;


namespace ElriFen.Calendar.Model
{
    public class ColorScheme
    {

        public String BackgroundColor
        {
            get;
            set;
        }

        public String FrontColor
        {
            get;
            set;
        }

        public String BorderColor
        {
            get;
            set;
        }
    }
}
