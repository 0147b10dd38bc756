using System;
using System.Collections.Generic;
using System.Text;
using System.Web.Script.Serialization;
using System.Web.UI;

namespace ElriFen.Web.UI.WebControls
{
    /// <summary>
    /// Hands server values to a page's scripts: one client object, named by NameSpace, that holds the
    /// added resource strings (NameSpace.Resources.key), context values (NameSpace.Context.key) and the
    /// client IDs of the added controls (NameSpace.Controls.ServerID).
    /// </summary>
    public class ClientObjectRegister : Control
    {
        private const string JQueryUrl = "/_layouts/15/ElriFen.Web/jquery.js";

        private readonly Dictionary<string, string> resources = new Dictionary<string, string>();
        private readonly Dictionary<string, string> contextValues = new Dictionary<string, string>();
        private readonly List<Control> controls = new List<Control>();
        private string nameSpace = "SPB";

        /// <summary>
        /// The client object's name; a dotted name makes the objects on the way ("A.B" makes A and A.B).
        /// </summary>
        public string NameSpace
        {
            get { return nameSpace; }
            set { nameSpace = value; }
        }

        /// <summary>
        /// Whether the page needs jQuery: its script is registered before the client object.
        /// </summary>
        public bool NeedJQuery { get; set; }

        public void AddResource(string key, string value)
        {
            resources[key] = value;
        }

        public void AddContext(string key, string value)
        {
            contextValues[key] = value;
        }

        public void AddControl(Control control)
        {
            if (control != null && !controls.Contains(control))
            {
                controls.Add(control);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (NeedJQuery)
            {
                Page.ClientScript.RegisterClientScriptInclude(typeof(ClientObjectRegister), "jQuery", JQueryUrl);
            }
            Page.ClientScript.RegisterStartupScript(typeof(ClientObjectRegister), UniqueID, MakeScript(), true);
        }

        /// <summary>
        /// The script that defines the client object.
        /// </summary>
        internal string MakeScript()
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            Dictionary<string, string> clientIds = new Dictionary<string, string>();
            foreach (Control control in controls)
            {
                clientIds[control.ID ?? control.ClientID] = control.ClientID;
            }

            StringBuilder script = new StringBuilder();
            string path = "window";
            foreach (string part in NameSpace.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                path = path + "[" + serializer.Serialize(part) + "]";
                script.AppendFormat("{0} = {0} || {{}};", path);
            }
            script.AppendFormat("{0}.Resources = {1};", path, serializer.Serialize(resources));
            script.AppendFormat("{0}.Context = {1};", path, serializer.Serialize(contextValues));
            script.AppendFormat("{0}.Controls = {1};", path, serializer.Serialize(clientIds));
            return script.ToString();
        }
    }
}
