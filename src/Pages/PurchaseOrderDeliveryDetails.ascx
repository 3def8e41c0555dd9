<%@ Control Language="C#" %>
<wx:EditBox id="ebDeliveryNumber" runat="server" DataField="PurchaseOrderDelivery.DeliveryNumber" />
<wx:EditBox id="ebPromiseDate" runat="server" DataField="PurchaseOrderDelivery.PromiseDate" DataType="date" />
<wx:EditBox id="ebPartsOrdered" runat="server" DataField="PurchaseOrderDelivery.PartsOrdered" DataType="double" />
<wx:EditBox id="ebQuantityReceived" runat="server" DataField="PurchaseOrderDelivery.QuantityReceived" DataType="double" />
<wx:DropDownBox id="ddDeliveryStatus" runat="server" DataField="PurchaseOrderDelivery.DeliveryStatus" />
<wx:Grid id="grdRequests" runat="server" DataField="PurchaseOrderDelivery.PurchaseOrderRequests" KeyField="PurchaseOrderDelivery.PurchaseOrderDeliveryKey,RequisitionLine.LineItemSingleKey">
  <wx:GridColumn id="gcRequisitionKey" runat="server" Field="RequisitionLine.Requisition.RequisitionKey" />
  <wx:GridColumn id="gcLineItem" runat="server" Field="RequisitionLine.LineItem" />
  <wx:GridColumn id="gcRequestedQuantity" runat="server" Field="RequestedQuantity" />
</wx:Grid>
