namespace Welririx.Inventory.MaterialsManagement
{
    using Welririx.Core;
    using Welririx.Core.Business;
    using Welririx.Core.Configuration;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;
    using Welririx.UI.Web.Events;
    using System;

    /// <summary>
    /// User interface logic for the ManagePurchaseOrderRequest applet.
    /// </summary>
    [Serializable(), System.Runtime.InteropServices.ComVisible(false)]
    public class ManagePurchaseOrderRequestApplet : ChildVisualApplet
    {

        /// <summary>
        /// Applet result codes.
        /// </summary>
        public struct AppletResultCodes
        {
            public const long NULLComponent = 0x00000000;
            public const long FAILEDGeneric = 0x00000001;
        }

        #region Constants
        // Component key used to retrieve the PurchaseOrderRequest from the component list:
        private const string m_PURCHASEORDERREQUEST = "PurchaseOrderRequest";
        private const string m_PURCHASEORDERREQUEST_Moniker = "Welririx.Inventory.MaterialsManagement.PurchaseOrderRequest";

        // State value keys:
        private const string m_SVPURCHASEORDERDELIVERYKEY = "PurchaseOrderDeliveryKey";
        private const string m_SVLINEITEMSINGLEKEY = "LineItemSingleKey";
        private const string sPRODUCTFAMILY = "Inventory.MaterialsManagement";
        // Page target:
        private const string m_CreatePurchaseOrderRequest_Page = "CreatePurchaseOrderRequest.aspx";
        private const string m_ModifyPurchaseOrderRequest_Page = "ModifyPurchaseOrderRequest.aspx";
        #endregion

        #region Private methods - SetDefaultValues

        /// <summary>
        /// The trailing slash lets page names be appended directly, giving, for example,
        /// PagePath/CreatePurchaseOrderRequest.aspx.
        /// </summary>
        protected override string PageUrl { get { return PagePath + "/"; } }

        /// <summary>
        /// Called when the applet is being created. Gets the component factory from the applet definition and creates a new
        /// instance of the PurchaseOrderRequest component. The component is added to the component list and stored with an ID of
        /// "PurchaseOrderRequest."
        /// </summary>
        /// <returns>The result of this operation. Success if no error occurs.</returns>
        protected override Result SetDefaultValues()
        {
            // Result to be return by this method:
            Result mResult = Result.Success;

            // Call base implementation of this method.
            mResult += base.SetDefaultValues();
            // The component is created only when the base setup succeeded, so a base failure
            // leaves CompList without it.
            if (mResult.IsSuccess)
            {

                // Create new PurchaseOrderRequest component and add it to the component list:
                IPurchaseOrderRequest mPurchaseOrderRequestComponent = NewComponent(m_PURCHASEORDERREQUEST_Moniker, CurrentUser) as IPurchaseOrderRequest;

                if (mPurchaseOrderRequestComponent != null)
                {
                    // Every other handler fetches the component back by this key. If it is missing
                    // they either report NULLComponent or skip their work.
                    CompList.Add(mPurchaseOrderRequestComponent, m_PURCHASEORDERREQUEST);
                }
                else
                {
                    mResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error,
                        "PurchaseOrderRequest component is null in SetDefaultValues().");
                }

            } // End if success in creating PurchaseOrderRequest component.

            return mResult;
        }			
        #endregion

        #region Private methods - StateValue

        /// <summary>
        /// Clears all state settings when navigating between pages.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            
            // Call base implementation of this method.
            base.CleanUpStateSettings();

