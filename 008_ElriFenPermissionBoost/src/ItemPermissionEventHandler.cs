/*
 * Tracks which other lists must be marked for update when items change in a list, using two
 * entries in list root folder property bags. A list can hold an XML-serialized
 * List<UpdatedListData> under UpdatedListCandidateKey, pairing a triggering list with a candidate
 * list. ItemAdded and ItemUpdated read these entries for the changed list and store a True flag
 * under TimerJobNeedToUpdateKey on each candidate found. Static helpers read, write and remove
 * both entries and add or remove this receiver on a list. ListInfo identifies a list by site URL,
 * web Id and list Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using System.Xml.Serialization;
using ElriFen.Util.Xml;
using ElriFen.Common;

namespace ElriFen.PermissionBoost
{
    public class ItemPermissionEventHandler : SPItemEventReceiver
    {
        public static readonly string UpdatedListCandidateKey = "ElriFen_UpdatedListCandidateKey";
        public static readonly string TimerJobNeedToUpdateKey = "ElriFen_ItemPermissionTimerJob_NeedToUpdateKey";

        /// <summary>
        /// The full type name is compared with each registered receiver's Class, so only this
        /// handler's registrations are found or removed.
        /// </summary>
        private static readonly string ClassName = typeof(ItemPermissionEventHandler).FullName;

        #region Handler
        public override void ItemAdded(SPItemEventProperties properties)
        {
            base.ItemAdded(properties);
            // Event firing is off while candidates are flagged, so changes made here raise no
            // further item events; ItemUpdated instead turns it off only around the base call and
            // flags candidates afterwards.
            this.EventFiringEnabled = false;

            AddListCandidates(properties);

            this.EventFiringEnabled = true;
        }

        public override void ItemUpdated(SPItemEventProperties properties)
        {
            this.EventFiringEnabled = false;
            base.ItemUpdated(properties);
            this.EventFiringEnabled = true;

            AddListCandidates(properties);
        }

        #endregion

        private static void AddListCandidates(SPItemEventProperties properties)
        {
            // When no list is returned for the event, nothing is done.
            SPList list = ProjectGlobal.GetListFormEventProperties(properties);

            if (list != null)
            {
                SPSite site = list.ParentWeb.Site;
                List<UpdatedListData> updatedListInfos = GetUpdatedListInfos(site, list);
                if (updatedListInfos != null)
                {
                    foreach (UpdatedListData updatedListInfo in updatedListInfos)
                    {
                        // Each candidate is resolved in the changed list's own site; candidates
                        // that cannot be opened are skipped.
                        SPList updatedList = updatedListInfo.CandidateListInfo.GetListFromSite(list.ParentWeb.Site);
                        //Set updated list need to be update
                        if (updatedList != null)
                            SetToNeedBeUpdatedList(updatedList, true);
                    }
                }
            }
        }

        /// <summary>
        /// Writes only when the stored flag differs from needUpdate. A true request stores "True"
        /// if the flag is absent or false, and a false request removes the key if it reads true. A
        /// stored value that fails to parse counts as false; for example, a stored "True" with
        /// needUpdate true causes no write.
        /// </summary>
        internal static void SetToNeedBeUpdatedList(SPList list, bool needUpdate)
        {
            bool isNeedUpdated = false;

            if (list.RootFolder.Properties.ContainsKey(ItemPermissionEventHandler.TimerJobNeedToUpdateKey))
                try
                {
                    isNeedUpdated = Convert.ToBoolean(list.RootFolder.Properties[ItemPermissionEventHandler.TimerJobNeedToUpdateKey].ToString());
                }
                catch (Exception) { }

            //Update if needUpdate and isNeedUpdated is opposite
            if (needUpdate) // not exist or current is not need to update
            {
                if(!isNeedUpdated)
                {
                    list.RootFolder.Properties[ItemPermissionEventHandler.TimerJobNeedToUpdateKey] = bool.TrueString;
                    list.RootFolder.Update();
                }

            }
            else // Not need to update
            {
                //list exit the update list candidate.
                if (isNeedUpdated)
                {
                    // Assigning null before Remove clears both the value and the key, and Update
                    // saves the root folder.
                    list.RootFolder.Properties[ItemPermissionEventHandler.TimerJobNeedToUpdateKey] = null;
                    list.RootFolder.Properties.Remove(ItemPermissionEventHandler.TimerJobNeedToUpdateKey);

                    list.RootFolder.Update();
                }
            }
        }

        /// <summary>
        /// Any failure while reading or parsing the flag, including a missing key, leaves the
        /// result false.
        /// </summary>
        public static bool GetNeedToBeUpdated(SPList list)
        {
            bool isNeedUpdated = false;

            try
            {
                isNeedUpdated = Convert.ToBoolean(list.RootFolder.Properties[ItemPermissionEventHandler.TimerJobNeedToUpdateKey].ToString());
            }
            catch (Exception) { }

            return isNeedUpdated;
        }

        /// <summary>
        /// Returns the stored entries for this list after dropping invalid ones; the pruned list is
        /// assigned back to the property only when something was removed.
        /// </summary>
        static List<UpdatedListData> GetUpdatedListInfos(SPSite site, SPList list)
        {
            //Get all traget list candidates
            List<UpdatedListData> updatedListInfos = GetUpdatedListData(list);

            //Validate updatedListCandidate. remove invalide data
            if (updatedListInfos != null)
            {
                //Remove incorrect Data
                ListInfo currentInfo = new ListInfo(list.ParentWeb.Site.Url, list.ParentWeb.ID, list.ID);
                // An entry is dropped when its triggering list is not this list, or when its
                // candidate list cannot be opened in the site. The comparison is the default
                // struct Equals, field by field over site name, web Id and list Id.
                List<UpdatedListData> incorrectListInfos = updatedListInfos.FindAll(
                    delegate(UpdatedListData updatedListInfo)
                    {
                        ListInfo traggerdInfo = updatedListInfo.TriggingListInfo;
                        if (traggerdInfo.Equals(currentInfo))
                        {
                            SPList candateList = updatedListInfo.CandidateListInfo.GetListFromSite(site);
                            return candateList == null;
                        }

                        return true;
                    }
                );

                if (incorrectListInfos.Count > 0)
                {
                    updatedListInfos.RemoveAll(delegate(UpdatedListData updatedListInfo) { return incorrectListInfos.Contains(updatedListInfo); });
                    list.RootFolder.Properties[ItemPermissionEventHandler.UpdatedListCandidateKey] = XmlSerializerT<List<UpdatedListData>>.Serialize(updatedListInfos);
                }
            }

            return updatedListInfos;
        }



        /// <summary>
        /// Returns an empty list when list is null, the key is missing or deserialization fails.
        /// </summary>
        public static List<UpdatedListData> GetUpdatedListData(SPList list)
        {
            //Get all traget list candidates
            List<UpdatedListData> updatedListInfos = new List<UpdatedListData>();

            if (list != null)
            {
                if (list.RootFolder.Properties.ContainsKey(ItemPermissionEventHandler.UpdatedListCandidateKey))
                    try
                    {
                        updatedListInfos = XmlSerializerT<List<UpdatedListData>>.Deserialize(list.RootFolder.Properties[ItemPermissionEventHandler.UpdatedListCandidateKey].ToString());
                    }
                    catch (Exception) { }
            }

            return updatedListInfos;
        }

        /// <summary>
        /// Serializes the whole list, replacing any stored value, and returns false instead of
        /// throwing on any failure.
        /// </summary>
        public static bool SetUpdatedListData(SPList list, List<UpdatedListData> updatedListDatas)
        {
            bool result = true;
            try
            {
                list.RootFolder.Properties[ItemPermissionEventHandler.UpdatedListCandidateKey] = XmlSerializerT<List<UpdatedListData>>.Serialize(updatedListDatas);
                list.RootFolder.Update();
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Clears the value and the key, then saves the root folder; false reports a failure.
        /// </summary>
        public static bool RemoveUpdatedListData(SPList list)
        {
            bool result = true;
            try
            {
                list.RootFolder.Properties[ItemPermissionEventHandler.UpdatedListCandidateKey] = null;
                list.RootFolder.Properties.Remove(ItemPermissionEventHandler.UpdatedListCandidateKey);
                list.RootFolder.Update();
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Scans existing receivers for this assembly and class and adds only the missing ItemAdded
        /// or ItemUpdated registration, so repeated calls create no duplicates. AllowUnsafeUpdates
        /// is set on the parent web before each add, and any exception is swallowed.
        /// </summary>
        public static void EnsureEventHandler(SPList list)
        {
            try
            {
                bool itemAddExist = false;
                bool itemUpdateExist = false;

                foreach (SPEventReceiverDefinition eventDefinition in list.EventReceivers)
                {
                    if (eventDefinition.Assembly.Equals(ProjectGlobal.PermissionGrantAssemblyName)
                        && eventDefinition.Class.Equals(ItemPermissionEventHandler.ClassName))
                    {
                        if (eventDefinition.Type == SPEventReceiverType.ItemAdded)
                            itemAddExist = true;
                        else if (eventDefinition.Type == SPEventReceiverType.ItemUpdated)
                            itemUpdateExist = true;
                    }
                }

                if (!itemAddExist)
                {
                    list.ParentWeb.AllowUnsafeUpdates = true;
                    list.EventReceivers.Add(SPEventReceiverType.ItemAdded, ProjectGlobal.PermissionGrantAssemblyName, ClassName);
                }

                if (!itemUpdateExist)
                {
                    list.ParentWeb.AllowUnsafeUpdates = true;
                    list.EventReceivers.Add(SPEventReceiverType.ItemUpdated, ProjectGlobal.PermissionGrantAssemblyName, ClassName);
                }
            }
            catch (Exception)
            {
            }
        }

        public static void DeleteEventHandler(SPList list)
        {
            for (int i = 0; i < list.EventReceivers.Count; i++)
            {
                SPEventReceiverDefinition eventDefinition = list.EventReceivers[i];
                if (eventDefinition.Type == SPEventReceiverType.ItemAdded || eventDefinition.Type == SPEventReceiverType.ItemUpdated)                   
                {
                    if (eventDefinition.Assembly.Equals(ProjectGlobal.PermissionGrantAssemblyName)
                        && eventDefinition.Class.Equals(ItemPermissionEventHandler.ClassName))
                    {
                        eventDefinition.Delete();
                        // The index steps back after a deletion, so the same position is checked
                        // again.
                        i--;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Identifies a list across sites by site URL, web Id and list Id, as used for both the
    /// triggering and the candidate list.
    /// </summary>
    public struct ListInfo
    {
        private string siteName;
        private Guid webID;
        private Guid listID;
        #region Properties
        public string SiteName
        {
            get { return siteName; }
            set { siteName = value; }
        }

        public Guid WebID
        {
            get { return webID; }
            set { webID = value; }
        }

        public Guid ListID
        {
            get { return listID; }
            set { listID = value; }
        }

        #endregion

        public static ListInfo Empty
        {
            get { return new ListInfo(String.Empty, Guid.Empty, Guid.Empty); }
        }

        public ListInfo(string siteName, Guid webID, Guid listID)
        {
            this.siteName = siteName;
            this.webID = webID;
            this.listID = listID;
        }

        /// <summary>
        /// The hash is built from the concatenated site name and both Id strings, so values with
        /// equal fields hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return (String.Format("{0}{1}{2}", this.SiteName, this.WebID.ToString(), this.ListID.ToString())).GetHashCode();
        }

        public SPList GetListFromSite(SPSite site)
        {
            SPList result = null;

            // The site URL must match SiteName exactly, by ordinal and case-sensitive comparison.
            // On a mismatch, or when the web or list Id cannot be found, null is returned.
            if (site.Url.Equals(this.SiteName))
            {
                try
                {
                    // The web stays open for the returned list and is released with the site.
                    SPWeb web = site.OpenWeb(this.WebID);
                    {
                        result = web.Lists[this.ListID];
                    }
                }
                catch (Exception) { }
            }

            return result;
        }
    }
}
