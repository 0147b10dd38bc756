// The scripts and images that 013's controls ask for by name (Page.ClientScript.GetWebResourceUrl), built into the
// product assembly from the WebResources folder.
using System.Web.UI;

[assembly: WebResource("ElriFen.CrossSiteLookup.EmbeddedJS.DropdownControl.js", "text/javascript")]
[assembly: WebResource("ElriFen.CrossSiteLookup.EmbeddedJS.MultiLookupPicker.js", "text/javascript")]
[assembly: WebResource("ElriFen.CrossSiteLookup.WebControls.images.dropdown.gif", "image/gif")]
[assembly: WebResource("ElriFen.CrossSiteLookup.WebControls.images.dropdownhover.jpg", "image/jpeg")]
[assembly: WebResource("ElriFen.CrossSiteLookup.WebControls.images.dropdownclick.jpg", "image/jpeg")]
