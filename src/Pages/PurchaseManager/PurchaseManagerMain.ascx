<%@ Control Language="C#" %>
<wx:DropDownBox id="SearchCombo_ddbItemType" runat="server" SearchField="LineItemSingle.ItemType" />
<wx:SearchRange id="srNeedDate" runat="server">
  <asp:TextBox id="srNeedDateFrom" runat="server" />
  <asp:TextBox id="srNeedDateTo" runat="server" />
</wx:SearchRange>
<wx:EditBox id="ebStockArea" runat="server" SearchField="LineItemSingle.StockArea" />
<wx:Grid id="gLineItems" runat="server" KeyField="LineItemSingle.LineItemSingleKey">
  <wx:GridColumn id="gcLineItemSingleKey" runat="server" Field="LineItemSingle.LineItemSingleKey" />
  <wx:GridColumn id="gcRequisition" runat="server" Field="LineItemSingle.Requisition" />
  <wx:GridColumn id="gcLineItem" runat="server" Field="LineItemSingle.LineItem" />
  <wx:GridColumn id="gcDescription" runat="server" Field="LineItemSingle.Description" />
  <wx:GridColumn id="gcNeedDate" runat="server" Field="LineItemSingle.NeedDate" />
  <wx:GridColumn id="gcQuantity" runat="server" Field="LineItemSingle.Quantity" DataName="QTY" />
  <wx:GridColumn id="gcQuantityOrdered" runat="server" Field="LineItemSingle.QuantityOrdered" DataName="QTYORDERED" />
</wx:Grid>
