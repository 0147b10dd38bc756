/*
 * Maps SharePoint built-in fields, looked up by field Id, to an identity string that a field
 * yields when read as a copy source or written as a copy target. The static constructor fills a
 * table once. Each entry in it holds an identity string, a writable flag and an optional predicate
 * on the field's parent list. GetSourceIdentity returns the identity when the predicate passes or
 * is absent. GetTargetIdentity also requires the writable flag. Both return an empty string
 * otherwise. IsBuitInColumn reports whether a field has an entry, and both lookups need one
 * because they index the table directly.
 */
using Microsoft.SharePoint;
using System;
using System.Collections.Generic;
using Microsoft.SharePoint.Taxonomy;

namespace ElriFen.ListTransfer.ColumnMapping
{
    internal class BuiltInColumns
    {
        /// <summary>
        /// Identity handed back by the lookups: either a type name such as "SPFieldText" or a
        /// column's own name such as "Author".
        /// </summary>
        string identity;
        /// <summary>
        /// Column type
        /// </summary>
        public string Identity
        {
            get { return identity; }
            set { identity = value; }
        }
        /// <summary>
        /// Determine if the column can be changed, eg. CheckoutUser
        /// </summary>
        bool isWrittable;
        /// <summary>
        /// Determine if the column can be displayed
        /// </summary>
        Func<SPField, bool> canBeDisplayed;

        /// <summary>
        /// Keyed by SPBuiltInFieldId Guid, one entry per built-in field; only AddRules writes to
        /// it.
        /// </summary>
        static Dictionary<Guid, BuiltInColumns> builtInRules;
        /// <summary>
        /// Runs once before the type is first used. An exception thrown here, such as a duplicate
        /// key, surfaces as a TypeInitializationException on every later use of the class.
        /// </summary>
        static BuiltInColumns()
        {
            BuildRules();
        }
        /// <summary>
        /// A null canBeDisplayed means the field is usable in every list.
        /// </summary>
        public BuiltInColumns(string identity, bool writtable, Func<SPField, bool> canBeDisplayed)
        {
            this.identity = identity;
            isWrittable = writtable;
            this.canBeDisplayed = canBeDisplayed;
        }

