/*
 * Drives the left navigation bar of the list and site settings pages. On load it records which
 * settings page is showing and builds a query-string fragment that carries the list identifier,
 * for the markup to use in links. Menu item clicks are passed on to whoever subscribed to
 * MenuClick. Groups is set from outside the control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using ElriFen.ListManagement.Basic;

namespace ElriFen.ListManagement.CONTROLTEMPLATES.ListSetting
{
    /// <summary>
    /// Left nagivation of the list settings. it's entry point for the ElriFen plugin solutions.
    /// </summary>
    public class ListSettingLeftNavBar : UserControl
    {
        /// <summary>
        /// The data source for the side bar, it reflect the config files.
        /// </summary>
        public List<Group> Groups
        {
            get; set;
        }
        protected string LeftNavUrl;
        protected string List;
        protected void Page_Load(object sender, EventArgs e)
        {
            getLeftNavUrl();
            getListId();
        }

        /// <summary>
        /// For a request with List=abc, List becomes "&amp;list=abc", ready to append to an
        /// existing query string. Without the parameter it is empty, so nothing is appended.
        /// </summary>
        private void getListId()
        {
            if (!String.IsNullOrEmpty(Request["List"]))
            {
                List = "&list=" + Request["List"];
            }
            else
            {
                List = String.Empty;
            }
        }

        /// <summary>
        /// If neither page name is in the path, LeftNavUrl keeps its previous value, which is null
        /// on a fresh control. If both names appear, the SiteSetting check runs last and wins.
        /// </summary>
        private void getLeftNavUrl()
        {
            Uri requestUrl = this.Page.Request.Url;

            if (requestUrl.AbsolutePath.Contains("ListSetting.aspx"))
                LeftNavUrl = "ListSetting.aspx";
            if (requestUrl.AbsolutePath.Contains("SiteSetting.aspx"))
                LeftNavUrl = "SiteSetting.aspx";
        }
        public event CommandEventHandler MenuClick;
        /// <summary>
        /// Raises MenuClick with the original sender and arguments. With no subscribers the click
        /// is ignored.
        /// </summary>
        protected virtual void MenuItem_Click(Object sender, CommandEventArgs e)
        {
            if (MenuClick != null)
            {
                // event will be raised, so call subscribed delegates
                MenuClick(sender, e);
            }
        }
    }
}
