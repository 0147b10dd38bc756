/*
 * Builds a dialog that lists the columns of the current list which may be picked as the source for
 * one target column. OnLoad reads three query-string values: the target field name, a content type
 * id and an encoded mapping string. It also loads column-permission settings and then fills the
 * drop-down. The list opens with a placeholder, then ID, then the content type's eligible fields,
 * then Created, Modified, Author and Editor. Each entry must be compatible with the target
 * according to FieldCopier and viewable by the current user. OnPreRender shows the no-field label
 * when only the placeholder was added, and wires the dialog's OK button to client script.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

using System.Text.RegularExpressions;
using System.Xml.XPath;

using BaseResource = ElriFen.ListManagement.BatchEdit.Resource.SPB_ElriFen_ListManagement_BatchEdit_Core;


namespace ElriFen.ListManagement.BatchEdit.Layouts
{
    public class SelectColumnPage : Microsoft.SharePoint.WebControls.UnsecuredLayoutsPageBase
    {
        protected DropDownList FieldDropDownList;
        protected Label NoFieldLabel;

        /// <summary>
        /// Returning true lets the page be served without requiring the user to sign in.
        /// </summary>
        protected override bool AllowAnonymousAccess
        {
            get
            {
                return true;
            }
        }

        private SPField currentField;
        private SPContentType currentContentType;

        private Integration.Permission.IColumnPermission columnPermission;
        /// <summary>
        /// Set once in OnLoad; when false, CanViewField accepts every field without asking
        /// columnPermission.
        /// </summary>
        private bool needCheckPermission;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Loaded outside the try block, so a failure here is not swallowed and stops the page.
            columnPermission = Integration.Permission.ClassifierCvpCache.LoadColumnPermission(SPContext.Current.List);
            needCheckPermission = (columnPermission.ProductExists && columnPermission.Enabled);

            // Any exception in this block is ignored. If the field lookup fails, currentField
            // stays null and BindFieldList adds only the placeholder.
            try
            {
                currentField = SPContext.Current.List.Fields.GetField(Request.QueryString["fldName"]);
                currentContentType = SPContext.Current.List.ContentTypes[new SPContentTypeId(Request.QueryString["ctId"])];

                string mc = Request.QueryString["mc"];
                if (!string.IsNullOrEmpty(mc))
                {
                    // The mapping string holds pairs separated by "=$=", with key and value
                    // separated by "-$-". For example, "A-$-B=$=C-$-D" gives A→B and C→D.
                    string[] mcs = mc.Split(new string[] { "=$=" }, System.StringSplitOptions.RemoveEmptyEntries);
                    foreach (string item in mcs)
                    {
                        string[] keyValue = item.Split(new string[] { "-$-" }, System.StringSplitOptions.RemoveEmptyEntries);
                        // A pair with no value, or a repeated key, throws here. The exception
                        // skips the remaining pairs, but pairs added before it stay in the
                        // dictionary.
                        mappingColumns.Add(keyValue[0], keyValue[1]);
                    }
                }
            }
            catch (Exception)
            {
            }

            BindFieldList();
        }

        /// <summary>
        /// Maps a source column's internal name to the target column it already feeds. The
        /// initializer runs before OnLoad, so the dictionary is never null.
        /// </summary>
        Dictionary<string, string> mappingColumns = new Dictionary<string, string>();

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // A count of 1 means only the "-1" placeholder was added, so no column qualified.
            if (FieldDropDownList.Items.Count == 1)
            {
                NoFieldLabel.Visible = true;
            }

            DialogMaster dialog = (DialogMaster)Page.Master;
            // Returning the client function's result from OnClientClick lets the script cancel the
            // postback when it returns false.
            dialog.OkButton.OnClientClick = string.Format("return selectColumn('{0}');", FieldDropDownList.ClientID);
            // Exposes the localized warning text to client script as a global variable named
            // warningMsg.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), this.ClientID,
                string.Format("var warningMsg = '{0}';", BaseResource.SelectColumnPage_SelectColumn_Waring), true);
        }

        private void BindFieldList()
        {
            // The first item uses value "-1" so it can be told apart from any real internal name.
            FieldDropDownList.Items.Clear();

            ListItem item = new ListItem();
            item.Text = BaseResource.SelectColumnPage_SelectColumn_Title;
            item.Value = "-1";
            FieldDropDownList.Items.Add(item);

            if(currentField != null)
            {
                // ID and the four audit fields are skipped inside the loop by IsConstField and
                // added here instead. This keeps ID first and the audit fields last. These fields
                // bypass the IsValidField and IsMapped checks and are only tested for
                // compatibility and visibility.
                SPField idField = SPContext.Current.List.Fields.GetField("ID");
                if (FieldCopy.FieldCopier.IsValidMappedField(idField, currentField) && CanViewField(idField))
                {
                    item = new ListItem();
                    item.Text = idField.Title;
                    item.Value = idField.InternalName;
                    item.Attributes["title"] = idField.Title;
                    FieldDropDownList.Items.Add(item);
                }

                // A field is listed only if it is valid for the target, not already mapped to it,
                // and not special, constant or built-in. It must also be viewable when permissions
                // apply.
                foreach (SPField field in currentContentType.Fields)
                {
                    if (!IsValidField(field) || IsMapped(field) || 
                        IsSpecialField(field) || IsConstField(field) || IsBuiltInField(field) || !CanViewField(field))
                        continue;

                    item = new ListItem();
                    item.Text = field.Title;
                    item.Value = field.InternalName;
                    item.Attributes["title"] = field.Title;
                    FieldDropDownList.Items.Add(item);
                }

                SPField createdField = SPContext.Current.List.Fields.GetField("Created");
                if (FieldCopy.FieldCopier.IsValidMappedField(createdField, currentField) && CanViewField(createdField))
                {
                    item = new ListItem();
                    item.Text = createdField.Title;
                    item.Value = createdField.InternalName;
                    item.Attributes["title"] = createdField.Title;
                    FieldDropDownList.Items.Add(item);
                }

                SPField modifiedField = SPContext.Current.List.Fields.GetField("Modified");
                if (FieldCopy.FieldCopier.IsValidMappedField(modifiedField, currentField) && CanViewField(modifiedField))
                {
                    item = new ListItem();
                    item.Text = modifiedField.Title;
                    item.Value = modifiedField.InternalName;
                    item.Attributes["title"] = modifiedField.Title;
                    FieldDropDownList.Items.Add(item);
                }

                SPField createdByField = SPContext.Current.List.Fields.GetField("Author");
                if (FieldCopy.FieldCopier.IsValidMappedField(createdByField, currentField) && CanViewField(createdByField))
                {
                    item = new ListItem();
                    item.Text = createdByField.Title;
                    item.Value = createdByField.InternalName;
                    item.Attributes["title"] = createdByField.Title;
                    FieldDropDownList.Items.Add(item);
                }

                SPField modifiedByField = SPContext.Current.List.Fields.GetField("Editor");
                if (FieldCopy.FieldCopier.IsValidMappedField(modifiedByField, currentField) && CanViewField(modifiedByField))
                {
                    item = new ListItem();
                    item.Text = modifiedByField.Title;
                    item.Value = modifiedByField.InternalName;
                    item.Attributes["title"] = modifiedByField.Title;
                    FieldDropDownList.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Checks display-mode access for the current web user, and only when the permission
        /// product is present and enabled.
        /// </summary>
        private bool CanViewField(SPField field)
        {
            return !needCheckPermission || columnPermission.DoesUserHavePermissionToAccessField(SPContext.Current.Web.CurrentUser, SPControlMode.Display, field);
        }

        private bool IsBuiltInField(SPField field)
        {
            // Some fields are matched both by built-in id and by internal name, so they are
            // excluded even when only one of the two matches.
            return (field.Id == SPBuiltInFieldId.ParentLeafName ||
                field.Id == SPBuiltInFieldId.ParentVersionString || 
                IsTargetAudienceField(field) || 
                field.Id == SPBuiltInFieldId._ModerationStatus ||
                field.Id == SPBuiltInFieldId.ConnectionType ||
                field.Id == SPBuiltInFieldId._CopySource ||
                field.Id == SPBuiltInFieldId._UIVersionString || 
                field.Id == SPBuiltInFieldId._CheckinComment || 
                field.Id == SPBuiltInFieldId.OffsiteParticipant ||
                field.Id == SPBuiltInFieldId.OffsiteParticipantReason || 
                field.Id == SPBuiltInFieldId.WorkflowOutcome || 
                field.Id == SPBuiltInFieldId.WorkflowName ||
                field.Id == SPBuiltInFieldId.ItemChildCount ||
                field.Id == SPBuiltInFieldId.FolderChildCount ||
                field.Id == SPBuiltInFieldId.Purpose ||
                field.Id == SPBuiltInFieldId.ContentType ||
                field.InternalName == "_ModerationComments" || 
                field.InternalName == "File_x0020_Type" || 
                field.InternalName == "OffsiteParticipant" ||
                field.InternalName == "OffsiteParticipantReason" || 
                field.InternalName == "WorkflowOutcome" || 
                field.InternalName == "WorkflowName" ||
                field.InternalName == "_CopySource" ||
                field.InternalName == "_UIVersionString");
        }

        private bool IsTargetAudienceField(SPField field)
        {
            return field.Id == ProjectGlobal.TargetAudiencesFieldID;
        }

        /// <summary>
        /// Also matches "Created_x0020_By" and "Modified_x0020_By", which BindFieldList never adds
        /// back, so those two never appear in the list.
        /// </summary>
        private bool IsConstField(SPField field)
        {
            bool result = false;
            switch (field.InternalName)
            {
                case "ID":
                case "Created":
                case "Modified":
                case "Author":
                case "Editor":
                case "Created_x0020_By":
                case "Modified_x0020_By":
                    result = true;
                    break;
                default:
                    break;
            }
            return result;
        }

        private bool IsSpecialField(SPField field)
        {
            bool result = false;
            // Matches display titles rather than internal names, so a renamed or translated title
            // no longer matches.
            if (field.Title == "Document Modified By" ||
                field.Title == "Document Created By")
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Only a field that is a key in the mapping can count as mapped. For such a field, the
        /// chain of mappings is followed to see whether it ends at the target column.
        /// </summary>
        private bool IsMapped(SPField sourceField)
        {
            bool result = false;

            foreach (var item in mappingColumns.Keys)
            {
                if (item == sourceField.InternalName)
                {
                    // Example: with mappings A→B and B→T and target T, field A gives
                    // IsMapped("A","T"). Since B≠T, this calls IsMapped("B","T"), which returns
                    // true, so A is left out of the list.
                    result = IsMapped(item, currentField.InternalName);
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Follows the mapping one step per call and returns false as soon as a column has no
        /// further mapping.
        /// </summary>
        private bool IsMapped(string sourceColumn, string targetColumn)
        {
            bool result = false;

            if (mappingColumns.ContainsKey(sourceColumn))
            {
                if (mappingColumns[sourceColumn] == targetColumn)
                {
                    result = true;
                }
                else
                {
                    result = IsMapped(mappingColumns[sourceColumn], targetColumn);
                }
            }

            return result;
        }

        private bool IsValidField(SPField sourceField)
        {
            bool result = false;

            // Rejects the target column itself, hidden fields, fields in the "_Hidden" group and
            // fields kept off the edit form. A ShowInEditForm value of null counts as shown. Only
            // then is type compatibility checked.
            if (currentField.InternalName != sourceField.InternalName && !sourceField.Hidden &&
                sourceField.Group != "_Hidden" && sourceField.ShowInEditForm.GetValueOrDefault(true))
            {
                result = FieldCopy.FieldCopier.IsValidMappedField(sourceField, currentField);
            }

            return result;
        }
    }
}
