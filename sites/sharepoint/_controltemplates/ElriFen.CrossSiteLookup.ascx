<%@ Control Language="C#" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="Lookup" Assembly="ElriFen" Namespace="ElriFen.CrossSiteLookup.WebControls" %>
<%-- The rendering templates of the Cross-Site Lookup (013) and Cascaded Lookup (010) columns' field controls: the
     picker (one value: SPBDropdown; several: MultipleLookupItemPicker over the MultiLookupPickerControl box), the
     view filter, the "new item" link and, for the cascaded columns, the filter boxes and the no-match notice. --%>
<SharePoint:RenderingTemplate ID="ElriFen_CrossSiteLookupField" runat="server">
  <Template>
    <asp:Label ID="SelectLabel" runat="server" Visible="false" />
    <asp:DropDownList ID="ViewFilter" runat="server" Visible="false" />
    <Lookup:DropdownControl ID="SPBDropdown" runat="server" />
    <asp:HyperLink ID="CreateItemHyperLink" runat="server" Visible="false" />
    <asp:HyperLink ID="PurchaseLink" runat="server" Visible="false" />
  </Template>
</SharePoint:RenderingTemplate>
<SharePoint:RenderingTemplate ID="ElriFen_CrossSiteMultiLookupField" runat="server">
  <Template>
    <asp:Label ID="SelectLabel" runat="server" Visible="false" />
    <asp:DropDownList ID="ViewFilter" runat="server" Visible="false" />
    <div id="MultiLookupPickerControl" runat="server">
      <asp:TextBox ID="SearchBox" runat="server" />
      <table cellpadding="0" cellspacing="4"><tr>
        <td><div id="CandidateBox" runat="server" style="width:180px;height:125px;overflow:auto;border:1px solid #a5a5a5"></div></td>
        <td><button id="AddButton" runat="server" type="button">Add &gt;</button><br /><button id="RemoveButton" runat="server" type="button">&lt; Remove</button></td>
        <td><div id="ResultBox" runat="server" style="width:180px;height:125px;overflow:auto;border:1px solid #a5a5a5"></div></td>
      </tr></table>
    </div>
    <Lookup:MultiItemPicker ID="MultipleLookupItemPicker" runat="server" ContainerId="MultiLookupPickerControl" SearchTextBoxId="SearchBox"
      CandidateControlId="CandidateBox" ResultControlId="ResultBox" AddButtonId="AddButton" RemoveButtonId="RemoveButton" />
    <asp:HyperLink ID="CreateItemHyperLink" runat="server" Visible="false" />
    <asp:HyperLink ID="PurchaseLink" runat="server" Visible="false" />
  </Template>
</SharePoint:RenderingTemplate>
<SharePoint:RenderingTemplate ID="ElriFen_CascadedLookupField" runat="server">
  <Template>
    <asp:Panel ID="PanelFilters" runat="server" />
    <Lookup:DropdownControl ID="SPBDropdown" runat="server" />
    <asp:Label ID="NoItemsMatchAlert" runat="server" CssClass="ms-formvalidation" style="display:none" />
    <asp:Label ID="SelectLabel" runat="server" Visible="false" />
    <asp:DropDownList ID="ViewFilter" runat="server" Visible="false" />
    <asp:HyperLink ID="CreateItemHyperLink" runat="server" Visible="false" />
    <asp:HyperLink ID="PurchaseLink" runat="server" Visible="false" />
  </Template>
</SharePoint:RenderingTemplate>
<SharePoint:RenderingTemplate ID="ElriFen_CascadedMultipleLookupField" runat="server">
  <Template>
    <asp:Panel ID="PanelFilters" runat="server" />
    <div id="MultiLookupPickerControl" runat="server">
      <asp:TextBox ID="SearchBox" runat="server" />
      <table cellpadding="0" cellspacing="4"><tr>
        <td><div id="CandidateBox" runat="server" style="width:180px;height:125px;overflow:auto;border:1px solid #a5a5a5"></div></td>
        <td><button id="AddButton" runat="server" type="button">Add &gt;</button><br /><button id="RemoveButton" runat="server" type="button">&lt; Remove</button></td>
        <td><div id="ResultBox" runat="server" style="width:180px;height:125px;overflow:auto;border:1px solid #a5a5a5"></div></td>
      </tr></table>
    </div>
    <Lookup:MultiItemPicker ID="MultipleLookupItemPicker" runat="server" ContainerId="MultiLookupPickerControl" SearchTextBoxId="SearchBox"
      CandidateControlId="CandidateBox" ResultControlId="ResultBox" AddButtonId="AddButton" RemoveButtonId="RemoveButton" />
    <asp:Label ID="NoItemsMatchAlert" runat="server" CssClass="ms-formvalidation" style="display:none" />
    <asp:Label ID="SelectLabel" runat="server" Visible="false" />
    <asp:DropDownList ID="ViewFilter" runat="server" Visible="false" />
    <asp:HyperLink ID="CreateItemHyperLink" runat="server" Visible="false" />
    <asp:HyperLink ID="PurchaseLink" runat="server" Visible="false" />
  </Template>
</SharePoint:RenderingTemplate>
