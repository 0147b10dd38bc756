using System;
using Microsoft.SharePoint;

namespace ElriFen.Workflow.Common
{
    /// <summary>
    /// The web's hidden "Workflows" document library, where published workflows keep their markup
    /// and configuration files; Folder is its root folder.
    /// </summary>
    public class WorkflowFolder
    {
        public static readonly string LibraryTitle = "Workflows";

        private readonly SPWeb web;
        private readonly bool ensure;

        /// <param name="ensure">Create the library when the web has none.</param>
        public WorkflowFolder(SPWeb web, bool ensure)
        {
            this.web = web;
            this.ensure = ensure;
        }

        /// <summary>Null when the library is missing and ensure is false.</summary>
        public SPFolder Folder
        {
            get
            {
                SPList library = web.Lists.TryGetList(LibraryTitle);
                if (library == null)
                {
                    if (!ensure)
                    {
                        return null;
                    }
                    bool allowUnsafe = web.AllowUnsafeUpdates;
                    web.AllowUnsafeUpdates = true;
                    Guid id = web.Lists.Add(LibraryTitle, string.Empty, SPListTemplateType.DocumentLibrary);
                    library = web.Lists[id];
                    library.Hidden = true;
                    library.Update();
                    web.AllowUnsafeUpdates = allowUnsafe;
                }
                return library.RootFolder;
            }
        }
    }

    /// <summary>The web's "Workflow History" list, which published workflows write their history to.</summary>
    public class WorkflowHistory
    {
        public static readonly string ListTitle = "Workflow History";

        private readonly SPWeb web;

        public WorkflowHistory(SPWeb web)
        {
            this.web = web;
        }

        /// <summary>The list's id ("{guid}"); the list is created when the web has none.</summary>
        public string WorkflowHistoryListID
        {
            get
            {
                SPList list = web.Lists.TryGetList(ListTitle);
                if (list == null)
                {
                    bool allowUnsafe = web.AllowUnsafeUpdates;
                    web.AllowUnsafeUpdates = true;
                    Guid id = web.Lists.Add(ListTitle, string.Empty, SPListTemplateType.WorkflowHistory);
                    list = web.Lists[id];
                    list.Hidden = true;
                    list.Update();
                    web.AllowUnsafeUpdates = allowUnsafe;
                }
                return list.ID.ToString("B");
            }
        }
    }

    /// <summary>The list a designer call names does not exist (any more).</summary>
    public class ListNotExistException : Exception
    {
        public ListNotExistException()
            : base(ProjectGlobal.ResourceManager.Core.GetText("Exception_ListNotExist"))
        {
        }
    }
}
