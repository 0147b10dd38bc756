/*
 * Records which list column a reference points to, by site, web and list ids plus field title and
 * field type name, and checks that the column still exists with that type.
 */
using ElriFen.SharePoint.Security;
using System;
using ElriFen.SharePoint;

namespace ElriFen.SharePoint.WebControls
{
    [Serializable]
    public class ColumnReferenceTag : ReferenceTag
    {
        public ColumnReferenceTag() : base()
        {

        }

        public ColumnReferenceTag(string title, string tagName)
            :base(title,tagName)
        {

        }


        public string FieldTitle
        {
            get;
            set;
        }

        public string FieldType
        {
            get;
            set;
        }


        public string SiteId
        {
            get;
            set;
        }

        public string WebId
        {
            get;
            set;
        }

        public string ListId
        {
            get;
            set;
        }

        /// <summary>
        /// Copies every property: Title and TagName through the constructor and the rest by
        /// initializer. Any new property must be listed here too, or clones lose it.
        /// </summary>
        public override object Clone()
        {
            return new ColumnReferenceTag(this.Title, this.TagName)
            {
                FieldTitle = FieldTitle,
                SiteId = SiteId,
                WebId = WebId,
                ListId = ListId,
                FieldType = FieldType
            };
        }

        public override bool IsValid(ReferenceContext context)
        {
            // Missing ids fail fast with NullReferenceException instead of returning false. ListId
            // must also parse as a Guid, or the Guid constructor throws.
            if (string.IsNullOrEmpty(SiteId))
            {
                throw new NullReferenceException("SiteId is null.");
            }

            if (string.IsNullOrEmpty(WebId))
            {
                throw new NullReferenceException("WebId is null.");
            }

            if (string.IsNullOrEmpty(ListId))
            {
                throw new NullReferenceException("ListId is null.");
            }

            bool valid = false;
            // The delegate sets valid through the captured local, so the result read after
            // RunWithPrivileged relies on the delegate having run before that call returns. A tag
            // is valid only if the field found by its current-culture title has an SPFieldType
            // name, such as Text, equal to FieldType.
            var code = new SecurityUtility.CodeToRunElevatedWithWeb(privilegedWeb =>
            {
                var relationList = privilegedWeb.Lists[new Guid(ListId)];
                if(relationList != null)
                {
                    var field = FieldUtility.GetFieldByCurrentCultureTitle(relationList.Fields, FieldTitle);
                    if (field != null && field.Type.ToString() == FieldType)
                    {
                        valid = true;
                    }
                }
            }
            );

            context.RunWithPrivileged(SiteId, WebId, code);
            return valid;
        }
    }
}
