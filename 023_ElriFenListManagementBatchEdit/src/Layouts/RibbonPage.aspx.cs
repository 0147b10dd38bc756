/*
 * Base page for the classify and edit screens. It sets up a custom ribbon tab, publishes flags and
 * context values as page script variables for the tab's client page component, and maps ribbon
 * postbacks to overridable Save, Previous and Skip methods. During load it prepares the ribbon,
 * emits the save and tag flags and creates the status manager. During prerender it trims ribbon
 * parts according to flags set earlier by subclasses, then writes the list and item context.
 * Subclasses therefore set SaveButtonEnabled before base load, and the disable and hide flags
 * before prerender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using SPContext = Microsoft.SharePoint.SPContext;
using ElriFen.ListManagement.BatchEdit.TagAndNote;
using Microsoft.Web.CommandUI;
using ElriFen.ListManagement.Core.Status;
using Microsoft.SharePoint.Security;

namespace ElriFen.ListManagement.BatchEdit.Layouts
{
    public class RibbonPage : Microsoft.SharePoint.WebControls.UnsecuredLayoutsPageBase, IPostBackEventHandler
	{

        #region Protected Constant Members

        /// <summary>
        /// Ribbon element IDs, used with TrimById and to choose the initial tab; they must match
        /// the IDs the ribbon defines.
        /// </summary>
        protected static readonly string RibbonClassifyTab = "ListManagement.Classify.Tab";
        protected static readonly string RibbonActionsGroup = "ListManagement.Classify.Tab.ActionsGroup";
        protected static readonly string RibbonSaveButton = "ListManagement.Classify.Tab.CommitGroup.Controls.SaveActivity";
        protected static readonly string RibbonSaveNextButton = "ListManagement.Classify.Tab.CommitGroup.Controls.SaveNextActivity";
        protected static readonly string RibbonPrivousButton = "ListManagement.Classify.Tab.ActionsGroup.Controls.PreviousActivity";
        protected static readonly string RibbonSkipButton = "ListManagement.Classify.Tab.ActionsGroup.Controls.SkipActivity";
        protected static readonly string RibbonPreviewButton = "ListManagement.Classify.Tab.ActionsGroup.Controls.PreviewActivity";
        protected static readonly string RibbonILikeItButton = "ListManagement.Classify.Tab.TagsAndNotesGroup.Controls.ILikeItActivity";
        protected static readonly string RibbonTagsAndNotesGroup = "ListManagement.Classify.Tab.TagsAndNotesGroup";
        protected static readonly string RibbonCommitGroup = "ListManagement.Classify.Tab.CommitGroup";
       
        #endregion

        #region Protected and Private Members

        /// <summary>
        /// Read only once, inside InitializeRibbon during OnLoad, so a change made later does not
        /// affect the emitted canSave flag.
        /// </summary>
        private bool saveButtonEnabled = true;

        /// <summary>
        /// Created in OnLoad. CreateStatus depends on it, so statuses can only be created from load
        /// onward, for example in postback event handlers.
        /// </summary>
        protected StatusManager statusManager;

        #endregion

        #region Overrides

        /// <summary>
        /// Anonymous requests are allowed by this base page and by any subclass that does not
        /// override this property.
        /// </summary>
        protected override bool AllowAnonymousAccess
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Null when SPRibbon.GetCurrent finds no ribbon on the page; every Hide method checks for
        /// that.
        /// </summary>
        protected SPRibbon Ribbon { get; set; }

        public bool SaveButtonEnabled
        {
            get
            {
                return this.saveButtonEnabled;
            }
            set
            {
                this.saveButtonEnabled = value;
            }
        }

        /// <summary>
        /// Read in OnPreRender. When true, a canPrevious=false script variable is emitted instead
        /// of trimming the button; NextDisabled does the same for canNext.
        /// </summary>
        protected bool PreviousDisabled { get; set; }

        protected bool NextDisabled { get; set; }

        /// <summary>
        /// HiddenSave and HiddenSaveNext are read in OnPreRender, and each trims its matching
        /// ribbon button when true.
        /// </summary>
        public bool HiddenSave { get; set; }

        public bool HiddenSaveNext { get; set; }

        #endregion

        #region Page Lifecycle

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The ribbon is set up before the status manager exists, so nothing in
            // InitializeRibbon can use statusManager.
            this.InitializeRibbon();

            this.statusManager = new global::ElriFen.ListManagement.Core.Status.StatusManager(SPContext.Current.Web);
        }

        /// <summary>
        /// Each call registers a fresh status under a new GUID with the status manager and returns
        /// it, so the caller can hand it to an action.
        /// </summary>
        protected global::ElriFen.ListManagement.Core.Status.OperationStatus CreateStatus()
        {
            global::ElriFen.ListManagement.Core.Status.OperationStatus status = new OperationStatus();
            status.Id = Guid.NewGuid();

            this.statusManager.AddStatus(status);

            return status;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Trim the command bar you don't need.
            this.Ribbon.TrimById(RibbonILikeItButton);
            // The tags and notes group stays only when ProjectGlobal.CurrentIsSharePointServer is
            // true, while the I-like-it button above is trimmed in every case.
            if (!ProjectGlobal.CurrentIsSharePointServer)
            {
                // Trim the tags and node group.
                this.Ribbon.TrimById(RibbonTagsAndNotesGroup);
            }

            // Previous and Next are disabled through script variables read by the page component,
            // while the save buttons are trimmed from the ribbon itself.
            if (this.PreviousDisabled)
            {
                this.DisablePrevious();
            }

            if (this.NextDisabled)
            {
                this.DisableNext();
            }

            
            if(this.HiddenSave)
            {
                this.HideSaveButton();
            }

            if (this.HiddenSaveNext)
            {
                this.HideSaveNextButton();
            }

            // The context variables and the dialog title reset are written last, after all
            // trimming.
            this.RegisterScript();
            this.RegisterResetTitle();
        }

        #endregion

        #region Public Methods

        #region Implement Member of IPostBackEventHandler

        public void RaisePostBackEvent(string eventArgument)
        {
            // The argument is a serialized ribbon postback. Its Id is matched without regard to
            // case against Save, Previous or Skip, and any other Id is ignored.
            SPRibbonPostBackEvent postBackEvent = SPRibbonPostBackCommand.DeserializePostBackEvent(eventArgument);

            if (string.Equals(postBackEvent.Id, "Save", StringComparison.InvariantCultureIgnoreCase))
            {
                this.Save();
            }
            else if (string.Equals(postBackEvent.Id, "Previous", StringComparison.InvariantCultureIgnoreCase))
            {
                this.Previous();
            }
            else if (string.Equals(postBackEvent.Id, "Skip", StringComparison.InvariantCultureIgnoreCase))
            {
                this.Skip();
            }
        }

        #endregion

        #endregion

        #region Protected Methods

        /// <summary>
        /// Save, Previous and Skip are empty hooks that subclasses override for the ribbon commands
        /// they support.
        /// </summary>
        protected virtual void Save()
        {

        }

        protected virtual void Previous()
        {
        }

        protected virtual void Skip()
        {
        }

        /// <summary>
        /// Each Hide method trims one ribbon group or button by ID and does nothing when no ribbon
        /// was found.
        /// </summary>
        protected virtual void HideActionGroup()
        {
            if (this.Ribbon != null)
            {
                this.Ribbon.TrimById(RibbonActionsGroup);
            }
        }

        protected virtual void HideCommitGroup()
        {
            if (this.Ribbon != null)
            {
                this.Ribbon.TrimById(RibbonCommitGroup);
            }
        }

        protected virtual void HideTagAndNotesGroup()
        {
            if (this.Ribbon != null)
            {
                this.Ribbon.TrimById(RibbonTagsAndNotesGroup);
            }
        }

        protected virtual void HideSkipButton()
        {
            if (this.Ribbon != null)
            {
                this.Ribbon.TrimById(RibbonSkipButton);
            }
        }

        protected virtual void HidePreviousButton()
        {
            if (this.Ribbon != null)
            {
                this.Ribbon.TrimById(RibbonPrivousButton);
            }
        }

        protected virtual void HidePreviewButton()
        {
            if (this.Ribbon != null)
            {
                this.Ribbon.TrimById(RibbonPreviewButton);
            }
        }

        protected virtual void HideSaveButton()
        {
            if (this.Ribbon != null)
            {
                this.Ribbon.TrimById(RibbonSaveButton);
            }
        }

        protected virtual void HideSaveNextButton()
        {
            if (this.Ribbon != null)
            {
                this.Ribbon.TrimById(RibbonSaveNextButton);
            }
        }

        #endregion

        #region Private Methods

        private void InitializeRibbon()
        {
            this.Ribbon = SPRibbon.GetCurrent(this.Page);
            // Without a current ribbon none of the setup below happens: no tag or save flags, no
            // ribbon scripts and no page component registration.
            if (this.Ribbon != null)
            {
                // Both page component flags start as true and are switched off by later statements
                // in the same script block.
                StringBuilder contextBuilder = new StringBuilder("var ListManagement_Classify_PageComponent_canSave = true; ListManagement_Classify_PageComponent_canTag = true;");

                if (!this.SaveButtonEnabled)
                {
                    contextBuilder.Append("ListManagement_Classify_PageComponent_canSave = false;");
                }

                var userProfileServiceHandler = new UserProfileServiceHandler(this.Context);
                // Tagging is turned off when the profile service is unavailable, the access is
                // anonymous, or social features cannot be used. Unknown (null) values count as
                // available, anonymous and not usable respectively, so an unknown anonymity state
                // alone disables tagging.
                if (!(userProfileServiceHandler.IsUserProfileServiceAvailable ?? true) ||
                    (userProfileServiceHandler.IsAnonymousAccess ?? true) || !(userProfileServiceHandler.CanUseSocialFeature ?? false))
                {
                    contextBuilder.Append("ListManagement_Classify_PageComponent_canTag = false;");
                }

                // Keyed by ClientID, so the block is registered once per page instance.
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), this.ClientID, contextBuilder.ToString(), true);

                this.RegisterRibbonRelatedScript();

                // The classify tab is made available, opened first, and shown expanded and
                // enabled.
                this.Ribbon.MakeTabAvailable(RibbonClassifyTab);
                this.Ribbon.InitialTabId = RibbonClassifyTab;
                this.Ribbon.CommandUIVisible = true;
                this.Ribbon.Minimized = false;
                this.Ribbon.Enabled = true;

                SPRibbonScriptManager manager = new SPRibbonScriptManager();

                // RegisterInitializeFunction is not public, so it is reached through reflection.
                // It registers the page component script under the key InitPageComponent together
                // with the ListManagement.Classify.PageComponent.initialize() call.
                typeof(SPRibbonScriptManager).GetMethod("RegisterInitializeFunction", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, new object[] { this.Page, "InitPageComponent", "/_layouts/15/ElriFen.ListManagement.BatchEdit/js/ListManagement.Classify.PageComponent.js?v=3.10.1.901", false, "ListManagement.Classify.PageComponent.initialize()" });
            }
        }

        private void RegisterRibbonRelatedScript()
        {
            // Queues the core library and the client ribbon and runtime scripts after the UI,
            // ahead of the page component script registered next.
            ScriptLink.RegisterScriptAfterUI(this.Page, "core.js", true, false);
            ScriptLink.RegisterScriptAfterUI(this.Page, "CUI.js", false, true);
            ScriptLink.RegisterScriptAfterUI(this.Page, "SP.js", false, true);
            ScriptLink.RegisterScriptAfterUI(this.Page, "SP.Core.js", false, true);
            ScriptLink.RegisterScriptAfterUI(this.Page, "SP.Runtime.js", false, true);
            ScriptLink.RegisterScriptAfterUI(this.Page, "SP.Ribbon.js", false, true);
        }

        protected virtual void RegisterScript()
        {
            StringBuilder itemStrBuilder = new StringBuilder();
            List<int> itemsid = new List<int>();
            // Outside ClassifyAll mode the item IDs are rebuilt from items and folders, the same
            // way ListItemEditPage.TotalItemCount does it. In ClassifyAll mode the list stays
            // empty and an empty ID string is emitted.
            if (Request.QueryString["ClassifyAll"] != "true")
            {
                var strItemIds = Request["items"].Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                var strFolderIds = string.IsNullOrEmpty(Request["folders"]) ? null : Request["folders"].Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                itemsid = Array.ConvertAll(strItemIds, Convert.ToInt32).ToList();
                if (strFolderIds != null && strFolderIds.Length > 0)
                {
                    var folderIds = Array.ConvertAll(strFolderIds, Convert.ToInt32).ToList();
                    itemsid = itemsid.Union(BatchCheckinUtility.GetItemIdsInFolder(SPContext.Current.List, folderIds.ToArray())).ToList();
                }
            }
            int i = 0;
            // Joins the IDs with commas and no trailing separator, so items "4|9" with no folders
            // gives "4,9".
            foreach (int itm in itemsid)
            {
                if (i > 0)
                    itemStrBuilder.Append(",");
                itemStrBuilder.Append(itm);
                i++;
            }

            bool isBatchClassify = false;
            // Only the exact value "true" sets the flag. The flag is emitted through
            // bool.ToString, so the client sees "True" or "False".
            if (Request.QueryString["BatchClassify"] != null && Request.QueryString["BatchClassify"] == "true")
            {
                isBatchClassify = true;
            }

            string scriptbuilder = string.Format("var ListManagement_Classify_listId = '{0}'; var ListManagement_Classify_itemIds = '{1}'; var ListManagement_Classify_BatchEdit = '{2}';", SPContext.Current.List.ID.ToString(), itemStrBuilder.ToString(), isBatchClassify.ToString());
            // The key suffix keeps this block separate from the flags block that InitializeRibbon
            // registers under ClientID alone.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), this.ClientID + "ListManagement.Classify.PageComponent.Context", scriptbuilder, true);
        }

        private void RegisterResetTitle()
        {
            string cachekey = "ResetDialogTitle";
            // Registers only when IsStartupScriptRegistered reports no script under
            // ResetDialogTitle.
            if (!this.Page.ClientScript.IsStartupScriptRegistered(cachekey))
            {
                // Passes this page's title to the top window's resetDialogTitle, and swallows any
                // error, such as the function being absent.
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), cachekey, "try{{window.top.ElriFen.ListManagement.resetDialogTitle(document.title);}}catch(ex){{}}", true);
            }
        }

        private void DisablePrevious()
        {
            // RegisterClientScriptBlock places the variable near the top of the form, ahead of the
            // startup scripts; DisableNext does the same for canNext.
            string script = "var ListManagement_Classify_PageComponent_canPrevious = false;";

            this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "disableprevious", script, true);
        }

        private void DisableNext()
        {
            string script = "var ListManagement_Classify_PageComponent_canNext = false;";

            this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "disableNext", script, true);
        }
        #endregion
    }
}
