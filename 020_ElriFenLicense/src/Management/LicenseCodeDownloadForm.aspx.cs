/*
 * Returns a license type and code, taken from the LicenseType and LicenseCode query values, as a
 * downloadable UTF-8 XML file of a serialized LicenseInformation instead of rendering the page.
 */
using System;
using System.Text;
using ElriFen.Common.Xml;

namespace ElriFen.License.Management
{
    public class LicenseCodeDownloadForm : ElriFen.SharePoint.PageBase
    {
        #region Overrides of Control

        /// <summary>
        /// 此方法触发Load事件。
        /// </summary>
        /// <param name="e">为事件提供数据的<see cref="T:System.EventArgs"/>对象。</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            string licenseType = Request.QueryString[LicenseType];
            string licenseCode = Request.QueryString[LicenseCode];
            Response.ClearHeaders();
            Response.ContentType = "application/x-msdownload";
            // The file name is stamped with the current local time. hh is the 12-hour clock, so
            // requests twelve hours apart at the same minute and second get the same name.
            Response.AddHeader("Content-Disposition", string.Format("attachment;filename=LicenseTypeInformation_{0}.xml", DateTime.Now.ToString("yyyyMMddhhmmss")));

            LicenseInformation licenseInformation = new LicenseInformation();
            licenseInformation.LicenseType = licenseType;
            licenseInformation.Code = licenseCode;
            // Missing query values stay null in the object passed to the serializer.
            string licenseType2Xml = XmlSerializerT<LicenseInformation>.Serialize(licenseInformation, Encoding.UTF8);

            Response.Write(licenseType2Xml);
            // End stops the page lifecycle, so no page markup is appended after the XML.
            Response.End();
        }
        #endregion

        #region 公共静态（共享）属性
        /// <summary>
        /// 页面Url
        /// </summary>
        private static readonly string PageUrl = "LicenseCodeDownloadForm.aspx";
        /// <summary>
        /// LicenseType。
        /// </summary>
        private static readonly string LicenseType = "LicenseType";
        /// <summary>
        /// LicenseCode。
        /// </summary>
        private static readonly string LicenseCode = "LicenseCode";
        #endregion
    }
}
