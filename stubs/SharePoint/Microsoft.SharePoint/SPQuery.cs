// Stand-in for Microsoft.SharePoint.SPQuery, which no registry serves: a CAML query on a list, evaluated on the
// in-memory items (see SPCaml for the elements understood).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPQuery
    {
        public SPQuery()
        {
            Query = string.Empty;
            ViewFields = string.Empty;
            ViewAttributes = string.Empty;
        }

        /// <summary>A query with a view's Query, ViewFields and RowLimit.</summary>
        public SPQuery(SPView view) : this()
        {
            Query = view.Query;
            ViewFields = string.Concat(view.ViewFields.Cast<string>().Select(f => "<FieldRef Name=\"" + f + "\"/>"));
            RowLimit = view.RowLimit;
        }

        /// <summary>The inner CAML of the query: Where, OrderBy (GroupBy is taken as an order).</summary>
        public string Query { get; set; }

        public string ViewFields { get; set; }

        /// <summary>Attributes of the View element, such as Scope="Recursive" | "RecursiveAll" | "FilesOnly".</summary>
        public string ViewAttributes { get; set; }

        public uint RowLimit { get; set; }

        /// <summary>The folder whose content is queried (the root folder when null).</summary>
        public SPFolder Folder { get; set; }

        public SPListItemCollectionPosition ListItemCollectionPosition { get; set; }

        public bool IncludeMandatoryColumns { get; set; }

        /// <summary>How list view thresholds apply; the stand-in has no threshold.</summary>
        public SPQueryThrottleOption QueryThrottleMode { get; set; }

        /// <summary>Whether dates in the query's values are UTC (else they are the web's local time).</summary>
        public bool DatesInUtc { get; set; }

        /// <summary>Whether recurring events are returned as their occurrences (see SPCaml).</summary>
        public bool ExpandRecurrence { get; set; }

        /// <summary>The date that DateRangesOverlap's Today, Week, Month and Year are taken around.</summary>
        public DateTime CalendarDate { get; set; }

        public int MeetingInstanceId { get; set; }

        /// <summary>The whole query as a View element: setting it sets Query, ViewFields, RowLimit and the attributes.</summary>
        public string ViewXml
        {
            get
            {
                return "<View " + ViewAttributes + "><Query>" + Query + "</Query><ViewFields>" + ViewFields + "</ViewFields>"
                    + (RowLimit > 0 ? "<RowLimit>" + RowLimit + "</RowLimit>" : string.Empty) + "</View>";
            }
            set
            {
                XElement view = XElement.Parse(value);
                XElement query = view.Element("Query");
                Query = query == null ? string.Empty : string.Concat(query.Nodes().Select(n => n.ToString(SaveOptions.DisableFormatting)));
                XElement fields = view.Element("ViewFields");
                ViewFields = fields == null ? string.Empty : string.Concat(fields.Nodes().Select(n => n.ToString(SaveOptions.DisableFormatting)));
                XElement rowLimit = view.Element("RowLimit");
                uint limit;
                RowLimit = rowLimit != null && uint.TryParse(rowLimit.Value, out limit) ? limit : 0;
                ViewAttributes = string.Join(" ", view.Attributes().Select(a => a.ToString()));
            }
        }

        internal string Scope
        {
            get
            {
                Match match = Regex.Match(ViewAttributes ?? string.Empty, "Scope\\s*=\\s*[\"']([^\"']*)[\"']", RegexOptions.IgnoreCase);
                return match.Success ? match.Groups[1].Value : string.Empty;
            }
        }

        internal List<string> ViewFieldNames()
        {
            if (string.IsNullOrEmpty(ViewFields))
                return new List<string>();
            return XElement.Parse("<ViewFields>" + ViewFields + "</ViewFields>").Elements("FieldRef")
                .Select(f => SPXml.Get(f, "Name")).Where(n => n != null).ToList();
        }

        /// <summary>Runs the query on the list: scope and folder, Where, ExpandRecurrence, OrderBy, paging and RowLimit.</summary>
        internal SPListItemCollection Run(SPList list)
        {
            XElement caml = XElement.Parse("<Query>" + (Query ?? string.Empty) + "</Query>");
            string folder = Folder == null ? string.Empty : list.ListRelativeFolder(Folder.ServerRelativeUrl);
            string scope = Scope;
            var web = list.ParentWeb;
            var context = new SPCaml(web, this);

            var candidates = list.ItemElements().Where(i =>
            {
                string itemFolder = SPXml.Get(i, "Folder", string.Empty);
                bool isFolder = SPXml.GetInt(i, "FSObjType") == 1;
                bool below = folder.Length == 0 || itemFolder == folder || itemFolder.StartsWith(folder + "/");
                switch (scope.ToLowerInvariant())
                {
                    case "recursive": return below && !isFolder;
                    case "recursiveall": return below;
                    case "filesonly": return itemFolder == folder && !isFolder;
                    default: return itemFolder == folder;
                }
            }).Select(i => new SPListItem(list, i)).ToList();

            XElement where = caml.Element("Where");
            List<SPListItem> expanded = ExpandRecurrence ? context.Expand(candidates) : candidates;
            List<SPListItem> matched = where == null ? expanded : expanded.Where(i => context.Matches(where.Elements().FirstOrDefault(), i)).ToList();
            List<XElement> ordered = context.Order(matched, caml.Element("OrderBy") ?? caml.Element("GroupBy")).Select(i => i.Element).ToList();

            if (ListItemCollectionPosition != null && ListItemCollectionPosition.LastId > 0)
            {
                int index = ordered.FindIndex(e => SPXml.GetInt(e, "ID") == ListItemCollectionPosition.LastId);
                ordered = ordered.Skip(index + 1).ToList();
            }
            SPListItemCollectionPosition next = null;
            if (RowLimit > 0 && ordered.Count > RowLimit)
            {
                ordered = ordered.Take((int)RowLimit).ToList();
                next = new SPListItemCollectionPosition("Paged=TRUE&p_ID=" + SPXml.GetInt(ordered[ordered.Count - 1], "ID"));
            }
            return new SPListItemCollection(list, ordered, ViewFieldNames(), next);
        }
    }
}
