/*
 * Drives a purchase order viewer: tabbed panes, a tree of the order, its line items, their
 * deliveries and the deliveries' requests that loads children on expand, and a details area that
 * swaps to match the clicked node. Four business components registered in SetDefaultValues carry
 * loaded records between handlers. Tree events parse the node id into m_SelectedNode, whose keys
 * pick what to load. Child applets handle create and edit, and their close callbacks reload the
 * order, reset the tree node and refresh a grid. InitialLoad(id) must store the details
 * container's id before DisplayDetailsPage can swap views.
 */
using System;
using System.Security.Principal;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Principal;
using Welririx.Core.Configuration;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;

namespace Welririx.Inventory.MaterialsManagement
{
	/// <summary>
	/// Handlers share state through three channels: the components in CompList under the four
	/// m_PURCHASEORDER* names, the m_SelectedNode field rebuilt from the tree's action node on each
	/// tree event, and values saved with SaveStateValue under the keys that CleanUpStateSettings
	/// clears.
	/// </summary>
	public class PurchaseOrderInfoViewerApplet : InfoViewerApplet
	{		
		//The struct used to hold the applet return codes.
        public struct AppletResultCodes
        {
            public const long NULLComponent = 1;
            public const long FAILEDGeneric = 4;
            public const long EXCEPTIONSystem = 5;
            public static long NOTFOUNDControl = 0;
            public const long NOTFOUNDData = 6;
            public const long FAILEDLoad = 7;
            public const long NORefresh = 8;
            public const long NOParentId = 9;
            public static long INVALIDPurchaseOrderKey = 2;
        }
	
		/// <summary>
		/// Names under which SetDefaultValues registers the four components in CompList. Every
		/// CompList lookup in this class uses one of these names, so a rename has to change both
		/// the registration and the lookups together.
		/// </summary>
		private const string m_PURCHASEORDER = "PurchaseOrder";
		private const string m_PURCHASEORDERLINEITEM = "PurchaseOrderLineItem";
		private const string m_PURCHASEORDERDELIVERY = "PurchaseOrderDelivery";
		private const string m_PURCHASEORDERREQUEST = "PurchaseOrderRequest";
		
		/// <summary>
		/// Monikers passed to NewComponent. The line item, delivery and request monikers are also
		/// used to build separate components for deletes and for loading tree children, so those
		/// operations never touch the shared instances.
		/// </summary>
		private const string m_PURCHASEORDER_Moniker = "Welririx.Inventory.MaterialsManagement.PurchaseOrder";
		private const string m_PURCHASEORDERLINEITEM_Moniker = "Welririx.Inventory.MaterialsManagement.PurchaseOrderLineItem";
		private const string m_PURCHASEORDERDELIVERY_Moniker = "Welririx.Inventory.MaterialsManagement.PurchaseOrderDelivery";
		private const string m_PURCHASEORDERREQUEST_Moniker = "Welririx.Inventory.MaterialsManagement.PurchaseOrderRequest";

		/// <summary>
		/// Child applet monikers for CallChildApplet. Each call pairs one of them with the matching
		/// OnCloseManage...Applet callback, which reloads data once the child closes.
		/// </summary>
		private const string m_MANAGEPOLINEITEMAPPLET_Moniker = "Welririx.Inventory.MaterialsManagement.ManagePurchaseOrderLineItemApplet";
		private const string m_MANAGEPODELIVERYAPPLET_Moniker = "Welririx.Inventory.MaterialsManagement.ManagePurchaseOrderDeliveryApplet";
		private const string m_MANAGEPOREQUESTAPPLET_Moniker = "Welririx.Inventory.MaterialsManagement.ManagePurchaseOrderRequestApplet";

		//the pages
		private const string m_PURCHASEORDERINFOVIEWER_Page = "PurchaseOrderInfoViewer.aspx";
		/// <summary>
		/// These control paths begin with a slash because they are appended directly to PagePath,
		/// while PageUrl adds its own slash before the viewer page. DisplayDetailsPage swaps the
		/// four details controls into the details container according to the clicked node's type.
		/// </summary>
		private const string m_PURCHASEORDERPOINFO_Page = "/PurchaseOrderInfoViewerPOInfoTab.ascx";
		private const string m_PURCHASEORDERCOMMENTS_Page = "/PurchaseOrderInfoViewerCommentsTab.ascx";
		private const string m_PURCHASEORDERLINEITEMS_Page = "/PurchaseOrderInfoViewerLineItemsTab.ascx";
		private const string m_PURCHASEORDERDETAILS_Page = "/PurchaseOrderLineItems.ascx";
		private const string m_PURCHASEORDERLINEITEMDETAILS_Page = "/PurchaseOrderLineItemDetails.ascx";
		private const string m_PURCHASEORDERDELIVERYDETAILS_Page = "/PurchaseOrderDeliveryDetails.ascx";
		private const string m_PURCHASEORDERREQUEST_Page = "/PurchaseOrderRequestInfo.ascx";
		
		//State objects
		private const string m_SVCURRENTTAB = "CurrentTab";
		/// <summary>
		/// The value stored under this key is the details container's ClientID, not the control ID
		/// whose text it shares. InitialLoad(id) writes it, and DisplayDetailsPage reads it to find
		/// where to swap pages.
		/// </summary>
		private const string m_SVUCCDETAILS = "uccDetails";

		
		//State Values
		private const string m_sPOINFO = "P.O.Info";
		/// <summary>
		/// The Render*Tab methods save these markers under CurrentTab, and
		/// DisplaySelectedPurchaseOrderInformation switches on them to re-render the same tab. A
		/// stored value that is not one of these constants renders nothing.
		/// </summary>
		private const string m_sLINEITEMS = "LineItems";
		private const string m_sCOMMENTS = "Comments";
		

		//Control IDs
		private const string m_TABPANE_ControlID = "tpPurchaseOrder";
		private const string m_TABPOINFORMATION_ControlID = "tabPOInformation";
		private const string m_TABLINEITEMS_ControlID = "tabLineItems";
		private const string m_TABCOMMENTS_ControlID = "tabComments";
		/// <summary>
		/// The TreeSelectionState of this control carries the ActionNodeId that every tree handler
		/// parses. Tree commands address the control by its decorated name from GetDecoratedName,
		/// while LoadPurchaseOrderTree finds it by this plain ID.
		/// </summary>
		private const string m_TREEPURCHASEORDER_ControlID = "trPurchaseOrderTree";

		private const string m_UCCDETAILS_ControlID = "uccDetails";

		/// <summary>
		/// Grids are located with GetControlValueContaining. Their DeletedKeys give the row to
		/// delete, and Refresh(true) reloads them after a change. Line item and delivery rows use
		/// integer keys, while request rows use a two-part key split on '-'.
		/// </summary>
		private const string m_GRIDLINEITEMS_ControlID = "grdLineItems";
		private const string m_GRIDDELIVERIES_ControlID = "grdDeliveries";
		private const string m_GRIDREQUESTS_ControlID = "grdRequests";

		/// <summary>
		/// The group box is looked up inside each contact user control so that PreRenderContacts
		/// can give it a title. The three ucc IDs are also that method's switch labels, which
		/// requires them to be constants.
		/// </summary>
		private const string m_gbContact = "GroupBox123";
		private const string m_uccVendorContact = "uccVendorContact";
		private const string m_uccPOContact = "uccPOContact";
		private const string m_uccInvoiceContact = "uccInvoiceContact";

		//Height and Width of the Modal Window
		private const int m_iHEIGHT = 650;
		/// <summary>
		/// Window size that InitView passes to OpenWindow. The receipt dialog uses its own 300 by
		/// 200 size in ReceiveDeliveryQty.
		/// </summary>
		private const int m_iWIDTH = 900;

		/// <summary>
		/// Values assigned to TreeNodeWeb.IconUrl. Line items and deliveries with status Complete
		/// or Closed get the checked value; every other line item or delivery, and every request
		/// node, gets none.
		/// </summary>
		private const string m_sLINEITEMCOMPLETED_Image = "checked";
		private const string m_sLINEITEM_Image = "none";
		
		private const string m_sDELIVERYCOMPLETED_Image = "checked";
		private const string m_sDELIVERY_Image = "none";	
		private const string m_sREQUEST_Image = "none";	
		
		/// <summary>
		/// The node the current tree event acts on, refilled by ParseNode from the tree's
		/// ActionNodeId. The Load* helpers read its NodeId and ParentKey as record keys, and new
		/// child nodes use its ParentNodeId as their parent. It is saved under the SelectedNode
		/// state key before the receipt dialog opens and read back afterwards.
		/// </summary>
		public PURCHASEORDER_NODE m_SelectedNode;

		//Node struct for Parsing
		[Serializable]
		public struct PURCHASEORDER_NODE
		{		
			/// <summary>
			/// The struct is Serializable so SaveStateValue can store it. Its fields mean different
			/// things by source: after ParseNode, NodeId holds the record key and ParentNodeId
			/// holds the full id of the parsed node itself. In the Add*ChildNode methods, NodeId
			/// holds the new node's full id and ParentNodeId holds the id of the node it hangs
			/// under.
			/// </summary>
			public PURCHASEORDER_NODE_TYPE NodeType;
			public String ParentKey;
			public String NodeId;
			public String ParentNodeId;
			public String NodeText;
		}

		/// <summary>
		/// Member names form the first segment of every node id, and ParseNode turns them back into
		/// values with Enum.Parse. Renaming a member therefore changes the ids the tree holds and
		/// stops existing ids from parsing. For example, PurchaseOrderDelivery with line item 42
		/// and delivery 7 gives the id PurchaseOrderDelivery_42_7.
		/// </summary>
		public enum PURCHASEORDER_NODE_TYPE
		{
			PurchaseOrder = 0,
			PurchaseOrderLineItem = 1,
			PurchaseOrderDelivery = 2,
			PurchaseOrderRequest = 3
		}

		protected override string PageUrl
		{
			// InitView opens the viewer at this address.
			get	{	return PagePath + "/" + m_PURCHASEORDERINFOVIEWER_Page;	}   
		}

		/// <summary>
		/// Runs the base defaults first, then creates and registers the shared order, line item,
		/// delivery and request components. If NewComponent returns nothing, or returns an object
		/// without the expected interface, that component is not registered. The gap then shows up
		/// later as a NULLComponent result in whichever handler looks it up.
		/// </summary>
		protected override Welririx.Core.Result SetDefaultValues() 
		{
			Result res = Welririx.Core.Result.Success;
			res += base.SetDefaultValues();

			if (res.IsSuccess)
			{
				IPurchaseOrder comp = NewComponent(m_PURCHASEORDER_Moniker, CurrentUser) as IPurchaseOrder;
				if (comp != null)
				{
					CompList.Add(comp, m_PURCHASEORDER);
				}
			}

			if (res.IsSuccess)
			{
				IPurchaseOrderLineItem comp = NewComponent(m_PURCHASEORDERLINEITEM_Moniker, CurrentUser) as IPurchaseOrderLineItem;
				if (comp != null)
				{
					CompList.Add(comp, m_PURCHASEORDERLINEITEM);
				}
			}

			if (res.IsSuccess)
			{
				IPurchaseOrderDelivery comp = NewComponent(m_PURCHASEORDERDELIVERY_Moniker, CurrentUser) as IPurchaseOrderDelivery;
				if (comp != null)
				{
					CompList.Add(comp, m_PURCHASEORDERDELIVERY);
				}
			}

			if (res.IsSuccess)
			{
				IPurchaseOrderRequest comp = NewComponent(m_PURCHASEORDERREQUEST_Moniker, CurrentUser) as IPurchaseOrderRequest;
				if (comp != null)
				{
					CompList.Add(comp, m_PURCHASEORDERREQUEST);
				}
			}

			return res;
		}//END override Welririx.Core.Result SetDefaultValues() 

