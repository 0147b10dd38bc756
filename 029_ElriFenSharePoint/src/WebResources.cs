using System.Web.UI;

// The scripts, style and help page that 029's condition editor and column picker ask for by name
// (files in WebResources/, built in under their file names).
[assembly: WebResource("ElriFen.SharePoint.WebControls.Resources.InsertText.js", "text/javascript")]
[assembly: WebResource("ElriFen.SharePoint.WebControls.ConditionEditor.Advanced.Resources.AdvancedConditionEditor.js", "text/javascript")]
[assembly: WebResource("ElriFen.SharePoint.WebControls.ConditionEditor.Advanced.Resources.AdvancedConditionEditor.css", "text/css")]
[assembly: WebResource("ElriFen.SharePoint.WebControls.ConditionEditor.Advanced.Resources.ConditionHelp.html", "text/html")]
