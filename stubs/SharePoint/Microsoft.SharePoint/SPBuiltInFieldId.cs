// Stand-in for Microsoft.SharePoint.SPBuiltInFieldId, which no registry serves: the ids of SharePoint's own columns,
// and the columns a new list of a template starts with.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public static partial class SPBuiltInFieldId
    {
        public static readonly Guid ID = new Guid("1d22ea11-1e32-424e-89ab-9fedbadb6ce1");
        public static readonly Guid Title = new Guid("fa564e0f-0c70-4ab9-b863-0177e6ddd247");
        public static readonly Guid Created = new Guid("8c06beca-0777-48f7-91c7-6da68bc07b69");
        public static readonly Guid Modified = new Guid("28cf69c5-fa48-462a-b5cd-27b6f9d2bd5f");
        public static readonly Guid Author = new Guid("1df5e554-ec7e-46a6-901d-d85a3881cb18");
        public static readonly Guid Editor = new Guid("d31655d1-1d5b-4511-95a1-7a09e9b75bf2");
        /// <summary>
        /// Ids made by Named are an MD5 hash of "SPBuiltInFieldId." plus the column name. They stay
        /// the same between runs but are not the fixed ids SharePoint gives these columns, so they
        /// match only ids that this stub produces.
        /// </summary>
        public static readonly Guid FileLeafRef = Named("FileLeafRef");
        public static readonly Guid FileRef = Named("FileRef");
        public static readonly Guid FSObjType = Named("FSObjType");
        public static readonly Guid UniqueId = Named("UniqueId");
        public static readonly Guid GUID = Named("GUID");
        public static readonly Guid ContentType = Named("ContentType");
        public static readonly Guid ContentTypeId = Named("ContentTypeId");
        public static readonly Guid Attachments = Named("Attachments");
        public static readonly Guid LinkTitle = Named("LinkTitle");
        public static readonly Guid LinkFilename = Named("LinkFilename");
        public static readonly Guid DocIcon = Named("DocIcon");
        public static readonly Guid ServerUrl = Named("ServerUrl");
        public static readonly Guid _ModerationStatus = Named("_ModerationStatus");
        public static readonly Guid _ModerationComments = Named("_ModerationComments");
        public static readonly Guid _UIVersionString = Named("_UIVersionString");
        public static readonly Guid _CheckinComment = Named("_CheckinComment");
        public static readonly Guid _CopySource = Named("_CopySource");
        public static readonly Guid CheckoutUser = Named("CheckoutUser");
        public static readonly Guid ItemChildCount = Named("ItemChildCount");
        public static readonly Guid FolderChildCount = Named("FolderChildCount");
        public static readonly Guid ParentVersionString = Named("ParentVersionString");
        public static readonly Guid ParentLeafName = Named("ParentLeafName");
        public static readonly Guid File_x0020_Size = Named("File_x0020_Size");
        public static readonly Guid Created_x0020_By = Named("Created_x0020_By");
        public static readonly Guid Modified_x0020_By = Named("Modified_x0020_By");
        public static readonly Guid Last_x0020_Modified = Named("Last_x0020_Modified");
        public static readonly Guid PreviewOnForm = Named("PreviewOnForm");
        public static readonly Guid ImageWidth = Named("ImageWidth");
        public static readonly Guid ImageHeight = Named("ImageHeight");
        public static readonly Guid ImageSize = Named("ImageSize");
        public static readonly Guid URL = Named("URL");
        public static readonly Guid Comments = Named("Comments");
        public static readonly Guid Notes = Named("Notes");
        public static readonly Guid StartDate = Named("StartDate");
        public static readonly Guid EndDate = Named("EndDate");
        public static readonly Guid fAllDayEvent = Named("fAllDayEvent");
        public static readonly Guid fRecurrence = Named("fRecurrence");
        public static readonly Guid RecurrenceID = Named("RecurrenceID");
        public static readonly Guid AssignedTo = Named("AssignedTo");
        public static readonly Guid TaskStatus = Named("Status");
        public static readonly Guid PercentComplete = Named("PercentComplete");
        public static readonly Guid Completed = Named("Completed");
        public static readonly Guid JobTitle = Named("JobTitle");
        public static readonly Guid Department = Named("Department");
        public static readonly Guid DiscussionTitle = Named("DiscussionTitle");
        public static readonly Guid Purpose = Named("Purpose");
        public static readonly Guid ConnectionType = Named("ConnectionType");
        public static readonly Guid OffsiteParticipant = Named("OffsiteParticipant");
        public static readonly Guid OffsiteParticipantReason = Named("OffsiteParticipantReason");
        public static readonly Guid WorkflowName = Named("WorkflowName");
        public static readonly Guid WorkflowOutcome = Named("WorkflowOutcome");
        public static readonly Guid WorkflowLink = Named("WorkflowLink");
        public static readonly Guid WorkflowListId = Named("WorkflowListId");
        public static readonly Guid WorkflowItemId = Named("WorkflowItemId");

        /// <summary>Whether the id is one of SharePoint's own columns.</summary>
        public static bool Contains(Guid fid)
        {
            // Only the Guid fields declared in this class count. A built-in column that SharePoint
            // knows but this stub does not declare gives false, and so does any id that Named
            // makes outside these fields.
            return typeof(SPBuiltInFieldId).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
                .Any(f => f.FieldType == typeof(Guid) && (Guid)f.GetValue(null) == fid);
        }

        /// <summary>A stable id for a built-in column made from its internal name.</summary>
        private static Guid Named(string name)
        {
            using (MD5 md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes("SPBuiltInFieldId." + name)));
        }

        private static XElement Field(Guid id, string name, string type, string displayName, params object[] more)
        {
            return new XElement("Field", new XAttribute("ID", id.ToString("B")), new XAttribute("Name", name),
                new XAttribute("StaticName", name), new XAttribute("DisplayName", displayName), new XAttribute("Type", type),
                new XAttribute("SourceID", "http://schemas.microsoft.com/sharepoint/v3"), more);
        }

        private static XAttribute Hidden() { return new XAttribute("Hidden", "TRUE"); }

        private static XAttribute ReadOnly() { return new XAttribute("ReadOnly", "TRUE"); }

        /// <summary>Adds the columns every list has (DocIcon, ServerUrl) to a list's columns that lack them.</summary>
        internal static XElement EveryListFields(XElement fields)
        {
            if (!fields.Elements("Field").Any(f => SPXml.Get(f, "Name") == "DocIcon"))
                fields.Add(Field(DocIcon, "DocIcon", "Computed", "Type", ReadOnly()));
            if (!fields.Elements("Field").Any(f => SPXml.Get(f, "Name") == "ServerUrl"))
                fields.Add(Field(ServerUrl, "ServerUrl", "Computed", "Server Relative URL", Hidden(), ReadOnly()));
            return fields;
        }

        /// <summary>The columns a new list of the template starts with.</summary>
        internal static List<XElement> TemplateFields(SPListTemplateType template)
        {
            bool library = template == SPListTemplateType.DocumentLibrary || template == SPListTemplateType.PictureLibrary
                || template == SPListTemplateType.WebPageLibrary || template == SPListTemplateType.XMLForm;
            var fields = new List<XElement>
            {
                Field(ID, "ID", "Counter", "ID", ReadOnly()),
                Field(Title, "Title", "Text", "Title", new XAttribute("Required", library ? "FALSE" : "TRUE")),
                Field(ContentTypeId, "ContentTypeId", "ContentTypeId", "Content Type ID", Hidden(), ReadOnly()),
                Field(ContentType, "ContentType", "Computed", "Content Type", Hidden()),
                Field(Created, "Created", "DateTime", "Created", ReadOnly()),
                Field(Modified, "Modified", "DateTime", "Modified", ReadOnly()),
                Field(Author, "Author", "User", "Created By", ReadOnly(), new XAttribute("List", "UserInfo")),
                Field(Editor, "Editor", "User", "Modified By", ReadOnly(), new XAttribute("List", "UserInfo")),
                Field(_ModerationStatus, "_ModerationStatus", "ModStat", "Approval Status", Hidden(), ReadOnly()),
                Field(_ModerationComments, "_ModerationComments", "Note", "Approver Comments", Hidden(), ReadOnly()),
                Field(_UIVersionString, "_UIVersionString", "Text", "Version", ReadOnly()),
                Field(FileLeafRef, "FileLeafRef", "File", "Name", Hidden(), new XAttribute("Required", library ? "TRUE" : "FALSE")),
                Field(FileRef, "FileRef", "Lookup", "URL Path", Hidden(), ReadOnly()),
                Field(FSObjType, "FSObjType", "Lookup", "Item Type", Hidden(), ReadOnly()),
                Field(UniqueId, "UniqueId", "Lookup", "Unique Id", Hidden(), ReadOnly()),
                Field(GUID, "GUID", "Guid", "GUID", Hidden(), ReadOnly()),
                Field(ItemChildCount, "ItemChildCount", "Lookup", "Item Child Count", Hidden(), ReadOnly()),
                Field(FolderChildCount, "FolderChildCount", "Lookup", "Folder Child Count", Hidden(), ReadOnly()),
                Field(library ? LinkFilename : LinkTitle, library ? "LinkFilename" : "LinkTitle", "Computed", library ? "Name" : "Title", ReadOnly()),
            };
            if (library)
            {
                fields.Add(Field(CheckoutUser, "CheckoutUser", "User", "Checked Out To", ReadOnly(), new XAttribute("List", "UserInfo")));
                fields.Add(Field(_CheckinComment, "_CheckinComment", "Lookup", "Check In Comment", ReadOnly()));
                fields.Add(Field(File_x0020_Size, "File_x0020_Size", "Lookup", "File Size", ReadOnly()));
                fields.Add(Field(DocIcon, "DocIcon", "Computed", "Type", ReadOnly()));
            }
            else
            {
                fields.Add(Field(Attachments, "Attachments", "Attachments", "Attachments"));
            }
            switch (template)
            {
                case SPListTemplateType.Events:
                    fields.Add(Field(Named("EventDate"), "EventDate", "DateTime", "Start Time", new XAttribute("Required", "TRUE")));
                    fields.Add(Field(EndDate, "EndDate", "DateTime", "End Time", new XAttribute("Required", "TRUE")));
                    fields.Add(Field(Named("Location"), "Location", "Text", "Location"));
                    fields.Add(Field(Named("Description"), "Description", "Note", "Description", new XAttribute("RichText", "TRUE")));
                    fields.Add(Field(fAllDayEvent, "fAllDayEvent", "AllDayEvent", "All Day Event"));
                    fields.Add(Field(fRecurrence, "fRecurrence", "Recurrence", "Recurrence"));
                    fields.Add(Field(RecurrenceID, "RecurrenceID", "DateTime", "Recurrence ID", Hidden()));
                    break;
                case SPListTemplateType.Tasks:
                case SPListTemplateType.GanttTasks:
                    fields.Add(Field(AssignedTo, "AssignedTo", "User", "Assigned To", new XAttribute("List", "UserInfo"),
                        new XAttribute("UserSelectionMode", "PeopleAndGroups")));
                    fields.Add(Field(TaskStatus, "Status", "Choice", "Task Status",
                        new XElement("CHOICES", new XElement("CHOICE", "Not Started"), new XElement("CHOICE", "In Progress"),
                            new XElement("CHOICE", "Completed"), new XElement("CHOICE", "Deferred"), new XElement("CHOICE", "Waiting on someone else")),
                        new XElement("Default", "Not Started")));
                    fields.Add(Field(PercentComplete, "PercentComplete", "Number", "% Complete", new XAttribute("Percentage", "TRUE"),
                        new XAttribute("Min", "0"), new XAttribute("Max", "1")));
                    fields.Add(Field(StartDate, "StartDate", "DateTime", "Start Date", new XAttribute("Format", "DateOnly")));
                    fields.Add(Field(Named("DueDate"), "DueDate", "DateTime", "Due Date", new XAttribute("Format", "DateOnly")));
                    fields.Add(Field(Named("Body"), "Body", "Note", "Description", new XAttribute("RichText", "TRUE")));
                    fields.Add(Field(WorkflowListId, "WorkflowListId", "Text", "Workflow List ID", Hidden()));
                    fields.Add(Field(WorkflowItemId, "WorkflowItemId", "Integer", "Workflow Item ID", Hidden()));
                    fields.Add(Field(WorkflowOutcome, "WorkflowOutcome", "Text", "Outcome", Hidden()));
                    fields.Add(Field(Completed, "Completed", "Boolean", "Completed", Hidden()));
                    break;
                case SPListTemplateType.Links:
                    fields.Add(Field(URL, "URL", "URL", "URL", new XAttribute("Required", "TRUE")));
                    fields.Add(Field(Comments, "Comments", "Note", "Notes"));
                    break;
                case SPListTemplateType.WorkflowHistory:
                    fields.Add(Field(Named("WorkflowInstance"), "WorkflowInstance", "Text", "Workflow History Parent Instance"));
                    fields.Add(Field(Named("Event"), "Event", "Integer", "Event Type"));
                    fields.Add(Field(Named("Description"), "Description", "Text", "Description"));
                    fields.Add(Field(Named("Outcome"), "Outcome", "Text", "Outcome"));
                    break;
            }
            return fields;
        }
    }
}
