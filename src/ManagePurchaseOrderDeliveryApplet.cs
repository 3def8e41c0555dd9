using System;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Configuration;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

using Welririx.Inventory.MaterialsManagement;

namespace Welririx.Inventory.MaterialsManagement
{
	/// <summary>
	/// Summary description for ManagePurchaseOrderDeliveryApplet.
	/// </summary>
	public class ManagePurchaseOrderDeliveryApplet : ChildVisualApplet
	{

		#region Constants

		/// <summary>
		/// This ID is the key used to store and look up the component in CompList;
		/// SetDefaultValues, InitialLoad and OnClickSave must all use the same one.
		/// </summary>
		private const string m_PURCHASEORDERDELIVERY = "PurchaseOrderDelivery";
        private const string m_PURCHASEORDERDELIVERY_Moniker= "Welririx.Inventory.MaterialsManagement.PurchaseOrderDelivery";

        private const string m_SVPURCHASEORDERDELIVERYKEY = "PurchaseOrderDeliveryKey";
        private const string m_SVPURCHASEORDERLINEITEMKEY = "PurchaseOrderLineItemKey";
        private const string m_SVPURCHASEORDERKEY = "PurchaseOrderKey";
		
        
		/// <summary>
		/// The product family.
		/// </summary>
		private const string sPRODUCTFAMILY = "Inventory.MaterialsManagement";

		/// <summary>
		/// Page names.
		/// </summary>
		private const string m_CreatePurchaseOrderDelivery_Page = "CreatePurchaseOrderDelivery.aspx";
		/// <summary>
		/// One page for create, one for modify; the InitView overload that is called chooses
		/// between them.
		/// </summary>
		private const string m_ModifyPurchaseOrderDelivery_Page = "ModifyPurchaseOrderDelivery.aspx";

		private const string m_uccDeliveryContact = "uccDeliveryContact";
		private const string m_gbContact = "GroupBox123";
		/// <summary>
		/// Result Codes
		/// </summary>
		public struct AppletResultCodes
		{
			/// <summary>
			/// A NULL component
			/// </summary>
			public const long NULLComponent = 0;
			/// <summary>
			/// Failed for unknown reason.
			/// </summary>
			public const long FAILEDGeneric = 1;          

		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// Return the physical path for the application.
		/// </summary>
		protected override string PageUrl
		{
			// Ends in a slash so a page name can be added directly.
			get { return PagePath + @"/"; }
		}

		/// <summary>
		/// Function used to set default values.
		/// </summary>
		/// <returns>
		/// A result object indicating the result of the operation.
		/// </returns>
		protected override Result SetDefaultValues()
		{
			// Declaration & Initialization
			Result rResult = Result.Success;
			// Explicit calls to base class routines
			rResult += base.SetDefaultValues();

            // The component is created only after the base defaults succeed; if it fails, CompList
            // has no delivery and the later handlers report NULLComponent.
            if (rResult.IsSuccess)
            {
                IPurchaseOrderDelivery purchaseOrderDelivery = this.NewComponent(m_PURCHASEORDERDELIVERY_Moniker, this.CurrentUser) as IPurchaseOrderDelivery;
			    if (purchaseOrderDelivery != null)
                {
                    this.CompList.Add(purchaseOrderDelivery, m_PURCHASEORDERDELIVERY);
                }
			    else
			    {
                    rResult += new Result(this, (long)AppletResultCodes.NULLComponent, ResultSeverity.Error,
				        	"PurchaseOrderDelivery component is null in SetDefaultValues().");
			    }
			}
			
			// Display error message and return result if there are any problems.
			return rResult;
		}

        /// <summary>
        /// Sub-routine to clean up state settings.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            // Call base class method and combine result
            base.CleanUpStateSettings();
            // All three keys are cleared, so the next open starts clean and the delivery key
            // decides the mode.
            this.ClearStateValue(m_SVPURCHASEORDERDELIVERYKEY);
            this.ClearStateValue(m_SVPURCHASEORDERLINEITEMKEY);
            this.ClearStateValue(m_SVPURCHASEORDERKEY);
        }

		#endregion

		#region Public Methods

