/*
 * Finds which reference tags a piece of text uses. Picker items from SharePoint picker groups are
 * converted into reference tags. Each item becomes a column, special or variable tag, and items of
 * any other type are dropped. The resulting tags are then tested against the text by plain
 * substring search. An instance keeps a text and a tag collection, either given directly or built
 * from a group collection at construction. GetInUsedReferenceTags then returns copies of the tags
 * whose names occur in that text. The static methods can also be used without an instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElriFen.SharePoint.WebControls;
using System.Collections;

namespace ElriFen.Workflow.Controls.Data
{
    public class ConditionTagReferenceAnalyzer
    {
        public string TextContent
        {
            get;
            set;
        }

        public ReferenceTagCollection ReferencedTags
        {
            get;
            set;
        }

        public ConditionTagReferenceAnalyzer(string textContent, ReferenceTagCollection referencedTags)
        {
            TextContent = textContent;
            ReferencedTags = referencedTags;
        }

        /// <summary>
        /// Builds the candidate tags once, from every group, when the object is made. A null group
        /// collection leaves ReferencedTags null.
        /// </summary>
        public ConditionTagReferenceAnalyzer(string textContent, PickerItemGroupCollection itemGroupCollection)
        {
            TextContent = textContent;
            ReferencedTags = GetPickerItemGroupCollTags(itemGroupCollection);
        }

        /// <summary>
        /// The result holds clones, so changing them leaves ReferencedTags untouched.
        /// </summary>
        public ReferenceTagCollection GetInUsedReferenceTags()
        {
            return GetInReferencedTags(TextContent, ReferencedTags);
        }

        #region "Static Methods"
        public static ReferenceTag GetReferenceTag(PickerItem pickerItem)
        {
            // Items are tested in the order column, special, variable, and the first cast that
            // succeeds decides the tag kind. Any other PickerItem type, or a null item, gives
            // null.
            ReferenceTag tag = null;
            ColumnPickerItem colItem = pickerItem as ColumnPickerItem;
            SpecialPickerItem specialItem = pickerItem as SpecialPickerItem;
            VariablePickerItem varItem = pickerItem as VariablePickerItem;
            if (colItem != null)
            {
                tag = TagReferenceFactory.CreateColumnReferenceTag(colItem);
            }
            else if (specialItem != null)
            {
                tag = TagReferenceFactory.CreateSpecialReferenceTag(specialItem);
            }
            else if (varItem != null)
            {
                // A variable tag also carries the picker item's Variable object, so later checks
                // can reach the variable itself and not only its name.
                tag = TagReferenceFactory.CreateVariableReferenceTag(varItem);
                (tag as VariableReferenceTag).RelatedVariable = varItem.Variable;
            }
            return tag;
        }

        /// <summary>
        /// Create from pickerItem into ReferenceTag.
        /// </summary>
        /// <param name="pickerItems"></param>
        /// <returns></returns>
        public static ReferenceTagCollection GetReferenceTags(IEnumerable<PickerItem> pickerItems)
        {
            // Items that GetReferenceTag cannot convert are skipped, so the result can hold fewer
            // tags than there are items. Input order is kept.
            ReferenceTagCollection tagColl = new ReferenceTagCollection();
            ReferenceTag tag = null;
            //遍歷SharePoint中位於不同分類之中的選取項
            foreach (PickerItem item in pickerItems)
            {
                tag = GetReferenceTag(item);
                if (tag != null) { tagColl.Add(tag); }
            }
            return tagColl;
        }

        public static ReferenceTagCollection GetPickerItemGroupTags(PickerItemGroup group)
        {
            if (group == null)
            {
                return null;
            }

            // The group is enumerated directly as its picker items.
            return GetReferenceTags(group);
        }

        /// <summary>
        /// combine the tag into ReferenceTag collection.
        /// </summary>
        /// <param name="groupCollection">PickerItemGroup collection</param>
        /// <returns>value collection.</returns>
        public static ReferenceTagCollection GetPickerItemGroupCollTags(PickerItemGroupCollection groupCollection)
        {
            // A null collection yields null rather than an empty collection. A null group inside
            // the collection is skipped, because GetPickerItemGroupTags returns null for it.
            if (groupCollection == null)
            {
                return null;
            }

            ReferenceTagCollection tagColl = new ReferenceTagCollection();
            IEnumerable<ReferenceTag> groupTags;
            //遍歷SharePoint中位於不同分類之中的選取項
            foreach (PickerItemGroup group in groupCollection)
            {
                groupTags = GetPickerItemGroupTags(group);
                if (groupTags != null) { tagColl.AddRange(groupTags); }
            }
            return tagColl;
        }

        public static bool IsTagReferenced(string text, ReferenceTag tag)
        {
            // Plain substring test with no delimiter check. A tag named "Abc" counts as referenced
            // in "xAbcx", and so does any tag whose name is contained in a longer tag name that
            // appears in the text.
            return text.IndexOf(tag.TagName) > -1;
        }

        public static ReferenceTagCollection GetInReferencedTags
            (string text, IEnumerable<ReferenceTag> tags)
        {
            // Each matching tag is added as the object returned by its Clone, not as the source
            // tag. Order follows the input, and tags that do not occur are left out.
            ReferenceTagCollection tagColl = new ReferenceTagCollection();
            ReferenceTag newTag;
            foreach (var tag in tags)
            {
                if (IsTagReferenced(text, tag))
                {
                    newTag = (ReferenceTag)tag.Clone();
                    tagColl.Add(newTag);
                    continue;
                }
            }
            return tagColl;
        }

        public static ReferenceTagCollection GetInReferencedTagsBySourceData
            (string text, PickerItemGroupCollection groupCollection)
        {
            // Shortcut that builds the tags from the groups and filters them against the text in
            // one call.
            ReferenceTagCollection tags = GetPickerItemGroupCollTags(groupCollection);
            return GetInReferencedTags(text, tags);
        }
        #endregion
    }
}
