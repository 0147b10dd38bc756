/*
 * Applies a batch edit to list items by ID. Each item is checked out when the list requires it,
 * updated with the shared field values, checked back in with the configured comment and type, and
 * checked out again if requested. The constructors chain down to the base edit action and keep the
 * check-in arguments. EditFieldsPropertiesForItems treats each ID on its own: a failure is logged
 * on the shared OperationStatus and the loop moves on, so one bad item does not stop the batch.
 * The access-denied and unsafe-update settings are changed for each item and reset in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using System.Web;
using ElriFen.ListManagement.Core.Status;
using ElriFen.ListManagement.Core.Compatibility.Permission;
using ElriFen.Integration.Permission;

using ProcessStatus = ElriFen.ListManagement.Core.Status.ProcessStatus;

namespace ElriFen.ListManagement.BatchEdit.Action
{
    public class EditItemAndCheckInAction : EditItemAction
    {
        /// <summary>
        /// Supplies the check-in comment, check-in type and the retain-checkout flag, all read
        /// after each item has been saved.
        /// </summary>
        private CheckInArgs checkInArg;

        /// <summary>
        /// Passes null fill-empty options and a changeContentType of true down the constructor
        /// chain.
        /// </summary>
        public EditItemAndCheckInAction(HttpRequest request, ContentTypeProperties properties, SPList list, CheckInArgs arg)
            :this(request, properties, list, null, arg)
        { }

        public EditItemAndCheckInAction(HttpRequest request, ContentTypeProperties properties, SPList list, Dictionary<string, bool> fillEmptyOptions, CheckInArgs arg)
            :this(request, properties, list, fillEmptyOptions, arg, true)
        {}

        public EditItemAndCheckInAction(HttpRequest request, ContentTypeProperties properties, SPList list, Dictionary<string, bool> fillEmptyOptions, CheckInArgs arg, bool changeContentType):base(request, properties, list, fillEmptyOptions, changeContentType)
        {
            this.checkInArg = arg;
        }

        protected override void EditFieldsPropertiesForItems(List<int> itemIDs, OperationStatus status)
        {
            foreach (int itemId in itemIDs)
            {
                SPListItem item = null;
                // The current setting is saved so the finally block can restore it. Setting it to
                // false makes access-denied errors surface as exceptions, which the outer catch
                // logs against the item.
                bool catchAccessDeniedException = SPSecurity.CatchAccessDeniedException;
                SPSecurity.CatchAccessDeniedException = false;
                try
                {
                    // Needed for the item writes below; it is reset to false in the finally block
                    // after every item.
                    List.ParentWeb.AllowUnsafeUpdates = true;
                    item = List.GetItemById(itemId);
                    //has to check-out firstly for item that require checking-out
                    if (List.PropertiesXml.IndexOf("RequireCheckout=\"True\"") > 0)
                    {
                        try
                        {
                            // Only a file that nobody has checked out is checked out here. A file
                            // whose check-out type is Offline uses CheckOut(true, null).
                            if (item.File.CheckedOutByUser == null)
                            {
                               if (item.File.CheckOutType == SPFile.SPCheckOutType.Offline)
                               {
                                   item.File.CheckOut(true, null);
                               }
                               else
                               {
                                   item.File.CheckOut();
                               }
                            }
                        }
                        catch (Exception err)
                        {
                            traceUtility.WriteTrace(err);
                            status.Log(MessageCategory.Error, item.ID, item.Name, Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.ResultSummaryPage_CheckOutErrorDescription);
                            status.ProcessedNum++;
                            // The continue still runs the finally block but skips the ProcessedNum
                            // increment at the end of the loop, so this item is counted once,
                            // here.
                            continue;
                        }
                    }
                    Dictionary<string, object> fieldValues = this.Properties.FieldValues;
                    IColumnAPI columnApi = ClassifierCvpCache.LoadColumnAPI(this.List);
                    if (item.ContentType != null)
                    {
                        // The item's content type is switched only when it differs from the target
                        // ID and content-type changes are enabled.
                        if (item.ContentType.Id.ToString() != this.Properties.ContentTypeID && ChangeContentType)
                        {
                            this.Properties.SetItemContentType(item);
                        }
                    }

                    this.Properties.UpdateItem(item, FillEmptyOptions, fieldValues, columnApi);
                    // With the preserve key present, SystemUpdate saves without changing the
                    // Modified and Modified By values; otherwise Update records a normal edit.
                    if (fieldValues.ContainsKey(ContentTypeProperties.PreverseSysInfo))
                    {
                        traceUtility.WriteTrace(String.Format("{0}: invoked SPListItem.SystemUpdate()", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")), Microsoft.SharePoint.Administration.TraceSeverity.High);
                        item.SystemUpdate();
                    }
                    else
                    {
                        traceUtility.WriteTrace(String.Format("{0}: invoked SPListItem.Update()", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")), Microsoft.SharePoint.Administration.TraceSeverity.High);
                        item.Update();
                    }

                    if (item.File != null && item.File.CheckedOutByUser != null)
                    {
                        try
                        {
                            // A failed check-in is logged only as a warning. The fields are
                            // already saved, so the item still counts as succeeded.
                            item.File.CheckIn(this.checkInArg.Comment, this.checkInArg.CheckInType);
                        }
                        catch (Exception innerException)
                        {
                            status.Log(MessageCategory.Warning, item.ID, item.Name, innerException.Message);
                            traceUtility.WriteTrace(innerException);
                        }

                        // A successful check-in leaves the file not checked out, so it is checked
                        // out again when the caller asked to keep the checkout. If the check-in
                        // failed, the file is still checked out and this step is skipped.
                        if (this.checkInArg.RetainCheckedout && item.File.CheckedOutByUser == null)
                        {
                            if (item.File.CheckOutType == SPFile.SPCheckOutType.Offline)
                            {
                                item.File.CheckOut(true, null);
                            }
                            else
                            {
                                item.File.CheckOut();
                            }
                        }
                    }
                    // Routing runs only for document libraries, and not on SharePoint Foundation
                    // farms.
                    if (item.ParentList.BaseTemplate == SPListTemplateType.DocumentLibrary
                        && !Core.Utils.ServerUtility.IsSharePointFoundation(item.ParentList.ParentWeb.Site.WebApplication.Farm))
                    {
                        ProjectGlobal.RouteFileToFinalLocation(item);
                    }
                    status.SucceedNum++;
                }
                catch (Exception exception)
                {
                    traceUtility.WriteTrace(exception);
                    // If GetItemById itself threw, item is still null here, so the requested ID
                    // is logged instead.
                    status.Log(MessageCategory.Warning, itemId, item != null ? item.Name : string.Empty, exception.Message);
                }
                finally
                {
                    SPSecurity.CatchAccessDeniedException = catchAccessDeniedException;
                    List.ParentWeb.AllowUnsafeUpdates = false;
                }
                // Counts every item that got past the check-out step, whether its edit succeeded
                // or failed.
                status.ProcessedNum++;
            }
            // Set once every ID has been tried, even if some items failed; per-item results are in
            // the logged messages and counters.
            status.WriteStatus = ProcessStatus.Succeed;
        }
    }
}
