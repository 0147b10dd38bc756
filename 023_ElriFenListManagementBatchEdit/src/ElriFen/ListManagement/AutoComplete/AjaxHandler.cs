/*
 * Answers autocomplete requests for the current list with a JSON array of up to 30 distinct values
 * of the requested column that begin with the typed keyword. It writes nothing unless both
 * parameters are present, a list is in context, and AutoCompleteFacade reports the column as
 * enabled.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System.Web.Script.Serialization;
using ElriFen.ListManagement.AutoComplete.BL;

namespace ElriFen.ListManagement.AutoComplete
{
    public class AjaxHandler : UnsecuredLayoutsPageBase
    {
        protected override bool AllowAnonymousAccess
        {
            get
            {
                return true;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Clear();
            Response.ContentType = "application/json";

            string internalName = Request.Params["field"];
            string beginText = Request.Params["keyword"];
            uint outPutCount = 30;
            if (!string.IsNullOrEmpty(internalName) && !string.IsNullOrEmpty(beginText)
                && SPContext.Current.List != null
                && new AutoCompleteFacade(SPContext.Current.List).ColumnAutoCompleteEnabled(internalName))
            {
                JavaScriptSerializer jsSeralizer = new JavaScriptSerializer();
                ColumnsValueFilter cvFilter = new ColumnsValueFilter(SPContext.Current.List);
                var columnValues = cvFilter.GetColumnValuesByList(internalName, beginText, outPutCount);
                Response.Write(jsSeralizer.Serialize(columnValues));
            }
            // Runs whether or not the checks passed, so a rejected request ends with an empty JSON
            // response after the earlier Clear.
            Response.End();

        }
    }
}
