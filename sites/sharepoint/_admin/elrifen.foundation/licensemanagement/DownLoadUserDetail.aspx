<%@ Page Language="C#" Inherits="ElriFen.License.Management.DownLoadUserDetail, ElriFen" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="License" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%@ Register TagPrefix="LicenseManagement" Namespace="ElriFen.License.Management" Assembly="ElriFen" %>
<%@ Register TagPrefix="Web" Namespace="ElriFen.Web.UI.WebControls" Assembly="ElriFen" %>
<%-- A site collection's licence users as CSV, or as XML with GetUserDetail=xml (?GetUserDetail=...&SiteId=...). --%>
