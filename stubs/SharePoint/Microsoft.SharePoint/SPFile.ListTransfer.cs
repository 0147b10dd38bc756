// Stand-in for Microsoft.SharePoint.SPFile (List Transfer's calls): the current content kept as a version before a
// file of a versioned library is replaced.
namespace Microsoft.SharePoint
{
    public partial class SPFile
    {
        internal void KeepContentAsVersion(string label, string comment)
        {
            KeepVersion(label, comment);
        }
    }
}
