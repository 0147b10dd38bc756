/*
 * Supplies the about page's title, subtitle, description, support, website and page-title text
 * from the common resource class; each property reads its string on every access, and Page_Load
 * does no work.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint;
using ElriFen.ListManagement.Basic.Resource;

namespace ElriFen.ListManagement.Basic.Layouts.ElriFen.ListManagement.Basic
{
    public class about : LayoutsPageBase
    {
        /// <summary>
        /// Like the properties below, this returns the resource value directly and stores nothing.
        /// </summary>
        public string TitleText
        {
            get { return Resource.SPB_ElriFen_ListManagement_Basic_Common.AboutTitle; }
        }

        public string SubTitleText
        {
            get { return Resource.SPB_ElriFen_ListManagement_Basic_Common.AboutSubTitle; }
        }

        public string DescriptionText
        {
            get { return Resource.SPB_ElriFen_ListManagement_Basic_Common.AboutDescription; }
        }

        public string TechnicalSupportText
        {
            get { return Resource.SPB_ElriFen_ListManagement_Basic_Common.TechnicalSupport; }
        }

        public string WebsiteText
        {
            get { return Resource.SPB_ElriFen_ListManagement_Basic_Common.Website; }
        }

        public string PageTitle
        {
            get { return Resource.SPB_ElriFen_ListManagement_Basic_Common.AboutPageTitle; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
