// Stand-in for Microsoft.SharePoint.SPContext (part of the web controls area): the list form context,
// which tells the form controls whether they show, edit or create the context item.
namespace Microsoft.SharePoint
{
    public partial class SPContext
    {
        private SPFormContext formContext;

        public SPFormContext FormContext
        {
            get
            {
                if (formContext == null)
                    formContext = new SPFormContext(http == null ? null : http.Request.Path);
                return formContext;
            }
        }
    }
}
