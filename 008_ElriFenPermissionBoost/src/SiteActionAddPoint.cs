/*
 * Enforces column and view permissions on SharePoint pages by hiding, trimming or making read-only
 * the controls, views and menus a user may not see or edit. OnInit collects the page's form web
 * parts, applies XSLT field permissions, hides list view web parts and blocks viewedit.aspx.
 * CreateChildControls hides or downgrades field and attachment controls, or hides fields on the
 * version history page. OnLoad drops validators of hidden required fields and strips unreadable
 * columns on ViewNew.aspx, which Page_Unload writes back. OnPreRender saves validator state and
 * applies the people.aspx, display form and version history restrictions. Site administrators skip
 * most of these checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebPartPages;
using ElriFen.Util;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Specialized;
using System.Web;
using System.Text.RegularExpressions;
using Microsoft.SharePoint.Administration;
using System.Reflection;
using Microsoft.SharePoint.ApplicationPages;
using ElriFen.Common;
using ElriFen.SharePoint;
using ElriFen.SharePoint.Security;
using ElriFen.Web;

namespace ElriFen.PermissionBoost
{
    /// <summary>
    /// Acts only by overriding page lifecycle steps and changing controls elsewhere on the page; it
    /// adds no child controls of its own.
    /// </summary>
    public class SiteActionAddPoint : Control
    {
        /// <summary>
        /// ViewState key for beRemovedField: OnPreRender stores it and OnLoad reads it back, so
        /// validators of hidden required fields stay removed when the form posts back.
        /// </summary>
        private static readonly string BeRemovedValidatorFieldKey = "BeRemovedValidatorField";
        /// <summary>
        /// Page names are compared without regard to case against the form name
        /// ProjectGlobal.GetFormNameFromUrl takes from the request URL.
        /// </summary>
        private static readonly string ViewEditPageName = "viewedit.aspx";
        private static readonly string VersionHistoryPageName = "Versions.aspx";
        private static readonly string PeoplePageName = "people.aspx";
        private static readonly string ViewNewPageName = "ViewNew.aspx";
        /// <summary>
        /// Request parameter holding a view GUID, which GetViewFromUrl checks before the Source
        /// parameter.
        /// </summary>
        private static readonly string FromViewKey = "fromview";
        /// <summary>
        /// Script files are registered from the folder named by ProjectGlobal.ProjectName, giving
        /// paths such as ProjectName/VersionPageReadOnlyView.js.
        /// </summary>
        private static readonly string VersionPageReadOnlyViewJS = "VersionPageReadOnlyView.js";
        private static readonly string VersionPageReadOnlyViewContextJS = "VersionPageReadOnlyViewContext.js";

        /// <summary>
        /// IDs of data form web parts for which SetPermissionForXsltField returned true;
        /// OnPreRender resets the XSL cache of these parts alone. Cleared and refilled in each
        /// OnInit.
        /// </summary>
        private List<string> needToResetDataFormWebParts = new List<string>();
        private List<string> beRemovedValidatorFieldNames = new List<string>();
        /// <summary>
        /// Views this request stripped on ViewNew.aspx, each mapped to the original field list held
        /// in strippedViewOriginalFields; RestoreViewFieldsInNewViewPage walks it at Page_Unload.
        /// </summary>
        private Dictionary<SPView, List<string>> needToResotreFieldsViews = new Dictionary<SPView, List<string>>();
        /// <summary>
        /// By view id, the field list a stored view had before the requests still running stripped it, and one entry
        /// in strippingRequestViewIds for each of those requests: a request that finds the view stripped keeps this
        /// list, and the last of them writes it back. Both are used under a lock on strippedViewOriginalFields.
        /// </summary>
        private static readonly Dictionary<Guid, List<string>> strippedViewOriginalFields = new Dictionary<Guid, List<string>>();
        /// <summary>
        /// A list rather than a set, so a view id appears once per running request. If two requests
        /// strip view A, it holds [A, A]; the first unload removes one A, still finds A and skips,
        /// and the second unload removes the last A and restores the fields.
        /// </summary>
        private static readonly List<Guid> strippingRequestViewIds = new List<Guid>();

        /// <summary>
        /// Required fields, keyed by field title and list id, whose controls were hidden. Their
        /// validators are taken out of Page.Validators in OnLoad, which runs before this request's
        /// controls are processed, so the set comes from the previous request's ViewState.
        /// </summary>
        private FieldListDict beRemovedField = new FieldListDict();

        /// <summary>
        /// Both are taken from SPContext in OnInit. currentUser can be null, and every admin check
        /// treats a null user as not a site administrator.
        /// </summary>
        private SPWeb web;
        private SPUser currentUser;

        /// <summary>
        /// Filled by FetchAllFormWebParts during OnInit and used again in CreateChildControls and
        /// OnPreRender.
        /// </summary>
        private List<DataFormWebPart> dataFormWebParts = new List<DataFormWebPart>();
        private List<ListFormWebPart> listFormWebParts = new List<ListFormWebPart>();
        /// <summary>
        /// Stays null when the page is not a WebPartPage or no SPWebPartManager is found, and
        /// HiddenListViewWebParts then finds no list view web parts.
        /// </summary>
        private SPWebPartCollection webParts;
        private WikiFileField wikiFileField;
        /// <summary>
        /// Only searched for when the page holds no data form or list form web parts, as on forms
        /// rendered without them.
        /// </summary>
        private ListFieldIterator listFiledIterator;

        DebugInfoUtility debugInfo = new DebugInfoUtility();

        /// <summary>
        /// Runs the base step first, then Internal_OnInit through TracingTryCatch; the later phases
        /// use ErrorPageTryCatch instead.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            TracingTryCatch.Run(delegate()
            {
                Internal_OnInit();
            });
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            ErrorPageTryCatch.Run(() => Internal_CreateChildControls());
            
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ErrorPageTryCatch.Run(() => Internal_OnLoad());
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            ErrorPageTryCatch.Run(() => Internal_OnPreRender(e));
        }

        /// <summary>
        /// Order matters: the form web parts must be collected before the XSLT permissions are set,
        /// and the view editor check comes last because it can redirect the request.
        /// </summary>
        private void Internal_OnInit()
        {
            web = SPContext.Current.Web;
            currentUser = web.CurrentUser;
            SPWebPartManager webpartManager = null;
            if (Page is WebPartPage)
            {
                // The SPWebPartManager and its SPWebParts collection are read by name through
                // ProjectGlobal.GetProperty; if either comes back null, no web parts are
                // collected.
                webpartManager = ProjectGlobal.GetProperty(typeof(WebPartPage), Page, "SPWebPartManager") as SPWebPartManager;
                if (webpartManager != null)
                {
                    webParts = ProjectGlobal.GetProperty(webpartManager, "SPWebParts") as SPWebPartCollection;
                    FetchAllFormWebParts(webParts);
                }
            }
            // Each data form web part whose XSLT was changed is noted once, so OnPreRender can
            // reset its cached XSL.
            needToResetDataFormWebParts.Clear();
            bool isSuccessful;
            foreach (DataFormWebPart dataFormWebPart in dataFormWebParts)
            {
                isSuccessful = DataFormWebPartUtility.SetPermissionForXsltField(dataFormWebPart, web, currentUser);
                if (isSuccessful && !needToResetDataFormWebParts.Contains(dataFormWebPart.ID))
                {
                    needToResetDataFormWebParts.Add(dataFormWebPart.ID);
                }
            }

            //Hide unavailable ListViewWebParts
            HiddenListViewWebParts();

            DisableViewEditorPage();
        }

        /// <summary>
        /// Data form web parts are matched by exact type, so a subclass of DataFormWebPart is not
        /// collected here, while list form web parts are matched with is and include subclasses.
        /// </summary>
        private void FetchAllFormWebParts(SPWebPartCollection webParts)
        {
            foreach (WebPart webPart in webParts)
            {
                if (webPart.GetType().Equals(typeof(DataFormWebPart)))
                {
                    dataFormWebParts.Add(webPart as DataFormWebPart);
                }
                else if (webPart is ListFormWebPart)
                {
                    listFormWebParts.Add(webPart as ListFormWebPart);
                }
            }
        }



        /// <summary>
        /// Returns every web part in the collection that is a ListViewWebPart, subclasses included;
        /// an empty collection gives an empty list.
        /// </summary>
        private List<ListViewWebPart> FetchListViewWebParts(SPWebPartCollection webParts)
        {
            List<ListViewWebPart> listViewWebParts = new List<ListViewWebPart>();
            foreach (WebPart webPart in webParts)
            {
                if (webPart is ListViewWebPart)
                {
                    listViewWebParts.Add(webPart as ListViewWebPart);
                }
            }
            return listViewWebParts;
        }

        /// <summary>
        /// The versions page gets its own field handling and returns early, and people.aspx is left
        /// to OnPreRender. On other pages each form web part's field controls are processed; with
        /// no form web parts, a ListFieldIterator found under the page is used instead.
        /// </summary>
        private void Internal_CreateChildControls()
        {
            if (IsVersionsPage())
            {
                SetColumnPermissionForVesionHistory(Page);
                return;
            }

            if (IsPeoplePage())
            {
                return;
            }

            foreach (WebPart webPart in dataFormWebParts)
            {
                SetPermissionForFieldControls(webPart, web, currentUser);
            }
            foreach (WebPart webPart in listFormWebParts)
            {
                SetPermissionForFieldControls(webPart, web, currentUser);
            }
            if (dataFormWebParts.Count == 0 && listFormWebParts.Count == 0)
            {
                listFiledIterator = ControlFinderT<ListFieldIterator>.FindChildControl(Page);
            }
            if (listFiledIterator != null)
            {
                SetPermissionForIteratorFieldControls(listFiledIterator, web, currentUser);
            }
        }


        /// <summary>
        /// ViewState is empty on the first request, so beRemovedField stays the new empty set and
        /// no validator is removed.
        /// </summary>
        private void Internal_OnLoad()
        {
            if (ViewState[BeRemovedValidatorFieldKey] != null)
            {
                beRemovedField = ViewState[BeRemovedValidatorFieldKey] as FieldListDict;
            }
            RemoveBaseFieldControlFromPageValidators();
            // The handler runs after the page has rendered, so a view stripped for ViewNew.aspx
            // stays reduced while this page renders and is written back afterwards.
            Page.Unload += new EventHandler(Page_Unload);

            //Hide special field when view create
            HideFieldWhenCreateView();
        }

        /// <summary>
        /// The XSL caches are reset only for web parts whose XSLT was changed in OnInit, and
        /// beRemovedField is saved here after CreateChildControls has filled it.
        /// </summary>
        private void Internal_OnPreRender(EventArgs e)
        {
            foreach (DataFormWebPart dataFormWebPart in dataFormWebParts)
            {
                if (needToResetDataFormWebParts.Contains(dataFormWebPart.ID))
                {
                    DataFormWebPartUtility.ResetXslCache(dataFormWebPart);
                }
            }
            ViewState[BeRemovedValidatorFieldKey] = beRemovedField;

            //Redirect page when login in new page and still redirect to people.aspx, then show AccessDenied page for not permission user
            string formName = ProjectGlobal.GetFormNameFromUrl(Page.Request.Url);
            if (formName.Equals(PeoplePageName, StringComparison.OrdinalIgnoreCase))
            {
                ImplementPeoplePageViewPermission();
            }

            //Implement Readonly for Version History, Display form
            ImplementReadonlyView();
        }


        /// <summary>
        /// Site administrators keep every web part. For others, a list view web part is hidden when
        /// its list has column permission enabled with RelativeColummPermissionToView set, it is
        /// not already hidden, it is a normal list view part, and the user cannot see its view.
        /// </summary>
        private void HiddenListViewWebParts()
        {
            if (currentUser != null && currentUser.IsSiteAdmin)
            {
                return;
            }
            List<ListViewWebPart> listViewWebParts = new List<ListViewWebPart>();
            if (webParts != null)
            {
                listViewWebParts = FetchListViewWebParts(webParts);
            }
            foreach (ListViewWebPart listViewWebPart in listViewWebParts)
            {
                // GetListFromWebPart reads the list inside RunWithoutAccessDenied, so a list the
                // user cannot open gives null here and its web part is skipped.
                SPList sPList = GetListFromWebPart(listViewWebPart, SPContext.Current.Web);
                if (sPList != null)
                {
                    PermissionSetting columnPermissionSetting = ProjectGlobal.GetColumnPermissionSetting(sPList);
                    if (columnPermissionSetting != null && columnPermissionSetting.Enabled && columnPermissionSetting.RelativeColummPermissionToView
                        && !listViewWebPart.Hidden && IsNormalListViewWebPart(listViewWebPart, sPList))
                    {
                        HideListViewWebPart(listViewWebPart, sPList, columnPermissionSetting, web.CurrentUser);
                    }
                }
            }
        }

        /// <summary>
        /// Sets Hidden to the negation of the visibility check; as callers pass only visible parts,
        /// the part is either hidden or left as it was.
        /// </summary>
        private void HideListViewWebPart(ListViewWebPart listViewWebPart, SPList list, PermissionSetting columnPermissionSetting, SPUser currentUser)
        {
            SPView view = list.GetView(new Guid(listViewWebPart.ViewGuid));
            listViewWebPart.Hidden = !ViewSelectorAddPoint.UserCanSeeViewByColumnPermissionSetting(view, false,
                                                                              columnPermissionSetting, currentUser);
        }

        /// <summary>
        /// A part counts as normal when it holds no ViewSelectorAddPoint, or holds one whose
        /// InListView is false.
        /// </summary>
        private bool IsNormalListViewWebPart(ListViewWebPart listViewWebPart, SPList list)
        {
            bool isNormalListViewWebPart = false;
            ViewSelectorAddPoint viewSelectorAddPoint = ControlFinderT<ViewSelectorAddPoint>.FindChildControl(listViewWebPart);
            isNormalListViewWebPart = viewSelectorAddPoint == null || !viewSelectorAddPoint.InListView;
            return isNormalListViewWebPart;
        }

        /// <summary>
        /// Does nothing for site administrators, for lists the web part cannot be resolved to, or
        /// when column permission is missing or disabled. Otherwise it handles every FieldMetadata
        /// control inside the web part, then the attachment controls, which are checked against the
        /// attachment token rather than a field title.
        /// </summary>
        private void SetPermissionForFieldControls(WebPart webPart, SPWeb web, SPUser currentUser)
        {
            SPList list = null;
            PermissionSetting permissionSetting = null;

            list = GetListFromWebPart(webPart, web);

            if (list != null)
            {
                permissionSetting = ProjectGlobal.GetColumnPermissionSetting(list);
                if (currentUser == null || !currentUser.IsSiteAdmin)
                {
                    if (permissionSetting != null && permissionSetting.Enabled)
                    {
                        List<FieldMetadata> fieldMetaDatas = ControlFinderT<FieldMetadata>.FindChildControls(webPart);
                        if (fieldMetaDatas.Count > 0)
                        {
                            SetPermissionForFieldMetadatas(currentUser, permissionSetting, fieldMetaDatas);
                        }


                        //Attachment separates from other fields
                        //Set attachment field
                        SetPermissionForAttachment(webPart, permissionSetting, currentUser);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same field rules as SetPermissionForFieldControls to the controls under a
        /// ListFieldIterator, but leaves attachment controls untouched.
        /// </summary>
        private void SetPermissionForIteratorFieldControls(ListFieldIterator listFieldIterator, SPWeb sPWeb, SPUser sPUser)
        {
            SPList list = listFieldIterator.List;
            PermissionSetting permissionSetting = null;

            if (list != null)
            {
                permissionSetting = ProjectGlobal.GetColumnPermissionSetting(list);
                if (currentUser == null || !currentUser.IsSiteAdmin)
                {
                    if (permissionSetting != null && permissionSetting.Enabled)
                    {
                        List<FieldMetadata> fieldMetaDatas = ControlFinderT<FieldMetadata>.FindChildControls(listFieldIterator);
                        if (fieldMetaDatas.Count > 0)
                        {
                            SetPermissionForFieldMetadatas(currentUser, permissionSetting, fieldMetaDatas);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Resolves the list a data form, list form or list view web part shows, by GUID in the
        /// current web. Any error, such as a list name that is not a GUID or an unknown list,
        /// leaves null, as does any other web part type.
        /// </summary>
        private static SPList GetListFromWebPart(WebPart webPart, SPWeb web)
        {
            SPList list = null;
            if (webPart is DataFormWebPart)
            {
                DataFormWebPart dataFormWebPart = webPart as DataFormWebPart;
                try
                {
                    Guid listId = DataFormWebPartUtility.GetListIDFromDataFormWebPart(dataFormWebPart);
                    list = web.Lists[listId];
                }
                catch { }
            }
            else if (webPart is ListFormWebPart)
            {
                ListFormWebPart listFormWebPart = webPart as ListFormWebPart;
                try
                {
                    Guid listId = new Guid(listFormWebPart.ListName);
                    list = web.Lists[listId];
                }
                catch { }
            }
            else if (webPart is ListViewWebPart)
            {
                ListViewWebPart listViewWebPart = webPart as ListViewWebPart;
                SecurityUtility.RunWithoutAccessDenied(delegate()
                {
                    try
                    {
                        Guid listId = new Guid(listViewWebPart.ListName);
                        list = web.Lists[listId];
                    }
                    catch { }
                });
            }
            return list;
        }

        /// <summary>
        /// Each field gets one of three outcomes. If it cannot be read, it is hidden. If it is
        /// readable but not editable in Edit mode, its edit control is swapped for a display
        /// control, or for a wiki file field its file name box is hidden behind a label. Otherwise
        /// it is left alone. An exception while handling one field skips just that field.
        /// </summary>
        private void SetPermissionForFieldMetadatas(SPUser currentUser, PermissionSetting permissionSetting, List<FieldMetadata> fieldMetaDatas)
        {
            BaseFieldControl formField;
            BaseFieldControl baseFieldControl;
            TextBox fileNameField;
            Label fileNameValue;
            foreach (FieldMetadata fieldMetaData in fieldMetaDatas)
            {
                try
                {
                    if (!PermissionAssigner.CanReadFieldInForm(permissionSetting, fieldMetaData.ListItem, fieldMetaData.Field.Title, currentUser, fieldMetaData.ControlMode))
                    {
                        fieldMetaData.Visible = false;

                        // Only BaseFieldControls inside a FormField are recorded, and only
                        // required ones, since these carry a validator that would block the save
                        // once hidden.
                        if (fieldMetaData is BaseFieldControl && fieldMetaData.Parent is FormField && fieldMetaData.Field != null)
                        {
                            formField = fieldMetaData as BaseFieldControl;

                            if (formField.Field.Required && formField.List != null)
                            {
                                //Add field name to be hidden validator
                                beRemovedField.AddFieldList(formField.Field.Title, formField.ListId);
                            }
                        }
                    }
                    else if (fieldMetaData.ControlMode == SPControlMode.Edit && !PermissionAssigner.CanEditFieldInForm(fieldMetaData.ListItem, permissionSetting, fieldMetaData.Field.Title, currentUser, fieldMetaData.ControlMode))
                    {
                        if (fieldMetaData is BaseFieldControl && fieldMetaData.Parent is FormField && fieldMetaData.Field != null)
                        {
                            BaseFieldControl control = fieldMetaData as BaseFieldControl;
                            control.Visible = false;
                            // Marked valid so the hidden edit control cannot fail validation on
                            // this request.
                            control.IsValid = true;
                            // The added display control shows the current value read-only in the
                            // same FormField where the edit control sat.
                            AddDisplayFieldControl(fieldMetaData.Field, control.Parent as FormField);

                            if (control.Field.Required && control.List != null)
                            {
                                //Add field name to be hidden validator
                                beRemovedField.AddFieldList(control.Field.Title, control.ListId);
                            }
                        }
                        else if (fieldMetaData is WikiFileField)
                        {
                            wikiFileField = fieldMetaData as WikiFileField;
                            // The file name box is found in the wiki field's template by the
                            // control ID onetidIOFile.
                            fileNameField = wikiFileField.TemplateContainer.FindControl("onetidIOFile") as TextBox;
                            if (fileNameField != null)
                            {
                                // Hidden with display:none instead of Visible=false, so the box
                                // still renders and posts back; its Text is then set to the
                                // current name, and the label added before it shows that name.
                                fileNameField.Style[HtmlTextWriterStyle.Display] = "none";

                                fileNameValue = new Label();
                                fileNameField.Parent.Controls.AddAt(0, fileNameValue);
                                fileNameValue.Text = wikiFileField.Text;
                                fileNameField.Text = wikiFileField.Text;
                            }
                        }
                    }
                }
                catch (Exception exception)
                {

                }
            }
        }

        /// <summary>
        /// FieldRenderingControl yields a control of the field's own type, which is bound by
        /// internal name and switched to Display mode. For a user field that has a description, the
        /// description is appended in a Panel after the control.
        /// </summary>
        private void AddDisplayFieldControl(SPField field, FormField container)
        {
            BaseFieldControl displayControl = field.FieldRenderingControl;
            displayControl.FieldName = field.InternalName;
            displayControl.ControlMode = SPControlMode.Display;

            container.Controls.Add(displayControl);

            if (displayControl is UserField && !string.IsNullOrEmpty(field.Description))
            {
                Panel panelCol = new Panel();
                container.Controls.Add(panelCol);

                Literal literal = new Literal();
                literal.Text = field.Description;
                panelCol.Controls.Add(literal);
            }
        }

        /// <summary>
        /// On viewedit.aspx, a user who fails the view permission check is sent to
        /// AccessDenied.aspx under the layouts folder, with the current URL encoded twice as the
        /// Source parameter. A null user always fails, through UserCanSeeView, and site
        /// administrators are never redirected.
        /// </summary>
        private void DisableViewEditorPage()
        {
            if (currentUser != null && currentUser.IsSiteAdmin)
            {
                return;
            }

            string formName = ProjectGlobal.GetFormNameFromUrl(Page.Request.Url);
            if (formName.Equals(ViewEditPageName, StringComparison.OrdinalIgnoreCase))
            {
                // The view being edited is read from the page's spView field through
                // ProjectGlobal.GetField; when it is null nothing is checked.
                SPView currentView = ProjectGlobal.GetField(Page, "spView") as SPView;
                if (currentView != null)
                {
                    SPList currentList = currentView.ParentList;
                    PermissionSetting viewPermission = ProjectGlobal.GetViewPermissionSetting(currentList);
                    bool userCanSeeView = UserCanSeeView(currentView, viewPermission, web.CurrentUser);
                    string source = SPHttpUtility.UrlKeyValueEncode(SPHttpUtility.UrlKeyValueEncode(SPAlternateUrl.ContextUri.ToString()) );
                    if (!userCanSeeView)
                    {
                        SPUtility.Redirect("AccessDenied.aspx", SPRedirectFlags.CheckUrl | SPRedirectFlags.RelativeToLayoutsPage, HttpContext.Current, string.Format("Source={0}", source));
                    }
                }
            }
        }

        /// <summary>
        /// Takes the same lock HideFieldWhenCreateView takes around stripping, so the shared
        /// counters and field lists are read and written by one request at a time.
        /// </summary>
        private void Page_Unload(object sender, EventArgs e)
        {
            lock (strippedViewOriginalFields)
            {
                RestoreViewFieldsInNewViewPage();
            }
        }

        private void RestoreViewFieldsInNewViewPage()
        {
            // Runs only when ViewNew.aspx stripped fields from a stored view. The original field
            // list is written back, by the last running request that stripped the view, so the
            // saved view is not left reduced for other users.
            if ((currentUser != null && currentUser.IsSiteAdmin) || needToResotreFieldsViews.Count <= 0)
            {
                return;
            }
            // The list comes from the page's spList field; without it no view is restored, though
            // this request's entries stay in the static collections.
            SPList currentList = ProjectGlobal.GetField(Page, "spList") as SPList;
            if (currentList != null)
            {
                List<string> viewFields;
                foreach (SPView view in needToResotreFieldsViews.Keys)
                {
                    // This request's own entry is removed first; if another running request still
                    // has one, that request will restore the view and this one leaves it stripped.
                    strippingRequestViewIds.Remove(view.ID);
                    if (strippingRequestViewIds.Contains(view.ID))
                    {
                        continue;
                    }
                    strippedViewOriginalFields.Remove(view.ID);
                    viewFields = needToResotreFieldsViews[view];
                    // The view's fields are cleared and re-added in their original order, then
                    // saved under elevated privileges by UpdateViewFieldNames.
                    view.ViewFields.DeleteAll();
                    foreach (string viewField in viewFields)
                    {
                        view.ViewFields.Add(viewField);
                    }
                    UpdateViewFieldNames(currentList.ParentWeb, view);
                }
            }
        }

        /// <summary>
        /// Only on ViewNew.aspx, for users who are not site administrators and when column
        /// permission applies to views. Unreadable columns are removed either from the source view
        /// the new view is based on, in memory only, or from the list's default view, which is
        /// saved and restored at Page_Unload. Unreadable fields are then hidden in the page's field
        /// collection.
        /// </summary>
        private void HideFieldWhenCreateView()
        {
            if (currentUser != null && currentUser.IsSiteAdmin)
            {
                return;
            }
            string formName = ProjectGlobal.GetFormNameFromUrl(Page.Request.Url);
            if (formName.Equals(ViewNewPageName, StringComparison.InvariantCultureIgnoreCase))
            {
                SPList currentList = ProjectGlobal.GetField(Page, "spList") as SPList;
                if (currentList != null)
                {
                    PermissionSetting permissionSetting = ProjectGlobal.GetColumnPermissionSetting(currentList);
                    if (permissionSetting != null && permissionSetting.Enabled && permissionSetting.RelativeColummPermissionToView)
                    {
                        // The page's bBasedOnExistingView field tells the two cases apart; only
                        // the default view case saves the view, so only it runs under the lock.
                        bool commonViewNewPage = (bool)ProjectGlobal.GetField(Page, "bBasedOnExistingView");
                        if (commonViewNewPage)
                        {
                            SPView sourceView = ProjectGlobal.GetField(Page, "spView") as SPView;
                            ChangeFieldsForView(currentList, currentUser, permissionSetting, sourceView, false);
                        }
                        else
                        {
                            lock (strippedViewOriginalFields)
                            {
                                ChangeFieldsForView(currentList, currentUser, permissionSetting, currentList.DefaultView, true);
                            }
                        }

                        HideInFieldCollecionInNewViewPage(currentList, permissionSetting, currentUser);
                    }
                }
            }
        }

        /// <summary>
        /// Sets ShowInViewForms to false on the field objects in the page's spFields collection
        /// whose column the user cannot read in views, without calling Update on the fields.
        /// </summary>
        private void HideInFieldCollecionInNewViewPage(SPList list, PermissionSetting columnPermissionSetting, SPUser user)
        {
            SPFieldCollection fieldCollection = ProjectGlobal.GetField(Page, "spFields") as SPFieldCollection;
            if (fieldCollection != null)
            {
                foreach (SPField field in fieldCollection)
                {
                    if (!columnPermissionSetting.CanReadColumnInView(field.Title, user, list.ParentWeb))
                    {
                        field.ShowInViewForms = false;
                    }
                }
            }
        }

        /// <summary>
        /// Collects view fields whose columns the user cannot read, once each, ignoring names with
        /// no matching field. For example, with view fields Title, Salary and Owner, where Salary
        /// is unreadable, Salary is deleted. When updateView is true, the list Title, Salary, Owner
        /// is recorded first and the view is saved as Title, Owner.
        /// </summary>
        private void ChangeFieldsForView(SPList list, SPUser user, PermissionSetting columnPermissionSetting, SPView view, bool updateView)
        {
            SPWeb web = list.ParentWeb;
            List<string> needToDeleteFieldsInView = new List<string>();
            foreach (string viewFieldInternalName in view.ViewFields)
            {
                SPField field = ProjectGlobal.GetFieldByInternalName(list, viewFieldInternalName);
                if (field != null && !columnPermissionSetting.CanReadColumnInView(field.Title, user, web) &&
                    !needToDeleteFieldsInView.Contains(viewFieldInternalName))
                {
                    needToDeleteFieldsInView.Add(viewFieldInternalName);
                }
            }
            if (updateView && needToDeleteFieldsInView.Count > 0)
            {
                // The full field list is copied before any deletion so
                // RestoreViewFieldsInNewViewPage can bring it back; a view that a request still
                // running stripped already keeps the list that request copied.
                List<string> originalvViewFields = new List<string>(view.ViewFields.Count);
                foreach (string viewFieldInternalName in view.ViewFields)
                {
                    originalvViewFields.Add(viewFieldInternalName);
                }
                // Only the first request to strip a view stores a list, so a later request, whose
                // view already lacks those columns, restores the full list and not the reduced one
                // it read.
                if (!strippedViewOriginalFields.ContainsKey(view.ID))
                {
                    strippedViewOriginalFields.Add(view.ID, originalvViewFields);
                }
                strippingRequestViewIds.Add(view.ID);
                needToResotreFieldsViews.Add(view, strippedViewOriginalFields[view.ID]);
            }

            foreach (string viewFieldInternalName in needToDeleteFieldsInView)
            {
                view.ViewFields.Delete(viewFieldInternalName);
            }
            if (updateView)
            {
                UpdateViewFieldNames(list.ParentWeb, view);
                // When the saved view's field count differs from the copy in list.Views, the list
                // is opened again from the current web and put back into the page's spList field,
                // so the page works from the list as saved.
                if (view.ViewFields.Count != list.Views[view.ID].ViewFields.Count)
                {
                    SPList reopenedList = list.ParentWeb.GetList(list.DefaultViewUrl);
                    ProjectGlobal.SetField(Page, "spList", reopenedList);
                }
            }
        }

        /// <summary>
        /// Reopens the view by its URL in an elevated web, replaces its fields with the given
        /// view's fields and saves it. If the view cannot be found there, nothing is saved.
        /// </summary>
        private void UpdateViewFieldNames(SPWeb web, SPView view)
        {
            SecurityUtility.RunWithElevatedPrivileges(web, delegate(SPWeb privilegedWeb)
            {
                SPView privilegedView = null;
                try
                {
                    privilegedView = privilegedWeb.GetViewFromUrl(view.Url);
                }
                catch (Exception exception)
                {
                }
                if (privilegedView != null)
                {
                    privilegedView.ViewFields.DeleteAll();
                    foreach (string viewFieldInternalName in view.ViewFields)
                    {
                        privilegedView.ViewFields.Add(viewFieldInternalName);
                    }
                    UpdateView(privilegedView, privilegedWeb);
                }
            });
        }

        /// <summary>
        /// AllowUnsafeUpdates is turned on just for the Update call and then set back to its
        /// previous value.
        /// </summary>
        private void UpdateView(SPView view, SPWeb web)
        {
            bool preAllowUnsafeUpdates = web.AllowUnsafeUpdates;
            web.AllowUnsafeUpdates = true;
            view.Update();
            web.AllowUnsafeUpdates = preAllowUnsafeUpdates;
        }

        /// <summary>
        /// A null user can never see the view. With no view permission setting, or a disabled one,
        /// every other user can; otherwise ViewSelectorAddPoint.UserCanSeeNormalView decides.
        /// </summary>
        private bool UserCanSeeView(SPView view, PermissionSetting viewPermission,
                                    SPUser user)
        {
            bool canSeeView = true;
            if (user != null)
            {
                if (viewPermission != null && viewPermission.Enabled)
                {
                    canSeeView = ViewSelectorAddPoint.UserCanSeeNormalView(view, viewPermission, user);
                }
            }
            else
            {
                canSeeView = false;
            }
            return canSeeView;
        }

        /// <summary>
        /// Upload controls, attachment buttons and the attachments field are each checked against
        /// FormPermissionSetting.AttachmentFieldToken instead of a field title.
        /// </summary>
        private void SetPermissionForAttachment(WebPart webPart, PermissionSetting permissionSetting, SPUser currentUser)
        {
            List<AttachmentsField> attachmentsFields = ControlFinderT<AttachmentsField>.FindChildControls(webPart);
            SetPermissionForAttachmentsFields(attachmentsFields, permissionSetting, currentUser);

            List<AttachmentUpload> attachmentUploads = ControlFinderT<AttachmentUpload>.FindChildControls(webPart);
            SetPermissionForAttachmentUploads(attachmentUploads, permissionSetting, currentUser);

            List<AttachmentButton> attachmentButtons = ControlFinderT<AttachmentButton>.FindChildControls(webPart);
            SetPermissionForAttachmentButtons(attachmentButtons, permissionSetting, currentUser);
        }

        private void SetPermissionForAttachmentsFields(List<AttachmentsField> attachmentsFields, PermissionSetting permissionSetting, SPUser currentUser)
        {
            // Matches a table cell whose markup calls RemoveAttachmentFromServer. The (?!<TD)
            // guard keeps a match from running past the start of another cell, so only the delete
            // links' cells are cut and the file names remain.
            string pattern = @"<TD((?!<TD).)*?javascript:RemoveAttachmentFromServer((?!<TD).)*?</TD>";
            Regex deleteFromServer = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            Literal literal;

            foreach (AttachmentsField attachmentsField in attachmentsFields)
            {
                try
                {
                    if (!PermissionAssigner.CanReadFieldInForm(permissionSetting, attachmentsField.ListItem, FormPermissionSetting.AttachmentFieldToken,
                        currentUser, attachmentsField.ControlMode))
                    {
                        // An unreadable attachments field is hidden; a readable but not editable
                        // one switches to Display mode.
                        attachmentsField.Visible = false;
                    }
                    else if (
                        !PermissionAssigner.CanEditFieldInForm(attachmentsField.ListItem, permissionSetting, FormPermissionSetting.AttachmentFieldToken,
                                                              currentUser, attachmentsField.ControlMode))
                    {
                        attachmentsField.ControlMode = SPControlMode.Display;
                        // An ItemId of 0 means no saved item, so there are no attachments to show
                        // and the field is hidden.
                        if (attachmentsField.ItemId == 0)
                        {
                            attachmentsField.Visible = false;
                        }
                        //Process special attachment file field
                        //Remove attachment operation part, start and end
                        else if (attachmentsField.Controls.Count > 0 && attachmentsField.Controls[0].Controls.Count > 2 &&
                                 attachmentsField.Controls[0].Controls[1] is Literal)
                        {
                            literal = attachmentsField.Controls[0].Controls[1] as Literal;
                            literal.Text = deleteFromServer.Replace(literal.Text, string.Empty);
                        }
                    }
                }
                catch (Exception exception)
                {

                }
            }
        }

        /// <summary>
        /// Upload controls are hidden both when the attachment column cannot be read and when it
        /// cannot be edited, since uploading is always an edit.
        /// </summary>
        private void SetPermissionForAttachmentUploads(List<AttachmentUpload> attachmentUploads, PermissionSetting permissionSetting, SPUser currentUser)
        {
            foreach (AttachmentUpload attachmentUpload in attachmentUploads)
            {
                try
                {
                    if (!PermissionAssigner.CanReadFieldInForm(permissionSetting, attachmentUpload.ListItem, FormPermissionSetting.AttachmentFieldToken,
                        currentUser, attachmentUpload.ControlMode))
                    {
                        attachmentUpload.Visible = false;
                    }
                    else if (
                        !PermissionAssigner.CanEditFieldInForm(attachmentUpload.ListItem, permissionSetting, FormPermissionSetting.AttachmentFieldToken,
                                                              currentUser, attachmentUpload.ControlMode))
                    {
                        attachmentUpload.Visible = false;
                    }
                }
                catch (Exception exception)
                {

                }
            }
        }

        /// <summary>
        /// Attachment buttons follow the same rule as the upload controls: hidden unless the user
        /// can both read and edit attachments.
        /// </summary>
        private void SetPermissionForAttachmentButtons(List<AttachmentButton> attachmentButtons, PermissionSetting permissionSetting, SPUser currentUser)
        {
            foreach (AttachmentButton attachmentButton in attachmentButtons)
            {
                try
                {
                    if (!PermissionAssigner.CanReadFieldInForm(permissionSetting, attachmentButton.ListItem, FormPermissionSetting.AttachmentFieldToken,
                        currentUser, attachmentButton.ControlMode))
                    {
                        attachmentButton.Visible = false;
                    }
                    else if (
                        !PermissionAssigner.CanEditFieldInForm(attachmentButton.ListItem, permissionSetting, FormPermissionSetting.AttachmentFieldToken,
                                                              currentUser, attachmentButton.ControlMode))
                    {
                        attachmentButton.Visible = false;
                    }
                }
                catch (Exception exception)
                {

                }
            }
        }


        /// <summary>
        /// Remove required validator to avoid invalid form
        /// </summary>
        private void RemoveBaseFieldControlFromPageValidators()
        {
            // Matches are gathered first and removed in a second loop, because removing from
            // Page.Validators while enumerating it would break the enumeration.
            List<IValidator> validatorsForRemove = new List<IValidator>();
            BaseFieldControl formField;
            foreach (IValidator validator in Page.Validators)
            {
                if (validator is BaseFieldControl)
                {
                    formField = validator as BaseFieldControl;
                    // A validator matches when its field title and list id were recorded in
                    // beRemovedField.
                    if (formField.Field != null && formField.List != null &&
            beRemovedField.Contains(formField.Field.Title, formField.ListId))
                    {
                        validatorsForRemove.Add(formField);
                    }
                }
            }
            foreach (IValidator validator in validatorsForRemove)
            {
                if (Page.Validators.Contains(validator))
                {
                    Page.Validators.Remove(validator);
                }
            }
        }

        private string GetFieldStateKey(string fieldName)
        {
            return string.Format("{0}_State", fieldName);
        }

        /// <summary>
        /// The list, user and item are read from the VersionsPage under the IIS process identity.
        /// For users who are not site administrators, and when column permission is enabled, each
        /// list field the user cannot read in Display mode gets ShowInVersionHistory set to false
        /// on the field object, without calling Update.
        /// </summary>
        private void SetColumnPermissionForVesionHistory(Page page)
        {
            SPList list = null;
            SPUser currentUser = null;
            SPListItem item = null;

            SecurityUtility.RunWithIISProcessIdentity(delegate()
            {
                if (page is VersionsPage)
                {
                    VersionsPage versionsPage = page as VersionsPage;
                    list = versionsPage.List;
                    currentUser = versionsPage.Web.CurrentUser;
                    // The item comes from the VersionsPage member m_item; with no item, no field
                    // is hidden.
                    item = versionsPage.m_item;
                }
            });
            if (list != null && item != null)
            {
                PermissionSetting permissionSetting = ProjectGlobal.GetColumnPermissionSetting(list);
                if (currentUser == null || !currentUser.IsSiteAdmin)
                {
                    if (permissionSetting != null && permissionSetting.Enabled)
                    {
                        foreach (SPField field in list.Fields)
                        {
                            if (!PermissionAssigner.CanReadFieldInForm(permissionSetting, item, field.Title,
                                currentUser, SPControlMode.Display))
                            {
                                field.ShowInVersionHistory = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only when the URL names people.aspx and the page object is a PeoplePage; the type
        /// check runs under the IIS process identity.
        /// </summary>
        private bool IsPeoplePage()
        {
            string formName = ProjectGlobal.GetFormNameFromUrl(Page.Request.Url);
            bool isPeoplePage = formName.Equals(PeoplePageName, StringComparison.InvariantCultureIgnoreCase);
            if (isPeoplePage)
            {
                SecurityUtility.RunWithIISProcessIdentity(delegate()
                {
                    isPeoplePage = Page is PeoplePage;
                });
            }
            return isPeoplePage;
        }

        /// <summary>
        /// True only when the URL names Versions.aspx and the page object is a VersionsPage,
        /// checked the same way as IsPeoplePage.
        /// </summary>
        private bool IsVersionsPage()
        {
            string formName = ProjectGlobal.GetFormNameFromUrl(Page.Request.Url);
            bool isVersionsPage = formName.Equals(VersionHistoryPageName, StringComparison.InvariantCultureIgnoreCase);
            if (isVersionsPage)
            {
                SecurityUtility.RunWithIISProcessIdentity(delegate()
                {
                    isVersionsPage = Page is VersionsPage;
                });
            }
            return isVersionsPage;
        }

        private void FieldSetHidden(SPField filed, bool value)
        {
            typeof(SPField).InvokeMember("SetHidden",
                          BindingFlags.Instance | BindingFlags.Public |
                          BindingFlags.NonPublic | BindingFlags.InvokeMethod,
                          null, filed, new object[] { value });
        }

        /// <summary>
        /// Reads the people list and its current view from the page's UserListView control. A user
        /// who is not a site administrator and cannot see that view is redirected to the next view
        /// they can see, or to the access denied page when no URL results; the view menu is then
        /// rebuilt with only visible views.
        /// </summary>
        private void ImplementPeoplePageViewPermission()
        {
            Microsoft.SharePoint.WebControls.ListView userListView = ProjectGlobal.GetField(Page, "UserListView") as Microsoft.SharePoint.WebControls.ListView;
            if (userListView != null)
            {
                SPList spList = ProjectGlobal.GetField(userListView, "m_list") as SPList;
                SPView spView = ProjectGlobal.GetField(userListView, "m_view") as SPView;
                SPUser currentUser = web.CurrentUser;
                if (spList != null && spView != null)
                {
                    if (currentUser == null || !currentUser.IsSiteAdmin)
                    {
                        PermissionSetting viewPermissionSetting = ProjectGlobal.GetViewPermissionSetting(spList);
                        PermissionSetting columnPermissionSetting = ProjectGlobal.GetColumnPermissionSetting(spList);

                        bool noPermissionToView = !ViewSelectorAddPoint.UserCanSeeView(spView, false, viewPermissionSetting, columnPermissionSetting, currentUser);
                        if (noPermissionToView)
                        {
                            SPView nextAvailableView = GetPeoplePageNextAvailableView(spList, viewPermissionSetting, columnPermissionSetting, currentUser);
                            string nextAvailableViewUrl = GetPeoplePageNextViewUrl(nextAvailableView, viewPermissionSetting, spList);
                            if (string.IsNullOrEmpty(nextAvailableViewUrl))
                            {
                                ProjectGlobal.RedirectToAccessDeniedPage();
                            }
                            else
                            {
                                Page.Response.Redirect(nextAvailableViewUrl);
                            }
                        }
                        HidePeoplePageViewSelectorMenuItems(spList, viewPermissionSetting, columnPermissionSetting, currentUser);
                    }
                }
            }
        }

        /// <summary>
        /// Clears every item of the page's MenuTemplateView and adds one item per view that is not
        /// hidden and that the user can see. Each item calls NavigateToView with the view ID in
        /// braced, upper-case form, escaped as a script string.
        /// </summary>
        private void HidePeoplePageViewSelectorMenuItems(SPList currentList, PermissionSetting viewPermissionSetting, PermissionSetting columnPermissionSetting, SPUser currentUser)
        {
            MenuTemplate menuTemplateView = ProjectGlobal.GetField(Page, "MenuTemplateView") as MenuTemplate;
            if (menuTemplateView != null)
            {
                //Clear all items
                menuTemplateView.Controls.Clear();
                MenuItemTemplate menuItemTemplate;
                foreach (SPView spView in currentList.Views)
                {
                    if (!spView.Hidden)
                    {
                        if (ViewSelectorAddPoint.UserCanSeeView(spView, false, viewPermissionSetting, columnPermissionSetting, currentUser))
                        {
                            menuItemTemplate = new MenuItemTemplate();
                            menuItemTemplate.Text = spView.Title;
                            menuItemTemplate.ClientOnClickScript = string.Format("NavigateToView('{0}')", SPHttpUtility.EcmaScriptStringLiteralEncode(spView.ID.ToString("B").ToUpperInvariant()));
                            menuTemplateView.Controls.Add(menuItemTemplate);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first view in list.Views order that is not hidden and that the user can see,
        /// or null when none is.
        /// </summary>
        private SPView GetPeoplePageNextAvailableView(SPList list, PermissionSetting viewPermissionSetting, PermissionSetting columnPermissionSetting, SPUser currentUser)
        {
            SPView nextAvailableView = null;
            foreach (SPView spView in list.Views)
            {
                if (!spView.Hidden && ViewSelectorAddPoint.UserCanSeeView(spView, false, viewPermissionSetting, columnPermissionSetting, currentUser))
                {
                    nextAvailableView = spView;
                    break;
                }
            }
            return nextAvailableView;
        }

        /// <summary>
        /// Builds a URL to the same page with every query parameter kept except View, which is set
        /// to the next view's ID. For a current URL with MembershipGroupId=5 and View=A, the result
        /// keeps MembershipGroupId=5 with View set to the new ID. If the list's redirect page is
        /// enabled, the URL becomes the project redirect page instead, carrying the list ID and
        /// either the next view URL or a flag that no view is available.
        /// </summary>
        private string GetPeoplePageNextViewUrl(SPView nextAvailableView, PermissionSetting viewPermissionSetting, SPList list)
        {
            string nextViewUrl = string.Empty;
            if (nextAvailableView != null)
            {
                //webUrl/_layouts/people.aspx?MembershipGroupId=5&View={98EE6678-8A87-44ED-8050-0A1252A48265}
                string viewUrl = SPAlternateUrl.ContextUri.AbsoluteUri;
                string urlPath = viewUrl.Substring(0, viewUrl.IndexOf(SPAlternateUrl.ContextUri.Query));
                NameValueCollection queryStringParameters = HttpUtility.ParseQueryString(SPAlternateUrl.ContextUri.Query);
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                foreach (string parameter in queryStringParameters.AllKeys)
                {
                    // The key comparison is case-sensitive, so only a parameter named exactly View
                    // is replaced.
                    if (!parameter.Equals("View"))
                    {
                        parameters.Add(parameter, queryStringParameters[parameter]);
                    }
                }
                parameters.Add("View", nextAvailableView.ID.ToString("B").ToUpperInvariant());

                nextViewUrl = UrlUtility.MakeUrl(urlPath, parameters);
            }
            if (viewPermissionSetting != null && viewPermissionSetting.RedirectPageSetting != null && viewPermissionSetting.RedirectPageSetting.EnableRedirectPage)
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add(ProjectGlobal.ListKey, list.ID.ToString());
                if (string.IsNullOrEmpty(nextViewUrl))
                {
                    parameters.Add(RedirectPageForm.IsAllUnavailableKey, bool.TrueString);
                }
                else
                {
                    parameters.Add(RedirectPageForm.IsAllUnavailableKey, bool.FalseString);
                    parameters.Add(RedirectPageForm.NextAvailableViewUrlKey, nextViewUrl);
                }
                nextViewUrl = UrlUtility.MakeUrl(string.Format("{0}/_layouts/{1}/{2}", ProjectGlobal.GetWebUrl(list.ParentWeb),
                    ProjectGlobal.ProjectName, RedirectPageForm.PageName), parameters);
            }
            return nextViewUrl;
        }

        #region Implement view for VersionHistory，DisplayForm

        /// <summary>
        /// Applies only to users who are not site administrators, on pages with a context list,
        /// when a view can be resolved from the request, view permission is enabled and the user
        /// cannot edit that view. The display form then loses its editing buttons, and the versions
        /// page becomes read-only.
        /// </summary>
        private void ImplementReadonlyView()
        {
            if (currentUser == null || !currentUser.IsSiteAdmin)
            {
                SPList currentList = SPContext.Current.List;
                if (currentList != null)
                {
                    SPView currentView = GetViewFromUrl(currentList);
                    PermissionSetting viewPermissionSetting = ProjectGlobal.GetViewPermissionSetting(currentList);
                    if (currentView != null &&
                        viewPermissionSetting != null && viewPermissionSetting.Enabled &&
                        !ViewSelectorAddPoint.UserCanEditNormalView(currentView, viewPermissionSetting, currentUser))
                    {
                        if (IsDisplayForm(currentList))
                        {
                            ImplementReadonlyViewForDisplayForm(currentList);
                        }
                        else if (IsVersionsPage())
                        {
                            ImplementReadonlyViewForVersionsPage(currentView);
                        }
                    }
                }
            }
        }

        //Implement readonly for version history
        private void ImplementReadonlyViewForVersionsPage(SPView view)
        {
            // Hides the page's MngVersionToolBar, registers the two read-only scripts and adds a
            // startup script that receives the display form URL ending in ?ID=, or an empty string
            // when the list has no display form. The script text is also its key, so the same call
            // is registered once per page.
            SPList list = null;
            SecurityUtility.RunWithIISProcessIdentity(delegate()
            {
                if (Page is VersionsPage)
                {
                    VersionsPage readOnlyViewPage = Page as VersionsPage;
                    list = readOnlyViewPage.List;
                }
            });
            if (list != null)
            {
                Control toolBar = ProjectGlobal.GetField(Page, "MngVersionToolBar") as Control;
                if (toolBar != null)
                {
                    toolBar.Visible = false;
                }
                string filePath = string.Format("{0}/{1}", ProjectGlobal.ProjectName, VersionPageReadOnlyViewJS);
                ScriptLink.Register(Page, filePath, false, true);

                filePath = string.Format("{0}/{1}", ProjectGlobal.ProjectName, VersionPageReadOnlyViewContextJS);
                ProjectGlobal.RegisterJavascriptFile(Page, this.GetType(), filePath);

                string displayFormUrl = string.Empty;
                SPForm spForm = ListUtility.GetFormByType(list, PAGETYPE.PAGE_DISPLAYFORM);
                if (spForm != null)
                {
                    displayFormUrl = string.Format("{0}?ID=", ProjectGlobal.EscapeFormUrl(spForm.Url));
                }
                string script = string.Format("ElriFen_PermissionBoost_DisableVersionPageAllItemLink('{0}');", displayFormUrl);

                Type myType = this.GetType();
                if (!Page.ClientScript.IsStartupScriptRegistered(myType, script))
                {
                    Page.ClientScript.RegisterStartupScript(myType, script, script, true);
                }
            }
        }

        //Implement readonly for display form
        private void ImplementReadonlyViewForDisplayForm(SPList list)
        {
            // Buttons are hidden only in toolbars bound to the same list and to the item named by
            // the ID query parameter; itemId stays -1 when ID is missing or not an integer.
            List<FormToolBar> formToolBars = ControlFinderT<FormToolBar>.FindChildControls(Page, false);
            int itemId;
            foreach (FormToolBar formToolBar in formToolBars)
            {
                itemId = -1;
                if (!string.IsNullOrEmpty(Page.Request.QueryString["ID"]))
                {
                    try
                    {
                        itemId = int.Parse(Page.Request.QueryString["ID"]);
                    }
                    catch (Exception exception)
                    {

                    }
                }
                if (formToolBar.List != null)
                {
                    if (formToolBar.List.ID.Equals(list.ID) && itemId == formToolBar.ItemId)
                    {
                        HideMenuButtonInToolBarButton(formToolBar);
                    }
                }
            }
        }

        /// <summary>
        /// A fromview parameter takes precedence over Source. A value that is not a GUID, the empty
        /// GUID or a view not in the list all give null, as does a Source URL that does not resolve
        /// to a view.
        /// </summary>
        private SPView GetViewFromUrl(SPList list)
        {
            SPView view = null;
            if (Page.Request.Params[FromViewKey] != null)
            {
                Guid viewId = Guid.Empty;
                try
                {
                    viewId = new Guid(Page.Request.Params[FromViewKey]);
                }
                catch (Exception exception)
                {
                }
                if (!viewId.Equals(Guid.Empty))
                {
                    try
                    {
                        view = list.GetView(viewId);
                    }
                    catch (Exception exception)
                    {
                    }
                }
            }
            else if (Page.Request.Params["Source"] != null)
            {
                try
                {
                    view = web.GetViewFromUrl(Page.Request.Params["Source"]);
                }
                catch
                {

                }
            }
            return view;
        }

        /// <summary>
        /// Editing, deleting, approval, workflow, permission, copy and check-in buttons are always
        /// hidden. Alert Me and Version History are hidden only when visible and the user lacks
        /// CreateAlerts or ViewVersions on the item.
        /// </summary>
        private void HideMenuButtonInToolBarButton(FormToolBar formToolBar)
        {
            List<FormButton> formButtons = ControlFinderT<FormButton>.FindChildControls(formToolBar, false);
            foreach (FormButton formButton in formButtons)
            {
                if (formButton is NewItemButton ||
                    formButton is EditItemButton ||
                    formButton is EditSeriesButton ||
                    formButton is DeleteItemButton ||
                    formButton is ClaimReleaseTaskButton ||
                    formButton is ManageCopiesButton ||
                    formButton is ManagePermissionsButton ||
                    formButton is ApprovalButton ||
                    formButton is WorkflowsButton ||
                    formButton is CheckInCheckOutButton)
                {
                    HideFormButton(formButton);
                }
                else if (formButton is AlertMeButton)
                {
                    //SubscribeButton
                    if (formButton.Visible &&
                        !formButton.ListItem.DoesUserHavePermissions(SPBasePermissions.CreateAlerts))
                    {
                        HideFormButton(formButton);
                    }
                }
                else if (formButton is VersionHistoryButton)
                {
                    if (formButton.Visible &&
                    !formButton.ListItem.DoesUserHavePermissions(SPBasePermissions.ViewVersions))
                    {
                        HideFormButton(formButton);
                    }
                }
            }
        }

        /// <summary>
        /// Besides Visible=false, the inherited SPSecurityTrimmedControl fields
        /// m_shouldRenderInitialized and m_shouldRender are set through reflection to true and
        /// false, fixing the control's cached render decision to not render.
        /// </summary>
        private void HideFormButton(FormButton formButton)
        {
            if (formButton != null)
            {
                string m_shouldRenderInitializedKey = "m_shouldRenderInitialized";
                string m_shouldRenderKey = "m_shouldRender";

                Type type = typeof(SPSecurityTrimmedControl);
                formButton.Visible = false;
                type.InvokeMember(m_shouldRenderInitializedKey, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.SetField, null, formButton, new object[] { true });
                type.InvokeMember(m_shouldRenderKey, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.SetField, null, formButton, new object[] { false });
            }
        }

        /// <summary>
        /// True when the request path ends with the item's content type display form URL or, when
        /// that is empty, with the list's display form URL. With no current item the answer is
        /// false.
        /// </summary>
        private bool IsDisplayForm(SPList list)
        {
            bool isDisplayForm = false;
            SPListItem currentItem = SPContext.Current.ListItem;
            if (currentItem != null)
            {
                string requestPath = Page.Request.Path;
                if (!string.IsNullOrEmpty(currentItem.ContentType.DisplayFormUrl))
                {
                    isDisplayForm = requestPath.EndsWith(currentItem.ContentType.DisplayFormUrl);
                }
                else
                {
                    SPForm spForm = ListUtility.GetFormByType(list, PAGETYPE.PAGE_DISPLAYFORM);
                    if (spForm != null)
                    {
                        isDisplayForm = requestPath.EndsWith(spForm.Url);
                    }
                }
            }
            return isDisplayForm;
        }

        #endregion
    }
}
