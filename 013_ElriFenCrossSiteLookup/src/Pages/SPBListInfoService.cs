/*
 * Answers HTTP requests whose "action" query value picks what to write back as JSON for a page
 * configuring lookups. The "lists" action returns the lists the current user can read in the web
 * given by webId, and treats the first one as the default list. For that default list it also
 * returns the lookup-capable fields, both as title/internal-name pairs and as the rendered HTML of
 * an AdditionalFieldsControl. The "fields" action returns the same field data for an explicit
 * webId and listId, so the page can refresh the field choices when another list is picked.
 */
using System.Linq;
using System.Web;
using Microsoft.SharePoint;
using ElriFen.CrossSiteLookup.Utilities;

namespace ElriFen.CrossSiteLookup.Pages
{
    public class SPBListInfoService : IHttpHandler
    {
        #region IHttpHandler Members

        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            var request = context.Request;
            var action = request.QueryString["action"];
            // The action value is compared exactly and case-sensitively; any other value, or none,
            // leaves the response body empty.
            if (action == "lists")
            {
                ProcessListsRequest(context);
            }
            else if (action == "fields")
            {
                ProcessFieldsRequest(context);
            }
        }

        private void ProcessFieldsRequest(HttpContext context)
        {
            var request = context.Request;
            var response = context.Response;

            // Both ids must be present and in GUID form; a missing or malformed value makes the
            // Guid constructor throw before anything is written.
            var webId = new System.Guid(request.QueryString["webId"]);
            var listId = new System.Guid(request.QueryString["listId"]);
            var fieldsControl = new ElriFen.CrossSiteLookup.WebControls.AdditionalFieldsControl();
            fieldsControl.ID = "AdditiionalFieldsList";

            var fields = LookupUtility.GetFieldsCanBeLookup(webId, listId);
            fieldsControl.SetFields(fields);
            var result = new System.Web.UI.Pair();
            result.First = fields.Select(p => new System.Web.UI.Pair(p.Title, p.InternalName));
            result.Second = ProjectGlobal.RenderControl(fieldsControl);
            response.Write(JsonSerializer<System.Web.UI.Pair>.Serialize(result));
        }

        private static void ProcessListsRequest(HttpContext context)
        {
            var request = context.Request;
            var response = context.Response;

            var webId = new System.Guid(request.QueryString["webId"]);
            var destination = new SPBSPWebInfo();
            var lists = LookupUtility.GetListsUserCanRead(webId, SPContext.Current.Web.CurrentUser);
            destination.lists = lists;
            // With no readable lists only the lists member is filled, and the default-list members
            // serialize as null.
            if (lists.Count > 0)
            {
                // Each list pair holds its id in Second, so the first readable list becomes the
                // default whose fields go out with this response.
                var defaultListId = lists[0].Second.ToString();

                var fieldsControl = new ElriFen.CrossSiteLookup.WebControls.AdditionalFieldsControl();
                fieldsControl.ID = "AdditiionalFieldsList";

                var fields = LookupUtility.GetFieldsCanBeLookup(webId, new System.Guid(defaultListId));
                fieldsControl.SetFields(fields);

                var htmlOfFields = ProjectGlobal.RenderControl(fieldsControl);
                destination.defaultList = defaultListId;
                destination.fieldsInDefaultList = fields.Select(p => new System.Web.UI.Pair(p.Title, p.InternalName)).ToList();
                destination.htmlOfAdditionalFields = htmlOfFields;
            }
            response.Write(JsonSerializer<SPBSPWebInfo>.Serialize(destination));
        }

        #endregion

    }
}
