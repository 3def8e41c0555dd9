<%@ Control Language="C#" %>
<wx:EditBox id="ebPOLineNumber" runat="server" DataField="PurchaseOrderLineItem.POLineNumber" />
<wx:DropDownBox id="ddItemType" runat="server" DataField="PurchaseOrderLineItem.LineItemType" />
<wx:EditBox id="ebPartNumber" runat="server" DataField="PurchaseOrderLineItem.PartCatalog.PartNumber" />
<wx:EditBox id="ebDescription" runat="server" DataField="PurchaseOrderLineItem.Description" />
<wx:EditBox id="ebQuantityOrdered" runat="server" DataField="PurchaseOrderLineItem.QuantityOrdered" DataType="double" />
<wx:EditBox id="ebUnitCost" runat="server" DataField="PurchaseOrderLineItem.UnitCost" DataType="double" />
<wx:EditBox id="ebLineItemStatus" runat="server" DataField="PurchaseOrderLineItem.LineItemStatus" />
<wx:Grid id="grdDeliveries" runat="server" DataField="PurchaseOrderLineItem.PurchaseOrderDeliveries" KeyField="PurchaseOrderDeliveryKey">
  <wx:GridColumn id="gcDeliveryNumber" runat="server" Field="DeliveryNumber" />
  <wx:GridColumn id="gcPromiseDate" runat="server" Field="PromiseDate" />
  <wx:GridColumn id="gcPartsOrdered" runat="server" Field="PartsOrdered" />
  <wx:GridColumn id="gcQuantityReceived" runat="server" Field="QuantityReceived" />
  <wx:GridColumn id="gcDeliveryStatus" runat="server" Field="DeliveryStatus" />
</wx:Grid>