		/// <summary>
		/// Clears the three state keys this applet writes, so no stale tab, details container id or
		/// selected node is read after cleanup.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue(m_SVCURRENTTAB);
			ClearStateValue(m_SVUCCDETAILS);
			ClearStateValue("SelectedNode");
		}//END override void CleanUpStateSettings()

        #region InitView/OnLoad

        /// <summary>
        /// Opens the viewer for one order. The key goes to base.InitInfoViewer and onto the shared
        /// order component, and OpenWindow shows the page at 900 by 650. The order record itself is
        /// loaded later, in InitialLoad. A key of 1 or less takes the INVALIDPurchaseOrderKey
        /// branch and opens no window; for example 57 opens, 1 does not.
        /// </summary>
        public Result InitView(int p_iPurchaseOrderKey)
		{
			Result res = Result.Success;

			res += base.InitInfoViewer(p_iPurchaseOrderKey, m_PURCHASEORDER);

			if (res.IsSuccess)
			{
				IPurchaseOrder comp = CompList.GetByID(m_PURCHASEORDER) as IPurchaseOrder;
				if (comp != null)
				{					
					if (p_iPurchaseOrderKey > 1)
					{
						comp.PurchaseOrderKey = p_iPurchaseOrderKey;

						res += OpenWindow(this.PageUrl, m_iWIDTH, m_iHEIGHT);
					}
					else
					{
                        res += new Result(this, AppletResultCodes.INVALIDPurchaseOrderKey, ResultSeverity.Error, "Not a valid PurchaseOrderKey in InitView().");
					}
				}
				else
				{
					res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrder component is null in InitView().");					
				}
			}

			return res;
		}//END public Result InitView()

		/// <summary>
		/// Serves two pages. On the receipt dialog page it skips base.InitialLoad and only prefills
		/// the quantity boxes from the shared delivery component, which ReceiveDeliveryQty loaded
		/// before opening the dialog. On any other page it runs the base load, loads the order by
		/// the key InitView set and writes the total cost.
		/// </summary>
		protected override Result InitialLoad()
		{            
            Result res = Result.Success;

			if (this.Page.ViewPage.Contains("ReceiveDeliveryQuantity"))
			{
				IPurchaseOrderDelivery delivery = CompList.GetById<IPurchaseOrderDelivery>(m_PURCHASEORDERDELIVERY);
				var ebTotalQuantity = FindControl<EditBox>("ebTotalQuantity");
				if(ebTotalQuantity != null)
					ebTotalQuantity.Text = delivery.PartsOrdered.ToString("F2");
				
				var ebQtyReceived = FindControl<EditBox>("ebQtyReceived");
				if(ebQtyReceived != null)
				{
					// The remaining quantity is ordered minus already received, floored at zero.
					// Ordered 10 with 4 received shows 6.00; ordered 10 with 12.5 received gives
					// -2.5 and shows 0.00. The returned box always starts at 0.00.
					double quantityRemaning = delivery.PartsOrdered - delivery.QuantityReceived;
					ebQtyReceived.Text = quantityRemaning < 0 ? "0.00" : quantityRemaning.ToString("F2");
				}

				var ebQtyReturned = FindControl<EditBox>("ebQtyReturned");
				if (ebQtyReturned != null)
					ebQtyReturned.Text = "0.00";
			}
			else
			{
				res += base.InitialLoad();
				if (res.IsSuccess)
				{
					IPurchaseOrder comp = CompList.GetByID(m_PURCHASEORDER) as IPurchaseOrder;

					if (comp != null)
					{
						//We need to load the PO here because the default values are not loaded in the InitialLoad()
						res += comp.LoadByKey();
						res += RefreshPOTotalCost();
					}
					else
					{
						res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrder component is null in InitialLoad().");
					}
				}
			}

			return res;
		}//END protected override Result InitialLoad()				

		/// <summary>
		/// Storing the container's ClientID in state is the precondition for DisplayDetailsPage,
		/// which reads that value back and calls ToString on it. The three contact containers get
		/// PreRenderContacts attached, so the group box they all share receives a distinct title
		/// just before rendering.
		/// </summary>
		protected override Result InitialLoad( string id )
		{
			Result res = Result.Success;

			//save the user control name on the UCC
			UserControlContainer ucc = FindControl(m_UCCDETAILS_ControlID) as UserControlContainer;

			if (ucc != null)
			{
				SaveStateValue(m_SVUCCDETAILS, ucc.ClientID);
			}

			//Set the group box title dynamically for each contact user control so 
			//that we can provide for 3 contact lines to one person

			UserControlContainer ucVendorContact = (UserControlContainer) FindControl(base.GetDecoratedName(m_uccVendorContact));
			if (ucVendorContact != null)			
				ucVendorContact.PreRender += new EventHandler(this.PreRenderContacts);
			
			UserControlContainer ucPOContact = (UserControlContainer) FindControl(base.GetDecoratedName(m_uccPOContact));
			if (ucPOContact != null)			
				ucPOContact.PreRender += new EventHandler(this.PreRenderContacts);

			UserControlContainer ucInvoiceContact = (UserControlContainer) FindControl(base.GetDecoratedName(m_uccInvoiceContact));
			if (ucInvoiceContact != null)			
				ucInvoiceContact.PreRender += new EventHandler(this.PreRenderContacts);			

			// This is an assignment, not an addition, so only the base result is returned.
			res = base.InitialLoad( id );

			return res;
		}

		#endregion

		/// <summary>
		/// Lets the base move to the next order. When the key is not the default string, it then
		/// switches the tab pane back to the P.O. information tab, records that tab in state and
		/// recomputes the cost for the order now shown.
		/// </summary>
		public override Result InfoNextButtonClicked(object p_objPurchaseOrderKey, bool p_bWindowClosed)
		{
			Result res = Result.Success;

			if (p_objPurchaseOrderKey != null) 
			{
				res += base.InfoNextButtonClicked(p_objPurchaseOrderKey, p_bWindowClosed);
			}
			else
			{
				res += new Result(this, AppletResultCodes.INVALIDPurchaseOrderKey, ResultSeverity.Error, "Not a valid PurchaseOrderKey in InfoNextButtonClicked().");
			}
			
			if (res.IsSuccess && ! p_objPurchaseOrderKey.Equals(NullDefault.StringDefault))
			{
				SaveStateValue(m_SVCURRENTTAB, m_sPOINFO);
				Page.AddCommand(new CmdSetCurrentTab(m_TABPANE_ControlID, "P.O. Information"));
				PerformToWindow = true;

				res += RefreshPOTotalCost();
			}

			return res;
		}

		/// <summary>
		/// Mirrors InfoNextButtonClicked for the previous order, with the same tab reset and cost
		/// refresh.
		/// </summary>
		public override Result InfoPreviousButtonClicked(object p_objPurchaseOrderKey, bool p_bWindowClosed)
		{
			Result res = Result.Success;

			if (p_objPurchaseOrderKey != null) 
			{
				res += base.InfoPreviousButtonClicked(p_objPurchaseOrderKey, p_bWindowClosed);
			}
			else
			{
				res += new Result(this, AppletResultCodes.INVALIDPurchaseOrderKey, ResultSeverity.Error, "Not a valid PurchaseOrderKey in InfoPreviousButtonClicked().");
			}

			if (res.IsSuccess && ! p_objPurchaseOrderKey.Equals(NullDefault.StringDefault))
			{
				SaveStateValue(m_SVCURRENTTAB, m_sPOINFO);
				Page.AddCommand(new CmdSetCurrentTab(m_TABPANE_ControlID, "P.O. Information"));
				PerformToWindow = true;

				res += RefreshPOTotalCost();
			}

			return res;
		}//END public override Result InfoPreviousButtonClicked(object p_objPurchaseOrderKey, bool p_bWindowClosed)
		
		public Result DummyTabFill(params object[] p_objKeys)
		{
			Result res = Result.Success;						
			
			return res;
		}
		
		/// <summary>
		/// The tab click handlers delegate to the Render*Tab methods and pass along the click's
		/// keys. With keys present, the tab is filled from the event source and the given tab id
		/// rather than from the fixed pane ids.
		/// </summary>
		public Result OnClickInformationTab(params object[] p_objKeys)
		{
			Result res = Result.Success;	

			res += RenderPOInfoTab(p_objKeys);						
				
			return res;
		}

		public Result OnClickCommentsTab(params object[] p_objKeys)
		{
			Result res = Result.Success;			
						
			res += RenderCommentsTab(p_objKeys);						
			
			return res;
		}

		public Result OnClickLineItemsTab(params object[] p_objKeys)
		{
			Result res = Result.Success;

			res += RenderLineItemsTab(p_objKeys);

			return res;
		}

		/// <summary>
		/// Saves only when the page controls validate and the child applets' semantic checks return
		/// a plain Success severity, so a warning or information result also stops the save. After
		/// a successful UpdatePurchaseOrder, the result is replaced by the result of adding the
		/// CmdUpdateRecordSuccess command.
		/// </summary>
		public Result OnClickUpdatePurchaseOrder()
		{
			Result res = Result.Success;

			//Just incase the button throws an OnClick event even if it is disabled
			//Validate the page to ensure that all controls in the are valid and enabled
			if (ValidatePageControls())
			{
				//Apply all Semantic checks for the Child Applets Validation Logic
				res += ValidateChildApplets();

				if (res.IsSuccess && res.Severity == ResultSeverity.Success)
				{

					IPurchaseOrder comp = CompList.GetByID(m_PURCHASEORDER) as IPurchaseOrder;
					if (comp != null)
					{
						// Update the PO record
						res += comp.UpdatePurchaseOrder();

						if (res.IsSuccess)
						{
							res = Page.AddCommand(new CmdUpdateRecordSuccess());
						}
					}
					else
					{
						res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrder component is null in OnClickUpdatePurchaseOrder().");
					}
				}
			}//END if (ValidatePageControls())

			return res;
		}//END public Result OnClickUpdatePurchaseOrder()

