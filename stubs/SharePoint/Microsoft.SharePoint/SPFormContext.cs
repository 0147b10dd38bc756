// Stand-in for Microsoft.SharePoint.SPFormContext (written with the web controls area), which no registry serves:
// the mode of the list form of the request: New on NewForm.aspx, Edit on EditForm.aspx, Display on DispForm.aspx
// (else Invalid); the page may change it.
using System;
using System.IO;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint
{
    public partial class SPFormContext
    {
        internal SPFormContext(string requestPath)
        {
            EnableInputFieldLabels = true;
            string page = string.IsNullOrEmpty(requestPath) ? string.Empty : Path.GetFileNameWithoutExtension(requestPath);
            if (page.Equals("NewForm", StringComparison.OrdinalIgnoreCase))
                FormMode = SPControlMode.New;
            else if (page.Equals("EditForm", StringComparison.OrdinalIgnoreCase))
                FormMode = SPControlMode.Edit;
            else if (page.Equals("DispForm", StringComparison.OrdinalIgnoreCase))
                FormMode = SPControlMode.Display;
            else
                FormMode = SPControlMode.Invalid;
        }

        public SPControlMode FormMode { get; set; }

        // Whether the form's inputs carry their field's title as accessible label.
        public bool EnableInputFieldLabels { get; set; }
    }
}
