/*
 * Exports a permission search to an Excel workbook and sends it to the browser as a file download.
 * Page_Load reads the search filter from the "paramJson" request value and sets it to return every
 * row for export. It passes the filter to the search manager from the IoC context. ExportToExcel
 * writes the returned items into worksheets and streams the bytes back. Each worksheet gets a
 * title, description and column-header block from CreateSheetHeader. That block uses the "header"
 * named style, which CreateExcel must register on the package first.
 */
using System;
using System.IO;
using System.Web;
using Microsoft.SharePoint;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using OfficeOpenXml.Style.XmlAccess;
using ElriFen.EnterpriseSolution.Core;
using ElriFen.EnterpriseSolution.BLL.ServerModule;
using System.Globalization;
using ElriFen.PermissionTracking.SystemInterface.UserAndGroupModule;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using ElriFen.PermissionTracking.SystemInterface.SearchModule;

namespace ElriFen.EnterpriseSolution.Export
{
    public class ExportSearchUser : GetLanguageBasePage
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        /// <summary>
        /// The IoC lookup uses an "as" cast, so manager is null if the registered object is not an
        /// ISearchAccountPermissionManager.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            var manager = IocContext.GetInstance(Context.Server).ApplicationContext[IocParams.SearchAccountPermissionManager] as ElriFen.PermissionTracking.SystemInterface.SearchModule.ISearchAccountPermissionManager;
            var paramJson = ParamString("paramJson");
            // The serializer limits are raised so a large filter object still deserializes.
            JavaScriptSerializer jsonSerializer = new JavaScriptSerializer() { MaxJsonLength = Int32.MaxValue, RecursionLimit = 100 };
            var searchParameterInfo = jsonSerializer.Deserialize<SearchParameterInfo>(paramJson);
            // The filter is changed to export mode with a window of rows 0 to 50000000, which asks
            // the manager for all results in one call rather than one page.
            searchParameterInfo.ExportToExcel = true;
            searchParameterInfo.StartIndex = 0;
            searchParameterInfo.EndIndex = 50000000;
            var searchPageInfo = manager.GetSearchAccountPermissionInfo(searchParameterInfo);
            ExportToExcel(searchPageInfo);
        }

        /// <summary>
        /// Lays out rows from row 4 down, six columns per item, and starts a new worksheet when the
        /// current one is full. The headers are cleared before the workbook is written as the
        /// response.
        /// </summary>
        private void ExportToExcel(SearchPageInfo result)
        {
            var excel = CreateExcel();

            var workbook = excel.Workbook;
            string sheetTitle = Resources.UIResource.Excel_SearchAccountPermission_SheetName;
         
            int exportNumber = 1;
            string fileName = "Test";
            // Excel's maximum number of rows per worksheet. Rows past it cannot be written, so the
            // loop rolls over to a new sheet.
            int maxRowNum = 1048576;
            // Rows 1 to 3 hold the title, description and column headers, so data starts at row 4.
            int baseRowIndex = 4;
            int width = 80;
            int rowIndex = baseRowIndex;
            // The first sheet formats its name with an empty string. Later sheets are numbered
            // from exportNumber, starting at 1.
            var sheet = workbook.Worksheets.Add(string.Format(sheetTitle, ""));
            IList<SearchAccountPermissionItem> items = result.SearchAccountPermissionItems;
            CreateSheetHeader(sheet, result.Description);

            for (int i = 0; i < items.Count; i++)
            {
                // Before switching sheets, the full sheet gets its column layout. Column 3
                // (Permissions) is wrapped at width 80 so long permission text does not widen the
                // column.
                if (rowIndex > maxRowNum)
                {
                    sheet.Column(3).Width = width;
                    sheet.Column(3).Style.WrapText = true;
                    sheet.Cells.AutoFitColumns();

                    sheet = workbook.Worksheets.Add(string.Format(sheetTitle, exportNumber));

                    // exportNumber keeps sheet names unique across rollovers. Each new sheet
                    // repeats the header block, and its rows restart at baseRowIndex.
                    exportNumber++;
                    rowIndex = baseRowIndex;
                    CreateSheetHeader(sheet, result.Description);
                }

                sheet.Cells[rowIndex, 1].Value = items[i].Title;
                sheet.Cells[rowIndex, 2].Value = items[i].AccountName;
                sheet.Cells[rowIndex, 3].Value = items[i].Permissions;
                sheet.Cells[rowIndex, 4].Value = items[i].Inheritance;
                sheet.Cells[rowIndex, 5].Value = items[i].Level;
                sheet.Cells[rowIndex, 6].Value = items[i].Path;

                rowIndex++;
            }

           // Auto-fit runs first and column 3 is set afterwards, so the fixed width 80 and
           // wrapping stay on the last sheet.
           sheet.Cells.AutoFitColumns();
           sheet.Column(3).Width = width;
           sheet.Column(3).Style.WrapText = true;
           

            if (Request.UserAgent.ToLower().Contains("msie"))
            {
                fileName = HttpUtility.UrlPathEncode(fileName.Replace("%", "%25").Replace("#", "%23"));
            }

            // Clearing headers and content removes anything already buffered, so only the workbook
            // bytes reach the client.
            Context.Response.ClearHeaders();
            Context.Response.ClearContent();
            Context.Response.HeaderEncoding = System.Text.Encoding.UTF8;
            Context.Response.ContentEncoding = System.Text.Encoding.UTF8;
            // The download name comes from a localized format string filled with the current local
            // time as yyyyMMddHHmmss, for example a 14-digit stamp, so repeated exports get
            // distinct names.
            Response.AddHeader("content-disposition", "attachment;  filename=\"" + string.Format(Resources.UIResource.Excel_SearchAccountPermission_FileName, DateTime.Now.ToString("yyyyMMddHHmmss")) + "\"");
            Context.Response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            Context.Response.BinaryWrite(excel.GetAsByteArray());
            Context.Response.Flush();
            // Response.End stops the page from going on to render its markup into the binary
            // response.
            Context.Response.End();
            excel.Dispose();
        }

        /// <summary>
        /// Applies the user's saved language to the thread and resource cultures, then writes the
        /// report header into rows 1 to 3.
        /// </summary>
        private void CreateSheetHeader(ExcelWorksheet sheet, string description)
        {
            string language = LanguageManage.GetLanguage();
            // When no language is saved, the current UI culture name is stored so later calls find
            // a saved value.
            if (string.IsNullOrEmpty(language))
            {
                language = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
                LanguageManage.SaveLanguage(language);
            }
            else
            {
                // The saved language is applied to the thread and to both resource classes, so the
                // localized strings read below come out in that language.
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);
                System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(language);
                ElriFen.PermissionTracking.BLL.Resources.DomainResource.Culture = CultureInfo.CreateSpecificCulture(language);
                ElriFen.CVP.BLL.ResourceModule.SPBColumnViewPermissionUI.Culture = CultureInfo.CreateSpecificCulture(language);
            }
            sheet.Cells.Style.VerticalAlignment = ExcelVerticalAlignment.Bottom;
            sheet.Cells[1, 1].Value = Resources.UIResource.Excel_SearchAccountPermission_Report;
            sheet.Cells[1, 1].Style.Font.Size = 24;
            sheet.Cells[1, 1].Style.Font.Bold = true;
            sheet.Cells[1, 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
            // The title and the description each span the six data columns A to F.
            sheet.Cells["A1:F1"].Merge = true;

            sheet.Cells[2, 1].Value = description;
            sheet.Cells["A2:F2"].Merge = true;
            sheet.Cells[3, 1].Value = Resources.UIResource.Excel_SearchAccountPermission_Header_Title;
            sheet.Cells[3, 2].Value = Resources.UIResource.Excel_SearchAccountPermission_Header_AccountName;
            sheet.Cells[3, 3].Value = Resources.UIResource.Excel_SearchAccountPermission_Header_Permissions;
            sheet.Cells[3, 4].Value = Resources.UIResource.Excel_SearchAccountPermission_Header_Inheritance;
            sheet.Cells[3, 5].Value = Resources.UIResource.Excel_SearchAccountPermission_Header_Level;
            sheet.Cells[3, 6].Value = Resources.UIResource.Excel_SearchAccountPermission_Header_Path;
            // "header" must already exist as a named style in the package, which CreateExcel
            // registers.
            sheet.Cells["A3:F3"].StyleName = "header";
        }


        /// <summary>
        /// Creates an empty package and registers the "header" named style (bold white text on a
        /// solid gray fill). Sheets refer to it by name later.
        /// </summary>
        private  ExcelPackage CreateExcel()
        {
            var excel = new ExcelPackage();
            ExcelNamedStyleXml header = excel.Workbook.Styles.CreateNamedStyle("header");
            header.Style.Font.Bold = true;
            header.Style.Font.Color.SetColor(System.Drawing.Color.White);
            header.Style.Fill.PatternType = ExcelFillStyle.Solid;
            header.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Gray);
            return excel;
        }

        private  string ParamString(string key)
        {
            // A missing key yields an empty string instead of null.
            return Request[key] ?? "";
        }

    }
}
