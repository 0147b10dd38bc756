// Stand-in for Microsoft.Office.RecordsManagement.PolicyFeatures.ApplicationPages.UploadExPage, which no
// registry serves: the upload page of SharePoint Server (the base upload behaviour of UploadPage).
using Microsoft.SharePoint.ApplicationPages;

namespace Microsoft.Office.RecordsManagement.PolicyFeatures.ApplicationPages
{
    public partial class UploadExPage : UploadPage
    {
    }
}
