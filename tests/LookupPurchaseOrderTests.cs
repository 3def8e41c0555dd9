/*
 * Checks the purchase order lookup: its status filter and need-by bounds, the popups that fill its
 * search boxes, and the delete that asks for confirmation first. Orders made by NewOrder take keys
 * 2 and 3 in each test, and the key asserts rely on that.
 */
using System.Linq;
using Welririx.Inventory.MaterialsManagement;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Purchasing.Tests
{
	public class LookupPurchaseOrderTests : HostTest
	{
		[Fact]
		public void StatusListAndNeedByFilterTheOrders()
		{
			NewOrder("V100", PurchaseOrderStatus.Open, "2026-03-01");
			NewOrder("V200", PurchaseOrderStatus.Complete);
			Host.Open(MM + "LookupPurchaseOrderApplet");
			var status = Control<DropDownBox>("SearchCombo_ddPurchaseOrderStatus");
			// The first status entry is All, whose value is a single space.
			Assert.Equal("All= ", status.Items[0].Text + "=" + status.Items[0].Value);
			foreach (string item in new[] { "Approved=A", "Cancelled=C", "Closed=L", "Complete=M", "Draft=D", "Open=O", "Submitted=S" })
				Assert.Contains(item, status.Items.Select(i => i.Text + "=" + i.Value));

			Host.Set("SearchCombo_ddPurchaseOrderStatus", "Complete");
			Host.Click("PerformSearch");
			// Only order 3, the Complete one, matches.
			Assert.Equal(new object[] { 3 }, Keys("gdPurchaseOrderResults"));

			// An order with no need-by date meets no date bound.
			Host.Set("SearchCombo_ddPurchaseOrderStatus", "All");
			Host.Set("ebNeedByTo", "2026-04-01");
			Host.Click("PerformSearch");
			// Order 2's need-by of 2026-03-01 falls before the 2026-04-01 bound, while order 3,
			// with no need-by date, is left out.
			Assert.Equal(new object[] { 2 }, Keys("gdPurchaseOrderResults"));
		}

		[Fact]
		public void PopupIsNarrowedToTheTypedOrderAndReturnsTheChosenKey()
		{
			NewOrder("V100", PurchaseOrderStatus.Open);
			NewOrder("V200", PurchaseOrderStatus.Draft);
			Host.Open(MM + "LookupPurchaseOrderApplet");
			Host.Click("OnClickPurchaseOrderPopup");
			Assert.Equal(new object[] { 2, 3 }, Keys("gdPurchaseOrders"));
			Host.Click("OnOK");
			// OK with no row picked leaves the search box empty.
			Assert.Equal("", Control<EditBox>("SearchEdit_ebPurchaseOrder").Text);

			Host.Set("SearchEdit_ebPurchaseOrder", "3");
			Host.Click("OnClickPurchaseOrderPopup");
			Assert.Equal("Purchase Order", Host.Top.Title);
			// A typed key is carried into the popup's own key box and narrows its list to that
			// order.
			Assert.Equal("3", Control<EditBox>("SearchEdit_ebPurchaseOrderKey").Text);
			Assert.Equal(new object[] { 3 }, Keys("gdPurchaseOrders"));
			Host.Select("gdPurchaseOrders", 1);
			Host.Click("OnOK");
			Assert.Equal("3", Control<EditBox>("SearchEdit_ebPurchaseOrder").Text);
			// After the choice, focus is sent back to the purchase order box.
			Assert.Contains("CmdSetFocus ebPurchaseOrder", Host.Messages);

			Host.Click("OnVendorPopup");
			Assert.Equal("Welririx.Resources.VendorPopupApplet", Host.Top.Moniker);
			Host.Close("V200");
			Assert.Equal("V200", Control<EditBox>("ebVendor").Text);
		}

		[Fact]
		public void DeleteAsksFirstAndRefusesAnOrderWithLineItems()
		{
			NewOrder("V100", PurchaseOrderStatus.Open);
			var line = new PurchaseOrderLineItem();
			line.PurchaseOrder.PurchaseOrderKey = NewOrder("V200", PurchaseOrderStatus.Draft).PurchaseOrderKey;
			line.AddPurchaseOrderLineItem();
			Host.Open(MM + "LookupPurchaseOrderApplet");
			Host.Click("PerformSearch");
			Host.Click("OnClickDeletePurchaseOrder");
			// With no row selected, the delete stops with a message before asking anything.
			Assert.Contains("Select a purchase order first.", Host.Messages.Single());

			Host.Select("gdPurchaseOrderResults", 1);
			Host.Click("OnClickDeletePurchaseOrder");
			Assert.Contains("Delete the selected purchase order?", Host.Messages.Single());
			// Cancel at the confirmation keeps both orders; a second delete confirmed with Ok
			// removes order 2, which has no lines.
			Host.Cancel();
			Assert.Equal(new object[] { 2, 3 }, Keys("gdPurchaseOrderResults"));
			Host.Click("OnClickDeletePurchaseOrder");
			Host.Ok();
			Assert.Equal(new object[] { 3 }, Keys("gdPurchaseOrderResults"));

			Host.Select("gdPurchaseOrderResults", 1);
			Host.Click("OnClickDeletePurchaseOrder");
			Host.Ok();
			// Order 3 holds a line item, so even after Ok it stays in the results.
			Assert.Contains("This purchase order has line items and cannot be deleted.", Host.Messages.Single());
			Assert.Equal(new object[] { 3 }, Keys("gdPurchaseOrderResults"));
		}
	}
}