		/// <summary>
		/// Calls ActivateDeliveries on the whole order's delivery collection, then
		/// ReloadPODeliveryAndPOStatus reloads statuses, the deliveries grid and the cost. That
		/// helper takes its line item key from m_SelectedNode, so it uses whichever node was parsed
		/// last. The accumulated result decides whether the success or the failure message is
		/// shown.
		/// </summary>
		public Result OnClickActivatePODeliveries()
		{
			Result res = Result.Success;

			IPurchaseOrder comp = CompList.GetByID(m_PURCHASEORDER) as IPurchaseOrder;
			
			if (comp != null)
			{
				res += comp.PurchaseOrderDeliveries.ActivateDeliveries();			
				
				if (res.IsSuccess)
				{
					res += ReloadPODeliveryAndPOStatus();
				}
				
				if (res.IsSuccess)
				{					
					res += DisplayMessage("DeliveriesActivated");
				}
				else
				{
					res += DisplayMessage("DeliveriesActivationFailed");
				}
			}
			else
			{
				res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrder Component is null in OnClickActivatePODeliveries().");
			}			
			
			return res;
		}//END public Result OnClickActivatePODeliveries()

		/// <summary>
		/// Same flow as OnClickActivatePODeliveries, but it calls CancelDeliveries and shows the
		/// cancellation messages.
		/// </summary>
		public Result OnClickCancelPODeliveries()
		{
			Result res = Result.Success;

			IPurchaseOrder comp = CompList.GetByID(m_PURCHASEORDER) as IPurchaseOrder;
			
			if (comp != null)
			{
				res += comp.PurchaseOrderDeliveries.CancelDeliveries();
				
				if (res.IsSuccess)
				{
					res += ReloadPODeliveryAndPOStatus();
				}	
				
				if (res.IsSuccess)
				{
					res += DisplayMessage("DeliveriesCancelled");
				}
				else
				{
					res += DisplayMessage("DeliveriesCancellationFailed");
				}			
			}
			else
			{
				res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrder Component is null in OnClickCancelPODeliveries().");
			}
			
			return res;
		}//END public Result OnClickCancelPODeliveries()

		/// <summary>
		/// Gets the total from the shared order component's GetTotalCost and writes it as decimal
		/// text. If FindControl does not find the ebPOTotalCost box, the value goes through
		/// SetControlValueContaining with the same id text instead.
		/// </summary>
		public Result RefreshPOTotalCost()
		{
			Result res = Result.Success;

			decimal decTotalCost = new decimal(0);			
			IPurchaseOrder comp = (IPurchaseOrder) CompList.GetByID(m_PURCHASEORDER);
			
			decTotalCost = comp.GetTotalCost();

			EditBox ebCost = (EditBox) this.FindControl("ebPOTotalCost");
			if (ebCost != null)
			{							
				ebCost.Text = decTotalCost.ToString();
			}
			else
			{
				res += this.SetControlValueContaining("ebPOTotalCost", decTotalCost);							
			}
						
			return res;
		}//END public Result RefreshPOTotalCost()
				
		/// <summary>
		/// Called when a tree node is expanded: parses the expanded node into m_SelectedNode, then
		/// LoadChildrenRule sends its children as tree commands. Without tree state nothing happens
		/// and success is returned.
		/// </summary>
		public Result OnExpandNode()
		{
			Result res = Result.Success;
						
			TreeSelectionState ActionNode = (GetControlValueContaining(m_TREEPURCHASEORDER_ControlID)) as TreeSelectionState;

			if (ActionNode != null)
			{
				res += ParseNode(ActionNode.ActionNodeId, ref m_SelectedNode);
				if (res.IsSuccess)
				{
					res += LoadChildrenRule();
				}		
			}
			
			return res;
		}//END public Result OnExpandNode()

		/// <summary>
		/// Counts rows through the data layer under the fixed Inventory.MaterialsManagement prefix.
		/// The first argument names a table and a column joined by a dot, and the part before the
		/// dot is the table used to build the schema. A where value limits the count to rows whose
		/// column equals it; a null or default value adds no filter. For example,
		/// PurchaseOrderDelivery.PurchaseOrderLineItem with 17 counts the deliveries of line item
		/// 17.
		/// </summary>
		public Result GetCountNumber(string p_TableColumn, string p_WhereParameter, out int p_iChildCount)
		{
			Result res = Result.Success;

			string TableName = "Inventory.MaterialsManagement";

			string [] sTable = new string[2];
			sTable = p_TableColumn.Split(new char[]{'.'});

			// Set before any failing step, so the out value is defined even when schema loading
			// fails.
			p_iChildCount = 0;

			DBOperativeCollection dboColl = new DBOperativeCollection();		
	   
			if (dboColl != null)		
			{
				dboColl.Add(new IDOperativeByCommonID(TableName, p_TableColumn));
			}			

			DBOperativeCollection dboCollWhereList = new DBOperativeCollection();

			if (p_WhereParameter != null && p_WhereParameter != NullDefault.StringDefault)
			{
				dboCollWhereList.Add(new IDOperativeByCommonID(TableName, p_TableColumn, ComparisonOperator.Equal, p_WhereParameter));
			}

			//Create a new blank schema to use with DataSource
			CDBSchema schInfo = new CDBSchema();
 
			//Create a new datasource to read the data from DB
			DataSource dsPOSelect = new DataSource();

			//Create a schema loader to load schema based on the UpdateCollection
			SchemaLoader sldrRows = new SchemaLoader(CurrentUser.GetProvider());

			// Generating the schema, adding the table to it and initialising the data source
			// happen in that order, and each step runs only if the earlier ones succeeded.
			res += sldrRows.GenerateSchemaByCommonID(TableName, sTable[0], ref schInfo);

			if (res.IsSuccess)
			{
				res += sldrRows.AddToSchemaByCommonID(TableName, sTable[0], ref schInfo);
				if (res.IsSuccess)
				{
					res += dsPOSelect.Init(schInfo, CurrentUser.GetProvider());
					if (res.IsSuccess)
					{
						res += dsPOSelect.SelectCount(dboColl, dboCollWhereList, ref p_iChildCount);
					}
					else
					{
						res += new Result(this, AppletResultCodes.FAILEDGeneric, ResultSeverity.Error, "Unable to run select statement in GetCountNumber().");
					}
				}
				else
				{
					res += new Result(this, AppletResultCodes.FAILEDGeneric, ResultSeverity.Error, "Unable to load Schema in GetCountNumber().");
				}
			}			

			return res;
		}//END public Result GetCountNumber

		/// <summary>
		/// Shows the details page that matches the clicked node's type; DisplayDetailsPage first
		/// loads the matching shared component from m_SelectedNode. An id that does not split into
		/// three parts leaves m_SelectedNode as it was, so the previous node's page is shown again.
		/// </summary>
		public Result OnClickNode()
		{
			Result res = Result.Success;
			
			TreeSelectionState ActionNode = (GetControlValueContaining(m_TREEPURCHASEORDER_ControlID)) as TreeSelectionState;
			
			if (ActionNode != null) 
			{
				res += ParseNode(ActionNode.ActionNodeId, ref m_SelectedNode);
				if (res.IsSuccess)
				{		
					switch (m_SelectedNode.NodeType)
					{
						case PURCHASEORDER_NODE_TYPE.PurchaseOrder:
						{
							res += DisplayDetailsPage(m_PURCHASEORDERDETAILS_Page);
							break;
						}
						case PURCHASEORDER_NODE_TYPE.PurchaseOrderLineItem:
						{
							res += DisplayDetailsPage(m_PURCHASEORDERLINEITEMDETAILS_Page);
							break;
						}
						case PURCHASEORDER_NODE_TYPE.PurchaseOrderDelivery:
						{
							res += DisplayDetailsPage(m_PURCHASEORDERDELIVERYDETAILS_Page);
							break;
						}
						case PURCHASEORDER_NODE_TYPE.PurchaseOrderRequest:
						{
							res += DisplayDetailsPage(m_PURCHASEORDERREQUEST_Page);
							break;
						}
						default:
						{
							break;
						}
					}
				}
				
			}//END if (ActionNode != null) 
			
			return res;
		}//END public Result OnClickNode()

		/// <summary>
		/// Sends CmdResetNode for the given node. Here ParentNodeId is the node's own full id, as
		/// ParseNode sets it. If CheckforChildren reports no children, the node is also marked with
		/// CmdNoMoreTreeNodes. The first assignment replaces the starting result.
		/// </summary>
		public Result RefreshTree(PurchaseOrderInfoViewerApplet.PURCHASEORDER_NODE p_SelectedNodeInfo)
		{
			Result res = Result.Success;

			res = this.Page.AddCommand(new CmdResetNode(base.GetDecoratedName(m_TREEPURCHASEORDER_ControlID), p_SelectedNodeInfo.ParentNodeId));

			if (!CheckforChildren(p_SelectedNodeInfo.ParentNodeId).IsSuccess)
			{
				res += this.Page.AddCommand(new CmdNoMoreTreeNodes(base.GetDecoratedName(m_TREEPURCHASEORDER_ControlID), p_SelectedNodeInfo.ParentNodeId));
			}				

			return res;
		}//END public Result RefreshTree

