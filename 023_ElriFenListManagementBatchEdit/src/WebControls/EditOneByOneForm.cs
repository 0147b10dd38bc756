/*
 * Drives a templated form for editing items one by one, where each field can be typed manually,
 * mapped to another column, or locked so its value carries over to later items. Lock state lives
 * in CacheManager under keys that start with the "lockSession" cookie value. SetLockedFieldValue
 * reads these keys during init to prefill locked values into the item and emit client scripts.
 * CollectFieldValues writes them back on submit, and RegisterJS reads the content-type lock and
 * the postback marker that OnLoad stores. Per-field choices arrive in hidden inputs named
 * hid_manual_, hid_fld_, hid_fld_title_ and hid_lck_ followed by the field's internal name.
 */
using Microsoft.SharePoint.ApplicationPages;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Taxonomy;
using Microsoft.SharePoint.Utilities;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using ElriFen.ListManagement.Core;
using ElriFen.ListManagement.Core.Utils;
using System.Web.UI.HtmlControls;
using ElriFen.ListManagement.BatchEdit.Resource;
using ElriFen.ListManagement.Core.Compatibility.Permission;
using ElriFen.ListManagement.Core.Compatibility;
using ElriFen.Integration.Permission;

namespace ElriFen.ListManagement.BatchEdit.WebControls
{
  public class EditOneByOneForm : FormComponent
  {
    private ITemplate template;
    private SPContentType contentType;

    /// <summary>
    /// The template is loaded by TemplateName on first read and kept afterwards; it stays null when
    /// no name is set.
    /// </summary>
    public ITemplate Template
    {
      get
      {
        if (this.template == null)
        {
          if (this.TemplateName != null)
          {
            this.template = SPControlTemplateManager.GetTemplateByName(this.TemplateName);
          }
        }
        return this.template;
      }
      set
      {
        this.template = (ITemplate)value;
      }
    }
    /// <summary>
    /// Resolved on every read and never cached: a posted ContentTypeId wins, then the item's
    /// content type, then the list's first content type.
    /// </summary>
    public string CurrentContentTypeID
    {
      get
      {
        var strCTid = Page.Request["ContentTypeId"];
        if (strCTid != null)
        {
          //from the post data form previous page
          return strCTid;
        }
        else
        {
          //default case
          if (this.ListItem == null || this.ListItem.ContentType == null)
            return base.List.ContentTypes[0].Id.ToString();
          return this.ListItem.ContentType.Id.ToString();
        }

      }
    }
    public SPContentType ContentType
    {
      get
      {
        // A posted but empty ContentTypeId gives an empty string here, which falls through to the
        // list's first content type.
        if (!string.IsNullOrEmpty(CurrentContentTypeID))
        {
          contentType = List.ContentTypes[new SPContentTypeId(CurrentContentTypeID)];
        }
        else
        {
          contentType = List.ContentTypes[0];
        }
        return contentType;
      }
    }

    /// <summary>
    /// Searches the whole control tree for the content type chooser; the result stays empty when no
    /// control matches.
    /// </summary>
    string ContentTypeChoiceClientID
    {
      get
      {
        string clientId = string.Empty;

        Predicate<Control> condition = p => p.ID == "ContentTypeChoice";
        Action<Control> action = p => clientId = p.ClientID;
        BatchCheckinUtility.WalkThroughControls(this, condition, action);

        return clientId;
      }
    }

    Label NoEditableFieldAlert
    {
      get
      {
        Predicate<Control> condition = control => control.ID == "LabelNoEditableProperty";
        return BatchCheckinUtility.FindControlRecursivly(this, condition) as Label;
      }
    }

