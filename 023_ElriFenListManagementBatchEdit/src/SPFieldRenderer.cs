/*
 * Wraps one SharePoint field in a FormField control for a given item context, content type and
 * control mode, so a batch form can place one field per panel. OnInit builds and adds the
 * FormField unless the field is a file, computed, calculated, attachments, copy-source or
 * moderation-status field. Value, IsValid and Validate then read through to that control, with
 * tbox as a fallback for Value. OnPreRender re-seeds lookup text boxes from posted hidden values
 * through a client script. The panel ID combines the content type name and the field internal
 * name, so one field shown under several content types still gets distinct control IDs.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using System.Web.UI;
using System.Web.UI.WebControls;
using ElriFen.ListManagement.Core.Compatibility;

namespace ElriFen.ListManagement.BatchEdit
{
  public class SPFieldRenderer : Panel
  {
    /// <summary>
    /// Handed to the FormField as both RenderContext and ItemContext, so the control edits the same
    /// list and item this panel was built for.
    /// </summary>
    SPContext renderContext;
    FormField fieldControl;
    SPListItem item;
    SPList list;
    SPField spField;
    TextBox tbox;
    SPContentType contentType;
    SPControlMode controlMode;
    public SPFieldRenderer(SPContext itemContext, SPContentType contentType, SPField field, SPControlMode controlMode)
    {

      this.list = itemContext.List;
      this.spField = field;
      this.contentType = contentType;
      this.item = itemContext.Item as SPListItem;
      // Spaces become underscores to keep the ID usable; for example, content type "Project Doc"
      // and field "Title" give "Project_Doc_Title".
      this.ID = string.Format("{0}_{1}", contentType.Name.Replace(' ', '_'), field.InternalName);
      this.controlMode = controlMode;
      renderContext = itemContext;
    }

    public SPList List
    {
      get { return list; }
      set { list = value; }
    }

    public SPField Field
    {
      get { return spField; }
      set { spField = value; }
    }

    /// <summary>
    /// The setter needs the FormField that OnInit creates; for the excluded field types
    /// fieldControl stays null.
    /// </summary>
    public object Value
    {
      get
      {
        object value = null;
        if (fieldControl != null)
        {
          value = fieldControl.Value;
          // For BusinessData fields, the value from FormField.Value is replaced by the picker's
          // resolved entities; this is null if the picker is not where it is expected.
          if (spField.TypeAsString == "BusinessData")
          {
            value = GetValueForBusinessDataField();
          }
        }
        else if (tbox != null)
        {
          // This is read only when no FormField was built; with neither control present, Value
          // returns null.
          value = tbox.Text;
        }
        return value;

      }
      set
      {
        fieldControl.Value = value;
      }
    }


    /// <summary>
    /// Returns true when there is no FormField or it has no child control yet; otherwise the first
    /// child, as a BaseFieldControl, decides.
    /// </summary>
    public bool IsValid
    {
      get
      {
        bool valid = true;
        if (fieldControl != null && fieldControl.Controls.Count > 0)
        {
          valid = BatchCheckinUtility.IsFieldControlValid(fieldControl.Controls[0] as BaseFieldControl);
        }
        return valid;
      }
    }

    /// <summary>
    /// Does nothing when no FormField was built, so excluded field types never fail validation.
    /// </summary>
    public void Validate(bool isRequired)
    {
      if (fieldControl != null && fieldControl.Controls.Count > 0)
      {
        BatchCheckinUtility.ValidateFieldControl(fieldControl.Controls[0] as BaseFieldControl, isRequired);
      }
    }


    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);
      if (spField.Type != SPFieldType.File && spField.Type != SPFieldType.Computed &&
          spField.Type != SPFieldType.Calculated && spField.Type != SPFieldType.Attachments)
      {
        if(!spField.Id.Equals(SPBuiltInFieldId._CopySource))
        {
          if (!spField.Id.Equals(SPBuiltInFieldId._ModerationStatus))
          {
            fieldControl = GetFormFieldControl();
            Controls.Add(fieldControl);
            // Copies the Required flag of the field passed to the constructor onto the FormField's
            // own field, so the control's required check follows the caller's field object.
            fieldControl.Field.Required = Field.Required;
          }
          
        }
       
      }
    }

    protected override void OnPreRender(EventArgs e)
    {
      base.OnPreRender(e);
      if (Field is SPFieldLookup)
      {
        // The hidden input is named from the internal name; for example, a lookup field "Customer"
        // is read from "SPCustomer_Hidden".
        string[] vals = Page.Request.Form.GetValues("SP" + Field.InternalName + "_Hidden");
        if (vals != null && vals.Length != 0)//表中选定的有值
        {
          if (vals[0] != "0")//表中选定的那个值不是--无--
          {
            // Expects the text box to be the second child of the field control's first child; any
            // other layout gives null, and the class check limits this to lookup-in-textbox
            // rendering.
            TextBox objInfo = fieldControl.Controls[0].Controls[1] as TextBox;
            if (objInfo != null && objInfo.Attributes["class"] == "ms-lookuptypeintextbox")
            {
              objInfo.Attributes.Add("startValue", vals[0]); //把这个值缓存下来
              string script = string.Format("SPBBC_ReFillHiddenField(document.getElementById('{0}'));", objInfo.ClientID);
              // The script text also serves as the registration key, so the same refill is
              // registered only once per page.
              Page.ClientScript.RegisterStartupScript(this.GetType(), script, script, true);
            }
          }
        }
      }
    }


    /// <summary>
    /// Returns null unless the first grandchild of the FormField is an ItemPicker.
    /// </summary>
    private object GetValueForBusinessDataField()
    {
      object value = null;
      if (fieldControl.Controls.Count > 0 && fieldControl.Controls[0].Controls.Count > 0)
      {
        ItemPicker picker = fieldControl.Controls[0].Controls[0] as ItemPicker;
        if (picker != null)
        {
          value = picker.ResolvedEntities;
        }
      }
      return value;
    }

    private FormField GetFormFieldControl()
    {
      FormField formField = new FormField();
      formField.ListId = list.ID;
      formField.RenderContext = renderContext;
      formField.ItemContext = renderContext;
      formField.FieldName = Field.InternalName;
      // Prefixes the panel ID, so for example "Project_Doc_Title" becomes
      // "Project_Doc_Title_Title"; ItemId is set only when the context item is a list item.
      formField.ID = string.Format("{0}_{1}", this.ID, Field.InternalName);
      formField.ControlMode = this.controlMode;
      if (item != null)
      {
        formField.ItemId = item.ID;
      }
      return formField;
    }
  }
}
