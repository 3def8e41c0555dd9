<%@ Page Language="C#" %>
<wx:EditBox id="ebLineItem" runat="server" DataField="PurchaseOrderDelivery.PurchaseOrderLineItem.Description" />
<wx:EditBox id="ebDeliveryNumber" runat="server" DataField="PurchaseOrderDelivery.DeliveryNumber" />
<wx:EditBox id="ebPromiseDate" runat="server" DataField="PurchaseOrderDelivery.PromiseDate" DataType="date" Required="true" />
<wx:EditBox id="ebPartsOrdered" runat="server" DataField="PurchaseOrderDelivery.PartsOrdered" DataType="double" Required="true" />
<wx:DropDownBox id="ddDeliveryStatus" runat="server" DataField="PurchaseOrderDelivery.DeliveryStatus" />
<wx:UserControlContainer id="uccDeliveryContact" runat="server" Src="Contact.ascx" />
