<%@ Control Language="C#" %>
<wx:EditBox id="ebRequisitionKey" runat="server" DataField="PurchaseOrderRequest.RequisitionLine.Requisition.RequisitionKey" />
<wx:EditBox id="ebLineItem" runat="server" DataField="PurchaseOrderRequest.RequisitionLine.LineItem" />
<wx:EditBox id="ebDescription" runat="server" DataField="PurchaseOrderRequest.RequisitionLine.Description" />
<wx:EditBox id="ebRequestedQuantity" runat="server" DataField="PurchaseOrderRequest.RequestedQuantity" />
