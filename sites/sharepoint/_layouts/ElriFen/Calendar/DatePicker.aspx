<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="ElriFen.Calendar.Layouts.ElriFen.Calendar.DatePicker, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%-- Calendar Rollup (009): Date picker of the filter (?ty=1 a date, ty=2 a start and an end; st, et the dates shown).
     OK checks the dates through the page's callback (DataValidate; the reply, the page's AjaxResult, comes to
     datePick.valid): each date's message is shown under it, or SharePoint's dialog closes with the dates (Vals). --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <table>
    <tr><td><%= ResourceStartTime %></td>
      <td><SharePoint:DateTimeControl ID="startTime" runat="server" /><br /><span id="startTimeError" class="ms-formvalidation"></span></td></tr>
    <tr id="endTimeRowTitle" runat="server"><td><%= ResourceEndTime %></td>
      <td id="endTimeTd" runat="server"><SharePoint:DateTimeControl ID="endTime" runat="server" /><br /><span id="endTimeError" class="ms-formvalidation"></span></td></tr>
  </table>
  <input type="button" id="datePickOk" value="<%= ResourceOk %>" />
  <input type="button" id="datePickClear" value="<%= ResourceClear %>" />
  <input type="button" id="datePickCancel" value="<%= ResourceCancel %>" />
  <script type="text/javascript">
    var datePick = (function () {
      var byId = function (id) { return document.getElementById(id); };
      var range = datepickCtx.pickType === '2';
      function close(result, value) {
        var frame = window.frameElement;
        if (frame && frame.commonModalDialogClose) frame.commonModalDialogClose(result, value);
        else window.history.back();
      }
      function message(id, text) {
        byId(id).textContent = text || '';
      }
      byId('datePickOk').onclick = function () {
        var start = byId(datepickCtx.startTimeId).value.trim(), end = byId(datepickCtx.endTimeId).value.trim();
        message('startTimeError', start ? '' : datepickCtx.ErrMsgRequired);
        message('endTimeError', !range || end ? '' : datepickCtx.ErrMsgRequired);
        if (start && (!range || end)) DataValidate(range ? start + '#' + end : start, datepickCtx);
      };
      byId('datePickClear').onclick = function () {
        byId(datepickCtx.startTimeId).value = '';
        byId(datepickCtx.endTimeId).value = '';
      };
      byId('datePickCancel').onclick = function () {
        close(0, null);
      };
      return {
        valid: function (result, context) {
          var reply = JSON.parse(result);
          message('startTimeError', reply.ErrMsgVal1);
          message('endTimeError', reply.ErrMsgVal2);
          if (reply.VerifiedVal1 && (context.pickType !== '2' || reply.VerifiedVal2)) close(1, reply.Vals);
        }
      };
    })();
  </script>
</asp:Content>
