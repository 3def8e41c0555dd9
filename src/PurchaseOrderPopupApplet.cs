/*
 * Provides a purchase order search popup that can open already filtered to one purchase order key.
 * InitView saves the key in state, and InitialLoad and PerformInitialSearch read it back. If the
 * key is present, it fills the key edit box and drives an equality search. CleanUpStateSettings
 * removes it.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Search;

namespace Welririx.Inventory.MaterialsManagement
{
	public class PurchaseOrderPopupApplet : SearchApplet	
	{
		#region Defined constants

		private const string m_sProductFamily = "Inventory.MaterialsManagement";
		private const string m_SVPurchaseOrderKey = "PurchaseOrderKey";

		#endregion

		#region Strings
		private const string m_PURCHASEORDERKEY_SEARCHPage = "PurchaseOrderPopup.ascx";

		#endregion

		#region methods
		protected override string PageUrl
		{
			get { return PagePath + "/" + m_PURCHASEORDERKEY_SEARCHPage; }
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			// Dropping the key stops a later open without a key from reusing the old filter in
			// PerformInitialSearch.
			ClearStateValue(m_SVPurchaseOrderKey);				
		}

		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;
			result += base.SetDefaultValues();
			result += base.CompList.Clear();
			base.CompList.Add("Welririx.Inventory.MaterialsManagement.PurchaseOrder", "PurchaseOrder"); // so the results will be in the correct form

			return result;
		}
		protected override Result InitialLoad()
		{
			Result result = Result.Success;

			// A null state value means no key was saved, so the edit box keeps its text.
			if (GetStateValue(m_SVPurchaseOrderKey) != null)
			{	
				object oPurchaseOrderKey = GetStateValue(m_SVPurchaseOrderKey);
				EditBox ebPurchaseOrderKey = FindControl("SearchEdit_ebPurchaseOrderKey") as EditBox;

				if (ebPurchaseOrderKey != null)
				{

                    ebPurchaseOrderKey.Text = Converter.CastToString(oPurchaseOrderKey);
				}				
			}

			// Results accumulate, so a failure in the base load blocks the initial search below.
			result += base.InitialLoad();

			if (result.IsSuccess)
			{
				result += this.PerformInitialSearch();
			}
		
			return result;
		}

		public Result InitView(int p_iPurchaseOrderKey)
		{
			Result result = Result.Success;

			// Keys at or below NullDefault.IntDefault are not saved. For example, passing the
			// default itself leads to an unfiltered search.
			if(p_iPurchaseOrderKey > NullDefault.IntDefault)
				SaveStateValue(m_SVPurchaseOrderKey, p_iPurchaseOrderKey);
			DefaultTitle = "Purchase Order";
			result += base.InitView(true , false, PageUrl);
			return result;

		}
		
		public Result PerformInitialSearch()
		{
			Result result = Result.Success;
			object passingObject = GetStateValue(m_SVPurchaseOrderKey);
			if (passingObject != null)
			{
				DBOperativeCollection collection = new DBOperativeCollection();
				// Matches only the purchase order whose key equals the saved value cast to int.
				collection.Add(new IDOperativeByCommonID(m_sProductFamily, "PurchaseOrder.PurchaseOrderKey", ComparisonOperator.Equal, Converter.CastToInt(passingObject)));
				result += base.PerformSearch(collection, true);
			}
			else
			{
				// With no saved key, the base search runs without extra criteria.
				result += base.PerformSearch();
			}

			return result;
		}

		#endregion
	}
}
