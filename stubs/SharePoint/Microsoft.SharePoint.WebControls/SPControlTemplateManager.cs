// Stand-in for Microsoft.SharePoint.WebControls.SPControlTemplateManager, which no registry serves:
// finds the rendering templates declared in the web root's _controltemplates folder by ID.
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public static partial class SPControlTemplateManager
    {
        private static readonly Dictionary<string, ITemplate> templates = new Dictionary<string, ITemplate>(StringComparer.OrdinalIgnoreCase);
        private static bool loaded;

        public static ITemplate GetTemplateByName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            lock (templates)
            {
                if (!loaded)
                    Load();
                ITemplate template;
                return templates.TryGetValue(name, out template) ? template : null;
            }
        }

        private static void Load()
        {
            if (HttpContext.Current == null || HttpRuntime.AppDomainAppPath == null)
                return;
            loaded = true;
            string folder = Path.Combine(HttpRuntime.AppDomainAppPath, "_controltemplates");
            if (!Directory.Exists(folder))
                return;
            Page loader = new Page();
            foreach (string file in Directory.GetFiles(folder, "*.ascx"))
            {
                Control control = loader.LoadControl("~/_controltemplates/" + Path.GetFileName(file));
                Collect(control);
            }
        }

        private static void Collect(Control control)
        {
            RenderingTemplate rendering = control as RenderingTemplate;
            if (rendering != null && !string.IsNullOrEmpty(rendering.ID) && rendering.Template != null)
                templates[rendering.ID] = rendering.Template;
            foreach (Control child in control.Controls)
                Collect(child);
        }
    }
}
