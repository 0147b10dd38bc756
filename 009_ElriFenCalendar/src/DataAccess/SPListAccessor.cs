/*
 * Reads and writes calendar entries kept in one SharePoint list and returns them as ICalendarItem
 * objects. Retrieve picks a path from the profile's list template. Events lists go through
 * RetrieveFromCalendarList, which expands recurring series through RecurrenceItemExpander. Every
 * other template goes through RetrieveFromSPList, which builds one CalendarItem per plain item and
 * then adds the items of the Event content type through the calendar path. AddOrUpdateEvent and
 * DeleteEvent first call the matching DoesUserCan* check, which opens the list with system-account
 * privileges and tests the captured CurrentUser, adding CVPExtension column or view checks when
 * that extension is enabled. Recurrence instance and exception ids are resolved by
 * GetDestinationItem, and edits or deletes of those items are written as exception items through
 * reflected SetExtraInfo calls.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;

using ElriFen.Calendar.CalendarException;
using ElriFen.Calendar.DataAccess;
using ElriFen.Calendar.Model;
using ElriFen.SharePoint;
using ElriFen.SharePoint.Security;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace ElriFen.Calendar.DataAccess
{
    /// <summary>
    /// Each public operation opens its own SPSite from Profile.CurrentWebUrl, picks the web through
    /// Profile.WebId, finds the list from Profile.ListUrl and disposes the web before it returns.
    /// The instance itself keeps only Profile and CurrentUser between calls.
    /// </summary>
    class SPListAccessor : CalendarAccessorBase
    {
        public SPListAccessor(ICalendarAccessorProfile profile)
            : base(profile)          
        {
            // The as cast leaves Profile null when the argument is some other
            // ICalendarAccessorProfile. The members below read Profile without a null check, so
            // callers must pass an SPListAccessorProfile.
            Profile = profile as SPListAccessorProfile;
            // Read once from the request's SPContext, so the accessor has to be built while a
            // SharePoint request context exists. The elevated permission checks later test this
            // user, not the account they run under.
            CurrentUser = SPContext.Current.Web.CurrentUser;
        }

        /// <summary>
        /// Holds the list location (CurrentWebUrl, WebId, ListUrl), the configured column names,
        /// the view, the view fields and the style rules. DoesUserCanViewEvent and
        /// RetrieveFromCalendarList may clear its Enabled flag when a CVPExtension check fails.
        /// </summary>
        private SPListAccessorProfile Profile
        {
            get;
            set;
        }

        /// <summary>
        /// Passed explicitly to the permission calls that run inside
        /// RunWithSystemAccountPrivileges. In that code the list is opened with system-account
        /// privileges, so the user under test has to be named.
        /// </summary>
        private SPUser CurrentUser
        {
            get;
            set;
        }

        /// <summary>
        /// Only the Events template takes the recurrence-aware RetrieveFromCalendarList.
        /// GenericList, DocumentLibrary, XMLForm and any other template value all fall through to
        /// RetrieveFromSPList. The conditions and filterLogic never reach the CAML query; they are
        /// applied in memory to whatever the chosen path returned.
        /// </summary>
        public override IList<ICalendarItem> Retrieve(DateTime selectedDate, CalendarViewType viewType, DateTime modified, IList<FilterCondition> conditions, FilterLogicType filterLogic)
        {
            IList<ICalendarItem> listItems = new List<ICalendarItem>();
            switch(Profile.ListBaseTemplate)
            {
                case (int)SPListTemplateType.GenericList:
                case (int)SPListTemplateType.DocumentLibrary:
                case (int)SPListTemplateType.XMLForm:
                default:
                    listItems = RetrieveFromSPList(selectedDate, viewType, modified);
                    break;
                case (int)SPListTemplateType.Events:
                    listItems = RetrieveFromCalendarList(selectedDate, viewType, modified);
                    break;
            }

            // An item is kept only when IsHitCondition accepts it under the given conditions and
            // filterLogic. ToList returns a new list, so the list built above is not handed out.
            return listItems.Where(i => IsHitCondition(i, conditions, filterLogic)).ToList();
        }

        public override ICalendarItem GetEvent(string id)
        {
            return new CalendarItem();
        }

        /// <summary>
        /// A null or empty id means a new item and any other id means an update, and the permission
        /// check follows the same choice. A denied check returns false before any site is opened.
        /// True is set only after AddEvent or UpdateEvent completes. Their wrapped exceptions pass
        /// through the catch blocks as the same objects.
        /// </summary>
        public override bool AddOrUpdateEvent(string id, string title, DateTime startTime, DateTime endTime, bool? isAllDay)
        {
            bool returnValue = string.IsNullOrEmpty(id) ? DoesUserCanAddEvent() : DoesUserCanEditEvent();         
            if (!returnValue)
            {
                return returnValue;
            }
            try
            {
                using (SPSite site = new SPSite(Profile.CurrentWebUrl))
                {
                    SPWeb web = null;
                    try
                    {
                        // Guid.Empty means the profile holds no web id, so the parameterless
                        // OpenWeb opens the web addressed by CurrentWebUrl. Every method here that
                        // opens a web repeats this choice.
                        if (Profile.WebId != Guid.Empty)
                        {
                            web = site.OpenWeb(Profile.WebId);
                        }
                        else
                        {
                            web = site.OpenWeb();
                        }
                        // AllowUnsafeUpdates lets the item writes go ahead without SharePoint's
                        // form-digest check of the current request. The inner finally resets it
                        // even when the write throws, and it does so before the outer finally
                        // disposes the web.
                        web.AllowUnsafeUpdates = true;
                        // GetListRelativeUrl combines the profile's list URL with this web's
                        // server-relative URL to give the path that GetList expects.
                        var list = web.GetList(ProjectGlobal.GetListRelativeUrl(Profile.ListUrl, web.ServerRelativeUrl));
                        try
                        {
                            if (!string.IsNullOrEmpty(id))
                            {
                                UpdateEvent(list, id, title, startTime, endTime, isAllDay);
                            }
                            else
                            {
                                AddEvent(list, title, startTime, endTime, isAllDay);
                            }
                            // Reached only when the add or update returned without throwing.
                            returnValue = true;
                        }
                        catch (Exception ex) { throw ex; }
                        finally
                        {
                            web.AllowUnsafeUpdates = false;
                        }
                    }
                    catch (Exception ex) { throw ex; }
                    finally
                    {
                        // web stays null when OpenWeb throws, so only a web that was actually
                        // opened is disposed. The SPSite is disposed afterwards by the using
                        // block.
                        if (web != null)
                        {
                            web.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex) { throw ex; }
            return returnValue;
        }

        /// <summary>
        /// Checks delete permission first and returns false on denial. Events lists delete through
        /// the private recurrence-aware overload, so recurrence instance and exception ids are
        /// understood there. Other lists need an id that parses as an integer, and that item is
        /// removed by ID from the list's item collection.
        /// </summary>
        public override bool DeleteEvent(string id)
        {
            bool returnValue = DoesUserCanDeleteEvent();
            if (!returnValue)
            {
                return returnValue;
            }
            try
            {
                using (SPSite site = new SPSite(Profile.CurrentWebUrl))
                {
                    SPWeb web = null;
                    try
                    {
                        if (Profile.WebId != Guid.Empty)
                        {
                            web = site.OpenWeb(Profile.WebId);
                        }
                        else
                        {
                            web = site.OpenWeb();
                        }
                        web.AllowUnsafeUpdates = true;
                        var list = web.GetList(ProjectGlobal.GetListRelativeUrl(Profile.ListUrl, web.ServerRelativeUrl));
                        // BaseTemplate of the opened list decides the path here, not
                        // Profile.ListBaseTemplate as in Retrieve.
                        if (list.BaseTemplate == SPListTemplateType.Events)
                        {
                            DeleteEvent(list, id);
                            returnValue = true;
                        }
                        else
                        {
                            int intId = -1;
                            // An id that does not parse leaves the list untouched and throws
                            // nothing.
                            if (int.TryParse(id, out intId))
                            {
                                list.Items.DeleteItemById(intId);
                                returnValue = true;
                            }
                        }
                    }
                    catch (NullReferenceException nullEx)
                    {
                        // The private DeleteEvent already converts its own null references. This
                        // catch covers nulls raised in this method, such as a missing list, and
                        // reports them with the localised event-does-not-exist text.
                        ProjectGlobal.WriteTrace(nullEx);
                        throw new EventException(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ErrorMessageEventDoesNotExist));
                    }
                    catch (Exception ex) { throw ex; }
                    finally
                    {
                        if (web != null)
                        {
                            web.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex) { throw ex; }
            return returnValue;
        }

        /// <summary>
        /// Decides whether CurrentUser may see the calendar. It starts from the view-items
        /// permission on the list. When a view name is set and CVPExtension is enabled, the user
        /// also needs access to that view. With CVPExtension enabled, the user then needs Display
        /// access to the title, start, end and all-day columns. A failed view or column check also
        /// sets Profile.Enabled to false. Any exception is traced and the result stays false.
        /// </summary>
        public override bool DoesUserCanViewEvent()
        {
            bool returnValue = false;
            using (SPSite site = new SPSite(Profile.CurrentWebUrl))
            {
                // The anonymous delegate captures returnValue, so its assignments become the
                // method's result; this relies on the delegate having run by the time
                // RunWithSystemAccountPrivileges returns.
                SecurityUtility.RunWithSystemAccountPrivileges(site, delegate(SPSite delegateSite)
                {
                    SPWeb web = null;
                    try
                    {
                        if (Profile.WebId != Guid.Empty)
                        {
                            web = delegateSite.OpenWeb(Profile.WebId);
                        }
                        else
                        {
                            web = delegateSite.OpenWeb();
                        }
                        string serverRelativeUrl = ProjectGlobal.GetListRelativeUrl(Profile.ListUrl, web.ServerRelativeUrl);
                        var list = web.GetList(serverRelativeUrl);
                        // A null list leaves the result false.
                        if (list != null)
                        {
                            returnValue = ProjectGlobal.DoesUserHaveViewItemsPermission(CurrentUser, list);
                            if (returnValue)
                            {
                                // The view check runs only when a view name is configured, but the
                                // view itself is then looked up by Profile.ViewId.
                                if (!string.IsNullOrEmpty(Profile.ViewName))
                                {
                                    if (CVPExtension.CVPV4Enabled(site))
                                    {
                                        // Could not access Calendar View
                                        if (!CVPExtension.DoesUserHavePermissions(list.Views[Profile.ViewId]))
                                        {
                                            Profile.Enabled = false;
                                            returnValue = false;
                                        }
                                    }
                                }

                                // These are the columns a calendar entry shows, so Display access
                                // to each of them is required.
                                string[] fieldNames = new string[] { Profile.TitleColumnName, Profile.StartDateColumnName, Profile.EndDateColumnName, Profile.IsAllDayColumnName };
                                if (Profile.ListBaseTemplate == (int)SPListTemplateType.Events)
                                {
                                    // Events lists also carry recurrence data, so fRecurrence must
                                    // be visible to the user as well.
                                    fieldNames = new string[] { Profile.TitleColumnName, Profile.StartDateColumnName, Profile.EndDateColumnName, Profile.IsAllDayColumnName, "fRecurrence" };
                                }

                                // returnValue is tested again because the view check above may
                                // already have set it to false.
                                if (returnValue && CVPExtension.CVPV4Enabled(site))
                                {
                                    if (!CVPExtension.DoesUserHavePermissions(list, fieldNames, SPControlMode.Display))
                                    {
                                        Profile.Enabled = false;
                                        returnValue = false;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex) { ProjectGlobal.WriteTrace(ex); }
                    finally
                    {
                        if (web != null)
                        {
                            web.Dispose();
                        }
                    }
                });
            }

            return returnValue;
        }

        /// <summary>
        /// The base check runs first and a false result returns at once. The user then needs the
        /// add-items permission on the list. With CVPExtension enabled, New-mode access to the four
        /// profile columns is also required. A denial here leaves Profile.Enabled untouched.
        /// Exceptions are traced, and the value set before the failure is returned.
        /// </summary>
        public override bool DoesUserCanAddEvent()
        {
            bool returnValue = base.DoesUserCanAddEvent();
            if (!returnValue)
            {
                return returnValue;
            }
            using (SPSite site = new SPSite(Profile.CurrentWebUrl))
            {
                SecurityUtility.RunWithSystemAccountPrivileges(site, delegate(SPSite delegateSite)
                {
                    SPWeb web = null;
                    try
                    {
                        if (Profile.WebId != Guid.Empty)
                        {
                            web = delegateSite.OpenWeb(Profile.WebId);
                        }
                        else
                        {
                            web = delegateSite.OpenWeb();
                        }
                        string serverRelativeUrl = ProjectGlobal.GetListRelativeUrl(Profile.ListUrl, web.ServerRelativeUrl);
                        var list = web.GetList(serverRelativeUrl);
                        if (list != null)
                        {
                            returnValue = ProjectGlobal.DoesUserHaveAddItemsPermission(CurrentUser, list);
                            if (returnValue)
                            {
                                if (CVPExtension.CVPV4Enabled(site))
                                {
                                    if (!CVPExtension.DoesUserHavePermissions(list, new[] { Profile.TitleColumnName, Profile.StartDateColumnName, Profile.EndDateColumnName, Profile.IsAllDayColumnName }, SPControlMode.New))
                                    {
                                        returnValue = false;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex) { ProjectGlobal.WriteTrace(ex); }
                    finally
                    {
                        if (web != null)
                        {
                            web.Dispose();
                        }
                    }
                });
            }
            return returnValue;
        }

        /// <summary>
        /// After the base check, only the list-level EditListItems permission of CurrentUser is
        /// tested, inside the same elevated web lookup as the other checks.
        /// </summary>
        public override bool DoesUserCanEditEvent()
        {
            bool returnValue = base.DoesUserCanEditEvent();
            if (!returnValue)
            {
                return returnValue;
            }
            using (SPSite site = new SPSite(Profile.CurrentWebUrl))
            {
                SecurityUtility.RunWithSystemAccountPrivileges(site, delegate(SPSite delegateSite)
                {
                    SPWeb web = null;
                    try
                    {
                        if (Profile.WebId != Guid.Empty)
                        {
                            web = delegateSite.OpenWeb(Profile.WebId);
                        }
                        else
                        {
                            web = delegateSite.OpenWeb();
                        }
                        string serverRelativeUrl = ProjectGlobal.GetListRelativeUrl(Profile.ListUrl, web.ServerRelativeUrl);
                        var list = web.GetList(serverRelativeUrl);
                        if (list != null)
                        {
                            returnValue = list.DoesUserHavePermissions(CurrentUser, SPBasePermissions.EditListItems);
                        }
                    }
                    catch (Exception ex) { ProjectGlobal.WriteTrace(ex); }
                    finally
                    {
                        if (web != null)
                        {
                            web.Dispose();
                        }
                    }
                });
            }
            return returnValue;
        }

        /// <summary>
        /// After the base check, only the list-level DeleteListItems permission of CurrentUser is
        /// tested. Exceptions are traced, and the value from the base check or the last assignment
        /// is returned.
        /// </summary>
        public override bool DoesUserCanDeleteEvent()
        {
            bool returnValue = base.DoesUserCanDeleteEvent();
            if (!returnValue)
            {
                return returnValue;
            }
            using (SPSite site = new SPSite(Profile.CurrentWebUrl))
            {
                SecurityUtility.RunWithSystemAccountPrivileges(site, delegate(SPSite delegateSite)
                {
                    SPWeb web = null;
                    try
                    {
                        if (Profile.WebId != Guid.Empty)
                        {
                            web = delegateSite.OpenWeb(Profile.WebId);
                        }
                        else
                        {
                            web = delegateSite.OpenWeb();
                        }
                        string serverRelativeUrl = ProjectGlobal.GetListRelativeUrl(Profile.ListUrl, web.ServerRelativeUrl);
                        var list = web.GetList(serverRelativeUrl);
                        if (list != null)
                        {
                            returnValue = list.DoesUserHavePermissions(CurrentUser, SPBasePermissions.DeleteListItems);
                        }
                    }
                    catch (Exception ex) { ProjectGlobal.WriteTrace(ex); }
                    finally
                    {
                        if (web != null)
                        {
                            web.Dispose();
                        }
                    }
                });
            }
            return returnValue;
        }

        /// <summary>
        /// Sets the all-day flag to 1 and the item's TimeZone field to 0 before an all-day event is
        /// rewritten. Both are addressed by the built-in internal names, not by profile columns.
        /// </summary>
        private static void PrepareUpdateAllday(SPListItem item)
        {
            item[AllDayEventInternalName] = 1;
            item[TimeZoneInternalName] = 0;
        }

        /// <summary>
        /// Writes three extra-info entries through the non-public SetExtraInfo: NewForms, Modify on
        /// fRecurrence, and the recurrence type. The type is RecurrenceItemType.Exception formatted
        /// with the invariant culture, so the digits do not depend on the thread culture.
        /// </summary>
        private static void PrepareUpdateException(SPListItem item)
        {
            SetListItemExtraInfo(item, "NewForms", "1", "NewForms#");
            SetListItemExtraInfo(item, "Modify:fRecurrence", "TRUE", "RecurrencePattern#");
            // Is a exception
            SetListItemExtraInfo(item, "Type:fRecurrence", ((int)RecurrenceItemType.Exception).ToString(CultureInfo.InvariantCulture), "RecurrencePattern#");
        }

        /// <summary>
        /// Prepares a series item to be saved as an exception for one occurrence. It writes the
        /// NewForms and ExceptionOfInstance type entries, re-assigns field values on the same item,
        /// and sets RecurrenceID to the occurrence's start. Callers run it after their own
        /// extra-info entries and before assigning the new dates.
        /// </summary>
        private static void PrepareUpdateInstance(SPListItem item)
        {
            SetListItemExtraInfo(item, "NewForms", "1", "NewForms#");
            // Is a exception of instance
            SetListItemExtraInfo(item, "Type:fRecurrence", ((int)RecurrenceItemType.ExceptionOfInstance).ToString(CultureInfo.InvariantCulture), "RecurrencePattern#");

            // Copy the field values from parent
            var ignoredFields = new HashSet<string>();
            // Despite its name, this set lists the fields whose values are copied: these five
            // fixed names plus every field found below. As a HashSet it keeps each name only once,
            // so a visible field that matches a fixed name is not copied twice.
            ignoredFields.Add("ContentTypeId");
            ignoredFields.Add("RecurrenceData");
            ignoredFields.Add("UID");
            ignoredFields.Add("TimeZone");
            ignoredFields.Add("owshiddenversion");

            // GetFieldNames already drops computed fields and page separators.
            var fieldNames = GetFieldNames(item);
            foreach (var fieldName in fieldNames)
            {
                var field = item.Fields.GetFieldByInternalName(fieldName);
                // Hidden fields, read-only fields and attachments are not copied; everything else
                // visible joins the copy set.
                if (field != null && field.Hidden == false && field.Type != SPFieldType.Attachments && field.ReadOnlyField == false)
                {
                    if (!ignoredFields.Contains(fieldName))
                    {
                        ignoredFields.Add(fieldName);
                    }
                }
            }

            // Each value is read through the non-public GetValue with throwException set to false
            // and then assigned back to the same item. A null value is skipped, so empty fields
            // are not assigned at all.
            foreach (var fieldName in ignoredFields)
            {
                object value = GetFieldValue(item, fieldName, false);
                if (value != null)
                {
                    item[fieldName] = value;
                }
            }

            // Only the text after the last '.' in RecurrenceID is parsed as an ISO 8601 date-time.
            // If there is no dot, LastIndexOf gives -1, the substring starts at 0 and the whole id
            // is parsed.
            DateTime instanceStart = SPUtility.CreateDateTimeFromISO8601DateTimeString(item.RecurrenceID.Substring(item.RecurrenceID.LastIndexOf('.') + 1));
            // The parsed instant is treated as UTC and converted with the current request's
            // regional time zone, so this step needs SPContext.Current.
            item["RecurrenceID"] = SPContext.Current.RegionalSettings.TimeZone.UTCToLocalTime(instanceStart);
        }

        /// <summary>
        /// Acts only when the item has both the Workspace and WorkspaceLink fields, WorkspaceLink
        /// is true and Workspace is not empty. The workspace value is then written again as extra
        /// info under the CPLink# prefix. In every other case the item is left as it is.
        /// </summary>
        private static void PrepareUpdateWorkspace(SPListItem item)
        {
            var fieldNames = GetFieldNames(item);
            if (fieldNames.Contains("Workspace") && fieldNames.Contains("WorkspaceLink"))
            {
                if (SafeFieldAccessor.GetBoolFieldValue(item, "WorkspaceLink"))
                {
                    string workspace = SafeFieldAccessor.GetStringFieldValue(item, "Workspace");
                    if (!string.IsNullOrEmpty(workspace))
                    {
                        SetListItemExtraInfo(item, "Workspace", workspace, "CPLink#");
                    }
                }
            }
        }

        /// <summary>
        /// Returns the internal names of all fields except page separators and computed fields, in
        /// the order of the item's field collection.
        /// </summary>
        private static string[] GetFieldNames(SPListItem item)
        {
            List<string> fields = new List<string>();
            foreach (SPField field in item.Fields)
            {
                if (field.Type == SPFieldType.PageSeparator || field.Type == SPFieldType.Computed)
                {
                    continue;
                }
                fields.Add(field.InternalName);
            }
            return fields.ToArray();
        }

        /// <summary>
        /// Calls the non-public instance method SetExtraInfo of SPListItem by reflection with
        /// (name, value, prefix). If the method cannot be found, InvokeMember throws
        /// MissingMethodException. Exceptions raised inside the method arrive wrapped in
        /// TargetInvocationException.
        /// </summary>
        private static void SetListItemExtraInfo(SPListItem item, string name, string value, string namePrefix)
        {
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.InvokeMethod | BindingFlags.Instance;
            item.GetType().InvokeMember("SetExtraInfo", flags, null, item, new object[] { name, value, namePrefix });
        }

        /// <summary>
        /// Reflective call to the non-public GetValue of SPListItem. The throwException flag is
        /// passed through unchanged, and the raw field value is returned as object.
        /// </summary>
        private static object GetFieldValue(SPListItem item, string name, bool throwException)
        {
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.InvokeMethod | BindingFlags.Instance;
            return item.GetType().InvokeMember("GetValue", flags, null, item, new object[] { name, throwException });
        }

        /// <summary>
        /// Writes title, start and end into the profile's columns. The all-day column is set only
        /// when it is configured and a value was given, so a null isAllDay leaves the list's
        /// default in place. Any failure, including the item Update, becomes AddFailedException,
        /// whose message is built from AddEventFailedMessageFormat and the original message.
        /// </summary>
        private void AddEvent(SPList list, string title, DateTime startTime, DateTime endTime, bool? isAllDay)
        {
            try
            {
                var item = list.Items.Add();
                item[Profile.TitleColumnName] = title;
                item[Profile.StartDateColumnName] = startTime;
                item[Profile.EndDateColumnName] = endTime;
                if (!string.IsNullOrEmpty(Profile.IsAllDayColumnName) && isAllDay.HasValue)
                {
                    item[Profile.IsAllDayColumnName] = isAllDay;
                }
                item.Update();
            }
            catch (Exception ex)
            {
                throw new AddFailedException(string.Format(AddEventFailedMessageFormat, ex.Message));
            }
        }

        /// <summary>
        /// Lists that are not Events lists update by numeric id through UpdateSPListItem. Events
        /// lists go through UpdateCalendarItem, which understands recurrence ids but does not
        /// change the title. The catch clauses run from specific to general, so the not-found and
        /// access-denied cases keep their own exception types.
        /// </summary>
        private void UpdateEvent(SPList list, string itemId, string title, DateTime startTime, DateTime endTime, bool? isAllDay)
        {
            try
            {
                if (list.BaseTemplate != SPListTemplateType.Events)
                {
                    this.UpdateSPListItem(list, itemId, title, startTime, endTime, isAllDay);
                }
                else
                {
                    this.UpdateCalendarItem(list, itemId, startTime, endTime);
                }
            }
            catch (NullReferenceException nullEx)
            {
                // A null reference while finding or writing the item is reported as a missing
                // event.
                ProjectGlobal.WriteTrace(nullEx);
                throw new EventException(EventDoesNotExistMessage);
            }
            catch (UnauthorizedAccessException notaccessEx)
            {
                // Access denial is rethrown as SPException with SharePoint's localised
                // AccessDenied text and the original exception as inner exception.
                throw new SPException(SPResource.GetString("AccessDenied"), notaccessEx);
            }
            catch (Exception ex)
            {
                ProjectGlobal.WriteTrace(ex);
                throw new UpdateFailedException(string.Format(UpdateEventFailedMessageFormat, ex.Message));
            }
        }

        /// <summary>
        /// Finds the target item, applies the all-day and workspace preparation, then the instance
        /// or exception preparation, and finally writes the new start and end. The dates are
        /// assigned last, after PrepareUpdateInstance has re-assigned the copied field values, so
        /// the values saved for start and end are the new times.
        /// </summary>
        private void UpdateCalendarItem(SPList list, string itemId, DateTime startTime, DateTime endTime)
        {
            bool isInstanceId = false;
            bool isExceptionId = false;
            SPListItem item = GetDestinationItem(list, itemId, out isInstanceId, out isExceptionId);

            // The all-day state is read from the profile's configured column. DeleteEvent reads
            // the built-in fAllDayEvent field instead.
            bool isAllDayEvent = SafeFieldAccessor.GetBoolFieldValue(item, Profile.IsAllDayColumnName);
            if (isAllDayEvent)
            {
                PrepareUpdateAllday(item);
            }
            // If is checked "Link to a Workspace", update the invaild value of "Workspace"            
            PrepareUpdateWorkspace(item);

            // An instance id names one occurrence of a series. The series item gets NewModify on
            // fRecurrence and is then converted by PrepareUpdateInstance. An exception id already
            // names an exception item, so only PrepareUpdateException is needed. A plain id gets
            // neither step.
            if (isInstanceId)
            {
                // Is a exception of instance
                SetListItemExtraInfo(item, "NewModify:fRecurrence", "TRUE", "RecurrencePattern#");

                PrepareUpdateInstance(item);
            }
            else if (isExceptionId)
            {
                PrepareUpdateException(item);
            }

            var startDateField = item.Fields.GetFieldByInternalName(Profile.StartDateColumnName);
            var endDateField = item.Fields.GetFieldByInternalName(Profile.EndDateColumnName);

            // New values are written only to DateTime-typed fields. A missing column, or one of
            // another type, is left unchanged without an error.
            if ((startDateField != null) && (startDateField.Type == SPFieldType.DateTime))
            {
                item[Profile.StartDateColumnName] = startTime;
            }

            if ((endDateField != null) && (endDateField.Type == SPFieldType.DateTime))
            {
                item[Profile.EndDateColumnName] = endTime;
            }

            item.Update();
        }

        /// <summary>
        /// A non-numeric itemId makes the method return without changing anything and without
        /// throwing. An empty title keeps the item's current title. The all-day column follows the
        /// same rule as in AddEvent.
        /// </summary>
        private void UpdateSPListItem(SPList list, string itemId, string title, DateTime startTime, DateTime endTime, bool? isAllDay)
        {
            int intId = -1;
            if (int.TryParse(itemId, out intId))
            {
                var item = list.GetItemById(intId);
                if (!string.IsNullOrEmpty(title))
                {
                    item[Profile.TitleColumnName] = title;
                }
                item[Profile.StartDateColumnName] = startTime;
                item[Profile.EndDateColumnName] = endTime;
                if (!string.IsNullOrEmpty(Profile.IsAllDayColumnName) && isAllDay.HasValue)
                {
                    item[Profile.IsAllDayColumnName] = isAllDay;
                }
                item.Update();
            }
        }

        private IList<ICalendarItem> RetrieveFromCalendarList(DateTime selectedDate, CalendarViewType viewType, DateTime modified)
        {
           // Reads every item in the range, whatever its content type.
           return RetrieveFromCalendarList(selectedDate, viewType, modified, false);
        }

        /// <summary>
        /// Returns the items that overlap the range around selectedDate for viewType, with
        /// recurring series expanded into instances. When retrieveEventsOnly is true, items whose
        /// content type does not derive from Event are skipped. An access denial returns an empty
        /// list. Any other failure is traced and becomes RetrieveEventFailedException naming the
        /// profile title.
        /// </summary>
        private IList<ICalendarItem> RetrieveFromCalendarList(DateTime selectedDate, CalendarViewType viewType, DateTime modified, bool retrieveEventsOnly)
        {
            List<ICalendarItem> returnValue = new List<ICalendarItem>();

            // Check if Access Denied Exception has been catch, otherwise a logout is triggered automatically in the
            // event of a Access Denied exception
            bool fBackup = SPSecurity.CatchAccessDeniedException;
            try
            {
                // The caller's value is kept in fBackup and is restored in the finally block on
                // every exit path.
                SPSecurity.CatchAccessDeniedException = false;
                SPList list = null;
                if (this.DoesUserCanViewListItems())
                {
                    // When the profile URL resolves to a different zone than the site of the
                    // current request, the site is reopened by its ID in the request's zone. The
                    // URLs it produces then belong to the zone the user is browsing. The first
                    // SPSite is disposed before it is replaced.
                    SPSite site = new SPSite(Profile.CurrentWebUrl);
                    if (SPContext.Current.Site != null)
                    {
                        if (site.Zone != SPContext.Current.Site.Zone)
                        {
                            Guid id = site.ID;
                            site.Dispose();
                            site = new SPSite(id, SPContext.Current.Site.Zone);
                        }
                    }
                    // The using block disposes whichever SPSite instance site holds at this point.
                    using (site)
                    {
                        SPWeb web = null;
                        try
                        {
                            if (Profile.WebId != Guid.Empty)
                            {
                                web = site.OpenWeb(Profile.WebId);
                            }
                            else
                            {
                                web = site.OpenWeb();
                            }

                            string serverRelativeUrl = ProjectGlobal.GetListRelativeUrl(Profile.ListUrl, web.ServerRelativeUrl);
                            list = web.GetList(serverRelativeUrl);
                            SPRegionalSettings regionalSettings = CalendarUtility.GetRegionalSettings(web);
                            // The range is built from selectedDate formatted with the current
                            // culture. Its Julian-day bounds are turned into Gregorian SimpleDates
                            // through JulianDayToGregorian, so the query dates are Gregorian
                            // whatever calendar dateOptions uses.
                            CalendarRange calendarRange = CalendarRange.CreateRange(viewType, selectedDate.ToString());

                            SimpleDate startSimpleDate = calendarRange.StartDate;
                            SimpleDate endSimpleDate = calendarRange.EndDate;
                            JulianDayToGregorian(calendarRange.DateOptions, ref startSimpleDate, calendarRange.StartJulianDay);
                            JulianDayToGregorian(calendarRange.DateOptions, ref endSimpleDate, calendarRange.EndJulianDay);

                            DateTime queryStart = new DateTime(startSimpleDate.Year, startSimpleDate.Month, startSimpleDate.Day);
                            DateTime queryEnd = new DateTime(endSimpleDate.Year, endSimpleDate.Month, endSimpleDate.Day);
                            // One day is added so that the whole last day is included. For a range
                            // whose last day is D, queryEnd is midnight at the start of D+1.
                            queryEnd = queryEnd.AddDays(1);

                            SPQuery q = new SPQuery();
                            q.Query = this.BuildQueryString(queryStart, queryEnd, modified);
                            // RecursiveAll makes the query include items in folders as well.
                            // ExpandRecurrence asks SharePoint to expand recurring events into
                            // their occurrences.
                            q.ViewAttributes = "Scope=\"RecursiveAll\"";
                            q.ExpandRecurrence = true;
                            // With a configured view, the view's own query is combined with the
                            // date query through the Where extension, and CalendarDate is set to
                            // selectedDate. The view is looked up by ViewId, not by ViewName.
                            if (!string.IsNullOrEmpty(Profile.ViewName))
                            {
                                if (CVPExtension.CVPV4Enabled(site))
                                {
                                    // Could not access Calendar View
                                    if (!CVPExtension.DoesUserHavePermissions(list.Views[Profile.ViewId]))
                                    {
                                        // Clears Enabled so the profile is marked unusable. The
                                        // UnauthorizedAccessException is caught below and turns
                                        // into an empty result.
                                        Profile.Enabled = false;
                                        throw new UnauthorizedAccessException();
                                    }
                                }
                                q = q.Where(list.Views[Profile.ViewId].Query, true);
                                q.CalendarDate = selectedDate;
                            }
                            SPListItemCollection col = list.GetItems(q);
                            // recurringItemIds collects the IDs of items whose EventType equals
                            // RecurrenceItemType.Exception. Both lists go to
                            // RecurrenceItemExpander, which builds the returned calendar items.
                            List<int> recurringItemIds = new List<int>();
                            IList<SPItem> normalItems = new List<SPItem>();

                            foreach (SPListItem listItem in col)
                            {
                                if (retrieveEventsOnly)
                                {
                                    if (!listItem.ContentTypeId.IsChildOf(SPBuiltInContentTypeId.Event))
                                    {
                                        continue;
                                    }
                                }
                                // Items the current user cannot view are dropped here, because the
                                // query results are not trimmed to the user's item permissions.
                                if (listItem.DoesUserHavePermissions(SPBasePermissions.ViewListItems))
                                {
                                    // With CVPExtension disabled, the view permission alone is
                                    // enough. With it enabled, the item must also allow Display of
                                    // the four profile columns and fRecurrence.
                                    if (!CVPExtension.CVPV4Enabled(site) || CVPExtension.DoesUserHavePermissions(listItem, new string[] { Profile.TitleColumnName, Profile.StartDateColumnName, Profile.EndDateColumnName, Profile.IsAllDayColumnName, "fRecurrence" }, SPControlMode.Display))
                                    {
                                        normalItems.Add(listItem);
                                        int eventType = SafeFieldAccessor.GetIntegerFieldValue(listItem, "EventType");
                                        if (eventType == (int)RecurrenceItemType.Exception)
                                        {
                                            recurringItemIds.Add(listItem.ID);
                                        }
                                    }
                                }
                            }

                            // Expand receives the Gregorian range, the column names, the web's
                            // time zone and 24-hour setting, the date options, the profile and the
                            // open web. It therefore runs before the finally block disposes the
                            // web.
                            var instancedItems = RecurrenceItemExpander.Expand(normalItems, recurringItemIds, queryStart, queryEnd, Profile.StartDateColumnName, Profile.EndDateColumnName, regionalSettings.TimeZone, regionalSettings.TimeZone.ID, regionalSettings.Time24, calendarRange.DateOptions, Profile, web);
                            foreach (ICalendarItem instanceItem in instancedItems)
                            {
                                bool isInstanceId = false;
                                bool isExceptionId = false;
                                // Looks up the list item behind each expanded item by its ID,
                                // which may be a recurrence id. The item comes from CacheManager
                                // when it is already cached. The style rules are matched against
                                // that list item.
                                var instanceListItem = GetDestinationItem(list, instanceItem.ID, out isInstanceId, out isExceptionId);
                                ProcessCategoryColor(instanceListItem, instanceItem);
                            }
                            returnValue.AddRange(instancedItems);
                        }
                        catch (Exception ex) { throw ex; }
                        finally
                        {
                            if (web != null)
                            {
                                web.Dispose();
                            }
                        }
                    }
                }
                else
                {
                    throw new UnauthorizedAccessException();
                }
            }
            catch (UnauthorizedAccessException accessEx)
            {
                // Returns the list as filled so far. Items are added only by the last step of the
                // try, so the result here is empty.
                ProjectGlobal.WriteTrace(accessEx);
                return returnValue;
            }
            catch (Exception ex) 
            {
                ProjectGlobal.WriteTrace(ex);
                // The original exception is only traced. Callers get RetrieveEventFailedException
                // with the profile title and no inner exception.
                throw new RetrieveEventFailedException(string.Format(RetrieveEventsFailedMessageFormat, Profile.Title));  
            }
            finally
            {
                SPSecurity.CatchAccessDeniedException = fBackup;
            }
            return returnValue;
        }

        /// <summary>
        /// Does nothing when either argument is null. Rules are scanned from the last to the first
        /// and the first hit wins, so with rules [A, B] that both match, B's colours are applied.
        /// If no rule matches, the item keeps the colours it already had.
        /// </summary>
        private void ProcessCategoryColor(SPListItem listItem, ICalendarItem calendarItem)
        {
            if (calendarItem == null || listItem == null)
                return;

            for (int ruleIndex = Profile.StyleRules.Count - 1; ruleIndex >= 0; ruleIndex--)
            {
                CalendarItemStyleRule rule = Profile.StyleRules[ruleIndex];
                if (IsHitCategoryColor(listItem, rule.Condition))
                {
                    calendarItem.ForegroundColor = rule.ForeColor;
                    calendarItem.BackgroundColor = rule.BackgroundColor;
                    return;
                }
            }
        }

        private bool IsHitCategoryColor(SPListItem item, FilterCondition condition)
        {           
            // A condition on a column the item does not have never matches.
            if (!item.Fields.ContainsField(condition.Column))
            {
                return false;
            }
            var field = item.Fields.GetFieldByInternalName(condition.Column);
            if (field == null)
            {
                return false;
            }
            // With CVPExtension enabled, a column the user may not see in Display mode never
            // matches. A hidden value therefore cannot reveal itself through colouring.
            if (CVPExtension.CVPV4Enabled(item.ParentList.ParentWeb.Site))
            {
                if (!CVPExtension.DoesUserHavePermissions(item, condition.Column, SPControlMode.Display))
                {
                    return false;
                }
            }
            // Only choice, text, number and boolean fields are compared. Any other field type
            // never matches. The raw stored value, read by field id, is handed to
            // condition.IsValueMeet.
            if ((field is SPFieldChoice) || (field is SPFieldText) || (field is SPFieldNumber) || (field is SPFieldBoolean))
            {
                object realValue = item[field.Id];

                return condition.IsValueMeet(realValue);
            }
            return false;           
        }
     
        /// <summary>
        /// Returns the plain items overlapping the range, one CalendarItem each, with category
        /// colours applied. Event-typed items are skipped in the loop and fetched afterwards
        /// through RetrieveFromCalendarList with retrieveEventsOnly true, so a mixed list gives
        /// both plain and recurrence-expanded items. Access denial and failures follow the same
        /// rules as the calendar path.
        /// </summary>
        private IList<ICalendarItem> RetrieveFromSPList(DateTime selectedDate, CalendarViewType viewType, DateTime modified)
        {
            List<ICalendarItem> returnValue = new List<ICalendarItem>();

            // Check if Access Denied Exception has been catch, otherwise a logout is triggered automatically in the
            // event of a Access Denied exception
            bool fBackup = SPSecurity.CatchAccessDeniedException;
            try
            {
                SPSecurity.CatchAccessDeniedException = false;
                // DoesUserCanViewListItems rethrows its exceptions, so a failure there ends in the
                // RetrieveEventFailedException below, while a plain denial ends in an empty list.
                if (this.DoesUserCanViewListItems())
                {
                    SPSite site = new SPSite(Profile.CurrentWebUrl);
                    if (SPContext.Current.Site != null)
                    {
                        if (site.Zone != SPContext.Current.Site.Zone)
                        {
                            Guid id = site.ID;
                            site.Dispose();
                            site = new SPSite(id, SPContext.Current.Site.Zone);
                        }
                    }
                    using (site)
                    {
                        SPWeb web = null;
                        try
                        {
                            if (Profile.WebId != Guid.Empty)
                            {
                                web = site.OpenWeb(Profile.WebId);
                            }
                            else
                            {
                                web = site.OpenWeb();
                            }

                            string serverRelativeUrl = ProjectGlobal.GetListRelativeUrl(Profile.ListUrl, web.ServerRelativeUrl);
                            var list = web.GetList(serverRelativeUrl);
                            SPRegionalSettings regionalSettings = CalendarUtility.GetRegionalSettings(web);
                            SPTimeZone localTimeZone = regionalSettings.TimeZone;

                            CalendarRange calendarRange = CalendarRange.CreateRange(viewType, selectedDate.ToString());
                            var startSimpleDate = calendarRange.StartDate;
                            var endSimpleDate = calendarRange.EndDate;
                            JulianDayToGregorian(calendarRange.DateOptions, ref startSimpleDate, calendarRange.StartJulianDay);
                            JulianDayToGregorian(calendarRange.DateOptions, ref endSimpleDate, calendarRange.EndJulianDay);

                            DateTime queryStart = new DateTime(startSimpleDate.Year, startSimpleDate.Month, startSimpleDate.Day);
                            DateTime queryEnd = new DateTime(endSimpleDate.Year, endSimpleDate.Month, endSimpleDate.Day);
                            queryEnd = queryEnd.AddDays(1);

                            SPQuery q = new SPQuery();
                            q.Query = this.BuildQueryString(queryStart, queryEnd, modified);
                            q.ViewAttributes = "Scope=\"RecursiveAll\"";
                            q.ExpandRecurrence = true;
                            if (!string.IsNullOrEmpty(Profile.ViewName))
                            {
                                if (CVPExtension.CVPV4Enabled(site))
                                {
                                    // Could not access Calendar View
                                   if (!CVPExtension.DoesUserHavePermissions(list.Views[Profile.ViewId]))
                                    {
                                        // The view denial ends in an empty result, as in the
                                        // calendar path, but Profile.Enabled is left unchanged
                                        // here.
                                        throw new UnauthorizedAccessException();
                                    }
                                }
                                q = q.Where(list.Views[Profile.ViewId].Query, true);
                                q.CalendarDate = selectedDate;
                            }
                            SPListItemCollection col = list.GetItems(q);

                            foreach (SPListItem item in col)
                            {
                                // Each item is processed in its own try, so one item that fails to
                                // convert is traced and skipped and the others are still returned.
                                try
                                {
                                    // Event items are left to the RetrieveFromCalendarList call
                                    // below, so recurring entries are expanded and no item appears
                                    // twice.
                                    if (item.ContentTypeId.IsChildOf(SPBuiltInContentTypeId.Event))
                                    {
                                        continue;
                                    }
                                    if (item.DoesUserHavePermissions(SPBasePermissions.ViewListItems))
                                    {
                                        if (!CVPExtension.CVPV4Enabled(site) || CVPExtension.DoesUserHavePermissions(item, new string[] { Profile.TitleColumnName, Profile.StartDateColumnName, Profile.EndDateColumnName, Profile.IsAllDayColumnName }, SPControlMode.Display))
                                        {
                                            CalendarItem calendarItem = this.BuildCalendarItem(item, web, regionalSettings, localTimeZone, calendarRange.DateOptions);
                                            ProcessCategoryColor(item, calendarItem);
                                            returnValue.Add(calendarItem);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    ProjectGlobal.WriteTrace(ex);
                                }
                            }
                            // Finds the first content type derived from Event. Only a list that
                            // has one makes the second, event-only query.
                            var contentTypes = list.ContentTypes.Cast<SPContentType>().ToList();
                            var eventContentType = contentTypes.Find(c => c.Id.IsChildOf(SPBuiltInContentTypeId.Event));

                            if (eventContentType != null)
                            {
                               // The nested call saves CatchAccessDeniedException while it is
                               // already false and restores it to false on exit; the outer finally
                               // then restores the caller's value. A failure inside it arrives as
                               // RetrieveEventFailedException and is wrapped again by the outer
                               // catch.
                               var items = RetrieveFromCalendarList(selectedDate, viewType, modified, true);
                                returnValue.AddRange(items);
                            }                           
                        }
                        catch (Exception ex) { throw ex; }
                        finally
                        {
                            if (web != null)
                            {
                                web.Dispose();
                            }
                        }
                    }
                }
                else
                {
                    throw new UnauthorizedAccessException();
                }
            }
            catch (UnauthorizedAccessException accessEx)
            {
                ProjectGlobal.WriteTrace(accessEx);
                return returnValue;
            }
            catch (Exception ex) 
            {
                ProjectGlobal.WriteTrace(ex);
                throw new RetrieveEventFailedException(string.Format(RetrieveEventsFailedMessageFormat, Profile.Title));  
            }
            finally
            {
                SPSecurity.CatchAccessDeniedException = fBackup;
            }
            return returnValue;
        }

        /// <summary>
        /// Converts one plain list item into a CalendarItem. StartDate and EndDate keep the stored
        /// times formatted with the invariant culture. The short dates come from the times
        /// converted by RecurrenceTimeZoneConverter.ToOriginal, except for all-day events, whose
        /// stored dates are used as they are. Those dates are turned into Gregorian Julian day
        /// numbers and then into the calendar of dateOptions.
        /// </summary>
        private CalendarItem BuildCalendarItem(SPListItem item, SPWeb web, SPRegionalSettings regionalSettings, SPTimeZone localTimeZone, DateOptions dateOptions)
        {
            CalendarItem calendarItem = new CalendarItem();
            bool isAllDayEvent = SafeFieldAccessor.GetBoolFieldValue(item, Profile.IsAllDayColumnName);
            SPTimeZone originalTimeZone = RecurrenceItemExpander.GetTimeZone(item, localTimeZone);
            DateTime originalStartTime = SafeFieldAccessor.GetDateTimeFieldValue(item, Profile.StartDateColumnName);
            DateTime originalEndTime = SafeFieldAccessor.GetDateTimeFieldValue(item, Profile.EndDateColumnName);
            RecurrenceTimeZoneConverter tzConv = new RecurrenceTimeZoneConverter(originalTimeZone, localTimeZone, originalStartTime, originalEndTime);
            DateTime startDateJulian = (isAllDayEvent ? originalStartTime : tzConv.ToOriginal(originalStartTime));
            DateTime endDateJulian = (isAllDayEvent ? originalEndTime : tzConv.ToOriginal(originalEndTime));

            SimpleDate startSimpleDate = new SimpleDate(startDateJulian.Year, startDateJulian.Month, startDateJulian.Day);
            SimpleDate endSimpleDate = new SimpleDate(endDateJulian.Year, endDateJulian.Month, endDateJulian.Day);
            // LocalToJulianDay reads the SimpleDate as Gregorian and returns its day number.
            // JulianDayToLocal then refills the same SimpleDate in the display calendar, so the
            // short-date strings follow that calendar.
            int startNumber = SPIntlCal.LocalToJulianDay(SPCalendarType.Gregorian, ref startSimpleDate);
            int endNumber = SPIntlCal.LocalToJulianDay(SPCalendarType.Gregorian, ref endSimpleDate);
            JulianDayToLocal(dateOptions, ref startSimpleDate, startNumber);
            JulianDayToLocal(dateOptions, ref endSimpleDate, endNumber);

            // A null title leaves Title unset. Otherwise the value is formatted by the title field
            // itself, so lookup or choice titles show their text form.
            object oTitle = item[Profile.TitleColumnName];
            if (oTitle != null)
            {
                calendarItem.Title = item.Fields.GetFieldByInternalName(Profile.TitleColumnName).GetFieldValueAsText(oTitle);
            }
            
            // The plain list item ID is used, which is why updates and deletes on these lists
            // parse the id as an integer.
            calendarItem.ID = item.ID.ToString();
            calendarItem.StartDate = originalStartTime.ToString(CultureInfo.InvariantCulture);
            calendarItem.EndDate = originalEndTime.ToString(CultureInfo.InvariantCulture);
            calendarItem.StartShortDate = dateOptions.GetShortDateString(startSimpleDate);
            calendarItem.EndShortDate = dateOptions.GetShortDateString(endSimpleDate);
            calendarItem.StartTime = dateOptions.GetTimeStringFromPattern(originalStartTime, regionalSettings.Time24);
            calendarItem.EndTime = dateOptions.GetTimeStringFromPattern(originalEndTime, regionalSettings.Time24);
            calendarItem.IsAllDayEvent = isAllDayEvent;
            calendarItem.IsRecurrence = false;
            calendarItem.CalendarType = CalendarType.List;
            calendarItem.CalendarAccessorId = Profile.ID.ToString();
            // The item is marked read-only when ProjectGlobal reports no edit permission on this
            // item for the user.
            calendarItem.ReadOnly = !ProjectGlobal.DoesUserHaveEditItemsPermission(item);
            if (calendarItem.IsAllDayEvent)
            {
                calendarItem.IsStartTimeDateOnly = true;
                calendarItem.IsEndTimeDateOnly = true;
            }
            else
            {
                // For timed events each side is checked separately, so a date-only start column
                // and a date-time end column are both reported correctly.
                calendarItem.IsStartTimeDateOnly = RecurrenceItemExpander.EnsureDateOnly(item, Profile.StartDateColumnName);
                calendarItem.IsEndTimeDateOnly = RecurrenceItemExpander.EnsureDateOnly(item, Profile.EndDateColumnName);
            }
            Dictionary<string, FilterFieldItem> filterFields;
            // Both the tooltip fields and the filter fields use field display titles as keys.
            calendarItem.ViewFields = BuildTooltipViewFields(web, item, originalStartTime, originalEndTime, out filterFields);
            calendarItem.FilterFields = filterFields;
            return calendarItem;
        }  

        /// <summary>
        /// Builds a CAML overlap test: the start column must be at or before endDate, and the end
        /// column at or after startDate. The placeholders are {0} start column, {1} end column, {2}
        /// startDate and {3} endDate. For a range running from midnight of day S to midnight after
        /// day E, an event from 23:00 on E to 01:00 the next day matches.
        /// </summary>
        private string BuildQueryString(DateTime startDate, DateTime endDate, DateTime modified)
        {
            string returnValue = string.Empty;
            StringBuilder builder = new StringBuilder();
            // DateTime.MinValue means no modified filter. Any other value adds a third condition,
            // Modified at or after that time, through placeholder {4}.
            if (modified == DateTime.MinValue)
            {
                builder.Append("<Where>");
                builder.Append("<And>");
                builder.Append("<Leq>");
                builder.Append("<FieldRef Name='{0}' /><Value Type='DateTime'>{3}</Value>");
                builder.Append("</Leq>");
                builder.Append("<Geq>");
                builder.Append("<FieldRef Name='{1}' /><Value Type='DateTime'>{2}</Value>");
                builder.Append("</Geq>");
                builder.Append("</And>");
                builder.Append("</Where>");
                // The 's' format gives a sortable date-time with no offset. Because Leq is
                // inclusive, an item that starts exactly at midnight after the last day also
                // matches.
                returnValue = string.Format(builder.ToString(), Profile.StartDateColumnName, Profile.EndDateColumnName, startDate.ToString("s"), endDate.ToString("s"));
            }
            else
            {
                builder.Append("<Where>");
                builder.Append("<And>");
                builder.Append("<And>");
                builder.Append("<Leq>");
                builder.Append("<FieldRef Name='{0}' /><Value Type='DateTime'>{3}</Value>");
                builder.Append("</Leq>");
                builder.Append("<Geq>");
                builder.Append("<FieldRef Name='{1}' /><Value Type='DateTime'>{2}</Value>");
                builder.Append("</Geq>");
                builder.Append("</And>");
                builder.Append("<Geq>");
                builder.Append("<FieldRef Name='Modified' /><Value Type='DateTime'>{4}</Value>");
                builder.Append("</Geq>");
                builder.Append("</And>");
                builder.Append("</Where>");
                // Converting a DateTime through Convert.ToDateTime returns the same value, so
                // localModified equals modified.
                DateTime localModified = Convert.ToDateTime(modified, CultureInfo.InvariantCulture);
                returnValue = string.Format(builder.ToString(), Profile.StartDateColumnName, Profile.EndDateColumnName, startDate.ToString("s"), endDate.ToString("s"), localModified.ToString("s"));

            }

            return returnValue;
        }

        /// <summary>
        /// For each configured view field, adds a title-to-display-text entry for tooltips and a
        /// title-to-FilterFieldItem entry for client filtering. It returns null when
        /// Profile.ViewFields is null, and filterFields is still an empty dictionary then. Each
        /// field runs in its own try, so a failure such as a second field with the same title,
        /// which makes Dictionary.Add throw, is traced and that field is skipped.
        /// </summary>
        private Dictionary<string,string> BuildTooltipViewFields(SPWeb web, SPListItem item, DateTime startTime, DateTime endTime, out Dictionary<string, FilterFieldItem> filterFields)
        {
            Dictionary<string, string> returnValue = null;
            filterFields = new Dictionary<string, FilterFieldItem>();
            FilterFieldItem filterField = null;
            // The CVPExtension state is read once per item and reused for every field.
            var cvpV4Enabled=CVPExtension.CVPV4Enabled(web.Site);           
            if (Profile.ViewFields != null)
            {
                returnValue = new Dictionary<string, string>();
                foreach (string viewField in Profile.ViewFields)
                {
                    try
                    {
                        filterField = new FilterFieldItem();
                        filterField.Name = viewField;
                        filterField.FieldType = FilterFieldType.Text;
                        var field = item.Fields.GetFieldByInternalName(viewField);
                        // For the profile's start and end columns, the filter value is the time
                        // passed in rather than the raw field value. Date-only columns are
                        // filtered as text and date-time columns as DateTime. The tooltip shows
                        // FieldUtility's display value.
                        if (viewField == Profile.StartDateColumnName)
                        {
                            SPFieldDateTime dtField = field as SPFieldDateTime;
                            filterField.Name = viewField;
                            filterField.FieldType = dtField.DisplayFormat == SPDateTimeFieldFormatType.DateOnly ? FilterFieldType.Text : FilterFieldType.DateTime;
                            filterField.Value = startTime;
                            returnValue.Add(field.Title, FieldUtility.GetDisplayValue(item, field));                          
                        }
                        else if (viewField == Profile.EndDateColumnName)
                        {
                            SPFieldDateTime dtField = field as SPFieldDateTime;
                            filterField.Name = viewField;
                            filterField.FieldType = dtField.DisplayFormat == SPDateTimeFieldFormatType.DateOnly ? FilterFieldType.Text : FilterFieldType.DateTime;
                            filterField.Value = endTime;
                            returnValue.Add(field.Title, FieldUtility.GetDisplayValue(item, field));
                        }
                        else if (viewField == "Attachments")
                        {
                            // With CVPExtension enabled, attachments appear only when the user may
                            // see the field in Display mode. Otherwise they always appear, and the
                            // text comes from CalendarUtility.GetAttachmentInfo.
                            if ((cvpV4Enabled && CVPExtension.DoesUserHavePermissions(item, field.InternalName, SPControlMode.Display)) ||!cvpV4Enabled)
                            {
                                string attachmentInfo = CalendarUtility.GetAttachmentInfo(item);
                                filterField.Value = attachmentInfo;
                                returnValue.Add(field.Title, attachmentInfo); 
                            }
                        }
                        else if(field.TypeAsString=="TaxonomyFieldType" || field.TypeAsString == "TaxonomyFieldTypeMulti")
                        {
                            if ((cvpV4Enabled && CVPExtension.DoesUserHavePermissions(item, field.InternalName, SPControlMode.Display)) ||!cvpV4Enabled)
                            {
                                string columnValue = field.GetFieldValueAsHtml(item[field.Id]);
                                filterField.Value = columnValue;
                                returnValue.Add(field.Title, columnValue);
                            }
                        }
                        else
                        {
                            string strValue;
                            // SPFieldUser derives from SPFieldLookup, so user fields are excluded
                            // here and handled in the typed branch below.
                            if ((field is SPFieldLookup) && !(field is SPFieldUser))
                            {
                                SPFieldLookup lookupfield = field as SPFieldLookup;
                                SPList lookupList = FieldUtility.GetLookupList(lookupfield);
                                StringBuilder sb = new StringBuilder();
                                StringBuilder filterSearchBulder = new StringBuilder();
                                try
                                {                                    
                                    // The raw lookup string is split into values. Each value
                                    // becomes an anchor whose URL and text are both HTML-encoded;
                                    // the anchor links to the looked-up item's DispForm when the
                                    // lookup list is found and has no href otherwise. Values A and
                                    // B give two anchors joined by "; ". Their filter text is A,
                                    // then "; " and a line break, then B.
                                    foreach (SPFieldLookupValue value in new SPFieldLookupValueCollection(Convert.ToString(item[lookupfield.Id])))
                                    {
                                        if (sb.Length > 0)
                                        {
                                            sb.Append("; ");
                                            filterSearchBulder.AppendLine("; ");
                                        }
                                        string lookVal = value.LookupValue;
                                        if (lookupList != null)
                                        {
                                            sb.Append(string.Format("<a href='{0}'>{1}</a>", SPHttpUtility.HtmlEncode(GetDisplayUrl(lookupList, value.LookupId)), SPHttpUtility.HtmlEncode(lookVal)));
                                        }
                                        else
                                        {
                                            sb.Append(string.Format("<a>{0}</a>", SPHttpUtility.HtmlEncode(lookVal)));
                                        }
                                        filterSearchBulder.Append(lookVal);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                               
                                // If reading the lookup values throws, the empty catch keeps
                                // whatever links and filter text were built up to that point.
                                strValue = sb.ToString();
                                filterField.Value = filterSearchBulder.ToString();
                            }
                            else
                            {
                                strValue = FieldUtility.GetDisplayValue(item, field);
                                // Date fields keep the raw value for filtering. Date-only columns
                                // use the text filter type and others the DateTime type.
                                if (field.Type == SPFieldType.DateTime)
                                {
                                    SPFieldDateTime dtField = field as SPFieldDateTime;
                                    filterField.FieldType = dtField.DisplayFormat == SPDateTimeFieldFormatType.DateOnly ? FilterFieldType.Text : FilterFieldType.DateTime;
                                    filterField.Value = item[field.Id];
                                }
                                else if (field.Type == SPFieldType.Number || field.Type == SPFieldType.Currency)
                                {
                                    filterField.FieldType = FilterFieldType.Number;
                                    filterField.Value = item[field.Id];

                                }
                                else if (field.Type == SPFieldType.User)
                                {
                                    filterField.FieldType = FilterFieldType.User;
                                    filterField.Value = field.GetFieldValueAsText(item[field.Id]);

                                }
                                else
                                {
                                    filterField.Value = strValue;
                                }
                            }
                          
                            // The tooltip always shows the display or link text, even when the
                            // filter value is the raw one.
                            returnValue.Add(field.Title, strValue);
                        }
                        // This CVPExtension check runs for every field kind. A denied field keeps
                        // its tooltip key with an empty value and gets no filter entry. When
                        // Attachments or a taxonomy field was skipped above, the indexer
                        // assignment adds its key with an empty string.
                        if (cvpV4Enabled && (!CVPExtension.DoesUserHavePermissions(item,field.InternalName, SPControlMode.Display)))
                        {
                            returnValue[field.Title] = string.Empty;
                        }
                        else
                        {
                            filterFields.Add(field.Title, filterField);
                        }
                    }
                    catch (Exception ex) 
                    {
                        // A failure after the tooltip entry was added leaves that entry in place,
                        // but no filter entry is added.
                        ProjectGlobal.WriteTrace(ex);
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Drops the last path segment of the list's default view URL and appends DispForm.aspx
        /// with the item ID. A default view URL of '&lt;folder&gt;/AllItems.aspx' and ID 7 give
        /// '&lt;folder&gt;/DispForm.aspx?ID=7'. A null list gives an empty string.
        /// </summary>
        private static string GetDisplayUrl(SPList list, int itemId)
        {
            if (list != null)
            {
                string viewUrl = list.DefaultViewUrl;
                int index = viewUrl.LastIndexOf('/');
                viewUrl = viewUrl.Substring(0, index);
                return string.Format("{0}/DispForm.aspx?ID={1}", viewUrl, itemId);
            }
            return string.Empty;
        }

        /// <summary>
        /// Uses the same elevated lookup as the DoesUserCan* checks, but tests only CurrentUser's
        /// view-items permission. Exceptions are rethrown out of the delegate rather than traced,
        /// so the retrieval methods see them and report a retrieval failure.
        /// </summary>
        private bool DoesUserCanViewListItems()
        {
            bool canViewListItems = false;
            using (SPSite site = new SPSite(Profile.CurrentWebUrl))
            {
                SecurityUtility.RunWithSystemAccountPrivileges(site, delegate(SPSite delegateSite)
                {
                    SPWeb web = null;
                    try
                    {
                        if (Profile.WebId != Guid.Empty)
                        {
                            web = delegateSite.OpenWeb(Profile.WebId);
                        }
                        else
                        {
                            web = delegateSite.OpenWeb();
                        }

                        string serverRelativeUrl = ProjectGlobal.GetListRelativeUrl(Profile.ListUrl, web.ServerRelativeUrl);
                        var list = web.GetList(serverRelativeUrl);
                        if (list != null)
                        {
                            canViewListItems = ProjectGlobal.DoesUserHaveViewItemsPermission(CurrentUser, list);
                        }
                    }
                    catch (Exception ex) { throw ex; }
                    finally
                    {
                        if (web != null)
                        {
                            web.Dispose();
                        }
                    }
                });
            }
            return canViewListItems;
        }

        /// <summary>
        /// Delete a calendar item.
        /// </summary>
        /// <param name="list">A SPList object.</param>
        /// <param name="itemId">Identifier of calendar item. The value can be the SPListItem ID.</param>
        private void DeleteEvent(SPList list, string itemId)
        {
            try
            {
                bool isInstanceId = false;
                bool isExceptionId = false;
                // The flags come back from GetDestinationItem, which also reuses a cached item for
                // recurrence ids.
                var item = this.GetDestinationItem(list, itemId, out isInstanceId, out isExceptionId);

                // Recurrence ids never delete the series. An exception item is marked Deleted and
                // its title prefixed. A series occurrence becomes a new exception item flagged
                // DeletedException through PrepareUpdateInstance. The all-day and workspace
                // preparation runs first in both cases.
                if ((isInstanceId | isExceptionId))
                {
                    // Uses the built-in fAllDayEvent field, unlike UpdateCalendarItem, which reads
                    // the profile's all-day column.
                    bool isAllDayEvent = SafeFieldAccessor.GetBoolFieldValue(item, AllDayEventInternalName);
                    if (isAllDayEvent)
                    {
                        PrepareUpdateAllday(item);
                    }
                    // If is checked "Link to a Workspace", update the invaild value of "Workspace"            
                    PrepareUpdateWorkspace(item);

                    if (isExceptionId)
                    {
                        item[EventTypeInternalName] = (int)RecurrenceItemType.Deleted;
                        // The localised deleted-exception prefix is joined to the value of the
                        // built-in Title field, and the result is written into the profile's title
                        // column.
                        item[Profile.TitleColumnName] = SPResource.GetString("TitlePrefixForDeletedException") + item[TitleInternalName];

                        item.Update();
                    }
                    else if (isInstanceId)
                    {
                        // The extra-info entry is written before PrepareUpdateInstance, and the
                        // title prefix is assigned before the copied field values are re-assigned.
                        SetListItemExtraInfo(item, "DeletedException:fRecurrence", "TRUE", "RecurrencePattern#");
                        item[Profile.TitleColumnName] = SPResource.GetString("TitlePrefixForDeletedException") + item[TitleInternalName];  
                
                        PrepareUpdateInstance(item);

                        item.Update();
                    }
                    else if (item.ParentList.ParentWeb.Site.WebApplication.RecycleBinEnabled && !list.HasExternalDataSource)
                    {
                        item.Recycle();
                    }
                    else
                    {
                        item.Delete();
                    }
                }
                else if (SafeFieldAccessor.GetIntegerFieldValue(item, EventTypeInternalName) == (int) RecurrenceItemType.Exception)
                {
                    item[EventTypeInternalName] = (int)RecurrenceItemType.Deleted;
                    item[Profile.TitleColumnName] = SPResource.GetString("TitlePrefixForDeletedException") + item[TitleInternalName];

                    item.Update();
                }
                else
                {
                    // Any other plain item is deleted outright through item.Delete, not recycled.
                    item.Delete();
                }
            }
            catch (NullReferenceException nullEx)
            {
                // Null references, for example from an item that could not be found, are reported
                // with the event-does-not-exist message.
                ProjectGlobal.WriteTrace(nullEx);

                throw new EventException(EventDoesNotExistMessage);
            }
            catch (UnauthorizedAccessException notaccessEx)
            {
                ProjectGlobal.WriteTrace(notaccessEx);
                throw new SPException(SPResource.GetString("AccessDenied"), notaccessEx);
            }
            catch (Exception ex)
            {
                ProjectGlobal.WriteTrace(ex);
                throw new DeleteFailedException(string.Format(DeleteEventFailedMessageFormat, ex.Message));
            }
        }

        /// <summary>
        /// Classifies itemId through CalendarUtility. An instance id is reduced to its event id
        /// with GetEventID and RecurrenceInstanceId, and an exception id is used as it is; that
        /// item is fetched through CalendarInstanceQuery and cached under the event id. Any other
        /// id goes through GetEventID and must convert to an integer, otherwise Convert.ToInt32
        /// throws FormatException.
        /// </summary>
        private SPListItem GetDestinationItem(SPList list, string itemId, out bool isInstanceId, out bool isExceptionId)
        {
            SPListItem item = null;
            isInstanceId = CalendarUtility.IsRecurrenceInstanceID(itemId);
            isExceptionId = CalendarUtility.IsRecurrenceExceptionID(itemId);
            if (isInstanceId | isExceptionId)
            {
                string eventId = null;
                if (isInstanceId)
                {
                    eventId = CalendarUtility.GetEventID(itemId, EventIdType.RecurrenceInstanceId);
                }
                else if (isExceptionId)
                {
                    eventId = itemId;
                }
                // The cache key is only the event id, so a cached item is reused for any later
                // call with the same id. A cached object that is not an SPListItem comes back as
                // null from the as cast.
                if (CacheManager.Contain(eventId))
                {
                    item = CacheManager.Retrieval(eventId) as SPListItem;
                }
                else
                {
                    item = CalendarInstanceQuery.Retrieve(list, eventId, Profile);
                    CacheManager.Add(eventId, item);
                }
            }
            else
            {
                // Plain ids are read directly by list item ID; a missing item makes GetItemById
                // throw, not return null.
                int intId = Convert.ToInt32(CalendarUtility.GetEventID(itemId), CultureInfo.InvariantCulture);
                item = list.GetItemById(intId);
            }
            return item;
        }


        /// <summary>
        /// Built-in internal field names, used where the code addresses standard calendar columns
        /// directly instead of the profile's configured column names.
        /// </summary>
        private static readonly string TitleInternalName = "Title";
        private static readonly string EventTypeInternalName = "EventType";
        private static readonly string AllDayEventInternalName = "fAllDayEvent";
        private static readonly string TimeZoneInternalName = "TimeZone";
    }
}
