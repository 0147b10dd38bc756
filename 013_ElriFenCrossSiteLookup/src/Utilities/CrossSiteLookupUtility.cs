/*
 * Renders the items chosen in a cross-site lookup field as an HTML grid and finds the list a
 * lookup field points to. CreateLookupGrid calls GetLookupList to reach the target list, gets the
 * selected items, expands selected folders into their contents in folder mode, and writes one row
 * per item with a link to its display form. GetLookupList and GetLookupListEx apply the same
 * resolution to CrossSiteLookup and SPFieldLookup fields: "Self" means the parent list; otherwise
 * the list is opened under system-account privileges, and failures are traced and reported as
 * null.
 */
using ElriFen.SharePoint.Security;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using ElriFen.CrossSiteLookup.Resource;
using ElriFen.SharePoint;
using FieldUtility = ElriFen.SharePoint.FieldUtility;

namespace ElriFen.CrossSiteLookup.Utilities
{
    public static class CrossSiteLookupUtility
    {
        /// <summary>
        /// Returns an empty grid rather than throwing when the lookup list cannot be resolved.
        /// </summary>
        public static ElriFen.SharePoint.WebControls.GridControl CreateLookupGrid(SPListItem item, CrossSiteLookup field)
        {
            var grid = new ElriFen.SharePoint.WebControls.GridControl();
            grid.CellPadding = 10;

            var list = GetLookupList(field);
            if (list == null) return grid;

            var listUrl = WebUtility.GetListUrl(list);
            var items = new List<SPListItem>();
            // Any failure reading the selected items is swallowed, leaving an empty item list and
            // therefore an empty grid.
            try
            {
                items = FieldUtility.GetLookupItems(item, field);
            }
            catch { }
            // Column 0 is always the lookup field, and that column is rendered as a link in the
            // loop below.
            var displayColumns = new List<string>();
            displayColumns.Add(field.LookupField);

            if (field.FolderMode)
            {
                var folders = new List<SPFolder>();
                // In folder mode only selected folders are kept; selected non-folder items are
                // dropped when the list is cleared.
                foreach (var _item in items)
                {
                    var oneItem = _item;
                    if (oneItem.FileSystemObjectType == SPFileSystemObjectType.Folder)
                    {
                        folders.Add(oneItem.Folder);
                    }
                }
                items.Clear();

                // The folder queries request only the display columns, built as CAML FieldRef
                // elements.
                var viewFields=new StringBuilder();
                for (int j = 0; j < displayColumns.Count; j++)
                {
                    viewFields.AppendFormat("<FieldRef Name='{0}'/>",displayColumns[j]);
                }
                var separator = ElriFen_CrossSiteLookup.SeparatorString;
                var folderStringBuilder = new StringBuilder();
                foreach(var folder in folders)
                {
                    // SPQuery.Folder without a recursive scope returns only the items directly
                    // inside each folder.
                    var folderQuery=new SPQuery();
                    folderQuery.Folder = folder;
                    folderQuery.ViewFields = viewFields.ToString();
                    var itemsInFolder=list.GetItems(folderQuery);
                    foreach(SPListItem folderItem in itemsInFolder)
                    {
                        items.Add(folderItem);
                    }
                    // Builds a list of quoted, HTML-encoded folder names, each followed by the
                    // separator, for the empty-folder message.
                    folderStringBuilder.Append(ElriFen_CrossSiteLookup.LeftQuotes);
                    folderStringBuilder.Append(SPHttpUtility.HtmlEncode(folder.Name));
                    folderStringBuilder.Append(ElriFen_CrossSiteLookup.RithtQuotes);
                    folderStringBuilder.Append(separator);
                }
                // The message appears only when at least one folder was selected and all of them
                // are empty; the trailing separator is cut off first, so two folders read as
                // quoted name, separator, quoted name.
                if(folders.Count>0 && items.Count==0)
                {
                    folderStringBuilder.Remove(folderStringBuilder.Length-separator.Length,separator.Length);
                    grid.SetText(0,0,string.Format(ElriFen_CrossSiteLookup.NoItemInFolderMessage,folderStringBuilder.ToString()));
                    var cell=grid.GetCell(0,0);
                    cell.ForeColor=Color.Gray;
                }
            }

            for (int i = 0; i < displayColumns.Count; i++)
            {
                SPField spField = null;
                // A display column missing from the list is skipped, leaving that grid column
                // empty.
                try
                {
                    spField = list.Fields.GetFieldByInternalName(displayColumns[i]);
                }
                catch
                {
                    continue;
                }
                for (int j = 0; j < items.Count; j++)
                {
                    var lookupItem = items[j];

                    object fieldValue = null;
                    // If an item cannot return the field, the cell gets a non-breaking space so
                    // the grid keeps its shape.
                    try
                    {
                        fieldValue = lookupItem[spField.Id];
                    }
                    catch
                    {
                        grid.SetText(j, i, "&nbsp;");
                        continue;
                    }

                    // The first column links to the item's DispForm.aspx with isdlg=4; both the
                    // URL and the plain value are HTML-encoded before being placed inside the
                    // anchor markup.
                    if (i == 0)
                    {
                        var plain = FieldUtility.GetPlainValue(list.ParentWeb, spField, fieldValue);
                        var listFormUrl = string.Format("{0}/DispForm.aspx?ID={1}&isdlg=4", listUrl, lookupItem.ID);
                        grid.SetText(j, i, string.Format("<A HREF='{0}'>{1}</A>", SPHttpUtility.HtmlEncode(listFormUrl), SPHttpUtility.HtmlEncode(plain)));
                    }
                    else
                    {
                        // Other columns use the field's display value and show the field title as
                        // a tooltip; a formatting failure leaves a blank cell.
                        try
                        {
                            var value = FieldUtility.GetDisplayValue(list.ParentWeb, spField, fieldValue);
                            grid.SetText(j, i, value);
                        }
                        catch
                        {
                            grid.SetText(j, i, "&nbsp;");
                        }
                        var cellTable = grid.GetCell(j, i);
                        cellTable.ToolTip = spField.Title;
                    }
                }
            }

            return grid;
        }
        /// <summary>
        /// Returns null when the list cannot be opened, since exceptions inside the elevated block
        /// are traced and not rethrown.
        /// </summary>
        public static SPList GetLookupList(CrossSiteLookup lookupField)
        {
            SPSite site=null;
            if (lookupField.ParentList != null)
            {
                site = lookupField.ParentList.ParentWeb.Site;
                // "Self" short-circuits before any GUID parsing or elevation and returns the
                // parent list as is.
                if (lookupField.LookupList == "Self")
                {
                    return lookupField.ParentList;
                }
                // When the lookup target is in the parent list's own web, that web is reopened by
                // ID under elevated privileges.
                if (lookupField.LookupWebId == lookupField.ParentList.ParentWeb.ID)
                {
                    SPList list = null;
                    // The list is assigned from inside the delegate, so null here means the
                    // elevated lookup threw and was traced.
                    SecurityUtility.RunWithSystemAccountPrivileges(site,
                    siteInSecurity =>
                    {
                        try
                        {
                            using (var web = siteInSecurity.OpenWeb(lookupField.ParentList.ParentWeb.ID))
                            {
                                list = web.Lists[new Guid(lookupField.LookupList)];
                            }
                        }
                        catch (Exception ex)
                        {
                            RecordCannotFindLookupList(ex, lookupField);
                        }
                    });
                    return list;
                }
            }
            else
            {
                // Without a parent list the current request's site collection is used, so
                // SPContext.Current must exist on this path.
                site = SPContext.Current.Site;
            }

            SPList lookupList = null;

            var webId = lookupField.LookupWebId;
            // A LookupList that is not a GUID throws a FormatException here, outside the try
            // block, so it is not traced.
            var listId = new Guid(lookupField.LookupList);

            // Lookups in other webs of the site collection open the web by LookupWebId with
            // system-account rights.
            SecurityUtility.RunWithSystemAccountPrivileges(site, 
            siteInSecurity =>
            {
                try
                {
                    using (var web = siteInSecurity.OpenWeb(webId))
                    {
                        lookupList = web.Lists[new Guid(lookupField.LookupList)];
                    }
                }
                catch (Exception ex)
                {
                    RecordCannotFindLookupList(ex, lookupField);
                }
            });

            return lookupList;
        }
        
