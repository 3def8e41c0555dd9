<%@ Control Language="C#" %>
<wx:EditBox id="SearchEdit_ebPurchaseOrder" runat="server" SearchField="PurchaseOrder.PurchaseOrderKey" DataType="int" />
<wx:EditBox id="ebVendor" runat="server" SearchField="Vendor.VendorNumber" />
<wx:DropDownBox id="SearchCombo_ddPurchaseOrderStatus" runat="server" SearchField="PurchaseOrder.POStatus" />
<wx:EditBox id="ebNeedByFrom" runat="server" SearchField="PurchaseOrder.NeedByDate" Operator="GreaterThanEqual" DataType="date" />
<wx:EditBox id="ebNeedByTo" runat="server" SearchField="PurchaseOrder.NeedByDate" Operator="LessThanEqual" DataType="date" />
<wx:NavigationBar id="nbPOLookup" runat="server">
  <wx:NavigationItem id="nbiSearch" runat="server" Text="Search" ClickRuleId="PerformSearch" />
  <wx:NavigationItem id="nbiDelete" runat="server" Text="Delete" ClickRuleId="OnClickDeletePurchaseOrder" />
</wx:NavigationBar>
<wx:Grid id="gdPurchaseOrderResults" runat="server" KeyField="PurchaseOrder.PurchaseOrderKey">
  <wx:GridColumn id="gcPurchaseOrderKey" runat="server" Field="PurchaseOrder.PurchaseOrderKey" Zoom="Welririx.Inventory.MaterialsManagement.PurchaseOrderInfoViewerApplet" ZoomColumn="PurchaseOrder.PurchaseOrderKey" />
  <wx:GridColumn id="gcVendor" runat="server" Field="Vendor.VendorNumber" />
  <wx:GridColumn id="gcPOStatus" runat="server" Field="PurchaseOrder.POStatus" />
  <wx:GridColumn id="gcNeedByDate" runat="server" Field="PurchaseOrder.NeedByDate" />
  <wx:GridColumn id="gcDescription" runat="server" Field="PurchaseOrder.Description" />
</wx:Grid>
