<%@ Control Language="C#" %>
<wx:Grid id="grdLineItems" runat="server" DataField="PurchaseOrder.PurchaseOrderLineItems" KeyField="PurchaseOrderLineItemKey">
  <wx:GridColumn id="gcPOLineNumber" runat="server" Field="POLineNumber" />
  <wx:GridColumn id="gcPartNumber" runat="server" Field="PartCatalog.PartNumber" />
  <wx:GridColumn id="gcDescription" runat="server" Field="Description" />
  <wx:GridColumn id="gcQuantityOrdered" runat="server" Field="QuantityOrdered" />
  <wx:GridColumn id="gcUnitCost" runat="server" Field="UnitCost" />
  <wx:GridColumn id="gcLineItemStatus" runat="server" Field="LineItemStatus" />
</wx:Grid>
