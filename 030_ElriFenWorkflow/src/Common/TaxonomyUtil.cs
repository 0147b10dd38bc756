/*
 * Reads SharePoint managed-metadata values and fields. It parses a serialized taxonomy value into
 * its term collection, renders that collection as one semicolon-joined label string, and tests
 * whether fields hold taxonomy values and draw on the same term set. Every member is static and
 * keeps no state.
 */
using System;
using System.Collections;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Taxonomy;
using System.Text;

namespace ElriFen.Workflow.Common
{
    public static class TaxonomyUtil
    {
        /// <summary>
        /// Returns the parsed collection untyped as IList. Parsing errors are not caught here,
        /// unlike in the display-text method below.
        /// </summary>
        public static IList GetTaxonomyCollection(string text)
        {
            return TaxonomyFieldControl.GetTaxonomyCollection(text);
        }

        public static string GetTaxonomyFieldValueDisplayText(string fieldValue)
        {
            StringBuilder sBuilder = new StringBuilder();
            // The flag puts the ';' separator only between labels, so values labelled Red and Blue
            // give "Red;Blue" with no trailing separator. Null entries are skipped and add no
            // separator.
            bool isFirstItem = true;
            try
            {
                TaxonomyFieldValueCollection values = TaxonomyFieldControl.GetTaxonomyCollection(fieldValue);
                foreach(TaxonomyFieldValue value in values)
                {
                    if (value != null)
                    {
                        if (isFirstItem)
                        {
                            isFirstItem = false;
                        }
                        else
                        {
                            sBuilder.Append(';');
                        }
                        sBuilder.Append(value.Label);
                    }
                }
            }
            catch (Exception)
            {
                // Any failure while parsing or reading labels gives this fixed text instead of a
                // partial label list.
                return "ex occured.";
            }
            return sBuilder.ToString();
        }

        public static bool IsTaxonomyField(SPField field)
        {
            if(field == null)
            {
                return false;
            }
            // This is a substring match on the value type's full name, so multi-value fields whose
            // type is TaxonomyFieldValueCollection match as well.
            return field.FieldValueType.FullName.IndexOf("Microsoft.SharePoint.Taxonomy.TaxonomyFieldValue") >= 0;
        }

        public static bool IsTaxonomyFieldHaveSameDataSource(SPField field1, SPField field2)
        {
            if (IsTaxonomyField(field1) && IsTaxonomyField(field2))
            {
                TaxonomyField taxonomyField1 = (TaxonomyField)field1;
                TaxonomyField taxonomyField2 = (TaxonomyField)field2;

                // The same SspId means the same term store, and with the same TermSetId both
                // fields offer the same terms.
                if(taxonomyField1 != null && taxonomyField2 != null && taxonomyField1.SspId == taxonomyField2.SspId && taxonomyField1.TermSetId == taxonomyField2.TermSetId)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