        /// <summary>
        /// Initialize view.
        /// </summary>
        /// <returns>Result of the operation
        /// </returns>
        public Result InitView(int p_iPurchaseOrderLineItemKey, int p_iPurchaseOrderKey)
        {
			// Declaration & Initialization
			Result rResult = Result.Success;
            string p_sPage = NullDefault.StringDefault;

            // The keys are saved, and the create page is chosen, only when both keys are set;
            // otherwise the window still opens, with just PageUrl and an empty page name.
            if (p_iPurchaseOrderLineItemKey != NullDefault.IntDefault && p_iPurchaseOrderKey != NullDefault.IntDefault)
            {
                this.SaveStateValue(m_SVPURCHASEORDERLINEITEMKEY, p_iPurchaseOrderLineItemKey);
                this.SaveStateValue(m_SVPURCHASEORDERKEY, p_iPurchaseOrderKey);
                    
                p_sPage = m_CreatePurchaseOrderDelivery_Page;

            }
            
			// The numbers are passed to OpenModalWindow as they are: 794 and 810 here, 810 and 821
			// for modify.
			rResult += OpenModalWindow(PageUrl + p_sPage, 794, 810,
                "Add New Delivery");
            
            return rResult;
        }

        /// <summary>
        /// Initialize view.
        /// </summary>
        /// <returns>Result of the operation
        /// </returns>
        public Result InitView(int p_iPurchaseOrderDeliveryKey)
        {
			// Declaration & Initialization
			Result rResult = Result.Success;
            string p_sPage = NullDefault.StringDefault;

            // Saving a delivery key puts every later step into update mode, since InitialLoad and
            // OnClickSave branch on whether this key is present.
            if (p_iPurchaseOrderDeliveryKey != NullDefault.IntDefault)
            {
                this.SaveStateValue(m_SVPURCHASEORDERDELIVERYKEY, p_iPurchaseOrderDeliveryKey);
                p_sPage = m_ModifyPurchaseOrderDelivery_Page;
            }
            
			rResult += OpenModalWindow(PageUrl + p_sPage, 810, 821,
                "Modify Delivery");
            
            return rResult;
        }

        #endregion

		#region  Event Handlers
		/// <summary>
		/// Additional operations to be performed after the view is displayed for the first time.
		/// </summary>
		/// <returns>
		/// A result object indicating the result of the operation.
		/// </returns>
		protected override Result InitialLoad()
		{
			// Declaration and Initialisation
			Result rResult = Result.Success;

			UserControlContainer deliveryContactUCC = FindControl(m_uccDeliveryContact) as UserControlContainer;
			if (deliveryContactUCC != null)
			{
				deliveryContactUCC.PreRender += new EventHandler(PreRenderContacts);
			}

			// Call the base class method then combine result.
			rResult += base.InitialLoad();

			// Check the result of the base class call, and retrieve State Settings.
			if(rResult.IsSuccess)
			{
                // Retrieve State Settings value into an object.
                object objPurchaseOrderDeliveryKey = GetStateValue(m_SVPURCHASEORDERDELIVERYKEY);
                //get purchase order delivery and PO Line Item info (for New delivery)
                IPurchaseOrderDelivery purchaseOrderDelivery = this.CompList.GetByID(m_PURCHASEORDERDELIVERY) as IPurchaseOrderDelivery;
                
                // Whether the delivery key is in state decides between editing an existing
                // delivery and adding a new one.
                if(objPurchaseOrderDeliveryKey != null)
				{
					if(purchaseOrderDelivery != null)
					{
                        purchaseOrderDelivery.PurchaseOrderDeliveryKey = Converter.CastToInt(objPurchaseOrderDeliveryKey);
                        rResult += purchaseOrderDelivery.LoadByKey();
					}
					else
					{
						rResult += new Result(this, (long)AppletResultCodes.NULLComponent, ResultSeverity.Error,
							"PurchaseOrderDelivery component is null in InitialLoad().");
					}
				} 
                else //If null, it is new. Get ID of Line Item to save into the table.
                {
                    object objPurchaseOrderLineItemKey = GetStateValue(m_SVPURCHASEORDERLINEITEMKEY);
                    if(objPurchaseOrderLineItemKey != null)
                    {
                        // This branch does not check purchaseOrderDelivery for null as the edit
                        // branch does.
                        purchaseOrderDelivery.PurchaseOrderLineItem.PurchaseOrderLineItemKey = Converter.CastToInt(objPurchaseOrderLineItemKey);
                        // The line item is loaded so the new delivery page can show it; the keys
                        // are set again from state at save time.
                        rResult += purchaseOrderDelivery.PurchaseOrderLineItem.LoadByKey();
                    }
                }

			}
			
			// Display error message and return result if there are any problems.
			return rResult;
		}

