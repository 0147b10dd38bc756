// Stand-in for Microsoft.SharePoint.Taxonomy (managed metadata), which no registry serves: the session that opens
// the farm's term stores.
//
// The term stores live in the farm file, in a TermStores element under the farm's root element:
//   <TermStores>
//     <TermStore Id="{guid}" Name="Managed Metadata Service" DefaultLanguage="1033"
//                DefaultKeywords="true" KeywordsTermSetId="{guid}">
//       <Group Id="{guid}" Name="Departments">
//         <TermSet Id="{guid}" Name="Regions">
//           <Term Id="{guid}" Name="Europe">                     (AvailableForTagging="false" hides a term from tagging)
//             <Term Id="{guid}" Name="France" />                 (child terms nest)
//           </Term>
//         </TermSet>
//       </Group>
//       <Group Id="{guid}" Name="System">
//         <TermSet Id="{guid}" Name="Keywords" />                (the set named by KeywordsTermSetId)
//       </Group>
//     </TermStore>
//   </TermStores>
// A TaxonomyField names its store, term set and anchor term with the attributes SspId, TermSetId and AnchorId of its
// field element. Its values are kept as text: "Label|TermGuid", several joined with ";" (the ";#" form with lookup
// ids, "1;#Label|TermGuid", is read too).
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint.Taxonomy
{
    public partial class TaxonomySession
    {
        /// <summary>A session on the farm's term stores; every site of the farm sees the same stores.</summary>
        public TaxonomySession(SPSite site)
        {
        }

        public TermStoreCollection TermStores
        {
            get { return new TermStoreCollection(StoresElement()); }
        }

        /// <summary>The store marked DefaultKeywords="true", where keywords and social tags go; null when there is none.</summary>
        public TermStore DefaultKeywordsTermStore
        {
            get
            {
                foreach (TermStore store in this.TermStores)
                {
                    if ((bool?)store.Xml.Attribute("DefaultKeywords") == true)
                    {
                        return store;
                    }
                }
                return null;
            }
        }

        private static XElement StoresElement()
        {
            SPFarm farm = SPFarm.Local;
            return farm == null || farm.Xml == null ? null : farm.Xml.Element("TermStores");
        }
    }
}
