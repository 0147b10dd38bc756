using System.Text;
using System.Web.UI;

namespace ElriFen.SharePoint
{
    public class CustomFieldUtility
    {
        private static readonly string CustomColumnNamePairKey="CustomColumnNamePair";
        /// <summary>
        /// {{ and }} are literal braces for String.Format, and {0} receives the chain of .replace
        /// calls applied to str.
        /// </summary>
        private static readonly string ScriptTemplate = "<script type=\"text/javascript\">function RenderActiveX(str) {{document.write(str{0});}}</script>";


        public static void RegisterScriptToRenderActiveX(Microsoft.SharePoint.SPSite site, System.Web.UI.Page page)
        {
            if (site == null)
            {
                throw new System.ArgumentNullException("site");
            }

            if (page == null)
            {
                throw new System.ArgumentNullException("page");
            }

            System.Collections.Generic.List<Microsoft.SharePoint.SPFeature> features = FeatureUtility.GetElriFenFeatures(site);
            StringBuilder sb = new StringBuilder();
            foreach (Microsoft.SharePoint.SPFeature f in features)
            {
                if (f.Definition.Properties[CustomColumnNamePairKey] != null)
                {
                    string pairsValue=f.Definition.Properties[CustomColumnNamePairKey].Value;
                    string[] columnNamePairs=pairsValue.Split(new char[]{';'});

                    foreach (string columnNamePair in columnNamePairs)
                    {
                        string[] pair=columnNamePair.Split(new char[]{','});
                        // An entry is skipped unless it has exactly one comma and text on both
                        // sides, so an empty entry from a trailing ';' is dropped.
                        if (pair.Length == 2)
                        {
                            if(pair[0].Length>0 && pair[1].Length>0)
                            {
                                sb.AppendFormat(".replace(/{0}/g,\"{1}\")", EncodeFeatureName(pair[0]) , String2Unicode(pair[1]));
                            }
                        }
                    }

                }
            }

            if (sb.Length > 0)
            {
                string script = string.Format(ScriptTemplate,sb.ToString());
                System.Type type = page.GetType();
                string scriptKey = "CustomFieldRenderActiveX";

                // The check uses the page type and a fixed key, so repeated calls on one page
                // register the script only once.
                if (!page.ClientScript.IsClientScriptBlockRegistered(type, scriptKey))
                {
                    page.ClientScript.RegisterClientScriptBlock(type, scriptKey, script.Replace("RenderActiveX", String2Unicode("RenderActiveX")));   
                }

            }
        }

        private static string String2Unicode(string srcText)
        {
            string returnText = string.Empty;
            char[] charlist = srcText.ToCharArray();
            for (int i = 0; i < charlist.Length; i++)
            {
                byte[] uncodeBytes = System.Text.Encoding.Unicode.GetBytes(charlist[i].ToString());
                string escapedChar = "\\u" + uncodeBytes[1].ToString("X2") + uncodeBytes[0].ToString("X2");
                returnText += escapedChar;
            }

            return returnText;
        }

        private static string EncodeFeatureName(string featureName)
        {
            string encodedFeatureName = string.Empty;
            string[] strParts = featureName.Split(new char[] { '.' });
            int iParts = strParts.Length;

            for (int iFor = 0; iFor < iParts; iFor++)
            {
                encodedFeatureName += String2Unicode(strParts[iFor]);
                if (iFor < iParts - 1)
                {
                    // Dots between the escaped parts stay as \. so the regular expression matches
                    // a literal dot and not any character.
                    encodedFeatureName += @"\.";
                }
            }

            return encodedFeatureName;
        }
    }
}
