/*
 * Checks the line item dialog opened from the viewer's line items tab. It covers how the part,
 * unit, vendor part and manufacturer boxes are filled from typed values and popups, when a save is
 * held back, and how line totals reach the order total. Each test makes its own order through
 * Viewer, and Host.Close with a value stands for the popup's answer.
 */
using System.Linq;
using Welririx.Core.Data;
using Welririx.Inventory.MaterialsManagement;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Purchasing.Tests
{
	public class LineItemTests : HostTest
	{
		/// <summary>
		/// Key of the order Viewer made; the stored-row queries filter on it.
		/// </summary>
		private int m_Order;

		/// <summary>The viewer on a new order for V100, on its line items tab.</summary>
		private void Viewer(string vendor = "V100")
		{
			// NewOrder stores the order before the viewer opens, so the viewer loads it by key.
			m_Order = NewOrder(vendor).PurchaseOrderKey;
			Host.Open(MM + "PurchaseOrderInfoViewerApplet", m_Order);
			Host.Click("tpPurchaseOrder:OnClickLineItemsTab", "tabLineItems");
		}

		[Fact]
		public void AddLineFillsPartUnitAndVendorPartThenSaves()
		{
			Viewer();
			Host.Click("OnCreateLineItem");
			Assert.Equal("Add New Line Item", Host.Top.Title);
			Assert.True(Control<EditBox>("ebPartNumber").Required);
			Host.Set("ddItemType", "Nonstocked");
			Host.Click("OnChangeItemType");
			// After OnChangeItemType, the Nonstocked type makes the part number optional.
			Assert.False(Control<EditBox>("ebPartNumber").Required);

			Host.Set("ebPartNumber", "NOPE");
			Host.Click("OnChangePartNumber");
			// An unknown part number leaves the description empty rather than failing the click.
			Assert.Equal("", Text("ebDescription"));
			Host.Click("ebPartNumber:OnClickPartPopup");
			// The part popup is given the typed text as its argument, and its answer P-200 fills
			// the description and ebVendorPartNumber.
			Assert.Equal(new object[] { "NOPE" }, Host.Top.Args);
			Host.Close("P-200");
			Assert.Equal("Safety gloves", Text("ebDescription"));
			Assert.Equal("BOX", Text("ebVendorPartNumber"));

			Host.Click("OnClickUOMPopup");
			Host.Select("gResults", 3);
			Host.Click("OnOK");
			Assert.Equal("CS", Text("ebUnitOfPurchase"));
			Host.Set("ebVendorPartUnitOfPurchase", "ZZ");
			Host.Click("OnChangeUOM");
			// A unit code that is not found is marked on the box itself, not shown as a message.
			Assert.Equal("Unknown unit of measure.", Control<EditBox>("ebVendorPartUnitOfPurchase").ValidationMessage);

			Host.Set("ebVendorPart", "AC-100");
			Host.Click("OnChangeVendorPart");
			Assert.Equal("50", Text("ebQtyPerUOP"));
			// A vendor part found for the order's vendor sets both its quantity per unit of
			// purchase (50) and its unit (BOX).
			Assert.Equal("BOX", Text("ebUnitOfPurchase"));
			Host.Click("OnVendorCatalogPopup");
			// The popup gets the order's vendor key (2 here, 0 in
			// VendorPartNeedsAVendorOnTheOrder) and the typed vendor part; answering 3 loads that
			// catalog entry's 12 per unit.
			Assert.Equal(new object[] { 2, "AC-100" }, Host.Top.Args);
			Host.Close(3);
			Assert.Equal("12", Text("ebQtyPerUOP"));
			Host.Click("OnManufacturerPopup");
			Host.Close("M10");
			Assert.Equal("M10", Text("ebManufacturer"));

			Host.Set("ebQuantityOrdered", "");
			Host.Click("OnClickSave");
			// An empty quantity holds the dialog open and stores nothing.
			Assert.Equal("Add New Line Item", Host.Top.Title);
			Host.Set("ebQuantityOrdered", "3");
			Host.Set("ebUnitCost", "1.2");
			Host.Click("OnClickSave");

			Assert.IsType<PurchaseOrderInfoViewerApplet>(Host.Top.Applet);
			// 3 ordered at 1.2 each gives 3.6.
			Assert.Equal("3.6", Text("ebPOTotalCost"));
			var row = Database.Query("SELECT POLineNumber, LineItemStatus, UnitOfPurchase, LineItemType FROM PurchaseOrderLineItem WHERE PurchaseOrder = @p0", m_Order).Rows[0];
			Assert.Equal(new object[] { 1, "Open", "CS", "N" }, row.ItemArray);
			Assert.Single(Grid("grdLineItems").Rows);

			// A line with no part.
			Host.Click("OnCreateLineItem");
			Host.Set("ddItemType", "Nonstocked");
			Host.Click("OnChangeItemType");
			Host.Set("ebDescription", "Freight charge");
			Host.Set("ebQuantityOrdered", "2");
			Host.Set("ebUnitCost", "10");
			Host.Click("OnClickSave");
			// The second line adds 2 × 10 = 20, so the total is 3.6 + 20 = 23.6, and its missing
			// part shows as an empty cell.
			Assert.Equal("23.6", Text("ebPOTotalCost"));
			Assert.Equal("", Grid("grdLineItems").Rows[1].Cells["PartCatalog.PartNumber"].Value);
		}

		[Fact]
		public void VendorPartNeedsAVendorOnTheOrder()
		{
			Viewer("V100");
			// The order loses its vendor only in the database, after the viewer has loaded it.
			Database.Execute("UPDATE PurchaseOrder SET Vendor = @p0", System.DBNull.Value);
			Host.Click("OnCreateLineItem");
			Host.Set("ebVendorPart", "AC-100");
			Host.Click("OnChangeVendorPart");
			Assert.Contains("The purchase order needs a vendor first.", Host.Messages.Single());
			Host.Set("ebPartNumber", "P-100");
			Host.Set("ebQuantityOrdered", "1");
			Host.Set("ebUnitCost", "1");
			Host.Click("OnClickSave");
			// In this state the save with P-100, a quantity and a cost stores no line.
			Assert.Equal(0, Database.Query("SELECT COUNT(*) FROM PurchaseOrderLineItem").Rows[0][0]);

			Host.Click("OnVendorCatalogPopup");
			Assert.Equal(new object[] { 0, "AC-100" }, Host.Top.Args);
		}

		[Fact]
		public void ModifyThenDeleteAndALineWithDeliveriesIsRefused()
		{
			Viewer();
			Host.Click("OnCreateLineItem");
			Host.Set("ebPartNumber", "P-100");
			Host.Set("ebManufacturer", "M10");
			Host.Set("ebVendorPart", "AC-100");
			Host.Set("ebQuantityOrdered", "2");
			Host.Set("ebUnitCost", "1");
			Host.Click("OnClickSave");
			int key = (int)Grid("grdLineItems").Rows[0].Key;

			Host.Click("OnEditLineItem", key);
			Assert.Equal("Modify Line Item", Host.Top.Title);
			Assert.Equal("2", Text("ebQuantityOrdered"));
			Assert.Equal("M10", Text("ebManufacturer"));
			Host.Set("ebQuantityOrdered", "abc");
			Host.Click("OnClickSave");
			// Two saves with "abc" both keep the dialog open and the typed text, and mark the box
			// "Not a valid double".
			Host.Click("OnClickSave");
			Assert.Equal("Modify Line Item", Host.Top.Title);
			Assert.Equal("abc", Text("ebQuantityOrdered"));
			Assert.Equal("Not a valid double", Control<EditBox>("ebQuantityOrdered").ValidationMessage);
			Host.Set("ebQuantityOrdered", "6");
			Host.Set("ebManufacturer", "");
			Host.Set("ebVendorPart", "");
			Host.Click("OnClickSave");
			// Clearing the manufacturer and vendor part still saves; 6 at 1 gives a total of 6,
			// and reopening shows both stayed empty.
			Assert.Equal("6", Text("ebPOTotalCost"));
			Host.Click("OnEditLineItem", key);
			Assert.Equal(new[] { "", "" }, new[] { Text("ebManufacturer"), Text("ebVendorPart") });
			Host.Close();

			var delivery = new PurchaseOrderDelivery();
			delivery.PurchaseOrderLineItem.PurchaseOrderLineItemKey = key;
			// A delivery added straight through the business object blocks the delete of its line.
			delivery.AddPurchaseOrderDelivery();
			Host.Delete("grdLineItems", 1);
			Host.Click("OnDeleteLineItem");
			Assert.Contains(Host.Messages, m => m.Contains("This line item has deliveries and cannot be deleted."));

			// With the deliveries gone, the line deletes and the total falls back to 0.
			Database.Execute("DELETE FROM PurchaseOrderDelivery");
			Host.Delete("grdLineItems", 1);
			Host.Click("OnDeleteLineItem");
			Assert.Empty(Grid("grdLineItems").Rows);
			Assert.Equal("0", Text("ebPOTotalCost"));
		}
	}
}
