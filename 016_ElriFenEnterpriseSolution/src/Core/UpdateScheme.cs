/*
 * Defines internal redirect targets and the XmlSerializer shape of an update description. That
 * shape is an update root with a version attribute, a defaultuser element and a databaseschema
 * element whose flags and child texts tell whether tables need creating or updating.
 */
using System.Xml.Serialization;
namespace ElriFen.EnterpriseSolution.Core
{
    internal static class RedirectParms
    {
        /// <summary>
        /// Tilde paths are application-relative and are resolved by ASP.NET on redirect.
        /// </summary>
        public static readonly string DefaultUrl = "~/Default.aspx";

        public static readonly string ManageAdmin = "~/ManageAdminModule/ManageAdmin.aspx";
    }
    /// <summary>
    /// The empty namespace makes the root match a plain &lt;update&gt; element with no xmlns.
    /// </summary>
    [XmlRoot("update",Namespace="")]
    public class Update
    {
        [XmlAttribute("version")]
        public string Version { get; set; }

        [XmlElement("defaultuser")]
        public DefaultUser DefaultUser { get; set; }
        [XmlElement("databaseschema")]
        public DatabaseSchema DatabaseSchema { get; set; }
    }
    public class DefaultUser
    {
        [XmlAttribute("name")]
        public string Name { get; set; }
    }
    public class DatabaseSchema
    {
        /// <summary>
        /// XmlSerializer reads these as xsd booleans, so "true", "false", "1" and "0" are accepted.
        /// </summary>
        [XmlAttribute("isready")]
        public bool IsReady { get; set; }
        [XmlAttribute("needupdate")]
        public bool NeedUpdate { get; set; }
        [XmlElement("needcreatetables")]
        public NeedCreateTables NeedCreateTables { get; set; }
        [XmlElement("needupdatetables")]
        public NeedUpdateTables NeedUpdateTables { get; set; }
    }


    public class NeedCreateTables
    {
        /// <summary>
        /// The element's whole text becomes one string, such as "A,B" for
        /// &lt;needcreatetables&gt;A,B&lt;/needcreatetables&gt;; splitting is left to whoever reads
        /// it.
        /// </summary>
        [XmlText]
        public string TableNames { get; set; }
    }


    public class NeedUpdateTables
    {
        [XmlText]
        public string TableNames { get; set; }
    }
}