    protected override void OnInit(EventArgs e)
    {
      // Runs before base.OnInit, so locked values and Display-mode switches are applied before the
      // base init runs.
      SetLockedFieldValue();
      base.OnInit(e);

    }
    protected override void OnPreRender(EventArgs e)
    {
      //add javascript for copy and map
      base.OnPreRender(e);
      //register JavaScript handler for interface
      RegisterJS();
    }
    protected override void CreateChildControls()
    {
      // In design time, or when there is no template, the base control renders instead of the
      // template.
      if (SPContext.Current != null && SPContext.Current.IsDesignTime || this.Template == null)
      {
        base.CreateChildControls();
        return;
      }
      base.Controls.Clear();
      TemplateContainer templateContainer = new TemplateContainer();
      this.Template.InstantiateIn(templateContainer);
      Controls.Add(templateContainer);

      //Hide preserve option if the user has no preserve permission
      if (SPContext.Current != null && !ProjectGlobal.UserIsHasPreservePermission(SPContext.Current.List))
      {
        templateContainer.FindControl("PreservTr").Visible = false;
      }
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      // A new lock session id goes on the response and into the request's cookies, where the other
      // methods read it on this request (.NET Framework adds it there by itself, Mono does not); an
      // empty request cookie stays the one they read.
      if (Page.Request.Cookies["lockSession"] == null || string.IsNullOrEmpty(Page.Request.Cookies["lockSession"].Value))
      {
        Page.Response.Cookies["lockSession"].Value = Guid.NewGuid().ToString();
        Page.Request.Cookies.Add(Page.Response.Cookies["lockSession"]);
      }
      if (Page.IsPostBack)
      {
        // This marker is consumed and removed by RegisterJS, so the original content type is
        // passed to the client only on the render that follows a postback.
        CacheManager.Add(Page.Request.Cookies["lockSession"].Value + "IsPostBack", Page.IsPostBack);
      }
    }


    /// <summary>
    /// Fields are keyed by internal name; duplicates and fields not in Edit mode are skipped,
    /// including those SetLockedFieldValue switched to Display. For example, hid_manual_Title=1
    /// puts the control's value under "Title", while hid_fld_Title=Author2 adds Title→Author2 to
    /// mappingColumns.
    /// </summary>
    internal Dictionary<string, object> CollectFieldValues(ref Dictionary<string, string> mappingColumns)
    {
      Dictionary<string, object> fieldValues = new Dictionary<string, object>();

      var controls = GetSelectedFormFields();
      foreach (FormField c in controls)
      {
        string key = c.Field.InternalName;

        if (!fieldValues.ContainsKey(key) && c.ControlMode == SPControlMode.Edit)
        {
          object cacheData = null;
          string manualValueFlag = Page.Request["hid_manual_" + key];
          if (manualValueFlag == "1")
          {
            object fieldValue;
            if (c.Field.TypeAsString == "BusinessData")
            {
              fieldValue = GetValueForBusinessDataField(c);
            }
            else
            {
              fieldValue = c.Value;
            }
            fieldValues.Add(c.Field.InternalName, fieldValue);
            cacheData = fieldValue;
          }
          else
          {
            string srcInternalName = Page.Request["hid_fld_" + key];
            if (!string.IsNullOrEmpty(srcInternalName))
            {
              // Add throws if the caller's dictionary already holds this key, so callers pass a
              // map without entries for these fields.
              mappingColumns.Add(key, srcInternalName);
              cacheData = new CacheField
              {
                InternalName = srcInternalName,
                Title = c.Item.Fields.GetFieldByInternalName(srcInternalName).Title
              };
            }
          }

          // A checked lock caches the manual value or the mapping, or null when the field was
          // neither; an unchecked lock removes the entry, so the next item starts empty.
          if (Page.Request["hid_lck_" + c.Field.InternalName] == "1")
          {
            CacheManager.Add(this.Page.Request.Cookies["lockSession"].Value + c.Field.InternalName, cacheData);
          }
          else
          {
            CacheManager.Remove(this.Page.Request.Cookies["lockSession"].Value + c.Field.InternalName);
          }
        }
      }

      // Any non-empty posted preserve value is passed on as the flag true.
      if (!string.IsNullOrEmpty(Page.Request.Form[ContentTypeProperties.PreverseSysInfo]))
      {
        fieldValues.Add(ContentTypeProperties.PreverseSysInfo, true);
      }

      // The content-type lock stores the current content type ID; SetLockedFieldValue and
      // RegisterJS read it back under the same cookie-prefixed key.
      if (Page.Request["hid_lck_ContentTypeLock"] == "1")
      {
        CacheManager.Add(this.Page.Request.Cookies["lockSession"].Value + "ContentTypeLock", CurrentContentTypeID);
      }
      else
      {
        CacheManager.Remove(this.Page.Request.Cookies["lockSession"].Value + "ContentTypeLock");
      }
      return fieldValues;
    }

