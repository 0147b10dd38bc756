// Stand-in for Microsoft.Office.DocumentManagement.DocumentSets, which no registry serves. The product imports this namespace but calls nothing in it;
// this type is here so that the namespace exists. (A document set: a folder of the Document Set content type.)
namespace Microsoft.Office.DocumentManagement.DocumentSets
{
    public partial class DocumentSet
    {
    }
}
