/*
 * Adds, during prerender on a supported list or library page, the product's client scripts,
 * localized strings, ribbon buttons and ribbon commands. OnPreRender checks that the current
 * list's template is in one of ProjectGlobal's supported sets, then registers scripts and client
 * resources, injects the ribbon XML for the list's kind, and finally registers the JavaScript
 * expressions that enable and handle each command. Libraries, task lists with timeline and
 * hierarchy, and other lists each get their own ribbon locations, while the command set differs
 * only between libraries and non-libraries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint;
using Microsoft.Web.CommandUI;
using System.Xml;
using Microsoft.SharePoint.Utilities;
using System.Web.UI.HtmlControls;
using ElriFen.License;
using ElriFen.Web.UI.WebControls;

namespace ElriFen.ListTransfer.WebControls
{
    public class ActionControl : WebControl
    {
        #region Properties
        private SPWeb _web;
        /// <summary>
        /// The context web is resolved on first read and kept in the field for the rest of the
        /// control's life.
        /// </summary>
        public SPWeb Web
        {
            get
            {
                if (_web == null)
                {
                    _web = SPControl.GetContextWeb(Context);
                }
                return _web;
            }
        }

        #endregion

        #region Event Override

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Pages with no list in SPContext get nothing from this control; the later steps all
            // read SPContext.Current.List without their own null checks.
            if (SPContext.Current.List == null)
            {
                return;
            }

            // The base template is compared as an int, because both support lists also hold
            // template numbers that SPListTemplateType does not name.
            if (ProjectGlobal.DocumentSupportType.Contains((int)SPContext.Current.List.BaseTemplate) ||
                            ProjectGlobal.ListSupportType.Contains((int)SPContext.Current.List.BaseTemplate))
            {
                // CopyItemsRibbonButton adds the button XML and AddRibbonCommands adds the
                // matching command functions; each of them looks for an SPRibbon on the page and
                // does nothing when there is none.
                RegisterJavaScript();
                CopyItemsRibbonButton();
                RegisterRibbonRelatedScript();
                AddRibbonCommands();
            }
        }
        private void RegisterJavaScript()
        {
            // register main javascript file
            ScriptLink.RegisterScriptAfterUI(Page, ProjectGlobal.AddVersionSuffix(string.Format("/_layouts/15/{0}/actions.js", ProjectGlobal.ProjectName)), false, true);
            ScriptLink.RegisterScriptAfterUI(Page, ProjectGlobal.AddVersionSuffix(string.Format("/_layouts/15/{0}/PageComponent.js", ProjectGlobal.ProjectName)), false, true);

            // Collects the localized messages and the license state under the client namespace
            // "ListTran"; the object is added to the page form at the end of this method, after
            // all values have been set.
            ClientObjectRegister co = new ClientObjectRegister();
            co.NeedJQuery = true;
            co.NameSpace = "ListTran";
            co.AddResource("duplicatingText", Resource.ElriFenListTransferRes.DuplicatingNotification);
            co.AddResource("duplicateAfterOK", Resource.ElriFenListTransferRes.DuplicateAfterOK);
            co.AddResource("duplicateAfterCancel", Resource.ElriFenListTransferRes.DuplicateAfterCancel);
            co.AddResource("duplicateFailed", Resource.ElriFenListTransferRes.DuplicateFailed);
            co.AddResource("Message_Paste", Resource.ElriFenListTransferRes.Message_Paste);
            co.AddResource("Message_CopiedToClipBoard", Resource.ElriFenListTransferRes.Message_CopiedToClipBoard);
            co.AddResource("Message_CuttoClipboard", Resource.ElriFenListTransferRes.Message_CuttoClipboard);
            co.AddResource("Message_NoItemsCopied", Resource.ElriFenListTransferRes.Message_NoItemsCopied);
            LicenseUtilityEx util = ProjectGlobal.GetLicenseUtil(Web);
            // The license flag reaches the client as the text "True" or "False", produced by
            // bool.ToString.
            co.AddContext("licenseValid", util.LicenseValid.ToString());
            co.AddResource("licenseMessage", Resource.ElriFenListTransferRes.InvalidLicenseMessage);
            Page.Form.Controls.Add(co);
        }
        private void AddRibbonCommands()
        {
            SPRibbon currentRibbon = SPRibbon.GetCurrent(Page);
            if (currentRibbon != null)
            {
                // Document libraries get the library command set; every other supported list, task
                // lists included, gets the list command set.
                if ((SPContext.Current.List is SPDocumentLibrary))
                {
                    InitLibraryRibbonCommand();
                }
                else
                {
                    InitListRibbonCommand();
                }
            }
        }
        private void InitLibraryRibbonCommand()
        {
            //For Container Ribbon commands
            List<IRibbonCommand> commands = new List<IRibbonCommand>();
            SPRibbonCommand copyButton = new SPRibbonCommand(Constants.Ribbon.DocumentsCopyButtonCommand);
            // EnabledStatement and HandlerStatement are JavaScript expressions evaluated on the
            // client, so the ElriFen_ListTransfer_Ribbon functions they call must exist in the
            // page's scripts for the buttons to work.
            copyButton.EnabledStatement = "ElriFen_ListTransfer_Ribbon.enableCopyItemsRibbon()";
            copyButton.HandlerStatement = "ElriFen_ListTransfer_Ribbon.copyItems()";
            commands.Add(copyButton);

            SPRibbonCommand moveButton = new SPRibbonCommand(Constants.Ribbon.DocumentsMoveButtonCommand);
            moveButton.EnabledStatement = "ElriFen_ListTransfer_Ribbon.enableMoveItemsRibbon()";
            moveButton.HandlerStatement = "ElriFen_ListTransfer_Ribbon.moveItems()";
            commands.Add(moveButton);

            SPRibbonCommand copyToClipbardButton = new SPRibbonCommand(Constants.Ribbon.DocumentCopyToClipboardCommand);
            copyToClipbardButton.EnabledStatement = "ElriFen_ListTransfer_Ribbon.enableCopyToClipboardRibbon()";
            copyToClipbardButton.HandlerStatement = "ElriFen_ListTransfer_Ribbon.copyToClipboard()";
            commands.Add(copyToClipbardButton);

            SPRibbonCommand cutToClipbardButton = new SPRibbonCommand(Constants.Ribbon.DocumentCutToClipboardCommand);
            cutToClipbardButton.EnabledStatement = "ElriFen_ListTransfer_Ribbon.enableCutToClipboardRibbon()";
            cutToClipbardButton.HandlerStatement = "ElriFen_ListTransfer_Ribbon.cutToClipboard()";
            commands.Add(cutToClipbardButton);

            SPRibbonCommand pasteCommand = new SPRibbonCommand(Constants.Ribbon.DocumentPasteCommand);
            pasteCommand.EnabledStatement = "ElriFen_ListTransfer_Ribbon.enablePasteRibbon()";
            pasteCommand.HandlerStatement = "ElriFen_ListTransfer_Ribbon.paste()";
            commands.Add(pasteCommand);

            SPRibbonScriptManager ribbonScriptManager = new SPRibbonScriptManager();
            // Both command methods register the same three function names; only one of them runs
            // on a page, so the names do not clash.
            ribbonScriptManager.RegisterGetCommandsFunction(Page, "SPBListTransfer_getGlobalCommands", commands);
            ribbonScriptManager.RegisterCommandEnabledFunction(Page, "SPBListTransfer_commandEnabled",
                commands);
            ribbonScriptManager.RegisterHandleCommandFunction(Page, "SPBListTransfer_handleCommand", commands);
        }

        private void InitListRibbonCommand()
        {
            // Lists get copy, duplicate and move, while libraries get copy, move, copy to
            // clipboard, cut to clipboard and paste; duplicate exists only here.
            List<IRibbonCommand> commands = new List<IRibbonCommand>();
            SPRibbonCommand copy = new SPRibbonCommand(Constants.Ribbon.ItemsCopyButtonCommand);
            copy.EnabledStatement = "ElriFen_ListTransfer_Ribbon.enableCopyItemsRibbon()";
            copy.HandlerStatement = "ElriFen_ListTransfer_Ribbon.copyItems()";
            commands.Add(copy);

            SPRibbonCommand duplicate = new SPRibbonCommand(Constants.Ribbon.ItemsDuplicateButtonCommand);
            duplicate.EnabledStatement = "ElriFen_ListTransfer_Ribbon.enableDuplicateRibbon()";
            duplicate.HandlerStatement = "ElriFen_ListTransfer_Ribbon.duplicateItem()";
            commands.Add(duplicate);

            SPRibbonCommand move = new SPRibbonCommand(Constants.Ribbon.ItemsMoveButtonCommand);
            move.EnabledStatement = "ElriFen_ListTransfer_Ribbon.enableMoveItemsRibbon()";
            move.HandlerStatement = "ElriFen_ListTransfer_Ribbon.moveItems()";
            commands.Add(move);

            SPRibbonScriptManager ribbonScriptManager = new SPRibbonScriptManager();
            ribbonScriptManager.RegisterGetCommandsFunction(Page, "SPBListTransfer_getGlobalCommands", commands);
            ribbonScriptManager.RegisterCommandEnabledFunction(Page, "SPBListTransfer_commandEnabled",
                commands);
            ribbonScriptManager.RegisterHandleCommandFunction(Page, "SPBListTransfer_handleCommand", commands);
        }

        private void RegisterRibbonRelatedScript()
        {
        }
        #endregion

        private void CopyItemsRibbonButton()
        {
            // Check for the existence of the SPRibbon control on the page.
            SPRibbon currentRibbon = SPRibbon.GetCurrent(Page);
            if (currentRibbon != null)
            {
                if ((SPContext.Current.List is SPDocumentLibrary))
                {
                    InitLibraryRibbon(currentRibbon);
                }
                else
                {
                    // Task lists of this template use the list button group but place it at the
                    // task ribbon locations; all other lists use the item locations.
                    if (SPContext.Current.List.BaseTemplate == SPListTemplateType.TasksWithTimelineAndHierarchy)
                    {
                        InitTaskListRibbon(currentRibbon);
                    }
                    else
                    {
                        InitListRibbon(currentRibbon);
                    }
                }
            }
        }

        private void InitLibraryRibbon(SPRibbon ribbon)
        {
            // Each fragment is parsed from a Constants.Ribbon string and registered at its
            // location: first the button group, then the max-size and popup scaling entries, both
            // at the same scaling location. Libraries also get a startup script that wraps any
            // existing window.onload handler, runs it first and then calls registerKeyHandler, so
            // the earlier handler is kept.
            XmlDocument copyButtonDoc = new XmlDocument();
            copyButtonDoc.LoadXml(Constants.Ribbon.DocumentsGroupDefinition);
            ribbon.RegisterDataExtension(copyButtonDoc.DocumentElement, Constants.Ribbon.DocumentsGroupLocation);

            XmlDocument scalingDefinition = new XmlDocument();
            scalingDefinition.LoadXml(Constants.Ribbon.DocumentsScalingMaxSize);
            ribbon.RegisterDataExtension(scalingDefinition.DocumentElement, Constants.Ribbon.DocumentsScalingGroupLocation);

            XmlDocument scalingPopupDefinition = new XmlDocument();
            scalingPopupDefinition.LoadXml(Constants.Ribbon.DocumentsScalingPopup);
            ribbon.RegisterDataExtension(scalingPopupDefinition.DocumentElement, Constants.Ribbon.DocumentsScalingGroupLocation);

            // register key event
            Page.ClientScript.RegisterStartupScript(
                GetType(),
                "KeyEventJs",
                "var temp_f;if( window.onload ) {temp_f = window.onload;}window.onload=function(){if(temp_f){temp_f();}ElriFen_ListTransfer_Ribbon.registerKeyHandler();};",
                true);
        }

        private void InitListRibbon(SPRibbon ribbon)
        {
            XmlDocument copyButtonDoc = new XmlDocument();
            copyButtonDoc.LoadXml(Constants.Ribbon.ListGroupDefinition);
            // Follows the same fragment order as for libraries, at the item locations and without
            // the key handler script.
            ribbon.RegisterDataExtension(copyButtonDoc.DocumentElement, Constants.Ribbon.ItemsGroupLocation);

            XmlDocument scalingDefinition = new XmlDocument();
            scalingDefinition.LoadXml(Constants.Ribbon.ItemsScalingMaxSize);
            ribbon.RegisterDataExtension(scalingDefinition.DocumentElement, Constants.Ribbon.ItemsScalingGroupLocation);

            XmlDocument scalingPopupDefinition = new XmlDocument();
            scalingPopupDefinition.LoadXml(Constants.Ribbon.ItemsScalingPopup);
            ribbon.RegisterDataExtension(scalingPopupDefinition.DocumentElement, Constants.Ribbon.ItemsScalingGroupLocation);
        }

        private void InitTaskListRibbon(SPRibbon ribbon)
        {
            XmlDocument copyButtonDoc = new XmlDocument();
            copyButtonDoc.LoadXml(Constants.Ribbon.ListGroupDefinition);
            // Reuses ListGroupDefinition and the item scaling fragments, changing only the target
            // locations to the task ribbon's.
            ribbon.RegisterDataExtension(copyButtonDoc.DocumentElement, Constants.Ribbon.TasksGroupLocation);

            XmlDocument scalingDefinition = new XmlDocument();
            scalingDefinition.LoadXml(Constants.Ribbon.ItemsScalingMaxSize);
            ribbon.RegisterDataExtension(scalingDefinition.DocumentElement, Constants.Ribbon.TasksScalingGroupLocation);

            XmlDocument scalingPopupDefinition = new XmlDocument();
            scalingPopupDefinition.LoadXml(Constants.Ribbon.ItemsScalingPopup);
            ribbon.RegisterDataExtension(scalingPopupDefinition.DocumentElement, Constants.Ribbon.TasksScalingGroupLocation);
        }
    }
}
