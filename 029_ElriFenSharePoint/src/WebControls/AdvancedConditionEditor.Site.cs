using System;
using System.Linq;
using System.Web.UI.WebControls;
using ElriFen.Core.Calculator;
using ElriFen.EnterpriseSolution.CVP.PermissionPart;
using ElriFen.SharePoint.ConditionParser;
using Microsoft.SharePoint;

namespace ElriFen.SharePoint.WebControls
{
    /// <summary>
    /// The editor as the Permission Manager's condition dialog (016 ConditionPage) sets it up: the analyzer configuration
    /// whose functions the function picker offers (and with it, the groups of DataSource offered by the column picker,
    /// which the dialog sets without binding), and the ConditionManager whose syntax check tests the condition.
    /// </summary>
    public partial class AdvancedConditionEditor
    {
        private AnalizerConfiguration configuration;
        private ConditionManager manager;

        public AnalizerConfiguration Configuration
        {
            get { return configuration; }
            set
            {
                if (configuration == null && value != null)
                {
                    // The picker fills its items just before its PreRender event.
                    EnsureChildControls();
                    FunctionPicker.PreRender += (sender, e) => OfferRegisteredFunctions();
                    PreRender += (sender, e) => OfferDataSourceGroups();
                }
                configuration = value;
            }
        }

        public ConditionManager Manager
        {
            get { return manager; }
            set
            {
                if (manager == null && value != null)
                    OnTestCondition += CheckSyntax;
                manager = value;
            }
        }

        private bool CheckSyntax(SPList list, string condition, out string message)
        {
            SyntaxError error = manager == null ? null : manager.Check(condition, false);
            message = error == null ? string.Empty : error.Message;
            return error == null;
        }

        private void OfferDataSourceGroups()
        {
            if (ColumnPicker.Items.Count == 0 && DataSource.Count > 0)
            {
                EnableColumnGroup = true;
                ColumnPicker.DataBind();
            }
        }

        private void OfferRegisteredFunctions()
        {
            foreach (ListItem item in FunctionPicker.Items.Cast<ListItem>().Where(i => i.Value.Length > 0 && !configuration.IsFunctionRegisted(i.Value)).ToList())
                FunctionPicker.Items.Remove(item);
        }
    }
}