    /// <summary>
    /// Filled by Validate with each field's posted mapping, then read by RegisterJS to restore the
    /// mapping UI when the page renders again.
    /// </summary>
    Dictionary<string, CacheField> tempMappingColumns = new Dictionary<string, CacheField>();

    /// <summary>
    /// Keeps looping after the first failure, so every manual field shows its own error. Whether a
    /// field is required depends on the current content type rather than on the field alone.
    /// </summary>
    internal bool Validate()
    {
      var controls = GetSelectedFormFields();
      var ctCurrent = List.ContentTypes[new SPContentTypeId(CurrentContentTypeID)];
      bool isValid = true;
      foreach (FormField fieldControl in controls)
      {
        if (Page.Request["hid_manual_" + fieldControl.Field.InternalName] == "1")
        {
          var baseFieldControl = fieldControl.Controls[0] as BaseFieldControl;
          bool isRequired = ProjectGlobal.IsRequiredFieldInContentType(fieldControl.Field, ctCurrent);

          BatchCheckinUtility.ValidateFieldControl(baseFieldControl, isRequired);
          if (!BatchCheckinUtility.IsFieldControlValid(baseFieldControl))
          {
            isValid = false;
          }
        }
        else
        {
          string sKey = Page.Request["hid_fld_" + fieldControl.Field.InternalName];
          string sValue = Page.Request["hid_fld_title_" + fieldControl.Field.InternalName];
          tempMappingColumns[fieldControl.Field.InternalName] = new CacheField { InternalName = sKey, Title = sValue };
        }
      }
      return isValid;
    }



    /// <summary>
    /// Each field falls into one of three cases: viewable but not editable, never lockable, or
    /// checked against the cache for a lock.
    /// </summary>
    private void SetLockedFieldValue()
    {
      var ctPropertiese = new ContentTypeProperties(ContentType.Id.ToString());

      IColumnAPI CvpColumnApi = ClassifierCvpCache.LoadColumnAPI(List);

      var fieldValues = new Dictionary<string, object>();

      foreach (FormField fieldControl in GetSelectedFormFields())
      {
        // Fields the user may see but not edit become read-only, and both their lock and map
        // buttons are hidden.
        if (CvpColumnApi.CanUserAccessField(ListItem, fieldControl.Field, this.Web.CurrentUser, SPControlMode.Edit)
          && !CvpColumnApi.CanUserEditField(ListItem, fieldControl.Field, this.Web.CurrentUser))
        {
          fieldControl.ControlMode = SPControlMode.Display;
          HideLockStatus(fieldControl.Field);
          HideMapStatus(fieldControl.Field);
        }
        else if (fieldControl.Field.EnforceUniqueValues || fieldControl.Field.Id == SPBuiltInFieldId.FileLeafRef
          || fieldControl.Field.TypeAsString == ProjectGlobal.DiscussionColumnFullName || fieldControl.Field.Id == new Guid("23f27201-bee3-471e-b2e7-b64fd8b7ca38"))
        {
          HideLockStatus(fieldControl.Field);
        }
        else
        {
          // On the first request the cookie does not exist yet, because OnLoad creates it, so
          // nothing is prefilled.
          if (Page.Request.Cookies["lockSession"] != null)
          {
            string lockKey = Page.Request.Cookies["lockSession"].Value + fieldControl.Field.InternalName;
            if (CacheManager.Contain(lockKey))
            {
              object cache = CacheManager.Retrieval(lockKey);
              //current field has been lock
              if (cache is CacheField)
              {
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), fieldControl.Field.InternalName + "Insert",
                  "bpe$('body').ready(function(){SPB.Classifier.showInsertMode('" + HttpUtility.JavaScriptStringEncode(fieldControl.Field.InternalName) + "','" + HttpUtility.JavaScriptStringEncode((cache as CacheField).InternalName) + "','" + HttpUtility.JavaScriptStringEncode((cache as CacheField).Title) + "')});", true);
              }
              else if (!IsEmptyValue(cache))
              {
                fieldValues.Add(fieldControl.Field.InternalName, cache);
              }
              Page.ClientScript.RegisterClientScriptBlock(this.GetType(), fieldControl.Field.InternalName, "bpe$('body').ready(function(){setLockStatus('" + fieldControl.Field.InternalName + "',1)});", true);
            }
          }
        }
      }