		/// <summary>
		/// Dispatches a tree context menu choice. The posted text is compared with the same
		/// localized strings that AddPurchaseOrderChildNode and AddLineItemChildNode used as menu
		/// labels, so each label and its handler come from the same resource key. The clicked node
		/// is parsed first because every action reads its key from m_SelectedNode. Text that
		/// matches no option does nothing.
		/// </summary>
		public Result OnContextMenuClick(params object[] p_MenuText)
		{
			Result res = Result.Success;			

			string sActivateDelivery = this.LoadLocalString("ActivateDeliveriesContextMenu");
			string sCancelDelivery = this.LoadLocalString("CancelDeliveriesContextMenu");
			string sReceiveQuantity_Part = this.LoadLocalString("ReceiveDeliveryPart");
			string sReceiveQuantity_Service = this.LoadLocalString("ReceiveDeliveryService");

			if (res.IsSuccess)
			{
				string strMenuOption = NullDefault.StringDefault;
				if (p_MenuText.Length > 0)				
				{					
					strMenuOption = Converter.CastToString(p_MenuText[0]).Trim();				
				}
				
				TreeSelectionState ActionNode = (GetControlValueContaining(m_TREEPURCHASEORDER_ControlID)) as TreeSelectionState;

				if (ActionNode != null)
				{
					res += ParseNode(ActionNode.ActionNodeId, ref m_SelectedNode);
					if (res.IsSuccess)
					{	
						if (strMenuOption.Equals(sActivateDelivery))
						{
							res += ActivateLineItemDeliveries();							
						}
						else if (strMenuOption.Equals(sCancelDelivery))
						{	
							res += CancelLineItemDeliveries();							
						}
						else if (strMenuOption.Equals(sReceiveQuantity_Part) || strMenuOption.Equals(sReceiveQuantity_Service)) 
						{							
							res += ReceiveDeliveryQty();
						}
					}
				}
				else
				{
					res += new Result(this, PurchaseOrderInfoViewerApplet.AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Tree Control not found in OnContextMenuClick().");
				}
			}
			else
			{
				res += new Result(this, AppletResultCodes.FAILEDGeneric, ResultSeverity.Error, "Unable to read resource file in OnContextMenuClick().");
			}
			
			return res;
		}//END public Result OnContextMenuClick()

		/// <summary>
		/// Opens the line item child applet with the default integer as the line item key and the
		/// current order's key. When it closes, OnCloseManageLineItemApplet refreshes the tree, the
		/// grid and the cost.
		/// </summary>
		public Result OnCreateLineItem()
		{
			Result res = Result.Success;

			IPurchaseOrder comp = CompList.GetByID(m_PURCHASEORDER) as IPurchaseOrder;
			
			if (comp != null)
			{		
				res += this.CallChildApplet(m_MANAGEPOLINEITEMAPPLET_Moniker, new EventDelegate(this.OnCloseManageLineItemApplet), 
											NullDefault.IntDefault, 
											comp.PurchaseOrderKey);
			}
			else
			{
				res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrder Component is null in OnCreatLineItem().");							
			}

			return res;
		}//END public Result OnCreateLineItem()

		/// <summary>
		/// Shared refresh after any line item change: reloads the order, resets the acted-on tree
		/// node, refreshes the line items grid and recomputes the cost. When the tree has no action
		/// node id, the root id is parsed instead; for order 57 that is PurchaseOrder_0_57, so the
		/// reset lands on the order node.
		/// </summary>
		public Result OnCloseManageLineItemApplet(params object[] p_objLineItems)
		{
			Result res = Result.Success;	

			IPurchaseOrder comp = CompList.GetByID(m_PURCHASEORDER) as IPurchaseOrder;
			
			if (comp != null)
			{											
				res += comp.LoadByKey();												
			}
			else
			{
				res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrder Component is null in OnCloseManageLineItemApplet().");							
			}

			if (res.IsSuccess)
			{
				TreeSelectionState ActionNode = (GetControlValueContaining(m_TREEPURCHASEORDER_ControlID)) as TreeSelectionState;
				
				if (ActionNode != null)
				{					
					if (ActionNode.ActionNodeId == NullDefault.StringDefault)
					{
						res += ParseNode(PurchaseOrderInfoViewerApplet.PURCHASEORDER_NODE_TYPE.PurchaseOrder + "_0_" + comp.PurchaseOrderKey, ref m_SelectedNode);				
					}
					else
					{
						res += ParseNode(ActionNode.ActionNodeId, ref m_SelectedNode);
					}						
					res += RefreshTree(m_SelectedNode);					
				}
			}
			
			if (res.IsSuccess)
			{
				GridState grdLineItems = (GetControlValueContaining(m_GRIDLINEITEMS_ControlID)) as GridState;

				if (grdLineItems != null)
				{
					res += grdLineItems.Refresh(true);
				}
				else
				{
					res += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "LineItems Grid not found in OnCloseManageLineItemApplet().");
				}
			}

			// Runs even when earlier steps failed, so the cost box is updated either way.
			res += RefreshPOTotalCost();

			return res;
		}//END public Result OnCloseManageLineItemApplet(object other)

		/// <summary>
		/// Opens the same child applet with the line item key and no order key. The default integer
		/// key opens nothing.
		/// </summary>
		public Result OnEditLineItem(int iPOLineItemKey)
		{
			Result res = Result.Success;

			if (iPOLineItemKey != NullDefault.IntDefault)
			{				
				res += this.CallChildApplet(m_MANAGEPOLINEITEMAPPLET_Moniker, new EventDelegate(this.OnCloseManageLineItemApplet), 
											iPOLineItemKey, 
											NullDefault.IntDefault);
			}

			return res;
		}//END public Result OnEditLineItem()

