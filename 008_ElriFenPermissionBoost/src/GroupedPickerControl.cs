/*
 * Wraps a SharePoint GroupedItemPicker and supplies the client script that starts it through
 * IStartupScriptControl.StartUpScripts. The control reaches non-public members of SharePoint by
 * reflection: it runs the picker's OnPreRender during callbacks, finds the picker's child elements
 * with Menu's non-public FindControlByWalking, and reads the picker's m_updateSelectedItems field.
 * Each read of StartUpScripts builds a new list holding two statements: a client variable
 * declaration and a GipInitializeGroup call wired to the picker's child element ids.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebControls;
using System.Reflection;
using Microsoft.SharePoint;

namespace ElriFen.PermissionBoost
{
    /// <summary>
    /// User control of GroupedPicker.
    /// </summary>
    public class GroupedPickerControl : System.Web.UI.UserControl, IStartupScriptControl
    {
        /// <summary>
        /// Item picker of this control.
        /// </summary>
        public GroupedItemPicker ItemPicker;

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Load"/> event; on callbacks it also runs the pre-render step of the <see cref="T:Microsoft.SharePoint.WebControls.GroupedItemPicker"/> subcontrol of this instance.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (this.Page.IsCallback)
            {
                // Invoked by name through reflection with a null argument; InvokeMember throws if
                // GroupedItemPicker has no matching non-public instance method.
                typeof(GroupedItemPicker).InvokeMember("OnPreRender",
                       BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.NonPublic,
                       null, ItemPicker, new object[] { null });
            }
        }

        private void GetStartUpScript(List<string> startUpScripts)
        {
            // Any earlier contents of the passed list are discarded.
            startUpScripts.Clear();

            HtmlSelect groupControl = null;
            // Group and description elements are optional and produce an empty string in their
            // argument slot; candidate, result, add and remove are looked up unconditionally and
            // cast directly, and their ClientID is read below.
            if (!string.IsNullOrEmpty(this.ItemPicker.GroupControlId))
            {
                groupControl = (HtmlSelect)MenuFindControlByWalking(this.ItemPicker, this.ItemPicker.GroupControlId);
            }
            HtmlSelect candidateControl = (HtmlSelect)MenuFindControlByWalking(this.ItemPicker, this.ItemPicker.CandidateControlId);
            HtmlSelect resultControl = (HtmlSelect)MenuFindControlByWalking(this.ItemPicker, this.ItemPicker.ResultControlId);
            HtmlButton addButton = (HtmlButton)MenuFindControlByWalking(this.ItemPicker, this.ItemPicker.AddButtonId);
            HtmlButton removeButton = (HtmlButton)MenuFindControlByWalking(this.ItemPicker, this.ItemPicker.RemoveButtonId);

            HtmlGenericControl descriptionControl = null;
            if (!string.IsNullOrEmpty(this.ItemPicker.DescriptionControlId))
            {
                descriptionControl = (HtmlGenericControl)MenuFindControlByWalking(this.ItemPicker, this.ItemPicker.DescriptionControlId);
                // A description element with empty inner text stops script generation with
                // SPException.
                if (descriptionControl.InnerText.Length == 0)
                {
                    throw new SPException("descriptionControl must have non-empty text. Use a space at least");
                }
            }
            // Example: a picker ClientID of "ctl00_P" yields the first script "ctl00_P_m= new
            // Object();", and the same variable is passed as the first argument of
            // GipInitializeGroup.
            string variableName = ItemPicker.ClientID + "_m";
            string definePhaseVariable = variableName + "= new Object();";
            startUpScripts.Add(definePhaseVariable);

            StringBuilder scriptString = new StringBuilder();
            scriptString.Append("GipInitializeGroup(");
            scriptString.Append(variableName);
            scriptString.Append(",\"");
            if (null != groupControl)
            {
                scriptString.Append(groupControl.ClientID);
            }
            scriptString.Append("\",\"");

            scriptString.Append(candidateControl.ClientID);
            scriptString.Append("\",\"");
            scriptString.Append(resultControl.ClientID);
            scriptString.Append("\",\"");
            if (null != descriptionControl)
            {
                scriptString.Append(descriptionControl.ClientID);
            }
            scriptString.Append("\",\"");
            scriptString.Append(addButton.ClientID);
            scriptString.Append("\",\"");
            scriptString.Append(removeButton.ClientID);
            scriptString.Append("\",\"");
            // The data and initial-value element ids are not looked up; they are formed from the
            // picker's ClientID with "_data" and "_initial" suffixes.
            scriptString.Append(ItemPicker.ClientID + "_data");
            scriptString.Append("\",\"");
            scriptString.Append(ItemPicker.ClientID + "_initial");
            scriptString.Append("\",\"");
            scriptString.Append(ItemPicker.ClientID);
            scriptString.Append("\",");
            scriptString.Append(ItemPicker.MinimumWidth);
            scriptString.Append(",");
            scriptString.Append("true");
            // Last argument is false only on a postback where the picker's m_updateSelectedItems
            // flag is false; on first load or when the flag is set it is true.
            if (this.Page.IsPostBack && !ItemPickerUpdateSelectedItems(ItemPicker))
            {
                scriptString.Append(",false);");
            }
            else
            {
                scriptString.Append(",true);");
            }

            startUpScripts.Add(scriptString.ToString());
        }

        internal static Control MenuFindControlByWalking(Control namingContainer, string id)
        {
            Type typeMenu = typeof(Microsoft.SharePoint.WebControls.Menu);
            // Static non-public method invoked by reflection with the naming container and id; a
            // null result is passed through as null.
            object ret = typeMenu.InvokeMember("FindControlByWalking", BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.NonPublic, null, null, new object[] { namingContainer, id });
            if (null != ret)
            {
                return (Control)ret;
            }

            return null;
        }

        private bool ItemPickerUpdateSelectedItems(GroupedItemPicker itemPicker)
        {
            // Reads the private flag through ProjectGlobal.GetField; Convert.ToBoolean turns a
            // null value into false.
            return Convert.ToBoolean(ProjectGlobal.GetField(itemPicker, "m_updateSelectedItems"));
        }

        #region IStartupScriptControl Members
        /// <summary>
        /// Gets the start up scripts.
        /// </summary>
        /// <value>List of start-up scripts.</value>
        public List<string> StartUpScripts
        {
            get
            {
                // A new list is built on every get, so each caller receives its own copy of the
                // scripts.
                List<string> scripts = new List<string>();
                GetStartUpScript(scripts);
                return scripts;
            }
        }
        #endregion
    }
}
