<%@ Control Language="C#" %>
<wx:EditBox id="ebPurchaseOrderKey" runat="server" DataField="PurchaseOrder.PurchaseOrderKey" />
<wx:EditBox id="ebVendor" runat="server" DataField="PurchaseOrder.Vendor.VendorNumber" Required="true" />
<wx:DropDownBox id="ddPOStatus" runat="server" DataField="PurchaseOrder.POStatus" />
<wx:EditBox id="ebNeedByDate" runat="server" DataField="PurchaseOrder.NeedByDate" DataType="date" />
<wx:EditBox id="ebDescription" runat="server" DataField="PurchaseOrder.Description" />
<wx:UserControlContainer id="uccVendorContact" runat="server" Src="Contact.ascx" />
<wx:UserControlContainer id="uccPOContact" runat="server" Src="Contact.ascx" />
<wx:UserControlContainer id="uccInvoiceContact" runat="server" Src="Contact.ascx" />
