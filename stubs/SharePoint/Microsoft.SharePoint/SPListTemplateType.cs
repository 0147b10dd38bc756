// Stand-in for Microsoft.SharePoint.SPListTemplateType, which no registry serves.
namespace Microsoft.SharePoint
{
    /// <summary>
    /// Contacts (105) and DiscussionBoard (108), members of SharePoint's enum, are absent here.
    /// </summary>
    public enum SPListTemplateType { GenericList = 100, DocumentLibrary = 101, Survey = 102, Links = 103, Announcements = 104, Events = 106, Tasks = 107, PictureLibrary = 109, WebTemplateCatalog = 111, UserInformation = 112, WebPartCatalog = 113, ListTemplateCatalog = 114, XMLForm = 115, MasterPageCatalog = 116, WebPageLibrary = 119, DataConnectionLibrary = 130, WorkflowHistory = 140, GanttTasks = 150, ThemeCatalog = 123, IssueTracking = 1100, AdminTasks = 1200, TasksWithTimelineAndHierarchy = 171, LinksList = 103, Issues = 1100 }
}
