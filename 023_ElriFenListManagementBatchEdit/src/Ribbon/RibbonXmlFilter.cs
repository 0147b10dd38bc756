/*
 * Loads Ribbon.xml from the feature's layouts folder into a string at construction. RibbonRegister
 * later parses that string.
 */
using Microsoft.SharePoint;
using System.Web;


namespace ElriFen.ListManagement.BatchEdit.Ribbon
{
    public class RibbonXmlFilter
    {
        /// <summary>
        /// Maps the virtual folder to a disk path while the field is initialized, so an HttpContext
        /// must exist when the object is constructed.
        /// </summary>
        private string configPath = HttpContext.Current.Server.MapPath("~/_layouts/15/ElriFen.ListManagement.BatchEdit/");

        public string RibbonXml { get; set; }

        public RibbonXmlFilter()
        {
            InitLibModules();
        }

        private void InitLibModules()
        {
            // A missing or unreadable Ribbon.xml makes this FileStream constructor throw, which
            // aborts construction.
            System.IO.FileStream fs = new System.IO.FileStream(this.configPath + "Ribbon.xml", System.IO.FileMode.Open, System.IO.FileAccess.Read);
            System.IO.StreamReader reader = new System.IO.StreamReader(fs);
            RibbonXml = reader.ReadToEnd();
            reader.Close();
            reader.Dispose();
            fs.Close();
            fs.Dispose();
        }

    }
}
