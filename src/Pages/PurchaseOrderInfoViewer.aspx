<%@ Page Language="C#" %>
<wx:EditBox id="ebPOTotalCost" runat="server" />
<wx:TabPane id="tpPurchaseOrder" runat="server">
  <wx:Tab id="tabPOInformation" runat="server" Text="P.O. Information" ClickRule="OnClickInformationTab" />
  <wx:Tab id="tabLineItems" runat="server" Text="Line Items" ClickRule="OnClickLineItemsTab" />
  <wx:Tab id="tabComments" runat="server" Text="Comments" ClickRule="OnClickCommentsTab" />
</wx:TabPane>
