<%@ Control Language="C#" %>
<wx:Tree id="trPurchaseOrderTree" runat="server" />
<wx:UserControlContainer id="uccDetails" runat="server" />
