using System;
using System.Collections.Generic;
using ElriFen.ListTransfer.Resource;

namespace ElriFen.ListTransfer.ItemCopy
{
    /// <summary>
    /// Mapping between a source column and a target column
    /// </summary>
    [Serializable]
    public class ColumnMap
    {
        /// <summary>
        /// Internal name of the predefined web link field
        /// </summary>
        public static readonly string WebLinkFieldInternalName = "F66F305F-1538-463d-ADB6-0625C347F207";

        /// <summary>
        /// Internal name of the predefined list link field
        /// </summary>
        public static readonly string ListLinkFieldInternalName = "D8A7E094-DB8F-4a08-8ABC-CED43C84B6F5";

        /// <summary>
        /// Internal name of the predefined item link field
        /// </summary>
        public static readonly string ItemLinkFieldInternalName = "C1589D68-EB30-4b1c-A3AF-B99ADF0311BF";

        /// <summary>
        /// Internal name used when no field is mapped
        /// </summary>
        public static readonly string EmptyFieldInternalName = Guid.Empty.ToString();

        /// <summary>
        /// With the parameterless constructor, ID stays Guid.Empty, both names stay null and
        /// Reversible stays false until they are assigned.
        /// </summary>
        Guid id;
        string sourceInternalName;
        string targetInternalName;
        bool reversible;
        /// <summary>
        /// Static, so one dictionary is shared by every ColumnMap in the AppDomain.
        /// </summary>
        static Dictionary<string, string> predefinedFields;

        /// <summary>
        /// Source column's internal name
        /// </summary>
        public string SourceInternalName
        {
            get { return sourceInternalName; }
            set { sourceInternalName = value; }
        }

        /// <summary>
        /// Column map's ID
        /// </summary>
        public Guid ID
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Target column's internal name
        /// </summary>
        public string TargetInternalName
        {
            get { return targetInternalName; }
            set { targetInternalName = value; }
        }

        /// <summary>
        /// Whether the mapping is reversible
        /// </summary>
        public bool Reversible
        {
            get { return reversible; }
            set { reversible = value; }
        }

        /// <summary>
        /// Predefined fields, keyed by internal name
        /// </summary>
        public static Dictionary<string, string> PredefinedFields
        {
            // Callers get the live dictionary, so adding to it changes the entries seen by every
            // caller.
            get { return predefinedFields; }
            private set { predefinedFields = value; }
        }

        /// <summary>
        /// Runs once, before ColumnMap is first used. The caption is read from the resource class
        /// only at that moment and kept for the life of the AppDomain.
        /// </summary>
        static ColumnMap()
        {
            PredefinedFields = new Dictionary<string, string>();
            // Only the empty-field entry is registered here, and the link field constants are not
            // added. Dictionary.Add throws on a duplicate key.
            PredefinedFields.Add(EmptyFieldInternalName, ElriFenListTransferCopyItemPageRes.TargetFieldOptionCaption);
        }

        /// <summary>
        /// Initializes a ColumnMap instance
        /// </summary>
        public ColumnMap()
        {
        }

        /// <summary>
        /// Initializes a ColumnMap instance with a new ID
        /// </summary>
        /// <param name="sourceInternalName">Source column's internal name</param>
        /// <param name="targetInternalName">Target column's internal name</param>
        public ColumnMap(string sourceInternalName, string targetInternalName)
            : this(Guid.NewGuid(), sourceInternalName, targetInternalName)
        {
        }

        /// <summary>
        /// Initializes a ColumnMap instance with a new ID
        /// </summary>
        /// <param name="sourceInternalName">Source column's internal name</param>
        /// <param name="targetInternalName">Target column's internal name</param>
        /// <param name="reversible">Whether the mapping is reversible</param>
        public ColumnMap(string sourceInternalName, string targetInternalName, bool reversible)
            : this(Guid.NewGuid(), sourceInternalName, targetInternalName, reversible)
        {
        }

        /// <summary>
        /// Initializes a ColumnMap instance
        /// </summary>
        /// <param name="Id">Column map's ID</param>
        /// <param name="sourceInternalName">Source column's internal name</param>
        /// <param name="targetInternalName">Target column's internal name</param>
        public ColumnMap(Guid Id, string sourceInternalName, string targetInternalName)
            : this(Id, sourceInternalName, targetInternalName, false)
        {
        }

        /// <summary>
        /// Initializes a ColumnMap instance
        /// </summary>
        /// <param name="Id">Column map's ID</param>
        /// <param name="sourceInternalName">Source column's internal name</param>
        /// <param name="targetInternalName">Target column's internal name</param>
        /// <param name="reversible">Whether the mapping is reversible</param>
        public ColumnMap(Guid Id, string sourceInternalName, string targetInternalName, bool reversible)
        {
            // Every constructor that takes arguments ends here. The overloads without an Id pass
            // Guid.NewGuid(), so two maps for the same pair of columns still get distinct IDs.
            // Overloads without a reversible argument set it to false.
            ID = Id;
            SourceInternalName = sourceInternalName;
            TargetInternalName = targetInternalName;
            Reversible = reversible;
        }
    }
}