        /// <summary>
        /// Writes the exception to the project trace with the field's title and ID, the parent list
        /// when one exists, and the target list and web IDs.
        /// </summary>
        private static void RecordCannotFindLookupList(Exception ex, CrossSiteLookup lookupField)
        {
            var msg = string.Empty;
            if (lookupField.ParentList != null)
            {
                msg =
                    string.Format(
                        @"an error happened when trying to get a lookuplist for field {0}({1}) in list {2}({3}), it is trying to get the list ({4}) under web ({5})",
                        lookupField.Title, lookupField.Id,
                        lookupField.ParentList.Title, lookupField.ParentList.ID,
                        lookupField.LookupList, lookupField.LookupWebId);
            }
            else
            {
                msg = string.Format(@"an error happened when trying to get a lookuplist for field {0}({1}), it is trying to get the list ({2}) under web ({3})",
                                    lookupField.Title, lookupField.Id,
                                    lookupField.LookupList, lookupField.LookupWebId);
            }

            ProjectGlobal.GetTraceUtility().WriteTrace(ex, msg);
        }

        /// <summary>
        /// Same resolution as GetLookupList, but for a standard SPFieldLookup, with its own trace
        /// helper.
        /// </summary>
        public static SPList GetLookupListEx(SPFieldLookup lookupField)
        {
            SPSite site = null;
            if (lookupField.ParentList != null)
            {
                site = lookupField.ParentList.ParentWeb.Site;
                if (lookupField.LookupList == "Self")
                {
                    return lookupField.ParentList;
                }
                if (lookupField.LookupWebId == lookupField.ParentList.ParentWeb.ID)
                {
                    SPList list = null;
                    SecurityUtility.RunWithSystemAccountPrivileges(site,
                    siteInSecurity =>
                    {
                        try
                        {
                            using (var web = siteInSecurity.OpenWeb(lookupField.ParentList.ParentWeb.ID))
                            {
                                list = web.Lists[new Guid(lookupField.LookupList)];
                            }
                        }
                        catch (Exception ex)
                        {
                            RecordCannotFindLookupListEx(ex, lookupField);
                        }
                    });
                    return list;
                }
            }
            else
            {
                site = SPContext.Current.Site;
            }

            SPList lookupList = null;

            var webId = lookupField.LookupWebId;
            var listId = new Guid(lookupField.LookupList);

            SecurityUtility.RunWithSystemAccountPrivileges(site,
            siteInSecurity =>
            {
                try
                {
                    using (var web = siteInSecurity.OpenWeb(webId))
                    {
                        lookupList = web.Lists[new Guid(lookupField.LookupList)];
                    }
                }
                catch (Exception ex)
                {
                    RecordCannotFindLookupListEx(ex, lookupField);
                }
            });

            return lookupList;
        }

        /// <summary>
        /// Same trace message as RecordCannotFindLookupList, built from the SPFieldLookup's
        /// properties.
        /// </summary>
        private static void RecordCannotFindLookupListEx(Exception ex, SPFieldLookup lookupField)
        {
            var msg = string.Empty;
            if (lookupField.ParentList != null)
            {
                msg =
                    string.Format(
                        @"an error happened when trying to get a lookuplist for field {0}({1}) in list {2}({3}), it is trying to get the list ({4}) under web ({5})",
                        lookupField.Title, lookupField.Id,
                        lookupField.ParentList.Title, lookupField.ParentList.ID,
                        lookupField.LookupList, lookupField.LookupWebId);
            }
            else
            {
                msg = string.Format(@"an error happened when trying to get a lookuplist for field {0}({1}), it is trying to get the list ({2}) under web ({3})",
                                    lookupField.Title, lookupField.Id,
                                    lookupField.LookupList, lookupField.LookupWebId);
            }

            ProjectGlobal.GetTraceUtility().WriteTrace(ex, msg);
        }
    }
}