            // Both keys are cleared so that a later create does not see stale keys and take the
            // update path in OnClickSave.
            ClearStateValue(m_SVPURCHASEORDERDELIVERYKEY);
            ClearStateValue(m_SVLINEITEMSINGLEKEY);

        }


        #endregion

        #region Public methods - Scripting Interface
        /// <summary>
        /// Opens the modify page and sets state values for the key of the order delivery and the line item.
        /// </summary>
        /// <param name="p_iPurchaseOrderDeliveryKey">Order number key.</param>
        /// <param name="p_iLineItemSingleKey">Line item single key.</param>
        /// <returns>The result of this operation. Success if no error occurs.</returns>
        public Result InitView(int p_iPurchaseOrderDeliveryKey, int p_iLineItemSingleKey)
        {

            // Result to be returned by this method:
            Result mResult = Result.Success;

            // The keys are stored only when both are real values. In every case the modify window
            // still opens, and InitialLoad then loads nothing unless both keys are in state.
            if (p_iPurchaseOrderDeliveryKey != NullDefault.IntDefault && p_iLineItemSingleKey != NullDefault.IntDefault)
            {
                SaveStateValue(m_SVPURCHASEORDERDELIVERYKEY, p_iPurchaseOrderDeliveryKey);
                SaveStateValue(m_SVLINEITEMSINGLEKEY, p_iLineItemSingleKey);
            }

            // The two numbers give the window size. The modify window uses 630 by 636, larger than
            // the create window.
            mResult += OpenModalWindow(PageUrl + m_ModifyPurchaseOrderRequest_Page, 630, 636, "Modify Purchase Request");

            return mResult;
        }


        /// <summary>
        /// Opens the create page and sets the state value for the key of the order delivery.
        /// </summary>
        /// <param name="p_iPurchaseOrderDeliveryKey">Order number key.</param>
        /// <returns>The result of this operation. Success if no error occurs.</returns>
        public Result InitView(int p_iPurchaseOrderDeliveryKey)
        {
            // Result to be returned by this method:
            Result mResult = Result.Success;
            
            string mLocalizeString = NullDefault.StringDefault;
            
            IPurchaseOrderRequest mPurchaseOrderRequestComponent = CompList.GetByID(m_PURCHASEORDERREQUEST) as IPurchaseOrderRequest;

            // Set the PurchaseOrderDeliveryKey in the component
            if (mPurchaseOrderRequestComponent != null && p_iPurchaseOrderDeliveryKey != NullDefault.IntDefault)
            {
                mPurchaseOrderRequestComponent.PurchaseOrderDelivery.PurchaseOrderDeliveryKey = p_iPurchaseOrderDeliveryKey;

                SaveStateValue(m_SVPURCHASEORDERDELIVERYKEY, p_iPurchaseOrderDeliveryKey);
            }

            mResult += OpenModalWindow(PageUrl + m_CreatePurchaseOrderRequest_Page, 450, 445,
                "Attach Purchase Request");

            return mResult;
        }
        #endregion

        #region Private methods - Page Load Methods
        /// <summary>
        /// Called when the applet is created. Calls base class implementation to synchronize control data between the applet
        /// and the component.
        /// </summary>
        /// <returns>The result of this operation. Success if no error occurs.</returns>
        protected override Result InitialLoad()
        {
            // Initialize result to success.
            Result mResult = Result.Success;

            // Call base implementation of method.
            mResult += base.InitialLoad();
            if (mResult.IsSuccess)
            {
                object objPurchaseOrderDeliveryKey = GetStateValue(m_SVPURCHASEORDERDELIVERYKEY);
                object objLineItemSingleKey = GetStateValue(m_SVLINEITEMSINGLEKEY);
                // Both keys are needed to load an existing link. On the create page the line item
                // key is never saved, so nothing is loaded and the component keeps the defaults
                // from SetDefaultValues.
                if (objPurchaseOrderDeliveryKey != null && objLineItemSingleKey != null)
                {
                    IPurchaseOrderRequest mPurchaseOrderRequestComponent = CompList.GetByID(m_PURCHASEORDERREQUEST) as IPurchaseOrderRequest;
                    if (mPurchaseOrderRequestComponent != null)
                    {
                        mPurchaseOrderRequestComponent.PurchaseOrderDelivery.PurchaseOrderDeliveryKey = Converter.CastToInt(objPurchaseOrderDeliveryKey);

                        mPurchaseOrderRequestComponent.RequisitionLine.LineItemSingleKey = Converter.CastToInt(objLineItemSingleKey);

                        mResult += mPurchaseOrderRequestComponent.LoadByKey();

                        //Display Values that aren't part of the component
                        if (mResult.IsSuccess && mPurchaseOrderRequestComponent.RequisitionLine.Status == RequisitionStatus.CLOSED)
                        {
                            EnumerationUtil mClosedVal = ServerApplication.EnumerationsConfig.GetEnumerationUtil(typeof(RequisitionStatus));
                            string mtmpClosedVal = mClosedVal.GetDisplayText(mPurchaseOrderRequestComponent.RequisitionLine.Status);

                            Page.AddCommand(new CmdSetControlValue("ebRequestStatus", mtmpClosedVal));

                        }
                    }
                    else
                    {
                        mResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error,
                                                "PurchaseOrderRequest component is null in InitialLoad().");
                    }

                } // End if both state values are present.
                
            } // End if success calling base implementation.

            return mResult;
        }

        #endregion



        #region Public methods - Events

        /// <summary>
        /// Called during the Save button's onclick event. This will validate the
        /// PO Request and store any errors in the Result.
        /// </summary>
        /// <returns></returns>
        public Result OnClickSave()
        {
            // Initialize result to success:
            Result mResult = Result.Success;

            // Check the optional fields.
            if (ValidatePageControls())
            {
                IPurchaseOrderRequest mPurchaseOrderRequestComponent = CompList.GetByID(m_PURCHASEORDERREQUEST) as IPurchaseOrderRequest;
                if (mPurchaseOrderRequestComponent != null)
                {
                    bool mValidReq = ValidateRequisition(mPurchaseOrderRequestComponent.RequisitionLine.Requisition.RequisitionKey,
                                                         mPurchaseOrderRequestComponent.RequisitionLine.LineItem);
                    if (mValidReq)
                    {
                        // This assigns rather than appends, so any warning already held in mResult
                        // is replaced by the outcome of this load.
                        mResult = mPurchaseOrderRequestComponent.RequisitionLine.LoadByID();
                        object objLineItemSingleKey = GetStateValue(m_SVLINEITEMSINGLEKEY);
                        string mLocalizeString = NullDefault.StringDefault;
                        // The line item state value is set only by the two-key InitView, so its
                        // presence tells an update apart from a new link. CleanUpStateSettings
                        // clears it on navigation so a later create is not treated as an update.
                        if (objLineItemSingleKey != null)
                        {
                            //This is an update.
                            mResult += mPurchaseOrderRequestComponent.UpdatePurchaseOrderRequest();
                            mLocalizeString = "PORequestUpdated";
                        }
                        else
                        {
                            // On create the delivery key comes from state rather than from the
                            // component, because the value set in the one-key InitView may not
                            // survive to the save. A missing state value is passed to
                            // Converter.CastToInt as null.
                            mPurchaseOrderRequestComponent.PurchaseOrderDelivery.PurchaseOrderDeliveryKey = Converter.CastToInt(GetStateValue(m_SVPURCHASEORDERDELIVERYKEY));
                            mResult += mPurchaseOrderRequestComponent.AddPurchaseOrderRequest();
                            mLocalizeString = "PORequestAdded";
                        }

                        // The modal view is closed only after a successful add or update, so on
                        // failure the user stays on the page with the entered values.
                        if (mResult.IsSuccess && mLocalizeString != NullDefault.StringDefault)
                        {
                            // Close modal view afterwards.
                            mResult += CloseModalView();
                        }
                        else if (!mResult.IsSuccess && mResult.Code == 6011)
                        {
                            mResult = DisplayMessage("RequisitionAlreadyExists");
                        }

                    }
                }
                else
                {
                    mResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error,
                                                "PurchaseOrderDelivery component is null in OnClickSave().");
                }


            }
            return mResult;
        }

        /// <summary>
        /// Validates the entered requisition number and line number.  The LineItemSingle LoadByID command
        /// is used to validate that the numbers entered exist in Maximo.  
        /// </summary>
        /// <returns></returns>
        private bool ValidateRequisition(int requisitionKey, int lineNum)
        {
            bool validRequest = false;
            Result mResult = Result.Success;
            ILineItemSingle mComponent = (ILineItemSingle)NewComponent("Welririx.Inventory.MaterialsManagement.LineItemSingle");

            mComponent.Requisition.RequisitionKey = requisitionKey;
            mComponent.LineItem = lineNum;
            mResult += mComponent.LoadByID();
            
            // A successful load alone does not validate: the row must be found and the key above
            // 1. In every other case this returns false with no message, so OnClickSave skips
            // saving silently.
            if (mResult.IsSuccess && !mResult.IsNoDataFound && requisitionKey > 1)
            {
                // Only an open materials request passes. Any other request type, or a status of
                // closed, complete, cancelled or declined, shows the InvalidRequisitionLineItem
                // message and blocks the save.
                if (mComponent.RequestType != RequisitionRequestType.MATERIALSREQUEST || 
                    mComponent.Status == RequisitionStatus.CLOSED ||
                    mComponent.Status == RequisitionStatus.COMPLETE ||
                    mComponent.Status == RequisitionStatus.CANCELLED ||
                    mComponent.Status == RequisitionStatus.DECLINED)
                {
                    validRequest = false;
                    string localizeString = LoadLocalString("InvalidRequisitionLineItem");
                    mResult += OpenMessageBox(localizeString);
                }
                else
                {
                    validRequest = true;
                }
            }

            return validRequest;
        }

        /// <summary>
        /// Opens the RequisitionLineItemPopupApplet; OnRequisitionPopupClosed is called when it closes.
        /// </summary>
        /// <returns></returns>
        public Result OnClickRequisitionPopup()
        {
            Result mResult = Result.Success;
            
            // These control values are read but not passed to the popup, which is opened with no
            // arguments.
            int reqkeys = Converter.CastToInt(GetControlValue("ebPORequestNo"));
            int lineItemKey = Converter.CastToInt(GetControlValue("ebRequestLineNumber"));
            
            // The callback is OnRequisitionPopupClosed, which copies the chosen requisition key
            // and line item into the component.
            mResult = CallChildApplet("Welririx.Inventory.Transactions.RequisitionLineItemPopupApplet", new EventDelegate(OnRequisitionPopupClosed), null);

            return mResult;
        }

        /// <summary>
        /// Take the values returned from the Requisition popup (index 0:RequisitionKey and 
        /// index 1: LineItemNum) and pass them to the component.
        /// </summary>
        /// <param name="val"></param>
        /// <returns>mResult</returns>
        public Result OnRequisitionPopupClosed(params object[] val)
        {
            Result mResult = Result.Success;
            IPurchaseOrderRequest mPurchaseOrderRequestComponent = CompList.GetByID(m_PURCHASEORDERREQUEST) as IPurchaseOrderRequest;
            // The popup returns the requisition key at index 0 and the line item at index 1, so
            // fewer than two values means it was closed with no selection and the component stays
            // unchanged.
            if (val != null && val.Length > 1)
            {
                int LineItemNum = Converter.CastToInt(val[1]);
                int RequisitionKey = Converter.CastToInt(val[0]);

                // The component is not null-checked here; it is expected to have been added by
                // SetDefaultValues.
                mPurchaseOrderRequestComponent.RequisitionLine.LineItem = LineItemNum;
                mPurchaseOrderRequestComponent.RequisitionLine.Requisition.RequisitionKey = RequisitionKey;
            }

            return mResult;
        }



        /// <summary>
        /// Pop-up UOM window, pass to OnCloseUOMPopup with returned value.
        /// </summary>
        /// <returns></returns>
        public Result OnClickUOMPopup()
        {
            Result mResult = Result.Success;

            mResult += OpenGenericSearchWindow(new EventDelegate(OnCloseUOMPopup), true, true);

            return mResult;
        }

        /// <summary>
        /// Take the value from the GenericGridPopup and pass it back to the requested field.
        /// </summary>
        /// <param name="p_objUOMCode"></param>
        /// <returns>mResult</returns>
        public Result OnCloseUOMPopup(params object[] p_objUOMCode)
        {

            Result mResult = Result.Success;
            if (p_objUOMCode != null && p_objUOMCode.Length > 0)
            {
                // Only the first returned value is used, as the grid state. The selected key is
                // written to both UOM fields so the received unit matches the requested unit.
                GridState selected = p_objUOMCode[0] as GridState;
                if (selected != null && selected.SelectedRows.Count > 0)
                {
                    mResult += SetControlValueContaining("ebRequestedQtyUOM", selected.SelectedKey);
                    mResult += SetControlValueContaining("ebQtyReceivedUOM", selected.SelectedKey);
                    mResult += Page.AddCommand(new CmdSetFocus("ebRequestedQtyUOM"));
                }
            }
            return mResult;
        }
  

        #endregion

        #region Private methods - Dialogs

        /// <summary>
        /// Displays a message to the user using the message string resources file.
        /// </summary>
        /// <param name="p_sMessageID">Resource ID of string to display.</param>
        /// <returns>The result of this operation. Success is no error occurs.</returns>
        private Result DisplayMessage(string p_sMessageID)
        {
            // Initialize result to success.
            Result mResult = Result.Success;

            string sMessageString = NullDefault.StringDefault;

            // If the resource string cannot be loaded, no message box is opened and a
            // FAILEDGeneric error is added instead.
            mResult += ServerApplication.Strings.LoadLocalString(ref sMessageString, this, p_sMessageID);
            if (mResult.IsSuccess)
            {
                mResult += OpenMessageBox(sMessageString, CmdShowMessageBox.MessageBoxType.Information);
                if (!mResult.IsSuccess)
                {
                    mResult += new Result(this, AppletResultCodes.FAILEDGeneric, ResultSeverity.Error,
                        "OpenMessageBox failed in DisplayMessage().");
                }
            }
            else
            {
                mResult += new Result(this, AppletResultCodes.FAILEDGeneric, ResultSeverity.Error,
                    "Unable to read resource file in DisplayMessage().");
            }
            return mResult;
        }

        #endregion
    }
}
