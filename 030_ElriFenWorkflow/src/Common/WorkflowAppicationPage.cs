/*
 * Page base subclass that declares only one private static string.
 */
using Microsoft.SharePoint;
using ElriFen.SharePoint;

namespace ElriFen.Workflow.Common
{
    public class WorkflowAppicationPage : PageBase
    {
        static readonly string ListId = "listID";

    }
}
