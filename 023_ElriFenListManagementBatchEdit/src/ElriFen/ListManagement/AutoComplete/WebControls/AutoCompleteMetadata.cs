/*
 * Switches on client-side autocomplete for each text column of the current list where it is
 * enabled. In OnPreRender it registers the jQuery UI and autocomplete scripts and styles. Then,
 * for every text field that passes both the facade check and the column permission check, it emits
 * a startup script that calls ElriFen.ListManagement.AutoComplete.init with the web URL, list id,
 * field name and input control id. Any exception during this work is swallowed, so the page still
 * renders without autocomplete. One facade per list is kept in HttpContext.Items, so all fields in
 * a request share its lazily loaded setting and license result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Portal.WebControls;
using Microsoft.SharePoint.WebControls;
using System.Web.Script.Serialization;
using Microsoft.SharePoint.WebPartPages;
using ElriFen.ListManagement.AutoComplete.BL;
using ElriFen.Integration.Permission;
using System.Web.UI;

namespace ElriFen.ListManagement.AutoComplete.WebControls
{
    public class AutoCompleteMetadata : System.Web.UI.WebControls.WebControl
    {
        private static readonly string AutoComplete = "ElriFenAutoComplete";
        private static readonly string SPBAutoCompleteCss = "SPBAutoCompleteCss";

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Without a list in context there are no fields to check, so nothing is registered.
            if (SPContext.Current.List == null)
            {
                return;
            }

            try
            {
                RegisterClientFile();
                SetCurrentAutoComplete();
            }
            catch
            {
            }
        }

        private void SetCurrentAutoComplete()
        {
            // Only SPFieldType.Text columns are considered, the same field type the settings page
            // offers.
            foreach (SPField field in SPContext.Current.List.Fields)
            {
                if (field.Type == SPFieldType.Text && AutoCompleteEnabled(field.InternalName))
                {
                    SetCurrentAutoComplete(field);
                }
            }
        }

        private void SetCurrentAutoComplete(SPField field)
        {
            // A null permission object means no column restriction is applied, and the script is
            // registered.
            if (this.CurrentColumnPermission != null
                && !this.CurrentColumnPermission.DoesUserHavePermissionToAccessField(SPContext.Current.Web.CurrentUser, SPControlMode.Display, field))
            {
                return;
            }

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // For a field named Title with id g, UIClientID is Title_g_\$TextField; the doubled
            // backslash in the C# literal produces one backslash before the dollar sign.
            var entity = new
            {
                webUrl = SPContext.Current.Web.Url,
                listId = SPContext.Current.ListId,
                fieldName = field.InternalName,
                UIClientID = field.InternalName + "_" + field.Id.ToString() + "_\\$TextField"
            };
            string jsonInfo = serializer.Serialize(entity);

            // The key includes the field id, so each field gets its own startup script, and a
            // second registration under the same key is ignored.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), string.Format("AutoCompleteField_{0}", field.Id.ToString()), string.Format("ElriFen.ListManagement.AutoComplete.init({0});", jsonInfo), true);
        }

        private void RegisterClientFile()
        {
            // Each include and style block is checked by key first, so a key that another control
            // has already registered, such as the shared jQuery UI one, is not added twice.
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(Constants.JQueryUi))
            {
                this.Page.ClientScript.RegisterClientScriptInclude(
                    Constants.JQueryUi,
                    string.Format(
                        "{0}/_layouts/15/ElriFen.ListManagement.batchedit/js/jquery-ui-1.8.13.custom.min.js",
                        SPContext.Current.Web.Url));
            }

            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(AutoComplete))
            {
                this.Page.ClientScript.RegisterClientScriptInclude(
                    AutoComplete,
                    string.Format(
                        "{0}/_layouts/15/ElriFen.ListManagement.AutoComplete/autocomplete.js",
                        SPContext.Current.Web.Url));
            }

            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(Constants.JQueryUiCss))
            {
                // addScriptTags is false, so the link markup is written exactly as formatted,
                // without script tags around it.
                this.Page.ClientScript.RegisterClientScriptBlock(
                    this.Page.GetType(),
                    Constants.JQueryUiCss,
                    string.Format(
                        "<link href='{0}/_layouts/15/elrifen.listmanagement.basic/css/jquery-ui.css' type='text/css' rel='stylesheet' />",
                         SPContext.Current.Web.Url),
                    false);
            }

            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(SPBAutoCompleteCss))
            {
                this.Page.ClientScript.RegisterClientScriptBlock(
                    this.Page.GetType(),
                    SPBAutoCompleteCss,
                    string.Format(
                        "<link href='{0}/_layouts/15/elrifen.listmanagement.AutoComplete/spbAutocomplete.css' type='text/css' rel='stylesheet' />",
                         SPContext.Current.Web.Url),
                    false);
            }
        }

        private bool AutoCompleteEnabled(string fieldName)
        {
            // The facade check comes first, so the permission lookup and the field fetch run only
            // when autocomplete is on for that column.
            return this.GetCachedAutoCompleteFacade(SPContext.Current.List).ColumnAutoCompleteEnabled(fieldName) &&
                (this.CurrentColumnPermission == null ||
                this.CurrentColumnPermission.DoesUserHavePermissionToAccessField(SPContext.Current.Web.CurrentUser, SPControlMode.Display, SPContext.Current.List.Fields.GetFieldByInternalName(fieldName)));
        }

        private IColumnPermission CurrentColumnPermission
        {
            get
            {
                // Fetched through ClassifierCvpCache on every access; a null result means column
                // permissions are not applied.
                return ClassifierCvpCache.LoadColumnPermission(SPContext.Current.List);
            }
        }

        private AutoCompleteFacade GetCachedAutoCompleteFacade(SPList list)
        {
            HttpContext current = HttpContext.Current;
            // Example: a list with id g uses the key g_autocompleted_cache, so different lists
            // never share an entry.
            string cacheKey = string.Format("{0}_autocompleted_cache", list.ID);
            AutoCompleteFacade facade = null;
            if ((current != null) && current.Items.Contains(cacheKey))
            {
                facade = current.Items[cacheKey] as AutoCompleteFacade;
            }
            else
            {
                facade = new AutoCompleteFacade(SPContext.Current.List);

                // Outside an HTTP request, a new facade is built on every call and nothing is
                // stored.
                if (current != null)
                {
                    current.Items[cacheKey] = facade;
                }
            }
            return facade;
        }
    }
}
