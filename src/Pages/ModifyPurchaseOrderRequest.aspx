<%@ Page Language="C#" %>
<wx:EditBox id="ebPORequestNo" runat="server" DataField="PurchaseOrderRequest.RequisitionLine.Requisition.RequisitionKey" DataType="int" Required="true" />
<wx:EditBox id="ebRequestLineNumber" runat="server" DataField="PurchaseOrderRequest.RequisitionLine.LineItem" DataType="int" Required="true" />
<wx:EditBox id="ebRequestStatus" runat="server" />
<wx:EditBox id="ebRequestedQuantity" runat="server" DataField="PurchaseOrderRequest.RequestedQuantity" DataType="double" />
<wx:EditBox id="ebRequestedQtyUOM" runat="server" SearchField="UnitOfMeasure.Code" />
<wx:EditBox id="ebQtyReceivedUOM" runat="server" SearchField="UnitOfMeasure.Code" />
