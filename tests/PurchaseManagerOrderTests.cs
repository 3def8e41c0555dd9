/*
 * Checks how the purchase manager turns selected requisition lines into purchase orders. The order
 * is either a new one made in a modal dialog or an existing one picked from the lookup in select
 * mode; the manager's popups are checked too. The stored rows are read to see that order lines,
 * deliveries, purchase requests and the requisition's ordered quantity agree.
 */
using System.Linq;
using Welririx.Core.Data;
using Welririx.Inventory.MaterialsManagement;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Purchasing.Tests
{
	public class PurchaseManagerOrderTests : HostTest
	{
		/// <summary>
		/// Rows are given from 1 in the order of the search results; passing none selects nothing.
		/// </summary>
		private void SearchAndSelect(params int[] rows)
		{
			Host.Open(MM + "PurchaseManagerApplet");
			Host.Click("PerformSearch");
			Host.Select("gLineItems", rows);
		}

		/// <summary>
		/// Converts the first cell of the first row to double, so counts and quantities compare the
		/// same way whatever type the query returns.
		/// </summary>
		private static double Scalar(string sql, params object[] args) { return System.Convert.ToDouble(Database.Query(sql, args).Rows[0][0]); }

		[Fact]
		public void NewOrderTakesTheSelectedLinesAndOpensTheViewer()
		{
			SearchAndSelect(1, 2);
			Host.Click("CreateNewPO");
			Assert.Equal("modal", Host.Top.Kind);
			Host.Set("ebVendor", "V100");
			Assert.True(Host.Click("OnClickSave").IsSuccess);

			Assert.IsType<PurchaseOrderInfoViewerApplet>(Host.Top.Applet);
			Assert.Equal("2", Control<EditBox>("ebPurchaseOrderKey").Text);
			Assert.Equal("O", Database.Query("SELECT POStatus FROM PurchaseOrder WHERE PurchaseOrderKey = @p0", 2).Rows[0][0]);
			// Line 2: 12 requested, 5 ordered before -> 7 more; line 3: 4.
			Assert.Equal(new[] { 7.0, 4.0 }, Database.Query("SELECT QuantityOrdered FROM PurchaseOrderLineItem WHERE PurchaseOrder = @p0 ORDER BY POLineNumber", 2).Rows.Cast<System.Data.DataRow>().Select(r => System.Convert.ToDouble(r[0])));
			Assert.Equal(7.0, Scalar("SELECT PartsOrdered FROM PurchaseOrderDelivery d JOIN PurchaseOrderRequest r ON r.PurchaseOrderDelivery = d.PurchaseOrderDeliveryKey WHERE r.RequisitionLine = @p0", 2));
			// The requisition line's ordered quantity rises by those 7 to its full 12.
			Assert.Equal(12.0, Scalar("SELECT QuantityOrdered FROM LineItemSingle WHERE LineItemSingleKey = @p0", 2));

			Host.Close();
			Host.Click("PerformSearch");
			Assert.Equal(new object[] { 4 }, Keys("gLineItems"));

			// A line whose part is gone stops the order at its line item.
			Database.Execute("UPDATE LineItemSingle SET PartCatalog = @p0 WHERE LineItemSingleKey = @p1", 4, 4);
			Host.Select("gLineItems", 1);
			Host.Click("CreateNewPO");
			Host.Set("ebVendor", "V100");
			Host.Click("OnClickSave");
			Assert.Equal(2.0, Scalar("SELECT COUNT(*) FROM PurchaseOrderDelivery"));
			Assert.Equal(0.0, Scalar("SELECT QuantityOrdered FROM LineItemSingle WHERE LineItemSingleKey = @p0", 4));
		}

		[Fact]
		public void NoSelectedLineShowsAMessageAndOpensNothing()
		{
			SearchAndSelect();
			Host.Click("CreateNewPO");
			Host.Click("AddExistingPO");
			// Neither button opens a window while no line is selected.
			Assert.Single(Host.Windows);
			Assert.Contains("Select at least one requisition line first.", Host.Messages.Single());
		}

		[Fact]
		public void ExistingOrderIsPickedInSelectModeAndTakesTheLines()
		{
			PurchaseOrder po = NewOrder("V200", PurchaseOrderStatus.Approved);

			SearchAndSelect(3);
			Host.Click("AddExistingPO");
			// In select mode the status list offers only Approved and Draft.
			Assert.Equal(new[] { "A", "D" }, Control<DropDownBox>("SearchCombo_ddPurchaseOrderStatus").Items.Select(i => i.Value));
			NavigationItem ok = Control<NavigationBar>("nbPOLookup").Items[1];
			Assert.Equal("OnSelect", ok.ClickRuleId);
			Assert.Equal(Button.PredefinedButtons.ContextAlternateOk, ok.PredefinedType);
			// The select-mode navigation item sits at index 1 and calls OnSelect, and the key
			// column has no zoom.
			Assert.Equal("", Grid("gdPurchaseOrderResults").Columns["gcPurchaseOrderKey"].Zoom);

			Host.Click("PerformSearch");
			Assert.Equal(new object[] { po.PurchaseOrderKey }, Keys("gdPurchaseOrderResults"));
			Host.Select("gdPurchaseOrderResults", 1);
			Host.Click("OnSelect");

			Assert.IsType<PurchaseOrderInfoViewerApplet>(Host.Top.Applet);
			Assert.Equal(20.0, Scalar("SELECT QuantityOrdered FROM PurchaseOrderLineItem WHERE PurchaseOrder = @p0", po.PurchaseOrderKey));
		}

		[Fact]
		public void StockAreaPopupAnswerFillsTheBoxAndNoChoiceKeepsIt()
		{
			Host.Open(MM + "PurchaseManagerApplet");
			Host.Click("OpenStockAreaPopup");
			Assert.Equal("Welririx.Inventory.Setup.StockAreaPopupApplet", Host.Top.Moniker);
			// The stock area popup is opened with true and the current, empty, area.
			Assert.Equal(new object[] { true, "" }, Host.Top.Args);
			Host.Close("EAST");
			Assert.Equal("EAST", Control<EditBox>("ebStockArea").Text);
			Host.Click("OpenStockAreaPopup");
			// Closing with false keeps the area already chosen.
			Host.Close(false);
			Assert.Equal("EAST", Control<EditBox>("ebStockArea").Text);

			Host.Click("OnRequisitionInfoviewer", 5);
			Assert.Equal(MM + "RequisitionInfoviewerApplet", Host.Top.Moniker);
			Assert.Equal(new object[] { 5 }, Host.Top.Args);
		}

		[Fact]
		public void OrderCreatedFromTheMenuGoesHomeAndOpensTheViewer()
		{
			Host.Open(MM + "CreatePurchaseOrderApplet");
			// The create dialog shows the vendor, P.O. and invoice contact boxes in that order.
			Assert.Equal(new[] { "Vendor Contact", "P.O. Contact", "Invoice Contact" }, GroupBoxTitles());
			Host.Click("OnClickSave");
			Assert.Equal("Required", Control<EditBox>("ebVendor").ValidationMessage);
			Assert.Equal(0, Scalar("SELECT COUNT(*) FROM PurchaseOrder"));

			Host.Click("OnVendorPopup");
			Host.Close("V200");
			Assert.Equal("V200", Control<EditBox>("ebVendor").Text);
			Host.Click("OnClickSave");
			// After the save the create window is gone, and the viewer on the new order is the
			// host's only window.
			Assert.Single(Host.Windows);
			Assert.IsType<PurchaseOrderInfoViewerApplet>(Host.Top.Applet);
			Assert.Equal("V200", Control<EditBox>("ebVendor").Text);
		}
	}
}
