/*
 * Defines the base web control for a workflow activity in the designer, which renders an activity
 * zone: a full-width table whose attributes carry the activity's settings to the page's client
 * script. Subclasses choose a user-control template by name, and ControlTemplate loads it lazily
 * from the layouts template folder of the current Page. Render writes the table opening tag, the
 * activity ID and the merged attribute string, then RenderChildren, then the closing tags.
 * GetActivityUI runs the same rendering into a string. Attribute values come from
 * ActivityZoneAttributes, which the built-in settings only fill where a key is still missing.
 */
using ElriFen.Workflow.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;

namespace ElriFen.Workflow.Designer
{
    /// <summary>
    /// Base activity designer; renders its children wrapped by a table tag
    /// </summary>
    public class ActivityDesignerBase : Control, IAsyncActivityDesigner
    {
        public Page CurrentPage
        {
            get
            {
                // Resolves the page from the current HTTP handler, so it is null when the request
                // is not handled by a Page; ControlTemplate needs it to load templates.
                return System.Web.HttpContext.Current.Handler as Page;
            }
        }
        #region used by activity zone

        /// <summary>
        /// Prefix joined directly to ControlTemplateName, so a name of "X.ascx" loads
        /// "/_layouts/ElriFen.Workflow/ActivityTemplate/X.ascx".
        /// </summary>
        private static readonly string ActivityTemplatePath = "/_layouts/ElriFen.Workflow/ActivityTemplate/";
        private string _controlTemplateName;
        private Control _controlTemplate;

        /// <summary>
        /// Default dialog size of 600 by 550, written into the zone attributes; subclasses may
        /// change it, for example the delay designer sets the height to 250.
        /// </summary>
        private int dialogWidth = 600;
        private int dialogHeight = 550;

        private List<ActivityDesignerBase> _subActivities = new List<ActivityDesignerBase>();
        public List<ActivityDesignerBase> SubActivities
        {
            get { return _subActivities; }
        }

        public virtual string ControlTemplateName
        {
            get { return _controlTemplateName; }
            set
            {
                // Setting a different name drops the cached control so the next ControlTemplate
                // read loads the new template; setting the same name keeps the loaded instance.
                if (_controlTemplateName != value)
                {
                    _controlTemplate = null;
                }

                _controlTemplateName = value;
            }
        }

        public virtual Control ControlTemplate
        {
            get
            {
                // Loads the template at most once per instance and returns null while no template
                // name is set.
                if (_controlTemplate == null && !string.IsNullOrEmpty(ControlTemplateName))
                {
                    _controlTemplate = CurrentPage.LoadControl(ActivityTemplatePath + ControlTemplateName);
                }

                return _controlTemplate;
            }
        }
        public string ActivityID { get; set; }

        /// <summary>
        /// The base class has no default settings; subclasses return their own parameter object.
        /// </summary>
        public virtual object CreateDefaultSetting()
        {
            return null;
        }
        /// <summary>
        /// Get current activity UI, contain only the inside part of activity zone
        /// </summary>
        /// <returns></returns>
        public virtual string GetActivityUI()
        {
            // Renders the whole control, including the table wrapper written by Render, into a
            // string.
            StringBuilder builder = new StringBuilder();
            using (var htmlWriter = new System.IO.StringWriter(builder))
            {
                using (HtmlTextWriter writer = new HtmlTextWriter(htmlWriter))
                {
                    this.RenderControl(writer);
                }
            }

            return builder.ToString();
        }


        public virtual string[] ScriptFiles
        {
            get { return null; }
        }

        public string ConfigurationUrl { get; set; }


        private bool _Editable = true;
        public bool Editable
        {
            get { return _Editable; }
            set { _Editable = value; }
        }

        private bool _Deletable = true;
        public bool Deletable
        {
            get { return _Deletable; }
            set { _Deletable = value; }
        }

        public virtual Dictionary<string, string> ActivityZoneAttributes { get; set; }

        public bool IsValid { get; set; }

        private string ExtentionAttributes
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                // Creates the dictionary on first use so AddAttribute can insert into it.
                if (this.ActivityZoneAttributes == null)
                {
                    this.ActivityZoneAttributes = new Dictionary<string, string>();
                }

                // AddAttribute skips keys that already exist, so entries set by a caller win, and
                // a value stored by an earlier read of this property is kept on later reads.
                AddAttribute("configurationUrl", this.ConfigurationUrl);
                AddAttribute("editable", this.Editable.ToString().ToLower());
                AddAttribute("deletable", this.Deletable.ToString().ToLower());
                AddAttribute("isValidActivity", this.IsValid.ToString().ToLower());
                AddAttribute("activityName", this.ActivityName);
                AddAttribute("extentionMenuItems", SerializeUtil.SeralizeToJson(this.ExtentionMenuItems));
                AddAttribute("dialogWidth", this.DialogWidth.ToString());
                AddAttribute("dialogHeight", this.DialogHeight.ToString());

                foreach (var key in this.ActivityZoneAttributes.Keys)
                {
                    var val = this.ActivityZoneAttributes[key];
                    // Null values, such as an unset ConfigurationUrl or ActivityName, are left
                    // out; each other value is HTML-attribute-encoded inside single quotes and
                    // followed by a space.
                    if (val != null)
                    {
                        builder.Append(key + "='" + System.Web.HttpUtility.HtmlAttributeEncode(val) + "' ");
                    }
                }

                return builder.ToString();
            }
        }

        private void AddAttribute(string key, string value)
        {
            if (!this.ActivityZoneAttributes.Keys.Contains(key))
            {
                this.ActivityZoneAttributes.Add(key, value);
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The class list always holds "ActivityZone" plus any extra classes; the children are
            // centered inside one cell that spans the full width.
            writer.Write("<table cellpadding='0' cellspacing='0'  " +
                " style='width: 100%;' class='ActivityZone " + this.ExtentionClassNames + "' activityID='" + this.ActivityID + "' " + this.ExtentionAttributes + ">" +
                "<tr><td align='center'>");

            RenderChildren(writer);

            writer.Write("</td></tr></table>");
        }

        #endregion

        /// <summary>
        /// Extention menu items that will appear on the activity zone
        /// </summary>
        public virtual List<Model.MenuItem> ExtentionMenuItems
        {
            // No extra menu items by default; subclasses override this to add them.
            get { return null; }
        }

        public virtual string ExtentionClassNames
        {
            get { return string.Empty; }
        }

        public string Title { get; set; }
        public string LeftLabel { get; set; }
        public string RightLabel { get; set; }
        public string BottomLabel { get; set; }
        public string ActivityName { get; set; }

        public int DialogHeight
        {
            get { return dialogHeight; }
            set { dialogHeight = value; }
        }

        public int DialogWidth
        {
            get { return dialogWidth; }
            set { dialogWidth = value; }
        }
    }
}
