/*
 * UI tests drive a purchase order delivery viewer through the host to attach, edit and delete
 * purchase requests tied to requisition lines. Each test starts from the seeded
 * PurchaseOrderDelivery_2_2 view. The Attach helper walks the create dialog through the
 * requisition popup to a save, and the test then checks what was refused. Some steps first change
 * LineItemSingle rows with SQL so the dialog opens on a given status.
 */
using System.Linq;
using Welririx.Core.Data;
using Welririx.Inventory.MaterialsManagement;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Purchasing.Tests
{
	public class RequestTests : HostTest
	{
		/// <summary>
		/// Leaves the dialog open after saving, so callers read its title and messages before
		/// closing it.
		/// </summary>
		private void Attach(int requisition, int line)
		{
			Host.Click("OnCreatePORequest");
			Host.Click("OnClickRequisitionPopup");
			// Checks which popup is on top before it is closed with a pick, so a wrong popup fails
			// here and not at the save.
			Assert.Equal("Welririx.Inventory.Transactions.RequisitionLineItemPopupApplet", Host.Top.Moniker);
			Host.Close(requisition, line);
			Host.Click("OnClickSave");
		}

		[Fact]
		public void AttachOnlyAnOpenMaterialsRequestLineOnce()
		{
			ViewerShowing("PurchaseOrderDelivery_2_2");
			Attach(2, 2);
			Assert.Equal("Attach Purchase Request", Host.Top.Title);
			Assert.Contains("This requisition line cannot be attached to a purchase order.", Host.Messages.Single());
			Host.Close();
			Attach(9, 9);
			Assert.Equal("Attach Purchase Request", Host.Top.Title);
			Assert.Empty(Host.Messages);
			Host.Close();

			// A line picked after a refused save reaches its box and the save attaches it.
			Host.Click("OnCreatePORequest");
			// A blank number fails the first save, which proves that a later pick still fills the
			// box.
			Host.Set("ebPORequestNo", "");
			Host.Click("OnClickSave");
			Assert.Equal("Required", Control<EditBox>("ebPORequestNo").ValidationMessage);
			Host.Click("OnClickRequisitionPopup");
			Host.Close(3, 1);
			Assert.Equal("3", Text("ebPORequestNo"));
			Host.Set("ebRequestedQuantity", "2.5");
			Host.Click("OnClickSave");
			Assert.IsType<PurchaseOrderInfoViewerApplet>(Host.Top.Applet);
			// The new request appears as 2-6 beside the existing 2-2.
			Assert.Equal(new object[] { "2-2", "2-6" }, Keys("grdRequests"));

			Attach(3, 1);
			Assert.Contains(Host.Messages, m => m.Contains("This requisition line is already attached to the delivery."));
			Host.Close();

			// Moving the first request onto requisition 3 line 1 would make a second one.
			Host.Click("OnEditPORequest", "2-2");
			// The edit is refused, and the grid still holds the same two keys.
			Host.Set("ebPORequestNo", "3");
			Host.Click("OnClickSave");
			Assert.Contains("This requisition line is already attached to the delivery.", Host.Messages.Single());
			Host.Close();
			Assert.Equal(new object[] { "2-2", "2-6" }, Keys("grdRequests"));
		}

		[Fact]
		public void UnitPopupFillsBothBoxes()
		{
			ViewerShowing("PurchaseOrderDelivery_2_2");
			Host.Click("OnCreatePORequest");
			Host.Click("OnClickUOMPopup");
			Host.Select("gResults", 1);
			Host.Click("OnOK");
			Assert.Equal("EA", Control<EditBox>("ebRequestedQtyUOM").Text);
			Assert.Equal("EA", Control<EditBox>("ebQtyReceivedUOM").Text);
		}

		[Fact]
		public void ModifyShowsAClosedLinesStatusThenDelete()
		{
			ViewerShowing("PurchaseOrderDelivery_2_2");
			// Status L on item 2 shows as CLOSED in the modify dialog.
			Database.Execute("UPDATE LineItemSingle SET Status = @p0 WHERE LineItemSingleKey = @p1", "L", 2);
			Host.Click("OnEditPORequest", "2-2");
			Assert.Equal("Modify Purchase Request", Host.Top.Title);
			Assert.Equal("CLOSED", Control<EditBox>("ebRequestStatus").Text);
			Assert.Equal("1", Control<EditBox>("ebRequestLineNumber").Text);
			Host.Close();

			Database.Execute("UPDATE LineItemSingle SET Status = @p0, RequestType = @p1 WHERE LineItemSingleKey = @p2", "A", "M", 2);
			Host.Click("OnEditPORequest", "2-2");
			Host.Set("ebPORequestNo", "");
			Host.Click("OnClickSave");
			// The refused save keeps the blank text and flags the box Required.
			Assert.Equal("", Text("ebPORequestNo"));
			Assert.Equal("Required", Control<EditBox>("ebPORequestNo").ValidationMessage);
			Host.Set("ebPORequestNo", "2");
			Host.Set("ebRequestedQuantity", "5");
			Host.Click("OnClickSave");
			Assert.Equal(5.0, System.Convert.ToDouble(Grid("grdRequests").Rows[0].Cells["RequestedQuantity"].Value));

			Host.Delete("grdRequests", 1);
			Host.Click("OnDeletePORequest");
			// The delete button removes the chosen row, leaving the grid empty.
			Assert.Empty(Grid("grdRequests").Rows);
		}
	}
}
