<%@ Page Language="C#" %>
<wx:DropDownBox id="ddItemType" runat="server" DataField="PurchaseOrderLineItem.LineItemType" />
<wx:EditBox id="ebPartNumber" runat="server" DataField="PurchaseOrderLineItem.PartCatalog.PartNumber" />
<wx:EditBox id="ebDescription" runat="server" DataField="PurchaseOrderLineItem.Description" />
<wx:EditBox id="ebVendorPartNumber" runat="server" DataField="PurchaseOrderLineItem.PartCatalog.StockUnitOfMeasure.Code" />
<wx:EditBox id="ebManufacturer" runat="server" DataField="PurchaseOrderLineItem.Manufacturer.Code" />
<wx:EditBox id="ebVendorPart" runat="server" DataField="PurchaseOrderLineItem.VendorPartCatalog.VendorPartNumber" />
<wx:EditBox id="ebVendorPartUnitOfPurchase" runat="server" DataField="PurchaseOrderLineItem.VendorPartCatalog.PurchaseUnitOfMeasure.Code" SearchField="UnitOfMeasure.Code" />
<wx:EditBox id="ebUnitOfPurchase" runat="server" DataField="PurchaseOrderLineItem.UnitOfPurchase.Code" />
<wx:EditBox id="ebQtyPerUOP" runat="server" DataField="PurchaseOrderLineItem.QuantityPerUnitOfPurchase" DataType="double" />
<wx:EditBox id="ebQuantityOrdered" runat="server" DataField="PurchaseOrderLineItem.QuantityOrdered" DataType="double" Required="true" />
<wx:EditBox id="ebUnitCost" runat="server" DataField="PurchaseOrderLineItem.UnitCost" DataType="double" Required="true" />