        /// <summary>
        /// Method that handles the 'Save' inventory trancaction.
        /// Save(ie. Update or Add) the entered properties.
        /// </summary>
        /// <returns>
        /// A result object indicating the result of the operation.
        /// </returns>
        public Result OnClickSave()
        {
            // Declaration & Initialisation
            Result rResult = Result.Success;

            // Validate the values sent on the controls   .		
            if (ValidatePageControls())
            {
                // Validate the values sent on the embedded applets.
                rResult += ValidateChildApplets();

                // Display error message and return to the current page if validation fails.
                if (rResult.IsSuccess && rResult.Severity == ResultSeverity.Success)
                {
                    IPurchaseOrderDelivery purchaseOrderDelivery = this.CompList.GetByID(m_PURCHASEORDERDELIVERY) as IPurchaseOrderDelivery;
                    if(purchaseOrderDelivery != null)
                    {
                        object objPurchaseOrderDeliveryKey = GetStateValue(m_SVPURCHASEORDERDELIVERYKEY);
                            string sPage=NullDefault.StringDefault;
                        // The same state test as in InitialLoad: with a key present this updates,
                        // without one it adds.
                        if (objPurchaseOrderDeliveryKey != null)
                        {
                            rResult += purchaseOrderDelivery.UpdatePurchaseOrderDelivery();
                            sPage = "DeliveryUpdatedSuccessfully";
                        }
                        else //add        
                        {                        
                            // The parent keys are copied from state just before the add, so the
                            // new delivery is tied to the order and line item given to InitView.
                            purchaseOrderDelivery.PurchaseOrder.PurchaseOrderKey = Converter.CastToInt(GetStateValue(m_SVPURCHASEORDERKEY));
                            purchaseOrderDelivery.PurchaseOrderLineItem.PurchaseOrderLineItemKey = Converter.CastToInt(GetStateValue(m_SVPURCHASEORDERLINEITEMKEY));

                            rResult += purchaseOrderDelivery.AddPurchaseOrderDelivery();
                            sPage = "DeliveryAddedSuccessfully";
                        }

                        // The dialog closes only on success; on failure it stays open with the
                        // entered data. sPage is always set in the branches above.
                        if (rResult.IsSuccess && sPage != NullDefault.StringDefault)
                        {
                            rResult += this.CloseModalView();
                        }
                    }
                    else
				    {
					    rResult += new Result(this, (long)AppletResultCodes.NULLComponent, ResultSeverity.Error,
						    		"PurchaseOrderDelivery component is null in OnClickSave().");
				    }
                }
            }

            // Display error message and return result if there are any problems.
            return rResult;
        }

        /// <summary>
        /// Helper method to display messages
        /// </summary>
        /// <param name="p_sMessageID">The message ID to display.</param>
        /// <returns>
        /// A result object indicating the result of the operation.
        /// </returns>
        private Result DisplayMessage(string p_sMessageID)
        {
            // Declaration & Initialization
            Result rResult = Result.Success;
            string p_sMessage = NullDefault.StringDefault;

            // Read the message from the resource manager and display it.
            rResult += ServerApplication.Strings.LoadLocalString(ref p_sMessage, this, p_sMessageID);
            if (rResult.IsSuccess)
            {
                rResult += base.OpenMessageBox(p_sMessage, CmdShowMessageBox.MessageBoxType.Ok);
                if (!rResult.IsSuccess)
                {
                    rResult += new Result(this, (long)AppletResultCodes.FAILEDGeneric, ResultSeverity.Error,
                            "OpenMessageBox failed in DisplayMessage().");
                }
            }
            else
            {
                rResult += new Result(this, (long)AppletResultCodes.FAILEDGeneric, ResultSeverity.Error,
                            "Unable to read resource file in DisplayMessage().");
            }
            // Display error message and return result if there are any problems.
            return rResult;
        }

        /// <summary>
        /// Sets the title of the contact group box depending on the contact control being rendered.
        /// </summary>
        private void PreRenderContacts(object sender, EventArgs ea)
        {
            // Only the delivery contact control gets a title; any other sender ID sets the title
            // to the default string.
            if (sender is Control)
            {
                string sId = ((Control)sender).ID;
                string sText = NullDefault.StringDefault;

                switch (sId)
                {
                    case m_uccDeliveryContact:
                        sText = "Delivery Contact";

                        break;
                    default:
                        break;
                }

                // Change the grouping Text title
                GroupBox gb = (GroupBox)((Control)sender).Controls[0].FindControl(GetDecoratedName(m_gbContact));
                if (gb != null)
                {
                    gb.GroupBoxTitle = sText;
                }
            }
        }
		#endregion
	}
}
