<%@ Control Language="C#" %>
<wx:GroupBox id="GroupBox123" runat="server" />