        /// <summary>
        /// Get the source column identity
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static string GetSourceIdentity(SPField field)
        {
            // The field must have an entry (see IsBuitInColumn); otherwise the Dictionary indexer
            // throws KeyNotFoundException.
            BuiltInColumns builtInColumns = builtInRules[field.Id];
            if (builtInColumns.CanBeSource(field))
            {
                return builtInColumns.Identity;
            }
            else
            {
                // Empty means the field is built in but not usable in this list; for example,
                // CheckoutUser on a non-library list gives "".
                return string.Empty;
            }
        }
        /// <summary>
        /// Get the target column identity
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static string GetTargetIdentity(SPField field)
        {
            BuiltInColumns builtInColumns = builtInRules[field.Id];
            // For example, CheckoutUser in a document library: the predicate passes, but the field
            // is not writable, so this returns "" while GetSourceIdentity returns "SPFieldUser".
            if (builtInColumns.CanBeTarget(field))
            {
                return builtInColumns.Identity;
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Determine if the column is bulit in columns
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static bool IsBuitInColumn(SPField field)
        {
            return builtInRules.ContainsKey(field.Id);
        }

        private static void BuildRules()
        {
            // The null check keeps AddRules from rebuilding the table. Combined with the static
            // constructor, the table is built once.
            if (builtInRules == null)
            {
                AddRules();
            }
        }
        private static void AddRules()
        {
            // Dictionary.Add throws ArgumentException on a repeated Guid, so each field Id may
            // appear only once below.
            builtInRules = new Dictionary<Guid, BuiltInColumns>();
            //Icon
            builtInRules.Add(SPBuiltInFieldId.DocIcon, new BuiltInColumns("SPFieldUrl", false, null));
            //Title
            builtInRules.Add(SPBuiltInFieldId.Title, new BuiltInColumns("SPFieldText", true, null));
            //Attachments
            builtInRules.Add(SPBuiltInFieldId.Attachments, new BuiltInColumns("Attachments", true, null));
            //ID
            builtInRules.Add(SPBuiltInFieldId.ID, new BuiltInColumns("ID", false, (field) =>
            {
                // Predicates read the parent list of the field passed at lookup time, so one rule
                // can answer differently for different lists.
                return field.ParentList.EnableAttachments;
            }));

            //Version
            builtInRules.Add(SPBuiltInFieldId._UIVersionString, new BuiltInColumns("_UIVersionString", false, null));

            //Content Type
            builtInRules.Add(SPBuiltInFieldId.ContentType, new BuiltInColumns("ContentType", true, null));

            //Approval Status
            builtInRules.Add(SPBuiltInFieldId._ModerationStatus, new BuiltInColumns("SPFieldText", false, (field) =>
            {
                return field.ParentList.EnableModeration;
            }));

            //Folder Child Count
            builtInRules.Add(SPBuiltInFieldId.FolderChildCount, new BuiltInColumns("SPFieldNumber", false, null));
            //Item Child Count
            builtInRules.Add(SPBuiltInFieldId.ItemChildCount, new BuiltInColumns("SPFieldNumber", false, null));

            //Approval Comments
            builtInRules.Add(SPBuiltInFieldId._ModerationComments, new BuiltInColumns("_ModerationComments", true, (field) =>
            {
                return field.ParentList.EnableModeration;
            }));

            #region Only for Document Library
            // The `is` test also passes for lists whose object type derives from
            // SPDocumentLibrary, such as picture libraries.
            Func<SPField, bool> onlyForDocumentLibrary = (field) => { return field.ParentList is SPDocumentLibrary; };
            //Checked Out To
            builtInRules.Add(SPBuiltInFieldId.CheckoutUser, new BuiltInColumns("SPFieldUser", false, onlyForDocumentLibrary));
            //Check In Comments
            builtInRules.Add(SPBuiltInFieldId._CheckinComment, new BuiltInColumns("SPFieldMultiLineText", false, onlyForDocumentLibrary));
            //Document Copy Source
            builtInRules.Add(SPBuiltInFieldId._CopySource, new BuiltInColumns("SPFieldText", true, onlyForDocumentLibrary));
            //File Size
            builtInRules.Add(SPBuiltInFieldId.File_x0020_Size, new BuiltInColumns("SPFieldNumber", false, onlyForDocumentLibrary));
            //Name
            builtInRules.Add(SPBuiltInFieldId.FileLeafRef, new BuiltInColumns("SPFieldText", true, onlyForDocumentLibrary));
            #endregion

            #region Created By
            //Modified By
            builtInRules.Add(SPBuiltInFieldId.Editor, new BuiltInColumns("Editor", true, null));
            //Created By
            builtInRules.Add(SPBuiltInFieldId.Author, new BuiltInColumns("Author", true, null));
            #endregion

            #region Created and Modified Date

            //Modified Date
            builtInRules.Add(SPBuiltInFieldId.Modified, new BuiltInColumns("Modified", true, null));
            //Created Date
            builtInRules.Add(SPBuiltInFieldId.Created, new BuiltInColumns("Created", true, null));
            #endregion

            #region Only for Calendar list
            // Compares BaseTemplate, so only lists created from the Events template qualify.
            // Fields in other lists get empty identities.
            Func<SPField, bool> onlyForCalendarList = (field) => { return field.ParentList.BaseTemplate == SPListTemplateType.Events; };
            //Repeat
            builtInRules.Add(SPBuiltInFieldId.fRecurrence, new BuiltInColumns("SPFieldRecurrence", true, onlyForCalendarList));
            //All Day Event
            builtInRules.Add(SPBuiltInFieldId.fAllDayEvent, new BuiltInColumns("SPFieldAllDayEvent", true, onlyForCalendarList));
            #endregion

            #region Only for Picture Library
            Func<SPField, bool> onlyForPictureLibrary = (field) => { return field.ParentList.BaseTemplate == SPListTemplateType.PictureLibrary; };
            //Size
            builtInRules.Add(SPBuiltInFieldId.ImageSize, new BuiltInColumns("SPFieldText", false, onlyForPictureLibrary));
            //Height
            builtInRules.Add(SPBuiltInFieldId.ImageHeight, new BuiltInColumns("SPFieldText", false, onlyForPictureLibrary));
            //Width
            builtInRules.Add(SPBuiltInFieldId.ImageWidth, new BuiltInColumns("SPFieldText", false, onlyForPictureLibrary));
            #endregion

            #region Only for Data Connection Library
            Func<SPField, bool> onlyForDataConnectionLibrary = (field) => { return field.ParentList.BaseTemplate == SPListTemplateType.DataConnectionLibrary; };
            //Page Purpose
            builtInRules.Add(SPBuiltInFieldId.Purpose, new BuiltInColumns("SPFieldChoice", true, onlyForDataConnectionLibrary));
            //Publish Version
            builtInRules.Add(SPBuiltInFieldId.ConnectionType, new BuiltInColumns("SPFieldChoice", true, onlyForDataConnectionLibrary));
            #endregion

        }
        /// <summary>
        /// Returns the predicate's result, or true when no predicate was given.
        /// </summary>
        private bool CanBeSource(SPField field)
        {
            if (canBeDisplayed != null)
                return canBeDisplayed(field);
            else
                return true;
        }
        private bool CanBeTarget(SPField field)
        {
            // Title gives writable true and no predicate, so it yields "SPFieldText".
            // _UIVersionString is not writable, so it yields "" here.
            return this.isWrittable && CanBeSource(field);
        }
    }
}
