// Stand-in for Microsoft.SharePoint.Taxonomy.TaxonomyFieldControl, which no registry serves: only its static reader
// of term values is called.
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.Taxonomy
{
    public partial class TaxonomyFieldControl : WebControl
    {
        /// <summary>The terms in a column's value text ("Label|Guid;Label|Guid").</summary>
        public static TaxonomyFieldValueCollection GetTaxonomyCollection(string text)
        {
            return new TaxonomyFieldValueCollection(text);
        }
    }
}
