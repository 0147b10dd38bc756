/*
 * Turns a SharePoint taxonomy field into a flat list of selectable options. The constructor keeps
 * the field only when its type string names a single-value or multi-value taxonomy field.
 * GetFieldOptions then opens the field's term store and walks either the whole term set or the
 * subtree under the anchor term. GetTerm appends each term recursively, giving it a display name
 * with tree-drawing characters.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Taxonomy;
using ElriFen.Calendar.Model;
using System;
using System.Collections.Generic;
using System.Web;

namespace ElriFen.Calendar
{
    public class TaxonomyFieldHelper
    {
        public static bool EnsureTaxonomyField(SPField field)
        {
            bool isTaxonomyField = false;
            if (field != null)
            {
                isTaxonomyField = string.Equals(field.TypeAsString, "TaxonomyFieldType") || string.Equals(field.TypeAsString, "TaxonomyFieldTypeMulti");
            }
            return isTaxonomyField;
        }

        private TaxonomyField taxonomyField;

        public TaxonomyFieldHelper(SPField field)
        {
            if (EnsureTaxonomyField(field))
            {
                // If the cast yields null, the field stays null and GetFieldOptions returns null.
                this.taxonomyField = field as TaxonomyField;
            }
        }

        private TaxonomyFieldHelper()
        {
        }

        public List<FieldOption> GetFieldOptions()
        {
            // Stays null when no taxonomy field was kept, or when the term set or anchor term is
            // not found; a term set with no terms gives an empty list.
            List<FieldOption> options = null;
            if (this.taxonomyField != null)
            {

                var termStore = new TaxonomySession(taxonomyField.ParentList.ParentWeb.Site).TermStores[taxonomyField.SspId];


                // An empty AnchorId means the whole term set is listed; otherwise only the anchor
                // term and its descendants are listed.
                if (object.Equals(Guid.Empty, taxonomyField.AnchorId))
                {

                    var termSet = termStore.GetTermSet(taxonomyField.TermSetId);
                    if (termSet != null)
                    {
                        var rootTerms = termSet.Terms;
                        options = new List<FieldOption>();
                        foreach (Term term in rootTerms)
                        {
                            this.GetTerm(term, options, "-", "");
                        }
                    }
                }
                else
                {
                    var term = termStore.GetTerm(taxonomyField.TermSetId, taxonomyField.AnchorId);
                    if (term != null)
                    {
                        options = new List<FieldOption>();
                        this.GetTerm(term, options, "-", "");
                    }
                }
            }
            return options;
        }

        /// <summary>
        /// Adds the term first, then its children depth-first, and each child level gets one more
        /// leading space in pos.
        /// </summary>
        private void GetTerm(Term item, List<FieldOption> options, string prefix, string pos)
        {
            // Spaces become &nbsp; after encoding so the indentation survives HTML whitespace
            // collapsing, while Value and Name keep the plain term name.
            options.Add(new FieldOption()
            {
                DisplayName = HttpUtility.HtmlEncode(pos + prefix + item.Name).Replace(" ", "&nbsp;"),
                Value = item.Name,
                Name = item.Name
            });
            if (item.Terms != null)
            {
                var i = 0;
                foreach (Term term in item.Terms)
                {
                    i++;
                    // Every child except the last gets ├ and the last gets ┕. For example, root A
                    // with children B and C yields -A, then &nbsp;├B, then &nbsp;┕C.
                    this.GetTerm(term, options, i < item.Terms.Count ? "├" : "┕", " " + pos);
                }
            }
        }
    }
}
