// The zone of a stored web part page (_catalogs/pages/webpartpage.aspx): adds the web parts stored on the page's file
// in the farm, each of its stored type with its stored properties.
using System;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;

namespace ElriFen.Host
{
    public class WebPartZone : Control
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            foreach (WebPart part in SPContext.Current.Web.GetLimitedWebPartManager(Context.Request.Path, PersonalizationScope.Shared).WebParts)
                Controls.Add(part);
        }
    }
}
