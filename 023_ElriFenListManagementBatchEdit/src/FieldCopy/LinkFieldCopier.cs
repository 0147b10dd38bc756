/*
 * Copies a hyperlink or picture column into another URL column, a rich-text Note column, or the
 * discussion column. Copy reads the source column's DisplayFormat and routes hyperlinks through
 * SyncHyperlinkField, which parses the stored value and passes it on to SyncFieldHyperlink.
 * Pictures go through SyncPictureField. Both paths turn the value into HTML markup for text
 * targets and copy it as a URL value for URL targets. The static CanCopy states which target kinds
 * each display format may go to.
 */
using System;
using System.Linq;
using Microsoft.SharePoint;
using ElriFen.ListManagement.BatchEdit.Model;

namespace ElriFen.ListManagement.BatchEdit.FieldCopy
{
    /// <summary>
    /// This class is to copy Url type of value 
    /// </summary>
    public class LinkFieldCopier : FieldCopier
    {
        #region Constructor

        /// <summary>
        ///  Constructor
        /// </summary>
        public LinkFieldCopier()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="listItem">copy value form and paste value to item</param>
        /// <param name="sourceField">copy value</param>
        /// <param name="targetField">paste value</param>
        public LinkFieldCopier(SPListItem listItem, SPField sourceField, SPField targetField)
            : base(listItem, sourceField, targetField)
        {
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sourceListItem">copy value form this item</param>
        /// <param name="targetListItem">paste value to item</param>
        /// <param name="sourceField">copy value</param>
        /// <param name="targetField">paste value</param>
        public LinkFieldCopier(SPListItem sourceListItem, SPListItem targetListItem, SPField sourceField, SPField targetField)
            : base(sourceListItem, targetListItem, sourceField, targetField)
        {
        }

        #endregion

        #region override method

        /// <summary>
        /// paste value from this source to this target
        /// </summary>
        public override void Copy()
        {
            // The cast assumes a URL source column. A display format other than Hyperlink or Image
            // writes nothing.
            SPFieldUrl sourceField = this.SourceField as SPFieldUrl;
            switch (sourceField.DisplayFormat)
            {
                case SPUrlFieldFormatType.Hyperlink:
                    this.SyncHyperlinkField(this.SourceListItem, sourceField, this.TargetListItem, this.TargetField);
                    break;
                case SPUrlFieldFormatType.Image:
                    this.SyncPictureField(this.SourceListItem, sourceField, this.TargetListItem, this.TargetField);
                    break;
            }
        }


        /// <summary>
        /// 同步超链接字段信息
        /// </summary>
        /// <param name="sourceUrlValue">
        /// 源字段值
        /// </param>
        /// <param name="targetItem">
        /// 目标列表项
        /// </param>
        /// <param name="targetField">
        /// 目标字段
        /// </param>
        /// <returns>
        /// 无返回值
        /// </returns>
        protected void SyncFieldHyperlink(SPFieldUrlValue sourceUrlValue, SPListItem targetItem, SPField targetField)
        {
            // Any target type other than Note, URL or the discussion column is left unchanged.
            switch (targetField.Type)
            {
                case SPFieldType.Note:
                    SPFieldMultiLineText multiField = targetField as SPFieldMultiLineText;
                    var multiType = GetMultipleLineTextFieldType(multiField);
                    // A plain-text Note target is skipped, since markup is written only into
                    // RichText or EnhancedRichText columns. The description serves as both the
                    // title and the link text, and both values are HTML-encoded; for example, a
                    // description of "A & B" appears as "A &amp; B".
                    if (multiType == MultipleLineTextType.RichText || multiType == MultipleLineTextType.EnhancedRichText)
                    {
                        //<a href="路径" title="描述"></a>
                        var value = string.Format("<a href=\"{0}\" title=\"{1}\">{1}</a>",
                            System.Web.HttpUtility.HtmlEncode(sourceUrlValue.Url), System.Web.HttpUtility.HtmlEncode(sourceUrlValue.Description));
                        targetItem[multiField.Id] = value;
                    }
                    break;
                case SPFieldType.URL:
                    // A URL target receives the parsed value object, so both its URL and
                    // description are kept.
                    targetItem[targetField.Id] = sourceUrlValue;
                    break;
                case SPFieldType.Invalid:
                    // The discussion column is handled the same way as a Note target. Note that
                    // the type check reads the TargetField property, not the targetField
                    // parameter.
                    if (TargetField.TypeAsString == DiscussionColumnFullName)
                    {
                        //announcment column
                        SPFieldMultiLineText discussionField = targetField as SPFieldMultiLineText;
                        MultipleLineTextType discussionType = GetMultipleLineTextFieldType(discussionField);
                        if (discussionType == MultipleLineTextType.RichText || discussionType == MultipleLineTextType.EnhancedRichText)
                        {
                            //<a href="路径" title="描述"></a>
                            var value = string.Format("<a href=\"{0}\" title=\"{1}\">{1}</a>",
                                System.Web.HttpUtility.HtmlEncode(sourceUrlValue.Url), System.Web.HttpUtility.HtmlEncode(sourceUrlValue.Description));
                            targetItem[discussionField.Id] = value;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 同步超链接字段信息
        /// </summary>
        /// <param name="sourceItem">
        /// 源列表项
        /// </param>
        /// <param name="sourceFieldUrl">
        /// 源字段
        /// </param>
        /// <param name="targetItem">
        /// 目标列表项
        /// </param>
        /// <param name="targetField">
        /// 目标字段
        /// </param>
        /// <returns>
        /// 无返回值
        /// </returns>
        private void SyncHyperlinkField(SPListItem sourceItem, SPFieldUrl sourceFieldUrl, SPListItem targetItem, SPField targetField)
        {
            // The stored field string holds the URL followed by a comma and the description, and
            // SPFieldUrlValue splits it into those two parts.
            SPFieldUrlValue sourceUrlValue = new SPFieldUrlValue(Convert.ToString(sourceItem[sourceFieldUrl.Id]));
            this.SyncFieldHyperlink(sourceUrlValue, targetItem, targetField);
        }

        /// <summary>
        /// 同步图片字段信息
        /// </summary>
        /// <param name="sourceItem">
        /// 源列表项
        /// </param>
        /// <param name="sourceFieldUrl">
        /// 源字段
        /// </param>
        /// <param name="targetItem">
        /// 目标列表项
        /// </param>
        /// <param name="targetField">
        /// 目标字段
        /// </param>
        /// <remarks>
        /// 应对源字段可能的不同格式
        /// 对目标字段可能的类型
        /// 多行文本字段
        ///</remarks>
        /// <returns>
        /// 无返回值
        /// </returns>
        private void SyncPictureField(SPListItem sourceItem, SPFieldUrl sourceFieldUrl, SPListItem targetItem, SPField targetField)
        {
            // A picture is written into Note or discussion targets only when they are in
            // EnhancedRichText mode; a RichText target receives nothing, which matches CanCopy.
            SPFieldType type = targetField.Type;
            switch (type)
            {
                case SPFieldType.Note:
                    SPFieldMultiLineText multiField = targetField as SPFieldMultiLineText;
                    SPFieldUrlValue sourceUrlValue = new SPFieldUrlValue(Convert.ToString(sourceItem[sourceFieldUrl.Id]));
                    MultipleLineTextType multiType = GetMultipleLineTextFieldType(multiField);
                    if (multiType == MultipleLineTextType.EnhancedRichText)
                    {
                        var value = string.Format("<img alt=\"{0}\" src=\"{1}\" />",
                            System.Web.HttpUtility.HtmlEncode(sourceUrlValue.Description), System.Web.HttpUtility.HtmlEncode(sourceUrlValue.Url));

                        // The write is skipped when the target already holds the same markup, so
                        // an unchanged value is not assigned again.
                        if (value != Convert.ToString(targetItem[multiField.Id]))
                        {
                            targetItem[multiField.Id] = value;
                        }
                    }
                    break;
                case SPFieldType.URL:
                    // A URL target receives the raw stored value as it is, without parsing it.
                    targetItem[targetField.Id] = sourceItem[sourceFieldUrl.Id];
                    break;
                case SPFieldType.Invalid:
                    if (TargetField.TypeAsString == DiscussionColumnFullName)
                    {
                        SPFieldMultiLineText discussionField = targetField as SPFieldMultiLineText;
                        SPFieldUrlValue discussionUrlValue = new SPFieldUrlValue(Convert.ToString(sourceItem[sourceFieldUrl.Id]));
                        MultipleLineTextType discussionType = GetMultipleLineTextFieldType(discussionField);
                        if (discussionType == MultipleLineTextType.EnhancedRichText)
                        {
                            var value = string.Format("<img alt=\"{0}\" src=\"{1}\" />",
                                System.Web.HttpUtility.HtmlEncode(discussionUrlValue.Description), System.Web.HttpUtility.HtmlEncode(discussionUrlValue.Url));

                            if (value != Convert.ToString(targetItem[discussionField.Id]))
                            {
                                targetItem[discussionField.Id] = value;
                            }
                        }
                    }
                    break;
            }
        }
        #endregion

        #region static method

        /// <summary>
        /// check current two fields can paste value 
        /// </summary>
        /// <param name="sourceField">the field which content will be copyed </param>
        /// <param name="targetField">the field which content will be paste</param>
        /// <returns>trur if value can be copy,false invalid</returns>
        public static bool CanCopy(SPField sourceField, SPField targetField)
        {
            // Only URL sources are considered. A URL target is always accepted, and an
            // EnhancedRichText Note target is accepted for both display formats. A RichText Note
            // target is accepted only for hyperlinks, and an Invalid target only for the
            // discussion column. For example, a picture into a RichText Note returns false.
            bool isCan = false;
            if (sourceField.Type == SPFieldType.URL)
            {
                SPFieldType targetType = targetField.Type;
                switch (targetType)
                {
                    case SPFieldType.Note:
                        SPFieldMultiLineText multiField = targetField as SPFieldMultiLineText;
                        var multiType = GetMultipleLineTextFieldType(multiField);
                        if ((multiType == MultipleLineTextType.RichText && ((sourceField as SPFieldUrl).DisplayFormat == SPUrlFieldFormatType.Hyperlink)) || multiType == MultipleLineTextType.EnhancedRichText)
                        {
                            isCan = true;
                        }
                        break;
                    case SPFieldType.URL:
                        isCan = true;
                        break;
                    case SPFieldType.Invalid:
                        isCan = (targetField.TypeAsString == DiscussionColumnFullName);
                        break;
                }

            }
            return isCan;
        }
        #endregion
    }
}
