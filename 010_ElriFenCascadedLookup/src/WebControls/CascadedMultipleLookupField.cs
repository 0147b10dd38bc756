/*
 * Multi-value cascaded lookup that keeps the base filter setup but switches to its own template
 * and the MultipleLookupItemPicker control. Values move between the field and the picker as an
 * SPFieldLookupValueCollection, encoded into the picker's SelectValue string. It registers the
 * picker's CSS and replaces base validation with a required-value check.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using ElriFen.CrossSiteLookup.Utilities;
using ElriFen.CrossSiteLookup.WebControls;
using ElriFen.CrossSiteLookup.Service;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Concurrent;

namespace ElriFen.CascadedLookup.WebControls
{
    public class CascadedMultipleLookupField : CascadedLookupField
    {

        protected override string ProjectName
        {
            get { return "ElriFen.CascadedLookup"; }
        }
        protected override string DefaultTemplateName
        {
            get { return "ElriFen_CascadedMultipleLookupField"; }
        }

        /// <summary>
        /// Sent to script as Multi:"True" in the base context block.
        /// </summary>
        protected override bool IsMulti
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Each read decodes the picker's SelectValue string. On postback the decoded collection is
        /// written back to the picker before being returned. Returns null when no picker control
        /// exists.
        /// </summary>
        public override object Value
        {
            get
            {
                EnsureChildControls();
                if (SelectValueControl != null)
                {
                    SPFieldLookupValueCollection value = SelectValueControl.SelectValue.SPFieldLookupValueDecode();
                    if (Page.IsPostBack)
                    {
                        SetFieldControlValue(value);
                    }
                    return value;
                }
                return null;
            }
            set
            {
                EnsureChildControls();
                SetFieldControlValue(value);
            }
        }

        protected override ElriFen.CrossSiteLookup.WebControls.LookupValueSelectControl FindLookupValueSelectControl()
        {
            return TemplateContainer.FindControl("MultipleLookupItemPicker") as LookupValueSelectControl;
        }

        /// <summary>
        /// Values that are not an SPFieldLookupValueCollection, including null, leave the picker
        /// unchanged.
        /// </summary>
        protected override void SetFieldControlValue(object value)
        {
            SPFieldLookupValueCollection spLookupValue = value as SPFieldLookupValueCollection;
            if (spLookupValue != null)
            {
                SelectValueControl.SelectValue = Field.SPFieldLookupValueEncode(spLookupValue);
            }
        }

        protected override void Internal_CreateControlsForEditMode()
        {
            base.Internal_CreateControlsForEditMode();
            // The picker is cast with as, and its FieldTitle is taken from the field title.
            MultiItemPicker multiItemPicker = SelectValueControl as MultiItemPicker;
            multiItemPicker.FieldTitle = Field.Title;
        }

        /// <summary>
        /// This overload adds no script tags, so the style element is written as given. The fixed
        /// key registers it once per page.
        /// </summary>
        protected override void RegisterCSS()
        {
            StringBuilder strScript = new StringBuilder();
            strScript.AppendLine("<style type=\"text/css\">");

            strScript.AppendLine("ul.spb-multilookuppicker-options{list-style-type:none;font-size:8pt; padding-left:0px;margin:0 0 0 0;background-color:White;color:#000000; user-select: none;-webkit-user-select: none;-khtml-user-select: none;-moz-user-select: none;-o-user-select: none;}");

            strScript.AppendLine(".spb-multilookuppicker-options li{display:block; text-align:left; height:14px;cursor:default;white-space: nowrap;}");

            strScript.AppendLine("li.spb-multilookuppicker-selectoption{ background-color:#3399ff;color:#ffffff;}");

            strScript.AppendLine("li.spb-multilookuppicker-showmore{ color:#3399ff;cursor:pointer;}");

            strScript.AppendLine("</style>");
            Page.ClientScript.RegisterClientScriptBlock(Page.GetType(), "SPB_MULTI_LOOKUP_PICKER_CSS", strScript.ToString());
        }

        /// <summary>
        /// Does not call the base Validate. It fails only outside display mode, when still valid,
        /// with an empty value, a required field and a source list holding items. A required field
        /// whose source list has 0 items therefore passes when empty.
        /// </summary>
        public override void Validate()
        {
            if (ControlMode != SPControlMode.Display && IsValid)
            {
                SPFieldLookupValueCollection fldValue = Value as SPFieldLookupValueCollection;
                if ((fldValue == null || fldValue.Count == 0) && Field.Required && CurrentField.SourceList != null && CurrentField.SourceList.ItemCount != 0)
                {
                    IsValid = false;
                    ErrorMessage = SPResource.GetString("MissingRequiredField", new object[0]);
                }
            }
        }
    }
}
