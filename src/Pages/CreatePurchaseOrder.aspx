<%@ Page Language="C#" %>
<wx:EditBox id="ebVendor" runat="server" DataField="PurchaseOrder.Vendor.VendorNumber" Required="true" />
<wx:EditBox id="ebDescription" runat="server" DataField="PurchaseOrder.Description" />
<wx:EditBox id="ebNeedByDate" runat="server" DataField="PurchaseOrder.NeedByDate" DataType="date" />
<wx:EditBox id="ebComments" runat="server" DataField="PurchaseOrder.Comments" />
<wx:UserControlContainer id="uccVendorContact" runat="server" Src="Contact.ascx" />
<wx:UserControlContainer id="uccPOContact" runat="server" Src="Contact.ascx" />
<wx:UserControlContainer id="uccInvoiceContact" runat="server" Src="Contact.ascx" />
