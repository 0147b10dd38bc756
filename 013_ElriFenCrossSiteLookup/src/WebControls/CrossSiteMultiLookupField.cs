/*
 * Multi-value variant of the lookup field control. It uses its own template and picker control,
 * reports Multi as true to client script, and exchanges values as an SPFieldLookupValueCollection
 * encoded into the picker's SelectValue string. Edit-mode setup from the base class runs first,
 * then the picker receives the field title. Pre-render also writes inline CSS for the picker list.
 */
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using ElriFen.CrossSiteLookup;
using ElriFen.CrossSiteLookup.Service;
using ElriFen.CrossSiteLookup.Utilities;

namespace ElriFen.CrossSiteLookup.WebControls
{
    public class CrossSiteMultiLookupField : CrossSiteLookupField
    {

        #region properties

        /// <summary>
        /// Unlike the single field, the getter decodes the picker string on every read. On postback
        /// it writes the decoded collection straight back into the picker, encoded against this
        /// field. Without a select control it returns null.
        /// </summary>
        public override object Value
        {
            get
            {
                EnsureChildControls();

                if (SelectValueControl != null)
                {
                    SPFieldLookupValueCollection values = LookupUtility.SPFieldLookupValueDecode(SelectValueControl.SelectValue);

                    if (Page.IsPostBack)
                    {
                        SetFieldControlValue(values);
                    }

                    return values;
                }
                else { return null; }
            }
            set
            {
                EnsureChildControls();

                SetFieldControlValue(value);
            }
        }

        protected override string DefaultTemplateName
        {
            get
            {
                return "ElriFen_CrossSiteMultiLookupField";
            }
        }

        protected override bool IsMulti
        {
            get
            {
                return true;
            }
        }

        #endregion

        /// <summary>
        /// A required field fails when the decoded collection is null or empty and the source list
        /// exists and has items. Reading Value here also rewrites the picker on postback.
        /// </summary>
        public override void Validate()
        {
            if (this.ControlMode != SPControlMode.Display && this.IsValid)
            {
                SPFieldLookupValueCollection SPvalues = Value as SPFieldLookupValueCollection;

                if ((SPvalues == null || SPvalues.Count == 0)
                    && this.Field.Required
                    &&
                    (CurrentField.SourceList != null && CurrentField.SourceList.ItemCount != 0))
                {
                    this.IsValid = false;
                    this.ErrorMessage = Microsoft.SharePoint.SPResource.GetString("MissingRequiredField", new object[0]);
                }
            }
        }

        protected override LookupValueSelectControl FindLookupValueSelectControl()
        {
            return TemplateContainer.FindControl("MultipleLookupItemPicker") as LookupValueSelectControl;
        }

        /// <summary>
        /// Only collections are written; any other value, including null, leaves the picker
        /// unchanged. Unlike the base method, this runs on postback too and ignores
        /// firstLookupValue, so New mode never preselects the first item.
        /// </summary>
        protected override void SetFieldControlValue(object value)
        {
            string fieldTitle = base.Field.Title;
            SPFieldLookupValueCollection lookupValues = value as SPFieldLookupValueCollection;
            if (lookupValues != null)
            {
                SelectValueControl.SelectValue = LookupUtility.SPFieldLookupValueEncode(base.Field, lookupValues);
            }
        }

        protected override void Internal_CreateControlsForEditMode()
        {
            base.Internal_CreateControlsForEditMode();

            // Requires the control found under MultipleLookupItemPicker to be a MultiItemPicker,
            // and base setup must run first so SelectValueControl is resolved.
            MultiItemPicker itemPicker = SelectValueControl as MultiItemPicker;
            itemPicker.FieldTitle = base.Field.Title;
        }

        /// <summary>
        /// Registered under a fixed key, so the style block is written once per page. It is emitted
        /// raw, with no script tags added, because the addScriptTags argument is not passed.
        /// </summary>
        protected override void RegisterCSS()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<style type=\"text/css\">");
            sb.AppendLine(
                "ul.spb-multilookuppicker-options{list-style-type:none; color:#000000; padding-left:0px;margin:0 0 0 0;background-color:White;user-select: none;-webkit-user-select: none;-khtml-user-select: none;-moz-user-select: none;-o-user-select: none;}");
            sb.AppendLine(
                ".spb-multilookuppicker-options li{display:block; text-align:left; height:14px;cursor:default;white-space: nowrap;}");
            sb.AppendLine("li.spb-multilookuppicker-selectoption{ background-color:#3399ff;color:#ffffff;}");
            sb.AppendLine("li.spb-multilookuppicker-showmore{color:#3399ff;cursor:pointer;}");
            sb.AppendLine("</style>");
            Page.ClientScript.RegisterClientScriptBlock(Page.GetType(), "SPB_MULTI_LOOKUP_PICKER_CSS", sb.ToString());
        }
    }
}
