<%@ Control Language="C#" %>
<wx:EditBox id="ebComments" runat="server" DataField="PurchaseOrder.Comments" />
