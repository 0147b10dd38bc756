/*
 * Lets a user choose and rename the columns shown in the calendar's agenda view.
 * GetAgendaColumnRenameItems builds the column list from three fixed columns and the profile's
 * view fields, then applies the choices saved in the profile's BasicSetting. GetColumns serializes
 * that list to JSON for the page. The ASP.NET client callback runs RaiseCallbackEvent, which reads
 * the posted checkbox and textbox values, stores the updated list in the profile and saves it, and
 * then GetCallbackResult returns the outcome held in the result field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint.WebControls;
using System.Web.UI;
using Newtonsoft.Json;
using ElriFen.Calendar.Model;

namespace ElriFen.Calendar.Layouts.ElriFen.Calendar
{
    public partial class CusAgendarView : PageBase, ICallbackEventHandler
    {
        /// <summary>
        /// Holds "ok", or an error message with its stack trace, from RaiseCallbackEvent until
        /// GetCallbackResult returns it; it is null before any callback runs.
        /// </summary>
        public string result;
        

        protected void Page_Load(object sender, EventArgs e)
        {
        }
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Emits a script global spbRes that holds the localized text shown when a display name
            // is left empty.
            Page.ClientScript.RegisterClientScriptBlock(GetType(), "resource", string.Format(" var spbRes={{MsgDisplayNameNotEmpty:\"{0}\"}};",
                ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_AgendaSpecifyColumns_DispNameNotEmpty")), true);

        }

        /// <summary>
        /// Returns the column list as JSON, or the literal text null when building or serializing
        /// it throws, so the page script receives a JSON null on failure.
        /// </summary>
        public string GetColumns()
        {
            try
            {
                var viewItems = GetAgendaColumnRenameItems();

                var jsonColumns = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(viewItems);

                return jsonColumns;
            }
            catch (Exception)
            {
                return "null";
            }
        }

        private List<AgendaColumnRenameItem> GetAgendaColumnRenameItems() {
            // The profile is reloaded on every call, so CalendarProfile is a fresh copy that
            // RaiseCallbackEvent then changes and saves.
            this.CalendarProfile = LoadCalendarProfile();
            // The three fixed columns have type Mapping, use their localized title as both column
            // name and display name, and always start checked.
            var agendaItems = new List<AgendaColumnRenameItem>
                    {
                        new AgendaColumnRenameItem
                            {
                                ColumnName = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewAgendaCalendarTimeText),
                                InternalName = "CalendarTime",
                                TypeAsString = "Mapping",
                                Checked = true,
                                DisplayName = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewAgendaCalendarTimeText)
                            },
                        new AgendaColumnRenameItem
                            {
                                ColumnName = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewAgendaDurationText),
                                InternalName = "Duration",
                                TypeAsString = "Mapping",
                                Checked = true,
                                DisplayName = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewAgendaDurationText)
                            },
                        new AgendaColumnRenameItem
                            {
                                ColumnName = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewAgendaTitleText),
                                InternalName = "Title",
                                TypeAsString = "Mapping",
                                Checked = true,
                                DisplayName = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewAgendaTitleText)
                            }           
                    };

            // Adds each view field that is not already present with the same display name and
            // type, so a view field that duplicates a fixed column is skipped. Added fields start
            // checked, with their title as display name.
            foreach (var fieldInfo in CalendarProfile.ViewFieldsWithTypeInfo.Where( fieldInfo => !(agendaItems.Any(item => item.ColumnName == fieldInfo.DisplayName && item.TypeAsString == fieldInfo.TypeAsString))))
            {
                agendaItems.Add(new AgendaColumnRenameItem {ColumnName = fieldInfo.DisplayName, InternalName = fieldInfo.InternalName, TypeAsString = fieldInfo.TypeAsString, DisplayName = fieldInfo.DisplayName, Checked = true});
            }

            // A view field labeled All Day Event with type Mapping gets the localized all-day text
            // as both its column name and display name.
            var allDayEvents = agendaItems.Where(c => c.TypeAsString == "Mapping" && c.DisplayName == "All Day Event").ToList();
            if (allDayEvents.Count > 0)
            {
                foreach (var e in allDayEvents)
                {
                    e.ColumnName = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewAgendaAllDayEventText);
                    e.DisplayName = e.ColumnName;
                }
            }

            // Saved settings override the checked state and display name of the first entry
            // matching on internal name and type. Saved items with no match are dropped, and new
            // view fields absent from the settings keep their defaults.
            var settingItems = CalendarProfile.BasicSetting.AgendaColumnRenameItems;
            if (settingItems != null && settingItems.Count > 0)
            {
                foreach (var item in settingItems)
                {
                    var itemList = agendaItems.Where(ai => ai.InternalName == item.InternalName && ai.TypeAsString == item.TypeAsString).ToList();
                    if (itemList.Any())
                    {
                        itemList[0].Checked = item.Checked;
                        itemList[0].DisplayName = item.DisplayName;
                    }
                }
                return agendaItems;
            }
            return agendaItems;

        }
        public void RaiseCallbackEvent(string eventArgument)
        {
            try
            {
                var agendaItems = GetAgendaColumnRenameItems();

                // Checkbox keys have the form cb, internal name, the ∫∮ separator, then type; the
                // matching textbox key uses tb in place of cb.
                var cIdList = Request.Form.AllKeys.Where(key => !string.IsNullOrEmpty(key) && key.IndexOf("∫∮", StringComparison.Ordinal) > -1 && key.StartsWith("cb")).ToList();

                foreach (var cId in cIdList)
                {
                    // Drops the cb prefix and splits on the separator. Keys that do not give
                    // exactly two non-empty parts are ignored.
                    var colAndType = cId.Substring(2).Split(new[] { "∫∮" }, StringSplitOptions.RemoveEmptyEntries);

                    if (colAndType.Length == 2)
                    {
                        var items = agendaItems.Where(i => i.InternalName == colAndType[0] && i.TypeAsString == colAndType[1]).ToList();
                        if (items.Count != 0)
                        {
                            // A value of 1 checks the column and takes its new display name from
                            // the tb field. Any other value unchecks it and keeps the current
                            // display name.
                            if (Request[cId].ToLower() == "1")
                            {
                                items[0].Checked = true;
                                items[0].DisplayName = Request["tb" + cId.Substring(2)];
                            }
                            else
                            {
                                items[0].Checked = false;
                            }
                        }
                        
                        
                    }
                }
                
                // The whole list replaces the stored items, so columns absent from the form keep
                // their defaults or earlier saved state.
                CalendarProfile.BasicSetting.AgendaColumnRenameItems = agendaItems;
                SaveProfile(CalendarProfile);
                result = "ok";
            }
            catch (Exception ex)
            {
                // Any failure, including one from SaveProfile, reaches the client as the message
                // and stack trace instead of ok.
                result = string.Format("Msg:{0} Stack:{1}", ex.Message, ex.StackTrace);
            }
        }

        public string GetCallbackResult()
        {
            return result;
        }
    }
}
