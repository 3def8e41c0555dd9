<%@ Control Language="C#" %>
<wx:EditBox id="SearchEdit_ebPurchaseOrderKey" runat="server" SearchField="PurchaseOrder.PurchaseOrderKey" DataType="int" />
<wx:Grid id="gdPurchaseOrders" runat="server" KeyField="PurchaseOrder.PurchaseOrderKey">
  <wx:GridColumn id="gcPurchaseOrderKey" runat="server" Field="PurchaseOrder.PurchaseOrderKey" />
  <wx:GridColumn id="gcVendor" runat="server" Field="Vendor.VendorNumber" />
  <wx:GridColumn id="gcDescription" runat="server" Field="PurchaseOrder.Description" />
</wx:Grid>
