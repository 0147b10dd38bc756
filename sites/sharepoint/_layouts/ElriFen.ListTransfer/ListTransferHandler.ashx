<%@ WebHandler Language="C#" Class="ElriFen.ListTransfer.Pages.ListTransferHandler, ElriFen" %>
