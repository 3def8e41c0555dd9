/*
 * Checks the purchase order viewer: the order it opens on and its total, the update and
 * next/previous buttons, and the tree of lines, deliveries and requests with the details page each
 * node shows. OrderWithLines builds the order through the business objects, so the viewer is
 * opened straight on its key.
 */
using System.Linq;
using Welririx.Core.Data;
using Welririx.Inventory.MaterialsManagement;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Purchasing.Tests
{
	public class PurchaseOrderViewerTests : HostTest
	{
		/// <summary>An order for V100 holding requisition lines 2 (7 to order) and 3 (4 to order).</summary>
		private static int OrderWithLines()
		{
			PurchaseOrder po = NewOrder("V100");
			var lines = new LineItemSingleCollection();
			foreach (int key in new[] { 2, 3 })
			{
				// Each requisition line is loaded by key before being added, so
				// AddRequisitionLineItem gets filled objects.
				var line = new LineItemSingle { LineItemSingleKey = key };
				line.LoadByKey();
				lines.Add(line);
			}
			po.AddRequisitionLineItem(lines);
			// Setting every line's cost to 2.5 gives a total of (7 + 4) × 2.5 = 27.5.
			Database.Execute("UPDATE PurchaseOrderLineItem SET UnitCost = @p0", 2.5);
			return po.PurchaseOrderKey;
		}

		[Fact]
		public void OpensOnTheOrderWithItsTotalAndContacts()
		{
			int key = OrderWithLines();
			Assert.True(Host.Open(MM + "PurchaseOrderInfoViewerApplet", key).IsSuccess);
			Assert.Equal("27.5", Text("ebPOTotalCost"));
			Assert.Equal("V100", Text("ebVendor"));
			Assert.Equal(new[] { "Vendor Contact", "P.O. Contact", "Invoice Contact" }, GroupBoxTitles());

			// Key 1 is not an order; the open fails with a message and no window is added.
			Assert.Contains("Not a valid PurchaseOrderKey", Host.Open(MM + "PurchaseOrderInfoViewerApplet", 1).Message);
			Assert.Single(Host.Windows);
		}

		[Fact]
		public void TabsUpdateAndNextRecord()
		{
			int key = OrderWithLines();
			PurchaseOrder other = NewOrder("V200");
			Host.Open(MM + "PurchaseOrderInfoViewerApplet", key);

			Host.Set("ebDescription", "Urgent");
			Host.Click("OnClickUpdatePurchaseOrder");
			Assert.Contains("CmdUpdateRecordSuccess ", Host.Messages);
			Host.Set("ebVendor", "");
			Host.Set("ebDescription", "Not stored");
			Host.Click("OnClickUpdatePurchaseOrder");
			// With the vendor cleared, the second update stores nothing, so the description stays
			// Urgent.
			Assert.Equal("Urgent", Database.Query("SELECT Description FROM PurchaseOrder WHERE PurchaseOrderKey = @p0", key).Rows[0][0]);

			Host.Click("tpPurchaseOrder:OnClickCommentsTab", "tabComments");
			Assert.Equal("tabComments", Control<TabPane>("tpPurchaseOrder").CurrentTab.ID);
			Assert.NotNull(Control<EditBox>("ebComments"));

			Host.Click("InfoNextButtonClicked");
			Assert.Equal("tabPOInformation", Control<TabPane>("tpPurchaseOrder").CurrentTab.ID);
			// Next moves to the other order and back to the information tab; that order has no
			// lines, hence a total of 0.
			Assert.Equal(other.PurchaseOrderKey.ToString(), Text("ebPurchaseOrderKey"));
			Assert.Equal("0", Text("ebPOTotalCost"));
			Host.Click("InfoNextButtonClicked");
			// A second Next stays on the V200 order, and two Previous clicks bring back the first
			// one with its 27.5.
			Assert.Equal("V200", Text("ebVendor"));
			Host.Click("InfoPreviousButtonClicked");
			Host.Click("InfoPreviousButtonClicked");
			Assert.Equal(key.ToString(), Text("ebPurchaseOrderKey"));
			Assert.Equal("27.5", Text("ebPOTotalCost"));
		}

		[Fact]
		public void TreeExpandsOrderLineDeliveryAndShowsEachDetailsPage()
		{
			int key = OrderWithLines();
			Host.Open(MM + "PurchaseOrderInfoViewerApplet", key);
			Host.Click("tpPurchaseOrder:OnClickLineItemsTab", "tabLineItems");
			Tree tree = Control<Tree>("trPurchaseOrderTree");
			TreeNodeWeb root = tree.RootNode.Children.Single();
			// In the ids seen here, the middle number is the parent's key and the last the node's
			// own; the order node has parent 0.
			Assert.Equal("PurchaseOrder_0_" + key, root.NodeId);
			Assert.Equal(2, Grid("grdLineItems").Rows.Count);

			Host.Node("trPurchaseOrderTree", root.NodeId);
			Host.Click("OnExpandNode");
			TreeNodeWeb line = root.Children[0];
			Assert.Equal("Line 1: P-100", line.DisplayText);
			Assert.Equal(new[] { "Activate Deliveries", "Cancel Deliveries" }, line.ContextMenu.Select(m => m.Text));

			Host.Node("trPurchaseOrderTree", line.NodeId);
			Host.Click("OnExpandNode");
			TreeNodeWeb delivery = line.Children.Single();
			Assert.Equal("Delivery 1 (03/01/2026)", delivery.DisplayText);
			Assert.Equal("Receive Parts", delivery.ContextMenu.Single().Text);

			Host.Node("trPurchaseOrderTree", delivery.NodeId);
			Host.Click("OnExpandNode");
			Assert.Equal("Requisition 2 - 1", delivery.Children.Single().DisplayText);
			// The request node ends the tree.
			Assert.False(delivery.Children.Single().MightHaveChildren);

			Host.Click("OnClickNode");
			Assert.Equal("7", Text("ebPartsOrdered"));
			Assert.Equal(new object[] { delivery.NodeId.Split('_')[2] + "-2" }, Keys("grdRequests"));
			Host.Node("trPurchaseOrderTree", line.NodeId);
			Host.Click("OnClickNode");
			Assert.Equal("P-100", Text("ebPartNumber"));
			// The line's details page shows its part and its one delivery.
			Assert.Single(Grid("grdDeliveries").Rows);
		}
	}
}
