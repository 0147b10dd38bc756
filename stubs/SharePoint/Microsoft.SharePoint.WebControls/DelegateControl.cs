// Stand-in for Microsoft.SharePoint.WebControls.DelegateControl, which no registry serves: holds the controls that
// active features register for its ControlId (<Control Id Sequence ControlAssembly ControlClass|ControlSrc> in their
// element manifests): the one of lowest Sequence, or all of them when AllowMultipleControls. A control that fails to
// load or start is left out and traced, so that the page still shows.
using System;
using System.Linq;
using System.Web.UI;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint.WebControls
{
    public partial class DelegateControl : Control
    {
        public string ControlId { get; set; }

        public bool AllowMultipleControls { get; set; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            SPWeb web = SPControl.GetContextWeb(Context);
            var elements = FeatureElements.Active(web, "Control")
                .Where(c => string.Equals((string)c.Attribute("Id"), ControlId, StringComparison.OrdinalIgnoreCase)).ToList();
            if (!AllowMultipleControls)
                elements = elements.Take(1).ToList();
            foreach (XElement element in elements)
            {
                try
                {
                    Controls.Add(FeatureElements.CreateControl(element, Page));
                }
                catch (Exception ex)
                {
                    SPDiagnosticsService.Local.WriteTrace(0, null, TraceSeverity.Unexpected, "Delegate control {0} ({1}) failed: {2}",
                        ControlId, (string)element.Attribute("ControlClass") ?? (string)element.Attribute("ControlSrc"), ex);
                }
            }
        }
    }
}