		/// <summary>
		/// Deletes the first entry of the grid's DeletedKeys through a fresh line item component,
		/// loading it by key first. On success the shared refresh runs. For the one failure code
		/// tested next, the localized CannotDeletePOLineItem text is shown and the refresh still
		/// runs. Any other delete failure returns without a refresh.
		/// </summary>
		public Result OnDeleteLineItem()
		{
			Result res = Result.Success;

			GridState grdLineItems = (GetControlValueContaining(m_GRIDLINEITEMS_ControlID)) as GridState;

			if (grdLineItems != null)
			{
				int iPOLineItemKey = Converter.CastToInt(grdLineItems.DeletedKeys[0]);

                if (iPOLineItemKey != NullDefault.IntDefault)
				{
					IPurchaseOrderLineItem comp = NewComponent(m_PURCHASEORDERLINEITEM_Moniker, CurrentUser) as IPurchaseOrderLineItem;
					if (comp != null)
					{
						comp.PurchaseOrderLineItemKey = iPOLineItemKey;						

						res += comp.LoadByKey();						
						if (res.IsSuccess)
						{
							res += comp.DeletePurchaseOrderLineItem();
							if (res.IsSuccess)
							{
								res += OnCloseManageLineItemApplet(new object[0]);
							}
                            else if (res.Code == 9015999L)
							{
                                var sMessageID = "CannotDeletePOLineItem";
                                LoadLocalString(ref sMessageID, sMessageID);

								// The assignment drops the delete failure, so the handler reports
								// the message box and refresh results instead.
								res = OpenMessageBox(sMessageID);

								res += OnCloseManageLineItemApplet(new object[0]);
							}
						}
						else
						{
							res += new Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error, "PurchaseOrderLineItem Component load failed in OnDeleteLineItem().");
						}
					}
					else
					{
						res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrderLineItem Component is null in OnDeleteLineItem().");
					}
				}
			}
			else
			{
				res += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "LineItem Grid not found in OnDeleteLineItem().");
			}

			return res;
		}//END public Result OnDeleteLineItem()

		/// <summary>
		/// Adds a delivery under the line item held in the shared component, which
		/// DisplayDetailsPage or the context menu actions loaded from the selected node. Both that
		/// line item's key and its order's key go to the child applet.
		/// </summary>
		public Result OnCreatePODelivery()
		{
			Result res = Result.Success;
						
			IPurchaseOrderLineItem comp = CompList.GetByID(m_PURCHASEORDERLINEITEM) as IPurchaseOrderLineItem;
			
			if (comp != null)
			{
				res += this.CallChildApplet(m_MANAGEPODELIVERYAPPLET_Moniker, new EventDelegate(this.OnCloseManagePODeliveryApplet), 
											comp.PurchaseOrderLineItemKey, 
											comp.PurchaseOrder.PurchaseOrderKey);
			}
			else
			{
				res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrderLineItem Component is null in OnCreatePODelivery().");							
			}

			return res;
		}//END public Result OnCreatePODelivery()

		/// <summary>
		/// Refresh after a delivery change. Besides reloading the order and resetting the tree
		/// node, it reloads the shared line item using m_SelectedNode.NodeId as its key. If the
		/// deliveries grid is missing, it is skipped without adding an error.
		/// </summary>
		public Result OnCloseManagePODeliveryApplet(params object[] p_objDeliveries)
		{
			Result res = Result.Success;	

			IPurchaseOrder comp = CompList.GetByID(m_PURCHASEORDER) as IPurchaseOrder;
			
			if (comp != null)
			{											
				res += comp.LoadByKey();												
			}
			else
			{
				res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrder Component is null in OnCloseManagePODeliveryApplet().");							
			}

			if (res.IsSuccess)
			{
				TreeSelectionState ActionNode = (GetControlValueContaining(m_TREEPURCHASEORDER_ControlID)) as TreeSelectionState;
				
				if (ActionNode != null)
				{					
					res += ParseNode(ActionNode.ActionNodeId, ref m_SelectedNode);
					res += RefreshTree(m_SelectedNode);
				}
			}

			if (res.IsSuccess)
			{
				IPurchaseOrderLineItem comp2 = CompList.GetByID(m_PURCHASEORDERLINEITEM) as IPurchaseOrderLineItem;
				
				if (comp2 != null)
				{
					comp2.PurchaseOrderLineItemKey = Converter.CastToInt(m_SelectedNode.NodeId);

					res += comp2.LoadByKey();												
				}
				else
				{
					res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrderLineItem Component is null in OnCloseManagePODeliveryApplet().");							
				}
			}

			if (res.IsSuccess)
			{
				GridState grdDeliveries = (GetControlValueContaining(m_GRIDDELIVERIES_ControlID)) as GridState;

				if (grdDeliveries != null)
				{
					res += grdDeliveries.Refresh(true);
				}
			}

			res += RefreshPOTotalCost();

			return res;
		}//END public Result OnCloseManagePODeliveryApplet(object other)

		/// <summary>
		/// Opens the delivery child applet with only the delivery key. The default key opens
		/// nothing.
		/// </summary>
		public Result OnEditPODelivery(int iPODeliveryKey)
		{
			Result res = Result.Success;

			if (iPODeliveryKey != NullDefault.IntDefault)
			{
				res += this.CallChildApplet(m_MANAGEPODELIVERYAPPLET_Moniker, new EventDelegate(this.OnCloseManagePODeliveryApplet), 
											iPODeliveryKey);
			}

			return res;
		}//END public Result OnEditPODelivery()

		/// <summary>
		/// Deletes the first deleted delivery row through a fresh component. Two specific failure
		/// codes are turned into localized messages and their failure result is dropped; any other
		/// failure stays in the result. The delivery refresh runs after every delete attempt whose
		/// load succeeded. A missing grid returns success without doing anything.
		/// </summary>
		public Result OnDeletePODelivery()
		{
			Result res = Result.Success;

			GridState grdDeliveries = (GetControlValueContaining(m_GRIDDELIVERIES_ControlID)) as GridState;

			if (grdDeliveries != null)
			{
				int iPODeliveryKey = Converter.CastToInt(grdDeliveries.DeletedKeys[0]);

				if (iPODeliveryKey != NullDefault.IntDefault)
				{
					IPurchaseOrderDelivery comp = NewComponent(m_PURCHASEORDERDELIVERY_Moniker, CurrentUser) as IPurchaseOrderDelivery;
					if (comp != null)
					{
						comp.PurchaseOrderDeliveryKey = iPODeliveryKey;						

						res += comp.LoadByKey();

						if (res.IsSuccess)
						{
							res += comp.DeletePurchaseOrderDelivery();

							if (!res.IsSuccess)
							{
								 if (res.Code == 9017999L)
								{
                                    var sMessageID = "PODeliveryHasReceiptTrans";
                                    LoadLocalString(ref sMessageID, sMessageID);
   
									res = OpenMessageBox(sMessageID);
								}
								 else if (res.Code == 9017998L)
								 {
                                     var sMessageID = "PODeliveryHasPORequests";
                                     LoadLocalString(ref sMessageID, sMessageID);
                                     
                                     res = OpenMessageBox(sMessageID);
								 }

							}

							res += OnCloseManagePODeliveryApplet(new object[0]);
						}
						else
						{
							res += new Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error, "PurchaseOrderDelivery Component load failed in OnDeletePODelivery().");
						}
					}
					else
					{
						res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrderDelivery Component is null in OnDeletePODelivery().");
					}
				}
			}

			return res;
		}//END public Result OnDeletePODelivery()

		/// <summary>
		/// Adds a request to the delivery held in the shared delivery component, passing only that
		/// delivery's key.
		/// </summary>
		public Result OnCreatePORequest()
		{
			Result res = Result.Success;
						
			IPurchaseOrderDelivery comp = CompList.GetByID(m_PURCHASEORDERDELIVERY) as IPurchaseOrderDelivery;
			
			if (comp != null)
			{
				res += this.CallChildApplet(m_MANAGEPOREQUESTAPPLET_Moniker, new EventDelegate(this.OnCloseManagePORequestApplet), 
											comp.PurchaseOrderDeliveryKey);
			}
			else
			{
				res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrderDelivery Component is null in OnCreatePORequest().");							
			}

			return res;
		}//END public Result OnCreatePORequest()
		
		/// <summary>
		/// Refresh after a request change: reloads the order, resets the tree node, reloads the
		/// shared delivery using m_SelectedNode.NodeId as its key and refreshes the requests grid.
		/// The total cost is not recomputed here.
		/// </summary>
		public Result OnCloseManagePORequestApplet(params object[] p_objRequests)
		{
			Result res = Result.Success;	

			IPurchaseOrder comp = CompList.GetByID(m_PURCHASEORDER) as IPurchaseOrder;
			
			if (comp != null)
			{											
				res += comp.LoadByKey();												
			}
			else
			{
				res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrder Component is null in OnCloseManagePORequestApplet().");							
			}

			if (res.IsSuccess)
			{
				TreeSelectionState ActionNode = (GetControlValueContaining(m_TREEPURCHASEORDER_ControlID)) as TreeSelectionState;
				
				if (ActionNode != null)
				{					
					res += ParseNode(ActionNode.ActionNodeId, ref m_SelectedNode);
					res += RefreshTree(m_SelectedNode);
				}
			}

			if (res.IsSuccess)
			{
				IPurchaseOrderDelivery comp2 = CompList.GetByID(m_PURCHASEORDERDELIVERY) as IPurchaseOrderDelivery;

				if (comp2 != null)
				{
					comp2.PurchaseOrderDeliveryKey = Converter.CastToInt(m_SelectedNode.NodeId);	

					res += comp2.LoadByKey();												
				}
				else
				{
					res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrderDelivery Component is null in OnCloseManagePORequestApplet().");							
				}
			}

			if (res.IsSuccess)
			{
				GridState grdRequests = (GetControlValueContaining(m_GRIDREQUESTS_ControlID)) as GridState;

				if (grdRequests != null)
				{
					res += grdRequests.Refresh(true);
				}
				else
				{
					res += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Requests Grid not found in OnCloseManagePORequestApplet().");
				}
			}			

			return res;
		}//END public Result OnCloseManagePORequestApplet(object other)

		/// <summary>
		/// Request grid keys are two integers joined by a dash; for example 15-203 gives 15 and
		/// 203, which go to the request child applet in that order.
		/// </summary>
		public Result OnEditPORequest(string sPORequestKey)
		{
			Result res = Result.Success;

			if (sPORequestKey != NullDefault.StringDefault)
			{
				string [] sPRKeys = sPORequestKey.Split(new char[]{'-'});
				int POKey = Converter.CastToInt(sPRKeys[0]);
				int PRKey = Converter.CastToInt(sPRKeys[1]);
				
				res += this.CallChildApplet(m_MANAGEPOREQUESTAPPLET_Moniker, new EventDelegate(this.OnCloseManagePORequestApplet), 
											POKey, 
											PRKey);
			}

			return res;
		}//END public Result OnEditPORequest()

		/// <summary>
		/// Splits the request key the same way as OnEditPORequest. The first part becomes the
		/// delivery key and the second the requisition line's single key, and together they
		/// identify the record to load and delete. Only a successful delete triggers the refresh.
		/// </summary>
		public Result OnDeletePORequest()
		{
			Result res = Result.Success;

			GridState grdRequests = (GetControlValueContaining(m_GRIDREQUESTS_ControlID)) as GridState;

			if (grdRequests != null)
			{				
				string strPORequestKey = Converter.CastToString(grdRequests.DeletedKeys[0]);

				if (strPORequestKey != NullDefault.StringDefault)
				{
					IPurchaseOrderRequest comp = NewComponent(m_PURCHASEORDERREQUEST_Moniker, CurrentUser) as IPurchaseOrderRequest;
					if (comp != null)
					{
						string [] sPRKeys = strPORequestKey.Split(new char[]{'-'});
						comp.PurchaseOrderDelivery.PurchaseOrderDeliveryKey = Converter.CastToInt(sPRKeys[0]);		
						comp.RequisitionLine.LineItemSingleKey = Converter.CastToInt(sPRKeys[1]);		

						res += comp.LoadByKey();

						if (res.IsSuccess)
						{
							res += comp.DeletePurchaseOrderRequest();

							if (res.IsSuccess)
							{
								res += OnCloseManagePORequestApplet(new object[0]);
							}							
						}
						else
						{
							res += new Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error, "PurchaseOrderRequest Component load failed in OnDeletePORequest().");
						}
					}
					else
					{
						res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrderRequest Component is null in OnDeletePORequest().");
					}
				}
			}
			else
			{
				res += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Requests Grid not found in OnDeletePORequest().");
			}

			return res;
		}//END public Result OnDeletePORequest()

		/// <summary>
		/// Opens the vendor lookup seeded with the current ebVendor text. OnVendorPopupClosed
		/// writes the value the lookup returns.
		/// </summary>
		public Result OnVendorPopup()
		{
			Result res = Result.Success;

			string strVendor = (string) GetControlValContaining("ebVendor");
			res = base.CallChildApplet("Welririx.Resources.VendorPopupApplet", new EventDelegate(this.OnVendorPopupClosed), strVendor);

			return res;
		}//END public Result OnVendorPopup()

		/// <summary>
		/// A null or empty parameter list leaves the vendor box untouched. Otherwise the text of
		/// the first value is written to the decorated ebVendor control.
		/// </summary>
		public Result OnVendorPopupClosed(params object [] parameters)
		{
			Result res = Result.Success;

			if (parameters != null && parameters.Length > 0)
			{
				string sVendorNumber = parameters[0].ToString();
				string ebVendorUnique = this.GetDecoratedName("ebVendor");
				
				res += this.SetControlValue(ebVendorUnique, sVendorNumber);
			}

			return res;

		}//END public Result OnVendorPopupClosed(object other)

		//private helper functions
		private void GetStringStateValue(string p_strStateObject, ref string p_strStateValue)
		{
			// Leaves the caller's value unchanged when nothing is stored, so the value passed in
			// acts as the default.
			Object m_objState = GetStateValue(p_strStateObject);
		    if (m_objState != null)
		    {
			    p_strStateValue = Converter.CastToString(m_objState);
		    }

		}//END GetStringStateValue

		/// <summary>
		/// Loads a localized message by resource id and shows it in an OK message box. If either
		/// the lookup or the box fails, a FAILEDGeneric error is added to the result.
		/// </summary>
		private Result DisplayMessage(string p_sMessageID)
		{
			Result res = Result.Success;
			
			string sMessage = NullDefault.StringDefault;
			res += ServerApplication.Strings.LoadLocalString(ref sMessage, this, p_sMessageID);
						
			if (res.IsSuccess)
			{
				res += OpenMessageBox(sMessage, CmdShowMessageBox.MessageBoxType.OK);
				if(!res.IsSuccess)
				{
					res += new Result(this, AppletResultCodes.FAILEDGeneric, ResultSeverity.Error, "OpenMessageBox failed in DisplayMessage().");
				}
			}
			else
			{
				res += new Result(this, AppletResultCodes.FAILEDGeneric, ResultSeverity.Error, "Unable to read resource file in DisplayMessage().");
			}

			return res;
		}//END private Result DisplayMessage(string p_sMessageID)
		
		/// <summary>
		/// Activates the deliveries of the line item named by the selected tree node.
		/// LoadPurchaseOrderLineItem clears the shared component and reloads it from
		/// m_SelectedNode.NodeId before activation. After the success message, the tree node and
		/// the deliveries grid are refreshed, each only while every earlier step has succeeded.
		/// </summary>
		private Result ActivateLineItemDeliveries()
		{
			Result res = Result.Success;			
			
			IPurchaseOrderLineItem comp = CompList.GetByID(m_PURCHASEORDERLINEITEM) as IPurchaseOrderLineItem;

			if (comp != null)
			{
				res += LoadPurchaseOrderLineItem();
				res += comp.PurchaseOrderDeliveries.ActivateDeliveries();			
				
				if (res.IsSuccess)
				{
					res += ReloadPODeliveryAndPOStatus();
				}

				if (res.IsSuccess)
				{
					res += DisplayMessage("DeliveriesActivated");						
	
					if (res.IsSuccess)
					{
						TreeSelectionState ActionNode = (GetControlValueContaining(m_TREEPURCHASEORDER_ControlID)) as TreeSelectionState;
						
						if (ActionNode != null)
						{					
							res += ParseNode(ActionNode.ActionNodeId, ref m_SelectedNode);
							res += RefreshTree(m_SelectedNode);
						}
					}
					if (res.IsSuccess)
					{
						GridState grdDeliveries = (GetControlValueContaining(m_GRIDDELIVERIES_ControlID)) as GridState;

						if (grdDeliveries != null)
						{
							res += grdDeliveries.Refresh(true);
						}
					}
				}
				else
				{
					res += DisplayMessage("DeliveriesActivationFailed");
				}
			}
			else
			{
				res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrderLineItem Component is null in ActivateLineItemDeliveries().");
			}

			return res;
		}//END private Result ActivateLineItemDeliveries()

		/// <summary>
		/// Cancels the selected line item's deliveries, using the same load, reload, message and
		/// refresh order as ActivateLineItemDeliveries.
		/// </summary>
		private Result CancelLineItemDeliveries()
		{
			Result res = Result.Success;
			
			IPurchaseOrderLineItem comp = CompList.GetByID(m_PURCHASEORDERLINEITEM) as IPurchaseOrderLineItem;

			if (comp != null)
			{
				res += LoadPurchaseOrderLineItem();
				res += comp.PurchaseOrderDeliveries.CancelDeliveries();			
				
				if (res.IsSuccess)
				{
					res += ReloadPODeliveryAndPOStatus();
				}

				if (res.IsSuccess)
				{
					res += DisplayMessage("DeliveriesCancelled");

					if (res.IsSuccess)
					{
						TreeSelectionState ActionNode = (GetControlValueContaining(m_TREEPURCHASEORDER_ControlID)) as TreeSelectionState;
						
						if (ActionNode != null)
						{					
							res += ParseNode(ActionNode.ActionNodeId, ref m_SelectedNode);
							res += RefreshTree(m_SelectedNode);
						}
					}
					
					if (res.IsSuccess)
					{
						GridState grdDeliveries = (GetControlValueContaining(m_GRIDDELIVERIES_ControlID)) as GridState;

						if (grdDeliveries != null)
						{
							res += grdDeliveries.Refresh(true);
						}
					}
				}			
				else
				{
					res += DisplayMessage("DeliveriesCancellationFailed");
				}
			}
			else
			{
				res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrderLineItem Component is null in CancelLineItemDeliveries().");
			}

			return res;
		}//END private Result CancelLineItemDeliveries()

		/// <summary>
		/// Sets the group box title inside the sender's first child control according to the
		/// sender's ID. The sender must contain at least one child control. Any ID other than the
		/// three contact controls leaves the title at the default string.
		/// </summary>
		private void PreRenderContacts(object sender, EventArgs ea)
		{
			if (sender is Control)
			{
				string strControlID = ((Control) sender).ID;
				string strGroupBoxTitle = NullDefault.StringDefault;

				switch (strControlID)
				{
					case m_uccVendorContact:
						strGroupBoxTitle = "Vendor Contact";
						break;
					case m_uccPOContact:
						strGroupBoxTitle = "P.O. Contact";
						break;
					case m_uccInvoiceContact:
						strGroupBoxTitle = "Invoice Contact";
						break;
					default:
						break;
				}
				
				GroupBox gbContact = (GroupBox) ((Control) sender).Controls[0].FindControl(m_gbContact);
				
				if (gbContact != null)
				{
					gbContact.GroupBoxTitle = strGroupBoxTitle;
				}				
			}//END if (sender is Control)

		}//END PreRenderContacts()	
		
		/// <summary>
		/// Loads the delivery named by the selected node into the shared component, then opens the
		/// receipt dialog, whose InitialLoad reads quantities from that delivery. The node is saved
		/// in state first because OnReceiptDeliverySave and ReloadDetailsPage restore
		/// m_SelectedNode from there.
		/// </summary>
		private Result ReceiveDeliveryQty()
		{
			Result res = Result.Success;			

			IPurchaseOrderDelivery comp = CompList.GetById<IPurchaseOrderDelivery>(m_PURCHASEORDERDELIVERY);

			comp.PurchaseOrderDeliveryKey = Converter.CastToInt(m_SelectedNode.NodeId);					

			res = comp.LoadByKey();
			SaveStateValue("SelectedNode", m_SelectedNode); 
						
			if (res.IsSuccess)
			{							
				res = base.OpenModalWindow(base.PagePath + "/ReceiveDeliveryQuantity.aspx", 300, 200, LoadLocalString("ReceiveQuantity"));
			}

			return res;
		}//END private Result ReceiveDeliveryQty()

		/// <summary>
		/// Posts receipts and returns from the dialog. A received amount above zero goes to
		/// ReceiptTransaction with a fixed first argument of 1, and a returned amount above zero
		/// goes to ReturnToVendorTransaction; a zero or negative value skips its transaction. For
		/// example, received 6 and returned 0 posts only the receipt. On success the node is saved
		/// again and CloseModalView is given ReloadDetailsPage and the delivery details page.
		/// </summary>
		public Result OnReceiptDeliverySave()
		{
			Result res = Result.Success;					
			double quantity = 1;

			IPurchaseOrderDelivery comp = CompList.GetById<IPurchaseOrderDelivery>(m_PURCHASEORDERDELIVERY);
			m_SelectedNode = base.GetStateValue<PurchaseOrderInfoViewerApplet.PURCHASEORDER_NODE>("SelectedNode");

			var quantityReceived = base.GetControlValContaining<double>("ebQtyReceived");
			var quantityReturned = base.GetControlValContaining<double>("ebQtyReturned");

			if (quantityReceived > 0)
			{
				res = comp.ReceiptTransaction(quantity, quantityReceived);
			}

			if (quantityReturned > 0)
			{
				res += comp.ReturnToVendorTransaction(quantityReturned);
			}

			if (res.IsSuccess)
			{						
				SaveStateValue("SelectedNode", m_SelectedNode);
				base.CloseModalView("ReloadDetailsPage", m_PURCHASEORDERDELIVERYDETAILS_Page);
			}

			return res;
		}//END public Result OnReceiptDeliverySave()

		/// <summary>
		/// Re-renders the tab named in the CurrentTab state. With no stored tab or an unknown
		/// value, nothing is rendered and success is returned.
		/// </summary>
		private Result DisplaySelectedPurchaseOrderInformation()
		{
			Result res = Result.Success;
			string sCurrentTab = NullDefault.StringDefault;

			GetStringStateValue(m_SVCURRENTTAB, ref sCurrentTab);

			switch(sCurrentTab)
			{
				case(m_sPOINFO):
				{
					res += RenderPOInfoTab();
					break;
				}
				case(m_sLINEITEMS):
				{
					res += RenderLineItemsTab();			
					break;
				}
				case(m_sCOMMENTS):
				{
					res += RenderCommentsTab();
					break;
				}
				default:
					break;
			}
			
			return res;
		}//END private Result DisplaySelectedPurchaseOrderInformation()

		/// <summary>
		/// Records the tab in state before filling it, so DisplaySelectedPurchaseOrderInformation
		/// can render it again later. With keys from a click, the tab is filled using the event's
		/// source id and the first key as the tab id; without keys, the fixed pane and tab ids are
		/// used.
		/// </summary>
		private Result RenderPOInfoTab(params object[] p_objKeys)
		{
			Result res = Result.Success;
		
			SaveStateValue(m_SVCURRENTTAB, m_sPOINFO);

			if (p_objKeys.Length > 0)
			{
				res += FillTab(this.VContext.SourceID, Converter.CastToString(p_objKeys[0]), 
					this.PagePath + m_PURCHASEORDERPOINFO_Page);
			}
			else
			{
				res += FillTab(m_TABPANE_ControlID, 
					m_TABPOINFORMATION_ControlID,
					this.PagePath + m_PURCHASEORDERPOINFO_Page);
			}

			return res;
		}//END private Result RenderPOInfoTab()

		/// <summary>
		/// Follows the same fill rules as RenderPOInfoTab, for the comments tab.
		/// </summary>
		private Result RenderCommentsTab(params object[] p_objKeys)
		{
			Result res = Result.Success;
			SaveStateValue(m_SVCURRENTTAB, m_sCOMMENTS);

			if (p_objKeys.Length > 0)
			{
				res += FillTab(this.VContext.SourceID, Converter.CastToString(p_objKeys[0]), 
					this.PagePath + m_PURCHASEORDERCOMMENTS_Page);
			}
			else
			{
				res += FillTab(m_TABPANE_ControlID, 
					m_TABCOMMENTS_ControlID,
					this.PagePath + m_PURCHASEORDERCOMMENTS_Page);
			}

			return res;

		}//END private Result RenderCommentsTab()

		/// <summary>
		/// After filling the tab, adds the order's root node to the tree and shows the order
		/// details page. DisplayDetailsPage uses m_SelectedNode as it currently stands; a node
		/// never parsed has NodeType 0, which is PurchaseOrder, so no component is loaded before
		/// the swap.
		/// </summary>
		private Result RenderLineItemsTab(params object[] p_objKeys)
		{
			Result res = Result.Success;
			SaveStateValue(m_SVCURRENTTAB, m_sLINEITEMS);
			if (p_objKeys.Length > 0)
			{
				res += FillTab(this.VContext.SourceID, Converter.CastToString(p_objKeys[0]), 
					this.PagePath + m_PURCHASEORDERLINEITEMS_Page);
			}
			else
			{
				res += FillTab(m_TABPANE_ControlID, 
					m_TABLINEITEMS_ControlID,
					this.PagePath + m_PURCHASEORDERLINEITEMS_Page);
			}
								
			if (res.IsSuccess)
			{
				res += LoadPurchaseOrderTree();				
			}

			if (res.IsSuccess)
			{				
				res += DisplayDetailsPage(m_PURCHASEORDERDETAILS_Page);
			}

			return res;
		}//END private Result RenderLineItemsTab()		

		/// <summary>
		/// Splits an id of the form Type_ParentKey_NodeId. For PurchaseOrderLineItem_57_17 it sets
		/// the type to PurchaseOrderLineItem, ParentKey to 57, NodeId to 17 and ParentNodeId to the
		/// whole id. An id that does not split into exactly three parts leaves the node untouched
		/// and still returns success. A first part that is not a member name makes Enum.Parse
		/// throw.
		/// </summary>
		private Result ParseNode(string p_Node, ref PURCHASEORDER_NODE p_NodeInfo)
		{
			Result res = Result.Success;
					
			string [] sNodes = p_Node.Split(new char[]{'_'});

			if (sNodes.Length == 3)
			{
				PURCHASEORDER_NODE_TYPE nodeType = (PURCHASEORDER_NODE_TYPE)Enum.Parse(typeof(PURCHASEORDER_NODE_TYPE), 
					sNodes[0]);
				
				p_NodeInfo.NodeType = nodeType;
				p_NodeInfo.ParentKey = sNodes[1];
				p_NodeInfo.NodeId = sNodes[2];
				p_NodeInfo.ParentNodeId = p_Node;			
			}			

			return res;
		}//END private Result ParseNode(string p_Node, ref PURCHASEORDER_NODE p_NodeInfo)

		/// <summary>
		/// Picks the child loader by the expanded node's type. Request nodes are leaves and load
		/// nothing.
		/// </summary>
		private Result LoadChildrenRule()
		{
			Result res = Result.Success;
		
			if (m_SelectedNode.NodeType == PURCHASEORDER_NODE_TYPE.PurchaseOrder)
			{
				res += LoadChildrenForPurchaseOrder();
			}
			else if (m_SelectedNode.NodeType == PURCHASEORDER_NODE_TYPE.PurchaseOrderLineItem)
			{
				res += LoadChildrenForPOLineItem();
			}
			else if (m_SelectedNode.NodeType == PURCHASEORDER_NODE_TYPE.PurchaseOrderDelivery)
			{
				res += LoadChildrenForPODelivery();
			}

			return res;
		}//END private Result LoadChildrenRule()

		/// <summary>
		/// Adds one tree node per line item of the shared order, sorted by key in ascending order.
		/// The checked icon is used when the status string equals the name of Complete or Closed.
		/// Each node's children flag comes from a database count made through AddCodeNode.
		/// </summary>
		private Result LoadChildrenForPurchaseOrder()
		{
			Result res = Result.Success;
			
			IPurchaseOrder po = CompList.GetByID(m_PURCHASEORDER) as IPurchaseOrder;						

			if (po != null)
			{
				if (po.PurchaseOrderLineItems.Count > 0)
				{					
					po.PurchaseOrderLineItems.SetOrderBy(new object[]{"PurchaseOrderLineItemKey", OrderByDirection.Ascending});
					
					string strLineItemCompletedImage = NullDefault.StringDefault;
					
					foreach (IPurchaseOrderLineItem lineItem in po.PurchaseOrderLineItems)
					{							
						if (lineItem.LineItemStatus == Enum.GetName(typeof(PurchaseOrderStatus), PurchaseOrderStatus.Complete) 
							|| lineItem.LineItemStatus == Enum.GetName(typeof(PurchaseOrderStatus), PurchaseOrderStatus.Closed))
						{
							strLineItemCompletedImage = m_sLINEITEMCOMPLETED_Image;
						}
						else
						{
							strLineItemCompletedImage = m_sLINEITEM_Image;
						}

						res += this.AddPurchaseOrderChildNode(lineItem, strLineItemCompletedImage);
					}
				}
			}
			else
			{
				res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrder Component is null in LoadChildrenForPurchaseOrder().");
			}

			return res;
		}//END private Result LoadChildrenForPurchaseOrder()

		/// <summary>
		/// Loads a separate line item component by the expanded node's key, leaving the shared one
		/// untouched, and adds its deliveries sorted by key. Here the delivery status is compared
		/// as an enum value, whereas line item status is compared by name.
		/// </summary>
		private Result LoadChildrenForPOLineItem()
		{
			Result res = Result.Success;
						
			IPurchaseOrderLineItem comp = ServerApplication.NewComponent(m_PURCHASEORDERLINEITEM_Moniker, CurrentUser) as IPurchaseOrderLineItem;
			
			if (comp != null)
			{
				comp.PurchaseOrderLineItemKey = Converter.CastToInt(m_SelectedNode.NodeId);

				res += comp.LoadByKey();

				if (res.IsSuccess)
				{
					if (comp.PurchaseOrderDeliveries.Count > 0)
					{						
						comp.PurchaseOrderDeliveries.SetOrderBy(new object[]{"PurchaseOrderDeliveryKey", OrderByDirection.Ascending});
						string strDeliveryCompletedImage = NullDefault.StringDefault;

						foreach (IPurchaseOrderDelivery delivery in comp.PurchaseOrderDeliveries)
						{							
							if (delivery.DeliveryStatus == PurchaseOrderStatus.Complete
								|| delivery.DeliveryStatus == PurchaseOrderStatus.Closed)
							{
								strDeliveryCompletedImage = m_sDELIVERYCOMPLETED_Image;
							}
							else
							{
								strDeliveryCompletedImage = m_sDELIVERY_Image;
							}

							res += this.AddLineItemChildNode(delivery, strDeliveryCompletedImage);
						}
					}
				}
				else
				{
					res += new Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error, "PurchaseOrderLineItem Component load failed in LoadChildrenForPOLineItem().");
				}
			}
			else
			{
				res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrderDelivery Collection is null in LoadChildrenForPOLineItem().");
			}

			return res;
		}//END private Result LoadChildrenForPOLineItem()

		/// <summary>
		/// Loads a separate delivery by the expanded node's key and adds one node per request. The
		/// request sort order is set before LoadByKey, and every request node gets the none icon.
		/// </summary>
		private Result LoadChildrenForPODelivery()
		{
			Result res = Result.Success;
						
			IPurchaseOrderDelivery comp = ServerApplication.NewComponent(m_PURCHASEORDERDELIVERY_Moniker, CurrentUser) as IPurchaseOrderDelivery;
			
			if (comp != null)
			{
				comp.PurchaseOrderDeliveryKey = Converter.CastToInt(m_SelectedNode.NodeId);

				comp.PurchaseOrderRequests.SetOrderBy(new object[]{"RequisitionLine", OrderByDirection.Ascending});

				res += comp.LoadByKey();

				if (res.IsSuccess)
				{
					if (comp.PurchaseOrderRequests.Count > 0)
					{						
						string strRequestCompletedImage = NullDefault.StringDefault;

						foreach (IPurchaseOrderRequest request in comp.PurchaseOrderRequests)
						{
							strRequestCompletedImage = m_sREQUEST_Image;
							
							res += this.AddDeliveryChildNode(request, strRequestCompletedImage);
						}
					}
				}
				else
				{
					res += new Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error, "PurchaseOrderLineItem Component is null in LoadChildrenForPODelivery().");
				}
			}
			else
			{
				res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrderDelivery Collection is null in LoadChildrenForPODelivery().");
			}

			return res;

		}//END private Result LoadChildrenForPODelivery()

		/// <summary>
		/// Builds a line item node whose title comes from the LineItemNodeText format filled with
		/// the line number and part number. Its id is PurchaseOrderLineItem_&lt;order
		/// key&gt;_&lt;line item key&gt;, so ParseNode later yields the line item key as NodeId.
		/// The parent is the expanded order node's own id, and the node gets the activate and
		/// cancel delivery menu entries that OnContextMenuClick matches.
		/// </summary>
		private Result AddPurchaseOrderChildNode(IPurchaseOrderLineItem p_objPOLineItem, string p_sIconURL)
		{
			Result res = Result.Success;
			
			string sNodeText = NullDefault.StringDefault;
			string MenuFirstOption = NullDefault.StringDefault;
			string MenuSecondOption = NullDefault.StringDefault;
			
			res += ServerApplication.Strings.LoadLocalString(ref sNodeText, this, "LineItemNodeText");
			res += ServerApplication.Strings.LoadLocalString(ref MenuFirstOption, this, "ActivateDeliveriesContextMenu");
			res += ServerApplication.Strings.LoadLocalString(ref MenuSecondOption, this, "CancelDeliveriesContextMenu");
			
			if (res.IsSuccess)
			{
				sNodeText = string.Format(sNodeText, p_objPOLineItem.POLineNumber.ToString(), p_objPOLineItem.PartCatalog.PartNumber);
				
				PURCHASEORDER_NODE node = new PURCHASEORDER_NODE();
				
				if (res.IsSuccess)
				{
					node.NodeId = PURCHASEORDER_NODE_TYPE.PurchaseOrderLineItem + "_" + p_objPOLineItem.PurchaseOrder.PurchaseOrderKey + "_" + p_objPOLineItem.PurchaseOrderLineItemKey;
					node.NodeText = sNodeText;	
					node.ParentNodeId = m_SelectedNode.ParentNodeId;					
					res += this.AddCodeNode(node, MenuFirstOption, MenuSecondOption, p_sIconURL);					
				}
			}
			
			return res;
		}//END private Result AddPurchaseOrderChildNode()

		/// <summary>
		/// Builds a delivery node with the id PurchaseOrderDelivery_&lt;line item
		/// key&gt;_&lt;delivery key&gt;. Its title is the DeliveryNodeText format filled with the
		/// delivery number and promise date. When the promise date is DateTime.MinValue, everything
		/// from the first '(' of the title onward is removed.
		/// </summary>
		private Result AddLineItemChildNode(IPurchaseOrderDelivery p_objPODelivery, string p_sIconURL)
		{
			Result res = Result.Success;

			string sNodeText = this.LoadLocalString("DeliveryNodeText");			
						
			if (res.IsSuccess)
			{
				sNodeText = string.Format(sNodeText, p_objPODelivery.DeliveryNumber.ToString(), 
					p_objPODelivery.PromiseDate.Date.ToShortDateString());

				if (p_objPODelivery.PromiseDate == DateTime.MinValue)
				{
					sNodeText = sNodeText.Remove(sNodeText.IndexOf("("));
				}

				
				PURCHASEORDER_NODE node = new PURCHASEORDER_NODE();
				string MenuSecondOption;
				if (res.IsSuccess)
				{
					node.NodeId = PURCHASEORDER_NODE_TYPE.PurchaseOrderDelivery + "_" + p_objPODelivery.PurchaseOrderLineItem.PurchaseOrderLineItemKey + "_" + p_objPODelivery.PurchaseOrderDeliveryKey;
					node.NodeText = sNodeText;	
					node.ParentNodeId = m_SelectedNode.ParentNodeId;
					// Registered line items get no receive menu. Item lines get the part wording,
					// and every other type gets the service wording.
					if (p_objPODelivery.PurchaseOrderLineItem.LineItemType != PurchaseOrderItemType.Registered)
					{						
						MenuSecondOption = p_objPODelivery.PurchaseOrderLineItem.LineItemType == PurchaseOrderItemType.Item ? this.LoadLocalString("ReceiveDeliveryPart") : this.LoadLocalString("ReceiveDeliveryService");
						res += this.AddCodeNode(node, MenuSecondOption, string.Empty, p_sIconURL);
					}
					else
					{
						res += this.AddCodeNode(node, p_sIconURL);
					}
				}
			}
			
			return res;
		}//END private Result AddLineItemChildNode()

		/// <summary>
		/// Builds a request node titled with the requisition key and line joined by ' - ', and with
		/// the id PurchaseOrderRequest_&lt;delivery key&gt;_&lt;requisition line single key&gt;.
		/// LoadPurchaseOrderRequest later reads these parts back as ParentKey and NodeId. Request
		/// nodes get no context menu.
		/// </summary>
		private Result AddDeliveryChildNode(IPurchaseOrderRequest p_objPORequest, string p_sIconURL)
		{
			Result res = Result.Success;

			string sNodeText = NullDefault.StringDefault;
			res += ServerApplication.Strings.LoadLocalString(ref sNodeText, this, "RequisitionNodeText");
						
			if (res.IsSuccess)
			{
				string sKey = p_objPORequest.RequisitionLine.Requisition.RequisitionKey.ToString() + " - " + p_objPORequest.RequisitionLine.LineItem.ToString();
				sNodeText = string.Format(sNodeText, sKey);
				
				PURCHASEORDER_NODE node = new PURCHASEORDER_NODE();

				if (res.IsSuccess)
				{
					node.NodeId = PURCHASEORDER_NODE_TYPE.PurchaseOrderRequest + "_" + p_objPORequest.PurchaseOrderDelivery.PurchaseOrderDeliveryKey + "_" + p_objPORequest.RequisitionLine.LineItemSingleKey;
					node.NodeText = sNodeText;	
					node.ParentNodeId = m_SelectedNode.ParentNodeId;							
					res += this.AddCodeNode(node, p_sIconURL);					
				}
			}
					
			return res;
		}//END private Result AddDeliveryChildNode()

		/// <summary>
		/// Adds a node without menus. The children flag comes from CheckforChildren, which queries
		/// the database for line item and delivery ids. The node is sent as a CmdAddTreeNode under
		/// its ParentNodeId.
		/// </summary>
		private Result AddCodeNode(PURCHASEORDER_NODE p_NodeInfo, string p_sIconURL)
		{
			Result res = Result.Success;
			TreeNodeWeb node = new TreeNodeWeb(p_NodeInfo.NodeId.ToString(), p_NodeInfo.NodeText);
			node.IconUrl = p_sIconURL;

			if (CheckforChildren(p_NodeInfo.NodeId).IsSuccess)
			{
				node.MightHaveChildren = true;
			}
			else
			{
				node.MightHaveChildren = false;
			}
			
			res += Page.AddCommand(new CmdAddTreeNode(base.GetDecoratedName(m_TREEPURCHASEORDER_ControlID), p_NodeInfo.ParentNodeId, node));
			
			return res ;
		}//END private Result AddCodeNode

		/// <summary>
		/// Works like the two-argument overload, then attaches a context menu entry for each option
		/// that differs from the default string. Menus are attached only after the add command
		/// succeeds, and both entries get the same view access id.
		/// </summary>
		private Result AddCodeNode(PURCHASEORDER_NODE p_NodeInfo, string p_MenuFirstOption, string p_MenuSecondOption, string p_sIconURL)
		{
			Result res = Result.Success;
			TreeNodeWeb node = new TreeNodeWeb(p_NodeInfo.NodeId.ToString(), p_NodeInfo.NodeText);
			node.IconUrl = p_sIconURL;

			if (CheckforChildren(p_NodeInfo.NodeId).IsSuccess)
			{
				node.MightHaveChildren = true;
			}
			else
			{
				node.MightHaveChildren = false;
			}

			res += Page.AddCommand(new CmdAddTreeNode(base.GetDecoratedName(m_TREEPURCHASEORDER_ControlID), p_NodeInfo.ParentNodeId, node));
			
			if (res.IsSuccess)
			{
				if (!p_MenuFirstOption.Equals(NullDefault.StringDefault))
				{
					AddContextMenu(p_MenuFirstOption, node, 34316);
				}

				if (!p_MenuSecondOption.Equals(NullDefault.StringDefault))
				{
					AddContextMenu(p_MenuSecondOption, node, 34316);
				}
			}
			
			return res ;
		}//END private Result AddCodeNode

		/// <summary>
		/// Each entry posts back to OnContextMenuClick with its own label as the parameter, which
		/// is how that handler tells the options apart.
		/// </summary>
		private void AddContextMenu(string p_MenuText, TreeNodeWeb p_Node, int p_iAccessID)
		{
			MenuCommand mnuFirstCommand = new MenuCommand(p_MenuText, "OnContextMenuClick");
			if ( mnuFirstCommand != null )
			{
				mnuFirstCommand.ServerRuleParameter = p_MenuText;
				mnuFirstCommand.ViewAccessId = p_iAccessID;
				p_Node.ContextMenu.Add(mnuFirstCommand);
			}

		}//END private void AddContextMenu()

		/// <summary>
		/// Reports children through the result, not a count: success means at least one child, and
		/// a count of zero or less adds a NORefresh information result. Callers set
		/// MightHaveChildren only when IsSuccess holds. Order nodes count the shared order's line
		/// items in memory; line item and delivery nodes count deliveries or requests in the
		/// database through GetCountNumber.
		/// </summary>
		private Result CheckforChildren(string p_NodeId)
		{			
			Result res = Result.Success;

			int iChildCountNumber = NullDefault.IntDefault;

			PURCHASEORDER_NODE nodeInfo = new PURCHASEORDER_NODE();						

			res += ParseNode(p_NodeId, ref nodeInfo);

			if (res.IsSuccess)
			{
				if (nodeInfo.NodeType == PURCHASEORDER_NODE_TYPE.PurchaseOrder)
				{
					IPurchaseOrder po = CompList.GetByID(m_PURCHASEORDER) as IPurchaseOrder;
					
					if (po != null)
					{
						iChildCountNumber = po.PurchaseOrderLineItems.Count;
					}
					else
					{
						res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrder Component is null in CheckforChildren().");
					}
				}
				else if (nodeInfo.NodeType == PURCHASEORDER_NODE_TYPE.PurchaseOrderLineItem)
				{					
					res += GetCountNumber("PurchaseOrderDelivery.PurchaseOrderLineItem", nodeInfo.NodeId, out iChildCountNumber);					
				}
				else if (nodeInfo.NodeType == PURCHASEORDER_NODE_TYPE.PurchaseOrderDelivery)
				{					
					res += GetCountNumber("PurchaseOrderRequest.PurchaseOrderDelivery", nodeInfo.NodeId, out iChildCountNumber);					
				}
			}

			if (res.IsSuccess)
			{
				if (iChildCountNumber <= 0)
				{
					res += new Result(this, AppletResultCodes.NORefresh, ResultSeverity.Information, "No children for the corresponding PurchaseOrder Node in CheckforChildren().");
				}
			}
			else
			{
				res += new Result(this, AppletResultCodes.FAILEDGeneric, ResultSeverity.Information, "Error while checking for children for PurchaseOrder Node in CheckforChildren().");
			}
			
			return res;
		}//END private Result CheckforChildren(string p_NodeId)

		/// <summary>
		/// Adds the order's root node directly to the tree control, titled with the
		/// PurchaseOrderNodeText format and the order key. Its id, PurchaseOrder_0_&lt;key&gt;, has
		/// 0 as the parent key. The children flag comes from the loaded line item count, with no
		/// database query.
		/// </summary>
		public Result LoadPurchaseOrderTree()
		{
			Result res = Result.Success;

			IPurchaseOrder comp = CompList.GetByID(m_PURCHASEORDER) as IPurchaseOrder;

			if (comp != null)
			{
				Tree PurchaseOrderTree = this.FindControl(m_TREEPURCHASEORDER_ControlID) as Tree;

				if (PurchaseOrderTree != null)
				{
					TreeNodeWeb LineItemNode = new TreeNodeWeb();
					string sLineItemNodeText = NullDefault.StringDefault;

					res += ServerApplication.Strings.LoadLocalString(ref sLineItemNodeText, this, "PurchaseOrderNodeText");

					if (res.IsSuccess)
					{
						sLineItemNodeText = string.Format(sLineItemNodeText, comp.PurchaseOrderKey.ToString());						
						LineItemNode.DisplayText = sLineItemNodeText;
						LineItemNode.NodeId = PURCHASEORDER_NODE_TYPE.PurchaseOrder + "_0_" + comp.PurchaseOrderKey;

						if (comp.PurchaseOrderLineItems.Count > 0)
						{
							LineItemNode.MightHaveChildren = true;
						}
						else
						{
							LineItemNode.MightHaveChildren = false;
						}

						PurchaseOrderTree.RootNode.Children.Add(LineItemNode);	
					}
					else
					{
						res += new Result(this, AppletResultCodes.FAILEDGeneric, ResultSeverity.Error, "Unable to read resource file in LoadPurchaseOrderTree().");
					}
				}
				else
				{
					res += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "PurchaseOrder Tree Control not found in LoadPurchaseOrderTree().");
				}
			}
			else
			{
				res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrder Component is null in LoadPurchaseOrderTree().");
			}

			return res;
		}//END public Result LoadPurchaseOrderTree()

		/// <summary>
		/// Runs after the receipt dialog closes. It restores m_SelectedNode from the SelectedNode
		/// state that ReceiveDeliveryQty and OnReceiptDeliverySave saved, then shows the requested
		/// page.
		/// </summary>
		public Result ReloadDetailsPage(string p_PageName)
		{
			m_SelectedNode = base.GetStateValue<PurchaseOrderInfoViewerApplet.PURCHASEORDER_NODE>("SelectedNode");
			return DisplayDetailsPage(p_PageName);
		}

		/// <summary>
		/// Loads the shared component for the selected node's type, then swaps the given control
		/// into the details container whose ClientID InitialLoad(id) stored. Order nodes load
		/// nothing here and rely on the order already loaded in InitialLoad. Any load failure skips
		/// the swap and adds a FAILEDGeneric error.
		/// </summary>
		public Result DisplayDetailsPage(string p_PageName)
		{
			Result res = Result.Success;			
			
			if (m_SelectedNode.NodeType == PURCHASEORDER_NODE_TYPE.PurchaseOrderLineItem)
			{
				res += LoadPurchaseOrderLineItem();					
			}
			else if (m_SelectedNode.NodeType == PURCHASEORDER_NODE_TYPE.PurchaseOrderDelivery)
			{
				res += LoadPurchaseOrderDelivery();
			}
			else if (m_SelectedNode.NodeType == PURCHASEORDER_NODE_TYPE.PurchaseOrderRequest)
			{
				res += LoadPurchaseOrderRequest();
			}
			if (res.IsSuccess)
			{			
				string sUserControlContainer = ((Object) GetStateValue(m_SVUCCDETAILS)).ToString();

				res += this.SwapView(sUserControlContainer, this.PagePath + p_PageName);
			}
			else
			{
				res += new Result(this, AppletResultCodes.FAILEDGeneric, ResultSeverity.Error, "Unable to swap details page in DisplayDetailsPage().");
			}

			return res;
		}//END public Result DisplayDetailsPage(string p_PageName)

		/// <summary>
		/// Clears the shared line item, then loads it by the selected node's NodeId.
		/// OnCreatePODelivery and the delivery context actions later read this same instance.
		/// </summary>
		private Result LoadPurchaseOrderLineItem()
		{
			Result res = Result.Success;

			IPurchaseOrderLineItem comp = CompList.GetByID(m_PURCHASEORDERLINEITEM) as IPurchaseOrderLineItem;
			
			if (comp != null)
			{
				res += comp.Clear();
								
				if (res.IsSuccess)
				{
					comp.PurchaseOrderLineItemKey = Converter.CastToInt(m_SelectedNode.NodeId);						
					res += comp.LoadByKey();
				}			
			}
			else
			{
				res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrderLineItem Component is null in DisplayDetailsPage().");							
			}

			return res;
		}//END private Result LoadPurchaseOrderLineItem()

		/// <summary>
		/// Requests have a composite key: NodeId is the requisition line's single key and ParentKey
		/// is the delivery key, both taken from the id that AddDeliveryChildNode built.
		/// </summary>
		private Result LoadPurchaseOrderRequest()
		{
			Result res = Result.Success;

			IPurchaseOrderRequest comp = CompList.GetByID(m_PURCHASEORDERREQUEST) as IPurchaseOrderRequest;
			
			if (comp != null)
			{
				res += comp.Clear();
								
				if (res.IsSuccess)
				{
					comp.RequisitionLine.LineItemSingleKey = Converter.CastToInt(m_SelectedNode.NodeId);
					comp.PurchaseOrderDelivery.PurchaseOrderDeliveryKey = Converter.CastToInt(m_SelectedNode.ParentKey);

					res += comp.LoadByKey();
				}			
			}
			else
			{
				res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrderRequest Component is null in DisplayDetailsPage().");							
			}

			return res;
		}//END private Result LoadPurchaseOrderRequest()

		/// <summary>
		/// Clears the shared delivery, then loads it by the selected node's NodeId.
		/// </summary>
		private Result LoadPurchaseOrderDelivery()
		{
			Result res = Result.Success;
			
			IPurchaseOrderDelivery comp = CompList.GetByID(m_PURCHASEORDERDELIVERY) as IPurchaseOrderDelivery;
			
			if (comp != null)
			{										
				res += comp.Clear();
								
				if (res.IsSuccess)
				{
					comp.PurchaseOrderDeliveryKey = Converter.CastToInt(m_SelectedNode.NodeId);						
					res += comp.LoadByKey();
				}			
			}
			else
			{
				res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrdeDelivery Component is null in DisplayDetailsPage().");							
			}

			return res;
		}//END private Result LoadPurchaseOrderDelivery()

		/// <summary>
		/// Reloads the shared order, the shared line item named by m_SelectedNode.NodeId and that
		/// line item's deliveries, so statuses shown after activating or cancelling are current.
		/// Only the grid refresh and the cost refresh feed the returned result; when the grid is
		/// missing, the result starts from success.
		/// </summary>
		private Result ReloadPODeliveryAndPOStatus()
		{
			Result res = Result.Success;
						
			IPurchaseOrder comp = CompList.GetByID(m_PURCHASEORDER) as IPurchaseOrder;						
			comp.LoadByKey();
			
			
			IPurchaseOrderLineItem comp2 = CompList.GetByID(m_PURCHASEORDERLINEITEM) as IPurchaseOrderLineItem;						
			comp2.PurchaseOrderLineItemKey = Converter.CastToInt(m_SelectedNode.NodeId);
			comp2.LoadByKey();
			comp2.PurchaseOrderDeliveries.Load();

			GridState grdDeliveries = (GetControlValueContaining(m_GRIDDELIVERIES_ControlID)) as GridState;
			if (grdDeliveries != null)
			{				
				res = grdDeliveries.Refresh(true);																		
			}

			res += RefreshPOTotalCost();
			
			return res;
		}//END private Result ReloadPODeliveryAndPOStatus()
	}
}
