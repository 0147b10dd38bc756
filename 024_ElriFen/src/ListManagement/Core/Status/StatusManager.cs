/*
 * Persists OperationStatus objects as JSON in a hidden list of the web, creating the list under
 * the system account the first time it is needed. AddStatus stores a new status, subscribes to its
 * StatusChanged event, and may purge stale entries. Later changes flow through
 * OperationStatusChanged, which rewrites the stored JSON at most once per interval unless the
 * operation has finished. GetStatus reads the JSON back into a new object. Throttle times and item
 * lookups are cached per instance, so one manager should handle a status for its whole life.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using ElriFen.SharePoint.Security;
using System.Web.Script.Serialization;

namespace ElriFen.ListManagement.Core.Status
{
    public class StatusManager
    {
        private SPWeb web;
        private SPList list;
        private JavaScriptSerializer serializer = new JavaScriptSerializer();
        /// <summary>
        /// UTC time of the last write for each status ID, used for throttling.
        /// </summary>
        private Dictionary<Guid, DateTime> lastSeriazeTimes = new Dictionary<Guid, DateTime>();
        /// <summary>
        /// Holds only lookups that found an item, so a miss is queried again next time.
        /// </summary>
        private Dictionary<Guid, SPListItem> statusItems = new Dictionary<Guid, SPListItem>();
        /// <summary>
        /// Minimum milliseconds between writes of an unfinished status.
        /// </summary>
        private int serializeInterval = 500;

        static readonly string StatusListName = "GarriRex_Classifier_StatusList";
        static readonly string FieldStatusId = "StatusId";
        static readonly string FieldStatusContent = "StatusContent";

        public StatusManager(SPWeb web)
        {
            this.web = web;
        }

        private SPList List
        {
            get
            {
                // The list is looked up or created once per manager instance, then reused.
                list = list ?? CreateStatusList();
                return list;
            }
        }

        /// <summary>
        /// Reuses an existing list with this name. Otherwise it creates a hidden generic list with
        /// a required GUID field for the ID and a note field for the JSON. If no list can be
        /// obtained, null is returned.
        /// </summary>
        private SPList CreateStatusList()
        {
            SPList statusList = null;
            SecurityUtility.RunWithSystemAccountPrivileges(web, delegate(SPWeb elevated)
            {
                statusList = elevated.Lists.TryGetList(StatusListName);

                if (statusList == null)
                {
                    elevated.AllowUnsafeUpdates = true;
                    Guid statusListId = elevated.Lists.Add(StatusListName, string.Empty, SPListTemplateType.GenericList);

                    statusList = elevated.Lists[statusListId];
                    statusList.Hidden = true;
                    statusList.Fields.Add(FieldStatusId, SPFieldType.Guid, true);
                    statusList.Fields.Add(FieldStatusContent, SPFieldType.Note, false);
                    statusList.Update();

                    elevated.AllowUnsafeUpdates = false;
                }
            });
            return statusList;
        }

        public void AddStatus(OperationStatus status)
        {
            // Saving to the list needs unsafe updates, which are switched off again after the item
            // and any cleanup are done.
            List.ParentWeb.AllowUnsafeUpdates = true;
            // Each change is handled by this manager, so its throttling and item cache carry
            // over and the 500 ms interval throttles across calls.
            status.StatusChanged += (sender, args) =>
            {
                OperationStatusChanged(sender, args);
            };
            SPListItem item = List.AddItem();
            item[FieldStatusId] = status.Id;
            item[FieldStatusContent] = SerializeStatus(status);
            item.Update();

            // Cleanup runs only when the list's last deletion is more than a day old, so purges
            // happen at most about once a day.
            if (List.LastItemDeletedDate.AddDays(1) < DateTime.Now)
            {
                ClearOldStatus();
            }
            List.ParentWeb.AllowUnsafeUpdates = false;
            // Starts the throttle window, so a change within 500 ms of creation is not written
            // unless the operation has finished.
            lastSeriazeTimes[status.Id] = DateTime.UtcNow;
        }

        /// <summary>
        /// Reads from the list on every call, not from the item cache. A missing item or empty
        /// content gives null.
        /// </summary>
        public OperationStatus GetStatus(Guid statusId)
        {
            SPListItem item = QueryItem(statusId);
            if (item != null)
            {
                string value = item[FieldStatusContent] == null ? null : item[FieldStatusContent].ToString();
                if (!string.IsNullOrEmpty(value))
                {
                    return serializer.Deserialize<OperationStatus>(value);
                }
            }
            return null;
        }

        private void ClearOldStatus()
        {
            // Matches items last modified before the day two days ago.
            string caml = string.Format(@"<Where><Lt>
                <FieldRef Name='Modified' />
                <Value Type='DateTime'><Today Offset='-2' /></Value>
                </Lt></Where>");
            SPQuery query = new SPQuery() { Query = caml };
            SPListItemCollection items = List.GetItems(query);
            // Deletes the first item repeatedly until the collection reports no items left.
            for (int count = items.Count; items.Count > 0; count = items.Count)
            {
                items[0].Delete();
            }
        }

        private void OperationStatusChanged(object sender, EventArgs args)
        {
            var operationStatus = sender as OperationStatus;
            if(operationStatus != null)
            {
                if (!lastSeriazeTimes.ContainsKey(operationStatus.Id))
                {
                    lastSeriazeTimes[operationStatus.Id] = DateTime.UtcNow;
                }
                DateTime lastSerializedTime = lastSeriazeTimes[operationStatus.Id];
                TimeSpan span = DateTime.UtcNow - lastSerializedTime;
                // Duration makes the span positive even if the clock has moved backwards.
                span = span.Duration();

                // Example: a change 300 ms after the last write is skipped, and one at 600 ms is
                // written. A finished status is always written, so the final state is stored even
                // when earlier steps were skipped.
                if (span.TotalMilliseconds > serializeInterval || operationStatus.IsFinished)
                {
                    var statusItem = GetStatusItem(operationStatus.Id);
                    if (statusItem == null)
                    {
                        // If the item cannot be found, it is recreated through AddStatus.
                        AddStatus(operationStatus);
                    }
                    else
                    {
                        statusItem.Web.AllowUnsafeUpdates = true;
                        statusItem[FieldStatusContent] = SerializeStatus(operationStatus);
                        statusItem.Update();
                        statusItem.Web.AllowUnsafeUpdates = false;
                    }
                    lastSeriazeTimes[operationStatus.Id] = DateTime.UtcNow;
                }
            }
        }

        private SPListItem GetStatusItem(Guid statusId)
        {
            if (!statusItems.ContainsKey(statusId))
            {
                SPListItem item = QueryItem(statusId);
                if (item != null)
                {
                    statusItems[statusId] = item;
                }
                return item;
            }
            return statusItems[statusId];
        }

        private SPListItem QueryItem(Guid statusId)
        {
            // Equality match on the GUID field. RowLimit 1 returns just the first match.
            string caml = string.Format(@"<Where><Eq><FieldRef Name='{0}' /><Value Type='GUID'>{1}</Value></Eq></Where>",
                FieldStatusId, statusId);
            SPQuery query = new SPQuery() { Query = caml, RowLimit = 1 };
            SPListItemCollection items = List.GetItems(query);
            if (items.Count > 0)
            {
                return items[0];
            }
            return null;
        }

        /// <summary>
        /// A null status is stored as an empty string, which GetStatus reads back as no status.
        /// </summary>
        private string SerializeStatus(OperationStatus status)
        {
            if (status != null)
            {
                return serializer.Serialize(status);
            }
            return string.Empty;
        }
    }
}
