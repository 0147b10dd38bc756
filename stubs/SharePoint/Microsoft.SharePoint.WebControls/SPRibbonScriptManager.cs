// Stand-in for Microsoft.SharePoint.WebControls.SPRibbonScriptManager, which no registry serves:
// writes the page component's client functions (command list, enabled check, handler) into the page, each in its own
// script element (a block the page wrote before them may lack its closing ';'). A command's handler statement is
// joined to what follows with ';' (the product's statements may lack it); an enabled statement given as .NET's
// "True"/"False" is the script's true/false.
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class SPRibbonScriptManager
    {
        public void RegisterGetCommandsFunction(Page page, string functionName, IEnumerable<IRibbonCommand> commands)
        {
            StringBuilder script = new StringBuilder();
            script.Append("function ").Append(functionName).Append("() { return [");
            bool first = true;
            foreach (IRibbonCommand command in commands)
            {
                if (!first)
                    script.Append(", ");
                script.Append('\'').Append(HttpUtility.JavaScriptStringEncode(command.Id)).Append('\'');
                first = false;
            }
            script.Append("]; }");
            Register(page, functionName, script.ToString());
        }

        public void RegisterCommandEnabledFunction(Page page, string functionName, IEnumerable<IRibbonCommand> commands)
        {
            StringBuilder script = new StringBuilder();
            script.Append("function ").Append(functionName).Append("(commandId, properties, sequence) {");
            foreach (IRibbonCommand command in commands)
            {
                script.Append(" if (commandId === '").Append(HttpUtility.JavaScriptStringEncode(command.Id)).Append("') { return ");
                bool value;
                string enabled = string.IsNullOrEmpty(command.EnabledStatement) ? "true"
                    : bool.TryParse(command.EnabledStatement, out value) ? (value ? "true" : "false") : command.EnabledStatement;
                script.Append(enabled).Append("; }");
            }
            script.Append(" return false; }");
            Register(page, functionName, script.ToString());
        }

        public void RegisterHandleCommandFunction(Page page, string functionName, IEnumerable<IRibbonCommand> commands)
        {
            StringBuilder script = new StringBuilder();
            script.Append("function ").Append(functionName).Append("(commandId, properties, sequence) {");
            foreach (IRibbonCommand command in commands)
            {
                script.Append(" if (commandId === '").Append(HttpUtility.JavaScriptStringEncode(command.Id)).Append("') { ");
                script.Append(command.HandlerStatement).Append("; return true; }");
            }
            script.Append(" return false; }");
            Register(page, functionName, script.ToString());
        }

        private void RegisterInitializeFunction(Page page, string functionName, string scriptUrl, bool isDefer, string initializeStatement)
        {
            ScriptLink.Register(page, scriptUrl, false, isDefer);
            string script = "function " + functionName + "() { " + initializeStatement + "; }"
                + " if (window.addEventListener) { window.addEventListener('load', " + functionName + "); }";
            Register(page, functionName, script);
        }

        private static void Register(Page page, string key, string script)
        {
            page.ClientScript.RegisterClientScriptBlock(typeof(SPRibbonScriptManager), key,
                "<script type=\"text/javascript\">" + script + "</script>", false);
        }
    }
}
