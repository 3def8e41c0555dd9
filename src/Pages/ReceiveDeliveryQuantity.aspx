<%@ Page Language="C#" %>
<wx:EditBox id="ebTotalQuantity" runat="server" />
<wx:EditBox id="ebQtyReceived" runat="server" DataType="double" />
<wx:EditBox id="ebQtyReturned" runat="server" DataType="double" />
