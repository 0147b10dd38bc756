/*
 * Applies one set of content-type field values to list items, one item at a time, and records each
 * item's outcome on an OperationStatus. Execute handles the single item named by the request's ID
 * query parameter. Folder subclasses pass other ID lists into the same loop. For each item, the
 * loop checks it out if the list requires checkout, may change its content type, writes the values
 * through ContentTypeProperties, and saves with Update or SystemUpdate. In a document library on a
 * server that isn't SharePoint Foundation, it then routes the file. SucceedNum counts items that
 * saved, ProcessedNum counts every item tried, and WriteStatus becomes Succeed once the loop
 * finishes.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using ElriFen.ListManagement.Core.Status;
using System.Web;
using ElriFen.ListManagement.Core.Utils;
using ElriFen.Integration.Permission;
using ElriFen.ListManagement.BatchEdit.Resource;
using ElriFen.ListTransfer.Logging;

using ProcessStatus = ElriFen.ListManagement.Core.Status.ProcessStatus;

namespace ElriFen.ListManagement.BatchEdit.Action
{
    public class EditItemAction : IAction
    {
        protected HttpRequest Request { get; set; }
        protected ContentTypeProperties Properties { get; set; }
        protected SPList List { get; set; }

        /// <summary>
        /// Backing field for FillEmptyOptions; it can be null until the getter first runs.
        /// </summary>
        Dictionary<string, bool> fillEmptyOpts;
        public bool ChangeContentType { get; set; }
        public Dictionary<string, bool> FillEmptyOptions
        {
            // Creates the dictionary lazily, so readers get an empty dictionary rather than null,
            // even after null was passed to a constructor or the setter.
            get
            {
                if (fillEmptyOpts == null)
                {
                    fillEmptyOpts = new Dictionary<string, bool>();
                }
                return fillEmptyOpts;
            }
            set { fillEmptyOpts = value; }
        }

        public EditItemAction(HttpRequest request, ContentTypeProperties properties, SPList list)
            : this(request, properties, list, null)
        {
        }

        public EditItemAction(HttpRequest request, ContentTypeProperties properties, SPList list, Dictionary<string, bool> fillEmptyOptions)
            : this(request, properties, list, fillEmptyOptions, true)
        {
        }

        protected TraceUtility traceUtility = ProjectGlobal.GetTraceUtility();

        /// <summary>
        /// Every shorter constructor ends here, with fillEmptyOptions null and changeContentType
        /// true unless given.
        /// </summary>
        public EditItemAction(HttpRequest request, ContentTypeProperties properties, SPList list, Dictionary<string, bool> fillEmptyOptions, bool changeContentType)
        {
            this.Request = request;
            this.Properties = properties;
            this.List = list;
            ChangeContentType = changeContentType;
            this.FillEmptyOptions = fillEmptyOptions;
        }


        public virtual void Execute(OperationStatus status)
        {
            // int.Parse throws if ID is missing or isn't an integer, before any item is touched.
            // Unlike the folder subclasses, this path runs on the calling thread.
            List<int> ids = new List<int> { int.Parse(Request.QueryString["ID"]) };
            EditFieldsPropertiesForItems(ids, status);

        }

        protected virtual void EditFieldsPropertiesForItems(List<int> itemIDs, OperationStatus status)
        {
            // The loop works on its own SPWeb, opened from the list's site and web ID and disposed
            // when the loop ends, and gets the list again by ID from that web.
            using (SPWeb web = List.ParentWeb.Site.OpenWeb(List.ParentWeb.ID))
            {
                SPList l = web.Lists[List.ID];

                foreach (int id in itemIDs)
                {
                    SPListItem item = null;
                    // The previous flag is kept so that finally can restore it. Turning it off
                    // lets an access-denied error reach the catch below and be logged for that
                    // item, instead of being handled by SharePoint itself.
                    bool catchAccessDenied = SPSecurity.CatchAccessDeniedException;
                    SPSecurity.CatchAccessDeniedException = false;
                    try
                    {
                        // Unsafe updates are switched on for each item and switched off again in
                        // finally, whether the item succeeds or fails.
                        l.ParentWeb.AllowUnsafeUpdates = true;

                        item = l.GetItemById(id);

                        if (l.PropertiesXml.IndexOf("RequireCheckout=\"True\"") > 0)
                        {
                            //Check out item first if "require checkout" option is true.
                            try
                            {
                                // A file is checked out only when no one holds it. An item already
                                // checked out is edited as it is.
                                if (item.File.CheckedOutByUser == null)
                                {
                                    // The Offline case uses the CheckOut(checkOutToLocal,
                                    // lastModified) overload with true and no timestamp.
                                    if (item.File.CheckOutType == SPFile.SPCheckOutType.Offline)
                                        item.File.CheckOut(true, null);
                                    else
                                        item.File.CheckOut();

                                }

                            }
                            catch (Exception checkoutException)
                            {
                                traceUtility.WriteTrace(checkoutException);
                                status.Log(MessageCategory.Warning, item.ID, item.Name, SPB_ElriFen_ListManagement_BatchEdit_Core.ResultSummaryPage_CheckOutErrorDescription);
                                // A failed checkout skips the item but still runs finally;
                                // it still counts toward ProcessedNum.
                                status.ProcessedNum++;
                                continue;
                            }
                        }

                        var fieldValues = Properties.FieldValues;

                        var columnAPI = ClassifierCvpCache.LoadColumnAPI(l);

                        //Classify document first.
                        if (item.ContentType != null)
                        {
                            // The content type changes only when it differs from the target ID and
                            // ChangeContentType is true. An item with no content type goes
                            // straight to UpdateItem.
                            if (item.ContentType.Id.ToString() != Properties.ContentTypeID && ChangeContentType == true)
                            {
                                Properties.SetItemContentType(item);
                            }

                        }
                        Properties.UpdateItem(item, FillEmptyOptions, fieldValues, columnAPI);

                        // If the PreverseSysInfo key is present, whatever its value, SystemUpdate
                        // is used, which in SharePoint saves without changing Modified/Editor or
                        // adding a version. Otherwise Update records a normal edit.
                        if (fieldValues.ContainsKey(ContentTypeProperties.PreverseSysInfo))
                        {
                            traceUtility.WriteTrace(string.Format("{0}: invoked SPListItem.SystemUpdate()", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")), Microsoft.SharePoint.Administration.TraceSeverity.High);

                            item.SystemUpdate();
                        }
                        else
                        {
                            traceUtility.WriteTrace(string.Format("{0}: invoked SPListItem.Update()", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")), Microsoft.SharePoint.Administration.TraceSeverity.High);

                            item.Update();
                        }

                        //If the server is not SharePoint Foundation and the list is a document library, then route the item to the target location.
                        if (item.ParentList.BaseTemplate == SPListTemplateType.DocumentLibrary
                            && !ElriFen.ListManagement.Core.Utils.ServerUtility.IsSharePointFoundation(item.ParentList.ParentWeb.Site.WebApplication.Farm))
                        {
                            ProjectGlobal.RouteFileToFinalLocation(item);
                        }
                        // SucceedNum rises only after both the save and any routing finish without
                        // an exception.
                        status.SucceedNum++;
                    }
                    catch (Exception ex)
                    {
                        traceUtility.WriteTrace(ex);

                        ElriFen.ListManagement.Core.Logger.Log(ex);
                        // item is still null when GetItemById itself threw, so the requested id
                        // and an empty name are logged instead.
                        status.Log(MessageCategory.Error, item != null ? item.ID : id, item != null ? item.Name : string.Empty, ex.Message);
                    }
                    finally
                    {
                        SPSecurity.CatchAccessDeniedException = catchAccessDenied;
                        l.ParentWeb.AllowUnsafeUpdates = false;
                    }

                    // A failed checkout reaches this line only through its own increment and
                    // continue, so each item adds exactly one to ProcessedNum.
                    status.ProcessedNum++;

                }
            }

            // This is set when the loop ends, even if items failed; failures show only in the
            // logged messages and in the gap between ProcessedNum and SucceedNum.
            status.WriteStatus = ProcessStatus.Succeed;
        }
    }
}
