using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Welririx.Core.Data;
using Welririx.Inventory.MaterialsManagement;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Purchasing.Tests
{
	/// <summary>Each test gets a host on a new database made from the schema and the seed.</summary>
	public abstract class HostTest : IDisposable
	{
		protected readonly AppletContainer Host = new AppletContainer();
		private readonly string m_Db = Path.Combine(Path.GetTempPath(), "purchasing-" + Guid.NewGuid() + ".db");

		protected HostTest()
		{
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			Database.Path = m_Db;
		}

		public void Dispose() { File.Delete(m_Db); }

		protected const string MM = "Welririx.Inventory.MaterialsManagement.";

		protected T Control<T>(string id) where T : class
		{
			return VisualApplet.AllControls(Host.Top.Root).FirstOrDefault(c => c.ID == id) as T;
		}

		protected Grid Grid(string id) { return Control<Grid>(id); }

		protected string Text(string id) { return Control<EditBox>(id).Text; }

		/// <summary>The titles of the top window's group boxes (the contact boxes).</summary>
		protected IEnumerable<string> GroupBoxTitles() { return VisualApplet.AllControls(Host.Top.Root).OfType<GroupBox>().Select(g => g.GroupBoxTitle); }

		/// <summary>A new order for the vendor, with the status and need-by date given.</summary>
		protected static PurchaseOrder NewOrder(string vendor, PurchaseOrderStatus status = default(PurchaseOrderStatus), string needBy = null)
		{
			var po = new PurchaseOrder { POStatus = status };
			if (needBy != null) po.NeedByDate = DateTime.Parse(needBy);
			po.Vendor.VendorNumber = vendor;
			po.AddPurchaseOrder();
			return po;
		}

		/// <summary>The viewer on a new order for V100 made from requisition line 2 (7 to order), with this node shown.</summary>
		protected void ViewerShowing(string nodeId)
		{
			Host.Open(MM + "PurchaseManagerApplet");
			Host.Click("PerformSearch");
			Host.Select("gLineItems", 1);
			Host.Click("CreateNewPO");
			Host.Set("ebVendor", "V100");
			Host.Click("OnClickSave");
			Host.Click("tpPurchaseOrder:OnClickLineItemsTab", "tabLineItems");
			Host.Node("trPurchaseOrderTree", nodeId);
			Host.Click("OnClickNode");
		}

		protected object[] Keys(string gridId) { return Grid(gridId).Rows.Select(r => r.Key).ToArray(); }
	}
}
