/*
 * Searches purchase-request line items that still have quantity left to order and attaches
 * selected ones to a new or existing purchase order. PerformSearch builds the filter collection,
 * and LoadGridData changes each quantity shown into the quantity still to be ordered. CreateNewPO
 * and AddExistingPO require a grid selection and open a modal child applet with
 * OpenPurchaseOrderInfoviewer as the callback. That callback loads the order by the returned key,
 * adds the selected line items to it and opens its info viewer. A stock area popup writes its
 * choice back into the ebStockArea box.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Search;
namespace Welririx.Inventory.MaterialsManagement
{
    public class PurchaseManagerApplet : SearchApplet
    {
        /// <summary>
        /// CompList key for the line item collection registered in SetDefaultValues.
        /// </summary>
        private const string bo_RequisitionLineItems = "LineItems";

        protected override string PageUrl
        {
            get { return PagePath + "/PurchaseManager/PurchaseManagerMain.ascx"; }
        }
        #region CONSTURCTOR
        /// <summary>
        /// Defualt Constructor
        /// </summary>
        public PurchaseManagerApplet()
            : base()
        {

        }
        #endregion CONSTURCTOR

        protected override Result SetDefaultValues()
        {
            Result res = Result.Success;
            res += base.SetDefaultValues();
            CompList.Add("Welririx.Inventory.MaterialsManagement.LineItemSingleCollection", bo_RequisitionLineItems);
            return res;
        } // SetDefaultValues
        protected override void SaveStateSettings()
        {
            base.SaveStateSettings();
        }
        protected override Result RetrieveStateSettings()
        {
            return base.RetrieveStateSettings();
        } // RetrievStateSettings
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

        }// CleanUpStateSettings
        public override Result InitView()
        {
            Result result = Result.Success;
            result += base.InitView(false, PageUrl);
            return result;
        }


        protected override Result InitialLoad()
        {
            // An empty decorated name means the item type drop-down is not on the page, and the
            // "All" entry is skipped.
            string ddbid = GetDecoratedName("SearchCombo_ddbItemType");
            if (ddbid.Length > 0)
            {
                DropDownBox ddb = (DropDownBox)FindControl(ddbid);
                if (ddb != null)
                {
                    string allstr = LoadLocalString("All");
                    // Adds an entry labelled with the localized "All" text to the item type list
                    // before the base load fills the page.
                    DropDownItem dd = new DropDownItem(allstr, " ", "");
                    ddb.Items.Add(dd);
                }
            }

            return base.InitialLoad();
        }
        public override Result PerformSearch()
        {
            Result result = Result.Success;

            DBOperativeCollection oc = new DBOperativeCollection();
            DBOperativeCollection ToLoadOpColl = new DBOperativeCollection();

            string product = "Inventory.MaterialsManagement";
            string target = "LineItemSingle";

            target = "LineItemSingle.Status";
            // The three status tests form one nested group built with OR and joined to the other
            // filters with AND, so a row passes when its status is A, O or E.
            ToLoadOpColl.Add(new IDOperativeByCommonID(product, target, ComparisonOperator.Equal, 'A'));
            ToLoadOpColl.Add(new IDOperativeByCommonID(product, target, ComparisonOperator.Equal, 'O'));
            ToLoadOpColl.Add(new IDOperativeByCommonID(product, target, ComparisonOperator.Equal, 'E'));
            oc.Add(new IDOpNestCollection(ToLoadOpColl, Concatinator.OR, Concatinator.AND));

            //Only show requests which are for Purchase 
            target = "LineItemSingle.RequestType";
            oc.Add(new IDOperativeByCommonID(product, target, ComparisonOperator.Equal, 'P'));
            //Getting the  Date DirtyFields set in order to only return Needdate > and < 
            SearchRange NeedDateRange = (SearchRange)GetControlValueContaining("srNeedDate");
            DateTime NeedDateLesserValue = NullDefault.DateTimeDefault;
            DateTime NeedDateGreaterValue = NullDefault.DateTimeDefault;
            // Date filtering applies only when the range control has exactly two items; otherwise
            // no need-date bound is added.
            if ((NeedDateRange != null) && (NeedDateRange.Items.Count == 2))
            {
                //First TextBox is for lessthan values
                if (((TextBox)NeedDateRange.Items[0]).Text != "")
                {
                    // Text that is not a date stops the search with an error.
                    if (!DateTime.TryParse(((TextBox)NeedDateRange.Items[0]).Text, out NeedDateLesserValue))
                        return new Result(this, 0, ResultSeverity.Error, "Not a valid need date in PerformSearch().");
                }

                //Second TextBox is for greaterthan values
                if (((TextBox)NeedDateRange.Items[1]).Text != "")
                {
                    // Same check for the upper box; the first unparseable box returns an error and
                    // no search runs.
                    if (!DateTime.TryParse(((TextBox)NeedDateRange.Items[1]).Text, out NeedDateGreaterValue))
                        return new Result(this, 0, ResultSeverity.Error, "Not a valid need date in PerformSearch().");
                }
            }
            target = "LineItemSingle.NeedDate";
            // The first box becomes the inclusive lower bound and the second the inclusive upper
            // bound; for example, entering 1/1 and 1/31 keeps need dates in that span, and an
            // empty box leaves its side unbounded.
            if (NeedDateLesserValue != NullDefault.DateTimeDefault)
                oc.Add(new IDOperativeByCommonID(product, target, ComparisonOperator.GreaterThanEqual, NeedDateLesserValue));
            if (NeedDateGreaterValue != NullDefault.DateTimeDefault)
                oc.Add(new IDOperativeByCommonID(product, target, ComparisonOperator.LessThanEqual, NeedDateGreaterValue));

            //Only where quanitiy requested > quantity ordered
            target = "LineItemSingle.Quantity";
            // Compares Quantity with the QuantityOrdered column rather than a constant, so only
            // rows with quantity still to order are returned.
            oc.Add(new IDOperativeByCommonID(product, target, ComparisonOperator.GreaterThan,
                                    new IDOperativeByCommonID(product, "LineItemSingle.QuantityOrdered")));
            result += base.PerformSearch(oc, false);
            return result;

        }// PerformSearch
        #region IFW_COMMANDBAR_EVENTS
        /// <summary>
        /// Calls the modal childapplet Create purchase order.
        /// </summary>
        /// <returns></returns>
        public Result CreateNewPO()
        {
            Result res = Result.Success;
            // At least one line item row must be selected before a purchase order applet is
            // opened.
            GridState gridLineItem = (GridState)GetControlValueContaining("gLineItems");
            if ((gridLineItem != null) && (gridLineItem.SelectedRows.Count > 0))
            {
                // CreatePurchaseOrderApplet.InitView(bool) takes a flag like this true, and with
                // it a save closes the modal and returns the new key to this callback.
                res += CallChildApplet("Welririx.Inventory.MaterialsManagement.CreatePurchaseOrderApplet", new EventDelegate(OpenPurchaseOrderInfoviewer), true);
            }
            else
            {
                // The message key is also the ref variable that receives the text shown in the
                // message box.
                string str = "LineItemNotSelected"; res += LoadLocalString(ref str, str);
                res += OpenMessageBox(str);
            }
            return res;
        } // CreateNewPO
        /// <summary>
        /// Calls the modal childapplet Lookup purchase order.
        /// </summary>
        /// <returns></returns>
        public Result AddExistingPO()
        {
            Result res = Result.Success;
            GridState gridLineItem = (GridState)GetControlValueContaining("gLineItems");
            if ((gridLineItem != null) && (gridLineItem.SelectedRows.Count > 0))
            {
                // Uses the same callback as CreateNewPO, so a looked-up order is processed in the
                // same way as a new one.
                res += CallChildApplet("Welririx.Inventory.MaterialsManagement.LookupPurchaseOrderApplet", new EventDelegate(OpenPurchaseOrderInfoviewer), true);
            }
            else
            {
                string str = "LineItemNotSelected"; res += LoadLocalString(ref str, str);
                res += OpenMessageBox(str);
            }
            return res;
            
        } // AddExistingPO
        public Result OpenPurchaseOrderInfoviewer(params object[] parameters)
        {
            Result result = Result.Success;
            // Only an int first parameter, taken as the purchase order key, is acted on; any other
            // callback value does nothing.
            if ((parameters != null) && (parameters.Length > 0) && parameters[0] is int)
            {
                int iPONum = (int)parameters[0];
                IPurchaseOrder poComp = (IPurchaseOrder)NewComponent("Welririx.Inventory.MaterialsManagement.PurchaseOrder");
                poComp.PurchaseOrderKey = iPONum;
                result += poComp.LoadByKey();
                GridState gridLineItem = (GridState)GetControlValueContaining("gLineItems");

                // The selection is read again when the modal closes, so it must still be on the
                // grid at that point.
                if (gridLineItem.SelectedRows.Count > 0)
                {
                    ILineItemSingleCollection lineItemsColl = (ILineItemSingleCollection)NewComponent("Welririx.Inventory.MaterialsManagement.LineItemSingleCollection");
                    // Each selected row's LineItemSingleKey cell is loaded into a new line item,
                    // and that item is added to a single collection.
                    foreach (GridState.GridRow grdRow in gridLineItem.SelectedRows)
                    {
                        ILineItemSingle lineItem = (ILineItemSingle)NewComponent("Welririx.Inventory.MaterialsManagement.LineItemSingle");
                        lineItem.LineItemSingleKey = Converter.CastToInt(grdRow.Cells["LineItemSingle.LineItemSingleKey"].Value);
                        result += lineItem.LoadByKey();
                        lineItemsColl.Add(lineItem);
                    }
                    // The whole collection is added in one call; because result also carries the
                    // earlier loads, any failed load also keeps the viewer from opening.
                    result += poComp.AddRequisitionLineItem(lineItemsColl);
                    if (result.IsSuccess)
                    {
                        result += CallChildApplet("Welririx.Inventory.MaterialsManagement.PurchaseOrderInfoViewerApplet",
                                                   null, poComp.PurchaseOrderKey);
                    }
                }
            }
            return result;
        }
        #endregion IFW_COMMANDBAR_EVENTS
        #region OVERRIDES
        /// <summary>
        /// Runs on the rows of the current page before the base method binds them. QTY is replaced
        /// by QTY minus QTYORDERED, so a row with 10 requested and 4 ordered shows 6.
        /// </summary>
        protected override Result LoadGridData(DataTablePager table, GridState gridState)
        {
            Result result = Result.Success;
            //showing the quantity still to be ordered for current page
            double iNewVal = 0.0;
            foreach (DataRow dr in table.Rows)
            {
                iNewVal = Converter.CastToDouble(dr["QTY"]);
                iNewVal -= Converter.CastToDouble(dr["QTYORDERED"]);
                dr["QTY"] = iNewVal;
            }
            result += base.LoadGridData(table, gridState);
            return result;
        } // LoadGridData
        #endregion OVERRIDES
        #region MODAL CHILDAPPLETS
        /// <summary>
        /// Opens the requisition InfoViewer for the given key
        /// </summary>
        /// <param name="key"></param>
        public Result OnRequisitionInfoviewer(Object key)
        {
            Result result = Result.Success;
            // The key is passed through unchanged to the requisition viewer.
            result += CallChildApplet("Welririx.Inventory.MaterialsManagement.RequisitionInfoviewerApplet", null, key);

            return result;
        } // OnRequisitionInfoviewer
        #endregion MODAL CHILD APPLETS
        #region Events
        public Result OpenStockAreaPopup()
        {
            // The current stock area text is passed as the popup's starting value, after a true
            // argument.
            string sInitStockArea = GetControlValueContaining("ebStockArea").ToString();
            return CallChildApplet("Welririx.Inventory.Setup.StockAreaPopupApplet", new EventDelegate(StockAreaPopupClosed),
                                                                        true, sInitStockArea);
        }
        public Result StockAreaPopupClosed(params object[] info)
        {
            Result result = Result.Success;
            // A bool first value leaves the box untouched; any other value is written in as text.
            if ((info != null) && (info.Length > 0) && !(info[0] is bool))
            {
                string sResult = info[0].ToString();
                try
                {
                    string dec;
                    dec = GetDecoratedName("ebStockArea");
                    result += SetControlValue(dec, sResult);
                }
                catch (Exception e)
                {
                    // An exception is shown in an error box and not added to the result, so the
                    // method still returns success.
                    OpenErrorBox(e);
                }
            }
            return result;
        }
        #endregion
    }
}