      // try to update the item, just log the exception if any.
      if (base.Item is SPListItem)
      {
        try
        {
          var curItem = base.Item as SPListItem;
          var previousType = curItem.ContentTypeId;
          bool resetCT = false;
          // The item is switched to the form's content type only while the values are applied,
          // then restored. Failures are logged and the page still renders.
          if (previousType != ContentType.Id)
          {
            curItem["ContentTypeId"] = ContentType.Id;
            resetCT = true;
          }

          ctPropertiese.FieldValues = fieldValues;
          ctPropertiese.UpdateItem(curItem, null, fieldValues, CvpColumnApi);

          if (resetCT)
          {
            curItem["ContentTypeId"] = previousType;
          }

        }
        catch (Exception ex)
        {
          Logger.Log(ex);
        }

      }
    }

    /// <summary>
    /// Collects every FormField under this control in walk order; the list is empty when the
    /// template has none.
    /// </summary>
    private List<FormField> GetSelectedFormFields()
    {
      var result = new List<FormField>();
      Predicate<Control> condition = p => p is FormField;
      Action<Control> action = p => result.Add(p as FormField);
      BatchCheckinUtility.WalkThroughControls(this, condition, action);
      return result;
    }

    private object GetValueForBusinessDataField(FormField fieldControl)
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

    private void RegisterJS()
    {
      Type csType = this.GetType();
      // The content type ID is URL-encoded and then JavaScript-encoded, so it survives both the
      // query string and the quoted literal.
      string script = string.Format("var selectColumnPageUrl = '{0}/_layouts/15/ElriFen.ListManagement.BatchEdit/SelectColumnPage.aspx?List={1}&ctId={2}'; "
        + "var selectColumnDialogTitle = '{3}'; "
        + "bpe$('span[id^=\"map_title_\"]').text('{4}'); "
        + "bpe$('a[id^=\"map_btn_\"]').attr('title', '{5}'); "
        + "bpe$('a[id^=\"edit_btn_\"]').attr('title', '{6}');",
        SPContext.Current.Web.Url,
        SPContext.Current.ListId.ToString(),
        HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(CurrentContentTypeID)),
        SPB_ElriFen_ListManagement_BatchEdit_Core.ListEditForm_CopyColumnDialog_Title,
        SPB_ElriFen_ListManagement_BatchEdit_Core.ListEditForm_CopyColumn_Content,
        SPB_ElriFen_ListManagement_BatchEdit_Core.ListEditForm_CopyColumn_Title,
        SPB_ElriFen_ListManagement_BatchEdit_Core.ListEditForm_EditColumn_Title);

      Page.ClientScript.RegisterStartupScript(csType, script, script, true);

      // Filled only after Validate runs. For each mapped field the map panel is shown and the
      // manual edit hidden; for example, Title mapped to "Author" sets span cfv_Title to the
      // mapping's title and hid_manual_Title to 0.
      if (tempMappingColumns.Count > 0)
      {
        var sbStart = new StringBuilder();
        foreach (string key in tempMappingColumns.Keys)
        {
          sbStart.AppendFormat("bpe$('span#cfv_{0}').text('{1}');"
          + "bpe$('input#hid_fld_title_{0}').val('{1}');"
          + "bpe$('input#hid_fld_{0}').val('{2}');"
          + "bpe$('input#hid_manual_{0}').val(0);"
          + "bpe$('div#editctl_{0}').hide();"
          + "bpe$('div#mapctl_{0}').show();",
          key, HttpUtility.JavaScriptStringEncode(tempMappingColumns[key].Title), HttpUtility.JavaScriptStringEncode(tempMappingColumns[key].InternalName));
        }
        Page.ClientScript.RegisterStartupScript(csType, this.ClientID, sbStart.ToString(), true);
      }


      // The cookie is guaranteed here because OnLoad creates it before prerender.
      string clientCTLockKey = Page.Request.Cookies["lockSession"].Value + "ContentTypeLock";
      string clientIsPostBackKey = Page.Request.Cookies["lockSession"].Value + "IsPostBack";
      if (CacheManager.Contain(clientCTLockKey))
      {
        string originalCTID = CacheManager.Retrieval(clientCTLockKey).ToString();
        // The original ID is sent only after a postback that changed content type; for example, if
        // the locked ID is "0x0101" and "0x0101" is posted again, it is sent empty.
        if (CurrentContentTypeID == originalCTID)
        {
          originalCTID = string.Empty;
        }

        if (CacheManager.Contain(clientIsPostBackKey))
        {
          CacheManager.Remove(clientIsPostBackKey);
        }
        else
        {
          originalCTID = string.Empty;
        }

        string contentTypeLockScript = string.Format("bpe$('body').ready(function(){{setContentTypeLockStatus('ContentTypeLock',1,'{0}','{1}')}});", HttpUtility.JavaScriptStringEncode(originalCTID), HttpUtility.JavaScriptStringEncode(ContentTypeChoiceClientID));
        Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "ContentTypeLock", contentTypeLockScript, true);
      }
    }


    /// <summary>
    /// Treats null, an empty lookup collection, an empty ICollection and, on the standard edition,
    /// a taxonomy value without a term GUID as empty. Anything else, including an empty string,
    /// counts as a value.
    /// </summary>
    private static bool IsEmptyValue(object data)
    {
      bool result = false;
      if (data == null)
      {
        result = true;
      }
      else if (data is SPFieldLookupValueCollection)
      {
        if ((data as SPFieldLookupValueCollection).Count == 0)
        {
          result = true;
        }
      }
      else if (data is ICollection)
      {
        if (((ICollection)data).Count == 0)
        {
          result = true;
        }
      }
      else if (ServerUtility.IsSharepointStandardVersion)
      {
        result = IsEmptyMetaDataValue(data);     
      }

      return result;
    }

    private static bool IsEmptyMetaDataValue(object data)
    {
      var vFieldValue = data as TaxonomyFieldValue;
      return vFieldValue != null && string.IsNullOrEmpty(vFieldValue.TermGuid);
    }

    private void HideLockStatus(SPField field)
    {
      // The script key includes the internal name, so each field registers its lock-disable script
      // once.
      Page.ClientScript.RegisterClientScriptBlock(this.GetType(), field.InternalName + "lock_disable", "bpe$('body').ready(function(){setLockStatus('" + field.InternalName + "',0)});", true);
    }

    private void HideMapStatus(SPField field)
    {
      // Registered under its own key suffix, so it does not collide with the lock script for the
      // same field.
      Page.ClientScript.RegisterClientScriptBlock(this.GetType(), field.InternalName + "map+_disable", "bpe$('body').ready(function(){hideMapBtn('" + field.InternalName + "',0)});", true);
    }
  }
}
