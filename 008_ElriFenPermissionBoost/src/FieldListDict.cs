/*
 * Records which list IDs are linked to each field name, so callers can later test whether a field
 * on a given list was seen.
 */
using System.Collections.Generic;
using System;

namespace ElriFen.PermissionBoost
{
    [Serializable]
    internal class FieldListDict
    {
        private Dictionary<string, List<Guid>> fieldListDict = new Dictionary<string, List<Guid>>();
        /// <summary>
        /// A duplicate ID for a known field is ignored, so each field's list holds distinct IDs; an
        /// unknown field gets a new one-element list.
        /// </summary>
        public void AddFieldList(string fieldName, Guid listID)
        {
            if (fieldListDict.ContainsKey(fieldName))
            {
                List<Guid> idList = fieldListDict[fieldName];
                if (!idList.Contains(listID))
                {
                    idList.Add(listID);
                }
            }
            else
            {
                List<Guid> newIdList = new List<Guid>();
                newIdList.Add(listID);
                fieldListDict.Add(fieldName, newIdList);
            }
        }

        /// <summary>
        /// Returns false for an unknown field name; keys use the default case-sensitive string
        /// comparison, so "Title" and "title" differ.
        /// </summary>
        public bool Contains(string fieldName, Guid listID)
        {
            bool isContain = false;
            if (fieldListDict.ContainsKey(fieldName))
            {
                List<Guid> idList = fieldListDict[fieldName];
                isContain = idList.Contains(listID);
            }

            return isContain;
        }

        public void Clear()
        {
            fieldListDict.Clear();
        }
    }
}
