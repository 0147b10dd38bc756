// Stand-in for Microsoft.SharePoint.Administration.SPFarm, which no registry serves: the in-memory farm and its file.
//
// The farm file (XML). Element and attribute names; every Id/ID is a GUID unless said otherwise.
// <Farm Id DefaultUser BuildVersion>                     DefaultUser: login name used when no request user is known
//   <Properties><Property Key Value/>...</Properties>     property bag (also on WebApplication, Web, Folder, Item
//                                                        and File: SPFarm.Properties, SPWeb.Properties/AllProperties,
//                                                        SPListItem.Properties, SPFolder/SPFile.Properties)
//   <WebApplication Id Name Url Administration RecycleBinEnabled>   Url: "http://host:port/"; Administration="TRUE"
//                                                        for the central administration web application
//     MaxItemsPerThrottledOperation="5000"               the list view threshold: a list with more items is
//                                                        throttled (SPList.IsThrottled) but for farm administrators
//     <AlternateUrl Url Zone/>...                        other URLs of the same web application (Zone: SPUrlZone name)
//     <Site Id Url PortalName>                           site collection; Url: server-relative ("/", "/sites/x")
//       <ListTemplate Name Type BaseType Hidden/>...     custom list templates (SPSite.GetCustomListTemplates)
//       <Web Id Url Title Description Language Locale CurrencyLocale UIVersion Created
//            TimeZone TimeZoneId CalendarType AlternateCalendarType Time24 FirstDayOfWeek FirstWeekOfYear ShowWeeks
//            WorkDays WorkDayStartHour WorkDayEndHour AdjustHijriDays>
//                                                        root web (Url: server-relative); sub webs nest as <Web>
//                                                        children; TimeZone: SharePoint's zone number, TimeZoneId:
//                                                        the .NET zone used for conversions; Language/Locale: LCIDs
//         <Properties>, <Fields>, <ContentTypes>         the web's property bag, site columns and content types
//         <Folder Name UniqueId> <Folder>... <File Name UniqueId><Content>base64</Content></File> </Folder>
//                                                        folders and files of the web that are not in lists
//         <List Id Title Url BaseTemplate BaseType Description Hidden EnableVersioning EnableMinorVersions
//               EnableModeration EnableAttachments ForceCheckout ContentTypesEnabled DefaultItemOpen NextId Created
//               LastItemDeletedDate RootFolderId>        Url: web-relative ("Lists/Tasks", "Shared Documents");
//                                                        BaseTemplate: SPListTemplateType number; BaseType: SPBaseType
//           <Fields><Field ID Name StaticName DisplayName Type Required Hidden ReadOnly Group Description
//                   EnforceUniqueValues List WebId ShowField Mult FieldRef Format UserSelectionMode ResultType
//                   RichText RichTextMode Percentage Decimals ...>  SharePoint's field schema (SPField.SchemaXml),
//                   children <CHOICES><CHOICE/></CHOICES>, <Default>, <Formula> (calculated columns are computed
//                   from the formula when read), <Customization> (custom properties); custom field types are
//                   classes named in the setup folder's TEMPLATE\XML\fldtypes*.xml, as in SharePoint
//           <ContentTypes><ContentType ID Name Group Description Hidden ReadOnly Sealed DisplayFormUrl>
//                            <FieldRefs><FieldRef ID Name/></FieldRefs></ContentType></ContentTypes>
//           <Views><View ID DisplayName Url DefaultView Hidden PersonalView Type InlineEdit ToolbarTemplate>
//                    <ViewFields><FieldRef Name/></ViewFields><Query>CAML</Query><RowLimit Paged>n</RowLimit></View>
//           <Items><Item ID UniqueId FSObjType Folder Name ProgId>  ID: integer; FSObjType 0 item/file, 1 folder;
//                                                        Folder: list-relative folder holding it ("" = root);
//                                                        Name: leaf name (files, folders); ProgId: a folder's kind
//               <Value Name>text</Value>...              field values by internal name, in SharePoint's string forms:
//                                                        lookups and users "1;#Title", multi ";#a;#b;#", dates ISO 8601
//                                                        UTC ("2020-01-31T08:00:00Z"), numbers invariant, booleans
//                                                        "1"/"0", URLs "url, text"; Created, Modified, Author, Editor,
//                                                        ContentTypeId, _UIVersionString, _ModerationStatus (0 approved,
//                                                        1 denied, 2 pending), _ModerationComments, _CheckinComment
//               <Version Label Created CreatedBy><Value Name/>...</Version>   earlier versions of the values
//               <Attachment Name>base64</Attachment>
//               <File CheckedOutBy CheckOutType ProgId>  a library item's file; CheckedOutBy: a user value "id;#name"
//                 <Content>base64</Content>
//                 <FileVersion Label Created CreatedBy CheckInComment><Content>base64</Content></FileVersion>
//               </File></Item></Items></List>
// Other areas add their own children and attributes to these elements (users, groups, role definitions and
// assignments, features, event receivers, timer jobs ...), through the internal Xml property of each object
// (SPListItem: the internal Element property, since its public Xml is SharePoint's rowset text).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPFarm
    {
        private static SPFarm local;
        private static readonly object sync = new object();

        internal XDocument Document { get; private set; }
        internal XElement Xml { get { return Document.Root; } }
        internal string FilePath { get; private set; }
        private XDocument saved;

        private SPFarm(XDocument document, string path)
        {
            Document = document;
            FilePath = path;
            saved = new XDocument(document);
        }

        /// <summary>Loads the farm file at path (an empty farm if it does not exist) and makes it the local farm.</summary>
        public static SPFarm Open(string path)
        {
            XDocument document;
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
                document = XDocument.Load(path);
            else
                document = new XDocument(new XElement("Farm", new XAttribute("Id", Guid.NewGuid())));
            if (document.Root.Attribute("Id") == null)
                document.Root.SetAttributeValue("Id", Guid.NewGuid());
            var farm = new SPFarm(document, path);
            lock (sync)
                local = farm;
            return farm;
        }

        public static SPFarm Local
        {
            get
            {
                lock (sync)
                {
                    if (local == null)
                    {
                        string path = Environment.GetEnvironmentVariable("SHAREPOINT_FARM");
                        XDocument document = !string.IsNullOrEmpty(path) && File.Exists(path)
                            ? XDocument.Load(path)
                            : new XDocument(new XElement("Farm", new XAttribute("Id", Guid.NewGuid())));
                        local = new SPFarm(document, path);
                    }
                    return local;
                }
            }
        }

        public Guid Id { get { return SPXml.GetGuid(Xml, "Id"); } }

        public string DefaultUser
        {
            get { return (string)Xml.Attribute("DefaultUser"); }
            set { Xml.SetAttributeValue("DefaultUser", value); }
        }

        public Version BuildVersion
        {
            get { return new Version((string)Xml.Attribute("BuildVersion") ?? "14.0.0.0"); }
        }

        public SPWebApplicationCollection WebApplications
        {
            get { return new SPWebApplicationCollection(this); }
        }

        public Hashtable Properties
        {
            get { return new SPXmlHashtable(Xml); }
        }

        public void Update()
        {
            Save();
        }

        /// <summary>Writes the farm back to its file (nothing to write for a farm without a file). One process writes
        /// at a time (the lock file beside it); what another process saved since this one last loaded or saved the
        /// file is first merged into this farm, so that neither drops the other's changes.</summary>
        public void Save()
        {
            if (string.IsNullOrEmpty(FilePath))
                return;
            lock (Document)
            {
                FileStream lockFile = null;
                for (int i = 0; lockFile == null; i++)
                {
                    try { lockFile = new FileStream(FilePath + ".lock", FileMode.CreateNew, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose); }
                    catch (IOException) when (i < 1000) { Thread.Sleep(10); }
                }
                using (lockFile)
                {
                    if (File.Exists(FilePath))
                        Merge(saved.Root, Xml, XDocument.Load(FilePath).Root);
                    string temp = FilePath + ".tmp";
                    Document.Save(temp);
                    if (File.Exists(FilePath))
                        File.Delete(FilePath);
                    File.Move(temp, FilePath);
                    saved = new XDocument(Document);
                }
            }
        }

        /// <summary>Applies to mine the changes from old to theirs (the file as another process saved it): attributes,
        /// text, and child elements added or removed; where both changed the same value, mine stays.</summary>
        private static void Merge(XElement old, XElement mine, XElement theirs)
        {
            if (XNode.DeepEquals(old, theirs))
                return;
            foreach (XName name in old.Attributes().Concat(theirs.Attributes()).Select(a => a.Name).Distinct())
            {
                if ((string)old.Attribute(name) != (string)theirs.Attribute(name) && (string)old.Attribute(name) == (string)mine.Attribute(name))
                    mine.SetAttributeValue(name, (string)theirs.Attribute(name));
            }
            if (!old.HasElements && !theirs.HasElements)
            {
                if (old.Value != theirs.Value && old.Value == mine.Value && !mine.HasElements)
                    mine.Value = theirs.Value;
                return;
            }
            var olds = Keyed(old);
            var mines = Keyed(mine);
            var theirKeys = Keyed(theirs);
            foreach (var child in theirKeys)
            {
                if (!olds.ContainsKey(child.Key) && !mines.ContainsKey(child.Key))
                    mine.Add(new XElement(child.Value));
                else if (olds.ContainsKey(child.Key) && mines.ContainsKey(child.Key))
                    Merge(olds[child.Key], mines[child.Key], child.Value);
            }
            foreach (var child in olds)
            {
                if (!theirKeys.ContainsKey(child.Key) && mines.ContainsKey(child.Key))
                    mines[child.Key].Remove();
            }
        }

        /// <summary>Child elements by name and identity (Id, ID, Key, Name, ... else their place among those of that name).</summary>
        private static Dictionary<string, XElement> Keyed(XElement parent)
        {
            var keyed = new Dictionary<string, XElement>();
            foreach (XElement child in parent.Elements())
            {
                XAttribute id = new[] { "Id", "ID", "Key", "Name", "Principal", "RoleDefinition", "Label", "Url" }
                    .Select(a => child.Attribute(a)).FirstOrDefault(a => a != null);
                string key = child.Name + "|" + (id == null ? "" : id.Name + "=" + id.Value);
                int n = 0;
                while (keyed.ContainsKey(key + "#" + n))
                    n++;
                keyed[key + "#" + n] = child;
            }
            return keyed;
        }

        internal SPWebApplication FindWebApplication(Uri uri)
        {
            foreach (XElement app in Xml.Elements("WebApplication"))
            {
                var urls = new[] { (string)app.Attribute("Url") }
                    .Concat(app.Elements("AlternateUrl").Select(a => (string)a.Attribute("Url")));
                foreach (string url in urls)
                {
                    Uri candidate;
                    if (Uri.TryCreate(url, UriKind.Absolute, out candidate)
                        && string.Equals(candidate.Scheme, uri.Scheme, StringComparison.OrdinalIgnoreCase)
                        && string.Equals(candidate.Host, uri.Host, StringComparison.OrdinalIgnoreCase)
                        && candidate.Port == uri.Port)
                        return new SPWebApplication(this, app, url);
                }
            }
            return null;
        }

        internal XElement FindSiteElement(Guid id)
        {
            return Xml.Elements("WebApplication").Elements("Site").FirstOrDefault(s => SPXml.GetGuid(s, "Id") == id);
        }
    }
}
