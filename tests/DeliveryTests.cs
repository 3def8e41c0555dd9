using System.Linq;
using Welririx.Core.Data;
using Welririx.Inventory.MaterialsManagement;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Purchasing.Tests
{
	public class DeliveryTests : HostTest
	{
		/// <summary>
		/// Reads the DeliveryStatus cell of every grid row as text, top row first.
		/// </summary>
		private string[] Statuses() { return Grid("grdDeliveries").Rows.Select(r => r.Cells["DeliveryStatus"].Value.ToString()).ToArray(); }

		[Fact]
		public void AddModifyAndDeleteADelivery()
		{
			ViewerShowing("PurchaseOrderLineItem_2_2");
			Host.Click("OnCreatePODelivery");
			Assert.Equal("Add New Delivery", Host.Top.Title);
			Assert.Equal("Hex bolt 10 mm", Control<EditBox>("ebLineItem").Text);
			Assert.Equal("Delivery Contact", Control<GroupBox>("GroupBox123").GroupBoxTitle);
			// Saving with parts ordered but no promise date leaves the Add New Delivery dialog
			// open; only the second save, with a date, stores the delivery.
			Host.Set("ebPartsOrdered", "3");
			Host.Click("OnClickSave");
			Assert.Equal("Add New Delivery", Host.Top.Title);
			Host.Set("ebPromiseDate", "2026-07-01");
			Host.Click("OnClickSave");
			// Key 2 is the delivery made with the order and key 3 the new one, which gets delivery
			// number 2 on its line.
			Assert.Equal(new object[] { 2, 3 }, Keys("grdDeliveries"));
			Assert.Equal(new[] { "Draft", "Draft" }, Statuses());
			Assert.Equal(2, Grid("grdDeliveries").Rows[1].Cells["DeliveryNumber"].Value);

			Host.Click("OnEditPODelivery", 3);
			Assert.Equal("Modify Delivery", Host.Top.Title);
			Host.Set("ebPartsOrdered", "4");
			Host.Click("OnClickSave");
			Assert.Equal(4.0, Grid("grdDeliveries").Rows[1].Cells["PartsOrdered"].Value);

			// Rows are counted from 1, so row 1 is delivery 2, which carries the requisition's
			// purchase request, and its delete is refused.
			Host.Delete("grdDeliveries", 1);
			Host.Click("OnDeletePODelivery");
			Assert.Contains(Host.Messages, m => m.Contains("This delivery has purchase requests and cannot be deleted."));
			// Giving delivery 3 a received quantity of 1 gets its delete refused too; once it is
			// reset to 0 the delete goes through and only delivery 2 is left.
			Database.Execute("UPDATE PurchaseOrderDelivery SET QuantityReceived = @p0 WHERE PurchaseOrderDeliveryKey = @p1", 1, 3);
			Host.Delete("grdDeliveries", 2);
			Host.Click("OnDeletePODelivery");
			Assert.Contains(Host.Messages, m => m.Contains("This delivery has received quantities and cannot be deleted."));
			Database.Execute("UPDATE PurchaseOrderDelivery SET QuantityReceived = @p0", 0);
			Host.Delete("grdDeliveries", 2);
			Host.Click("OnDeletePODelivery");
			Assert.Equal(new object[] { 2 }, Keys("grdDeliveries"));
		}

		[Fact]
		public void ActivateAndCancelTheOrdersOrALinesDeliveries()
		{
			ViewerShowing("PurchaseOrderLineItem_2_2");
			// A second line on order 2, with one Draft delivery of 1 part (key 3), built through
			// the business objects rather than the dialogs.
			var line = new PurchaseOrderLineItem();
			line.PurchaseOrder.PurchaseOrderKey = 2;
			line.AddPurchaseOrderLineItem();
			var delivery = new PurchaseOrderDelivery();
			delivery.PurchaseOrder.PurchaseOrderKey = 2;
			delivery.PurchaseOrderLineItem.PurchaseOrderLineItemKey = line.PurchaseOrderLineItemKey;
			delivery.PartsOrdered = 1;
			delivery.AddPurchaseOrderDelivery();

			// Line 1 is shown; the menu of line 2 acts on line 2.
			Host.Node("trPurchaseOrderTree", "PurchaseOrderLineItem_2_3");
			Host.Click("OnContextMenuClick", "Activate Deliveries");
			Assert.Equal("D 0, O 0", Stored());
			Host.Node("trPurchaseOrderTree", "PurchaseOrderDelivery_2_2");
			Host.Click("OnContextMenuClick", "Receive Parts");
			Host.Set("ebQtyReceived", "5");
			// Delivery 2 gets 5 of its 7 received while it is still Draft.
			Host.Click("OnReceiptDeliverySave");

			// Activate leaves receipts; cancel leaves a Complete delivery.
			Host.Click("OnClickActivatePODeliveries");
			Assert.Contains(Host.Messages, m => m.Contains("The deliveries are active."));
			// The order-wide activate opens delivery 2 and keeps its 5 received.
			Assert.Equal("O 5, O 0", Stored());
			Host.Click("OnContextMenuClick", "Receive Parts");
			// Saving the receipt dialog unchanged receives the rest, 7 in all, and completes
			// delivery 2, so the cancel then turns only delivery 3 to C.
			Host.Click("OnReceiptDeliverySave");
			Host.Click("OnClickCancelPODeliveries");
			Assert.Contains(Host.Messages, m => m.Contains("The deliveries are cancelled."));
			Assert.Equal("M 7, C 0", Stored());
		}

		/// <summary>Each delivery's stored status letter and received quantity, in key order.</summary>
		private static string Stored()
		{
			// Orders by key so the pairs come out as the tests list them, for example "O 5, O 0"
			// for deliveries 2 and 3.
			return string.Join(", ", Database.Query("SELECT DeliveryStatus, QuantityReceived FROM PurchaseOrderDelivery ORDER BY PurchaseOrderDeliveryKey").Rows
				.Cast<System.Data.DataRow>().Select(r => r[0] + " " + r[1]));
		}

		[Fact]
		public void ReceiveCompletesTheDeliveryAndLineAndReturnLowersIt()
		{
			ViewerShowing("PurchaseOrderLineItem_2_2");
			Host.Node("trPurchaseOrderTree", "PurchaseOrderDelivery_2_2");
			Host.Click("OnContextMenuClick", "Receive Parts");
			Assert.Equal("Receive Quantity", Host.Top.Title);
			// The dialog opens with the whole 7 ordered as both the total and the quantity to
			// receive, and nothing returned.
			Assert.Equal(new[] { "7.00", "7.00", "0.00" }, new[] { "ebTotalQuantity", "ebQtyReceived", "ebQtyReturned" }.Select(id => Control<EditBox>(id).Text));
			Host.Click("OnReceiptDeliverySave");
			Assert.Equal("7", Control<EditBox>("ebQuantityReceived").Text);
			Assert.Equal("Complete", Control<DropDownBox>("ddDeliveryStatus").Value);
			Assert.Equal("Complete", Database.Query("SELECT LineItemStatus FROM PurchaseOrderLineItem").Rows[0][0]);

			Host.Click("OnContextMenuClick", "Receive Parts");
			Assert.Equal("7.00", Control<EditBox>("ebTotalQuantity").Text);
			// With all 7 already received, the quantity offered is 0.00 while the total stays
			// 7.00.
			Assert.Equal("0.00", Control<EditBox>("ebQtyReceived").Text);
			Host.Set("ebQtyReturned", "2.5");
			// Returning 2.5 lowers the received total from 7 to 4.5 and moves the delivery back to
			// Open.
			Host.Click("OnReceiptDeliverySave");
			Assert.Equal("4.5", Control<EditBox>("ebQuantityReceived").Text);
			Assert.Equal("Open", Control<DropDownBox>("ddDeliveryStatus").Value);
		}
	}
}
