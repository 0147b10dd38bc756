<%@ Control Language="C#" Inherits="Microsoft.SharePoint.ApplicationPages.LookupRelationshipsEditor" %>
<%-- SharePoint's relationship section of a lookup column's settings (the stand-in control builds its own parts);
     the Cross-Site Lookup column's settings load it. --%>
