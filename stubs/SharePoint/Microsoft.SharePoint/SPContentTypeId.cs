// Stand-in for Microsoft.SharePoint.SPContentTypeId, which no registry serves: a content type id ("0x0101...").
using System;

namespace Microsoft.SharePoint
{
    [Serializable]
    public partial struct SPContentTypeId : IComparable
    {
        private readonly string id;

        /// <summary>
        /// Any text is accepted here, and null or empty gives Empty, unlike SharePoint, which
        /// throws an ArgumentException for a string that is not a valid content type id.
        /// </summary>
        public SPContentTypeId(string id)
        {
            this.id = string.IsNullOrEmpty(id) ? null : id.ToUpperInvariant().Replace("0X", "0x");
        }

        public static readonly SPContentTypeId Empty = new SPContentTypeId(null);

        /// <summary>The parent id: the last byte removed, or the last "00"+GUID part.</summary>
        public SPContentTypeId Parent
        {
            get
            {
                if (id == null || id.Length <= 4)
                    return Empty;
                if (id.Length >= 36 && id.Substring(id.Length - 34, 2) == "00")
                    return new SPContentTypeId(id.Substring(0, id.Length - 34));
                return new SPContentTypeId(id.Substring(0, id.Length - 2));
            }
        }

        public bool IsChildOf(SPContentTypeId parent)
        {
            return id != null && parent.id != null && id.StartsWith(parent.id, StringComparison.OrdinalIgnoreCase);
        }

        public int CompareTo(object obj)
        {
            return string.Compare(id, obj is SPContentTypeId ? ((SPContentTypeId)obj).id : null, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return obj is SPContentTypeId && string.Equals(id, ((SPContentTypeId)obj).id, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return id == null ? 0 : id.ToUpperInvariant().GetHashCode();
        }

        public static bool operator ==(SPContentTypeId left, SPContentTypeId right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(SPContentTypeId left, SPContentTypeId right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            return id ?? string.Empty;
        }
    }
}
