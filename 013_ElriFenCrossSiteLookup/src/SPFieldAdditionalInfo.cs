using System.Collections.Generic;

namespace ElriFen.CrossSiteLookup
{
    /// <summary>A column of the source list chosen to be shown beside the lookup (a dependent lookup), in its chosen place.</summary>
    public class SPFieldAdditionalInfo
    {
        public SPFieldAdditionalInfo(string internalName, string title, int order)
        {
            InternalName = internalName;
            Title = title;
            Order = order;
        }

        public string InternalName { get; private set; }

        public string Title { get; private set; }

        public int Order { get; private set; }
    }

    /// <summary>Orders the additional columns by their chosen place.</summary>
    public class SPFieldAdditionalInfoComparer : IComparer<SPFieldAdditionalInfo>
    {
        public int Compare(SPFieldAdditionalInfo x, SPFieldAdditionalInfo y)
        {
            return x.Order.CompareTo(y.Order);
        }
    }
}
