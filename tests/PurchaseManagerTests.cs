/*
 * Checks the purchase manager search: which requisition lines it lists, the quantity still to
 * order, and the need-by date bounds, each of which may be left empty.
 */
using System;
using System.Linq;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Purchasing.Tests
{
	public class PurchaseManagerTests : HostTest
	{
		[Fact]
		public void SearchListsPurchaseLinesStillToOrderWithTheQuantityLeft()
		{
			Assert.True(Host.Open(MM + "PurchaseManagerApplet").IsSuccess);
			Assert.Equal(" ", Control<DropDownBox>("SearchCombo_ddbItemType").Items.Last().Value);

			Assert.True(Host.Click("PerformSearch").IsSuccess);

			// Seed: 2, 3, 4 are A/O/E purchase lines still short; 5 is closed, 6 a materials
			// request, 7 fully ordered, 8 cancelled.
			Assert.Equal(new object[] { 2, 3, 4 }, Keys("gLineItems"));
			Assert.Equal(7.0, Convert.ToDouble(Grid("gLineItems").Rows[0].Cells["QTY"].Value));
		}

		[Fact]
		public void NeedDateRangeLimitsTheSearchAndEachBoundIsOptional()
		{
			Host.Open(MM + "PurchaseManagerApplet");
			Host.Set("srNeedDateFrom", "2026-04-01");
			Host.Click("PerformSearch");
			Assert.Equal(new object[] { 3, 4 }, Keys("gLineItems"));

			Host.Set("srNeedDateFrom", "");
			Host.Set("srNeedDateTo", "2026-05-01");
			Host.Click("PerformSearch");
			Assert.Equal(new object[] { 2, 3 }, Keys("gLineItems"));

			Host.Set("srNeedDateTo", "abc");
			// A bound that is not a date fails the search and leaves the earlier results in place.
			Assert.False(Host.Click("PerformSearch").IsSuccess);
			Assert.Equal(new object[] { 2, 3 }, Keys("gLineItems"));
		}
	}
}
