/*
 * Drives a modal page for adding or changing one purchase-order line item, kept as a single
 * component in CompList. InitView stores either the line-item key (modify) or the purchase-order
 * key (create) in state and opens the matching page. InitialLoad reads that state and either loads
 * the existing line or sets its type to Item. Field-change and popup-return handlers look up
 * parts, units of measure and vendor catalog entries, then write the results to page controls and
 * to the component. OnClickSave validates, checks for a vendor when a vendor part was typed, then
 * updates or adds the line and closes the window.
 */
namespace Welririx.Inventory.MaterialsManagement
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Welririx.Core;
    using Welririx.Core.Business;
    using Welririx.Search;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Events;
    using Welririx.UI.Web.Controls;
    using Welririx.Resources;
    using Welririx.Inventory;

    /// <summary>
    /// Child applet hosted in a modal window. The line item it edits is created in SetDefaultValues
    /// and fetched from CompList by a fixed key in many handlers. A null from that lookup is
    /// reported as a NULLComponent error in some handlers and silently skipped in others.
    /// </summary>
    [Serializable]
    public class ManagePurchaseOrderLineItemApplet : ChildVisualApplet
    {
        /// <summary>
        /// Codes attached to Result objects raised by this applet. NULLComponent marks a component
        /// that could not be created or found. FAILEDGeneric marks a failed resource-string load or
        /// page command in the message helpers.
        /// </summary>
        public struct AppletResultCodes
        {
            public const long NULLComponent = 0L;
            public const long FAILEDGeneric = 1L;
            public const long CONTROLNotFound = 2L;
            public const long FAILEDLoad = 3L;
        }

        #region Member Variables
        /// <summary>
        /// CompList key for the line-item component. SetDefaultValues adds under this key and every
        /// lookup reads it back, so changing it in one place breaks the others.
        /// </summary>
        private const string m_PURCHASEORDERLINEITEM = "PurchaseOrderLineItem";
        /// <summary>
        /// Monikers passed to NewComponent to create the business components this applet loads or
        /// validates against.
        /// </summary>
        private const string m_PURCHASEORDERLINEITEM_Moniker = "Welririx.Inventory.MaterialsManagement.PurchaseOrderLineItem";
        private const string m_PARTCATALOG_Moniker = "Welririx.Inventory.PartCatalog";
        private const string m_MANUFACTURER_Moniker = "Welririx.Resources.Manufacturer";
        private const string m_MANUFACTURERCATALOG_Moniker = "Welririx.Inventory.ManufacturerCatalog";
        private const string m_VENDORCATALOG_Moniker = "Welririx.Inventory.VendorCatalog";
        private const string m_UNITOFMEASURE_Moniker = "Welririx.Inventory.UnitOfMeasure";
        private const string m_PARTPopup_Moniker = "Welririx.Inventory.Setup.PartPopupApplet";

        /// <summary>
        /// Only one of these two state keys is written per InitView call. Whether the line-item key
        /// is present decides modify versus create in InitialLoad, OnClickSave, OnChangeVendorPart,
        /// OnVendorCatalogPopup and PurchaseOrderHasVendor.
        /// </summary>
        private const string m_SVPURCHASEORDERLINEITEMKEY = "PurchaseOrderLineItemKey";
        private const string m_SVPURCHASEORDERKEY = "PurchaseOrderKey";
        private const string sPRODUCTFAMILY = "Inventory.MaterialsManagement";

        /// <summary>
        /// Page file names that InitView appends to PageUrl when opening the modal window.
        /// </summary>
        private const string m_CreatePurchaseOrderLineItem_Page = "CreatePurchaseOrderLineItem.aspx";
        private const string m_ModifyPurchaseOrderLineItem_Page = "ModifyPurchaseOrderLineItem.aspx";
        /// <summary>
        /// Control ids on the page. Before SetControlValue or a validation message they go through
        /// GetDecoratedName; the *Containing helpers and page commands take them as written.
        /// </summary>
        private const string m_PARTNUMBER_ControlId = "ebPartNumber";
        private const string m_ITEMTYPE_ControlId = "ddItemType";
        /// <summary>
        /// RetrievePartDetails writes the part's stock unit-of-measure code into the control named
        /// by this id.
        /// </summary>
        private const string m_UNITOFSALE_ControlId = "ebVendorPartNumber";
        private const string m_DESCRIPTION_ControlId = "ebDescription";
        private const string m_MANUFACTURER_ControlId = "ebManufacturer";
        private const string m_MFGPARTCATALOG_ControlId = "ebMfgPartCatalog";
        private const string m_VENDORPART_ControlId = "ebVendorPart";
        private const string m_VENDORPARTUOP_ControlId = "ebVendorPartUnitOfPurchase";
        private const string m_UNITOFPURCHASE_ControlId = "ebUnitOfPurchase";
        private const string m_QTYPERUOP_ControlId = "ebQtyPerUOP";
        #endregion

        #region Overrides

        /// <summary>
        /// Appends a slash to PagePath so that a page file name can be concatenated directly; for
        /// example, a PagePath of Pages yields Pages/ModifyPurchaseOrderLineItem.aspx.
        /// </summary>
        protected override string PageUrl
        {
            get { return PagePath + "/"; }
        }

        /// <summary>
        /// The line-item component is created only after the base defaults succeed. It is then
        /// registered in CompList, where the other handlers look it up. If creation returns null, a
        /// NULLComponent error is added and nothing is registered.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result resResult = Result.Success;

            resResult += base.SetDefaultValues();

            if (resResult.IsSuccess)
            {
                IPurchaseOrderLineItem polnCurrentSO = NewComponent(m_PURCHASEORDERLINEITEM_Moniker, CurrentUser) as IPurchaseOrderLineItem;

                if (polnCurrentSO != null)
                {
                    CompList.Add(polnCurrentSO, m_PURCHASEORDERLINEITEM);
                }
                else
                {
                    resResult += new Result(this, (long)AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrderLineItem component is null in SetDefaultValues().");
                }
            }

            return resResult;
        }

        /// <summary>
        /// Clears both keys after the base cleanup. Otherwise a leftover line-item key would send a
        /// later create through the modify branches, which test only whether that key is present.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            ClearStateValue(m_SVPURCHASEORDERLINEITEMKEY);
            ClearStateValue(m_SVPURCHASEORDERKEY);
        }

        /// <summary>
        /// NullDefault.IntDefault in the first argument means "no existing line". For example,
        /// InitView(IntDefault, 42) saves purchase-order key 42 and opens the 600x636 Add page.
        /// InitView(17, 42) saves line key 17, ignores 42, and opens the 880x636 Modify page.
        /// </summary>
        public Result InitView(int p_iPurchaseOrderLineItemKey, int p_iPurchaseOrderKey)
        {
            Result resResult = Result.Success;
            string sGridPageUrl = NullDefault.StringDefault;

            if (p_iPurchaseOrderLineItemKey != NullDefault.IntDefault)
            {
                SaveStateValue(m_SVPURCHASEORDERLINEITEMKEY, p_iPurchaseOrderLineItemKey);
                sGridPageUrl = m_ModifyPurchaseOrderLineItem_Page;
                resResult += OpenModalWindow(PageUrl + sGridPageUrl, 880, 636, "Modify Line Item");
            }
            else
            {
                SaveStateValue(m_SVPURCHASEORDERKEY, p_iPurchaseOrderKey);
                sGridPageUrl = m_CreatePurchaseOrderLineItem_Page;
                resResult += OpenModalWindow(PageUrl + sGridPageUrl, 600, 636, "Add New Line Item");
            }

            return resResult;
        }

        /// <summary>
        /// After the base load succeeds, the saved line-item key decides the mode. In modify mode
        /// the component is loaded by that key; in create mode the new line starts with type Item.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result resResult = Result.Success;
            resResult += base.InitialLoad();

            if (resResult.IsSuccess)
            {
                object objLoaded = GetStateValue(m_SVPURCHASEORDERLINEITEMKEY);

                IPurchaseOrderLineItem polnCurrentSO = CompList.GetByID(m_PURCHASEORDERLINEITEM) as IPurchaseOrderLineItem;

                if (polnCurrentSO != null)
                {
                    if (objLoaded != null)  //We are loading a POLine for modification
                    {
                        polnCurrentSO.PurchaseOrderLineItemKey = Converter.CastToInt(objLoaded);

                        resResult += polnCurrentSO.LoadByKey();
                    }
                    else
                    {
                        polnCurrentSO.LineItemType = PurchaseOrderItemType.Item;
                    }
                }
                else
                {
                    resResult += new Result(this, (long)AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrderLineItem component is null in InitialLoad().");
                }

                // Runs whether or not the component was found, so the part-number Required
                // attribute matches the line type that was just loaded or defaulted.
                OnChangeItemType();
            }

            return resResult;
        }
        #endregion
        #region Client Operations

        /// <summary>
        /// Takes the value of the control whose id contains the event source id and passes it to
        /// the part popup as the starting part number. OnClosePartPopup receives the popup's
        /// answer.
        /// </summary>
        public Result OnClickPartPopup()
        {

            string partnumber = GetControlValueContaining(VContext.SourceID).ToString();
            return CallChildApplet(m_PARTPopup_Moniker,new EventDelegate(this.OnClosePartPopup), partnumber);


         }
        /// <summary>
        /// A missing or bool first parameter is treated as no selection and changes nothing.
        /// Otherwise the value is written to the part-number control. Only if that write succeeds
        /// are the description and unit filled in from the part catalog.
        /// </summary>
        public Result OnClosePartPopup(params object[] parameters)
        {
            Result res = Result.Success;

            if (parameters != null && parameters.Length > 0 && !(parameters[0] is bool))

            {

                string partnumber = parameters[0].ToString();
                string ctrlname = GetDecoratedName(m_PARTNUMBER_ControlId);

                res += SetControlValue(ctrlname, partnumber);
                if (res.IsSuccess)
                {
                    res += RetrievePartDetails(partnumber);
                }
            }
            return res;
            
        }

        /// <summary>
        /// Nothing is saved unless both page-control and child-applet validation pass. If a vendor
        /// part number was entered but the order has no vendor, a message box is shown and the
        /// window stays open without saving.
        /// </summary>
        public Result OnClickSave()
        {
            Result resResult = Result.Success;
            bool bSaveOk = true;

            if (ValidatePageControls())
            {
                resResult += ValidateChildApplets();
				// The save continues only when validation returned a successful result whose
				// severity is exactly Success.
				if(resResult.IsSuccess && resResult.Severity == ResultSeverity.Success)
				{ 

					IPurchaseOrderLineItem polnCurrentSO = CompList.GetByID(m_PURCHASEORDERLINEITEM)as IPurchaseOrderLineItem;
					if (polnCurrentSO != null)
					{
                        // A vendor part number is only checked when the user entered one.
                        if (polnCurrentSO.VendorPartCatalog.VendorPartNumber.Length>0 && !PurchaseOrderHasVendor())
                        {

                                string sMsgId = "VendorNeeded";
                                resResult += LoadLocalString(ref sMsgId, sMsgId);
                                resResult += OpenMessageBox(sMsgId);
                                bSaveOk = false;

                        }


						// An empty part number replaces the line's PartCatalog with a new,
						// unloaded catalog component before the save.
						if (polnCurrentSO.PartCatalog.PartNumber.Length == 0)
						{
							polnCurrentSO.PartCatalog = (IPartCatalog)Welririx.Core.ServerApplication.NewComponent(m_PARTCATALOG_Moniker, CurrentUser);
						}


						if (bSaveOk)
						{
							// The line-item key in state selects update. Without it, the line is
							// attached to the purchase order whose key InitView stored, and then
							// added.
							object objLoaded = GetStateValue(m_SVPURCHASEORDERLINEITEMKEY);
							string sMsgId = NullDefault.StringDefault;

                            if (objLoaded != null)  //We are modifying a POLine
                            {
                                resResult += polnCurrentSO.UpdatePurchaseOrderLineItem();
                                sMsgId = "LineItemUpdatedSuccessfully";
                            }
                            else
                            {
                                polnCurrentSO.PurchaseOrder.PurchaseOrderKey = Converter.CastToInt(GetStateValue(m_SVPURCHASEORDERKEY));
                                resResult += polnCurrentSO.AddPurchaseOrderLineItem();
                                sMsgId = "LineItemAddedSuccessfully";
                            }

                            // The modal view closes only after a successful update or add;
                            // otherwise the accumulated result is returned and the window stays
                            // open.
                            if (resResult.IsSuccess && sMsgId != NullDefault.StringDefault)
                            {
                                resResult += CloseModalView();
                            }
						}
					}
					else
					{
						resResult += new Result(this, (long)AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrderLineItem component is null in OnClickSave().");
					}
				}
            }

            return resResult;
        }

        /// <summary>
        /// Makes the part number required for lines of type Item and optional for any other type.
        /// With no component, nothing is sent and Success is returned.
        /// </summary>
        public Result OnChangeItemType()
        {
            Result resResult = Result.Success;
            IPurchaseOrderLineItem polnCurrentSO = CompList.GetByID(m_PURCHASEORDERLINEITEM) as IPurchaseOrderLineItem;

            if (polnCurrentSO != null)
            {
                if (polnCurrentSO.LineItemType == PurchaseOrderItemType.Item)
                {
                    resResult += Page.AddCommand(new CmdSetControlAttribute(m_PARTNUMBER_ControlId, "Required", true));
                }
                else
                {
                    resResult += Page.AddCommand(new CmdSetControlAttribute(m_PARTNUMBER_ControlId, "Required", false));
                }
            }
            return resResult;
        }

        /// <summary>
        /// Only a non-empty part number triggers the catalog lookup that fills the description and
        /// unit controls.
        /// </summary>
        public Result OnChangePartNumber()
        {
            Result resResult = Result.Success;
            string sPartNo = Converter.CastToString(GetControlValueContaining(m_PARTNUMBER_ControlId));

            if (sPartNo != NullDefault.StringDefault)
            {

                resResult += RetrievePartDetails(sPartNo);
            }

            return resResult;
        }

        /// <summary>
        /// Opens the generic search window with OnCloseUOMPopup as the callback that receives the
        /// selection.
        /// </summary>
        public Result OnClickUOMPopup()
        {
            Result resResult = Result.Success;
            resResult += OpenGenericSearchWindow(new EventDelegate(OnCloseUOMPopup), true, true);

            return resResult;
        }

        /// <summary>
        /// Expects a GridState as the first parameter. Its SelectedKey becomes the unit-of-purchase
        /// code on the component and in both unit controls, and focus returns to the vendor-part
        /// unit control. With no selected row nothing changes.
        /// </summary>
        public Result OnCloseUOMPopup(params object[] p_objUOMCode)
        {
            Result resResult = Result.Success;
            IPurchaseOrderLineItem polnPurchaseOrderLineItem = CompList.GetByID(m_PURCHASEORDERLINEITEM) as IPurchaseOrderLineItem;

            if (polnPurchaseOrderLineItem != null && p_objUOMCode != null && p_objUOMCode.Length > 0)
            {
                GridState objResult = p_objUOMCode[0] as GridState;

                if (objResult != null && objResult.SelectedRows.Count > 0)
                {
                    polnPurchaseOrderLineItem.UnitOfPurchase.Code = objResult.SelectedKey.ToString();
                    resResult += SetControlValueContaining(m_VENDORPARTUOP_ControlId, objResult.SelectedKey);
                    resResult += SetControlValueContaining(m_UNITOFPURCHASE_ControlId, objResult.SelectedKey);
                    resResult += Page.AddCommand(new CmdSetFocus(m_VENDORPARTUOP_ControlId));
                }
            }
            return resResult;
        }

        /// <summary>
        /// An empty entry clears the code on the component and in the unit-of-purchase control.
        /// Otherwise the code is loaded as a unit of measure. If found, it is copied to the
        /// component and the control; if not, an InvalidUOM message is attached to the entry
        /// control and the component keeps its previous code.
        /// </summary>
        public Result OnChangeUOM()
        {
            Result resResult = Result.Success;
            IPurchaseOrderLineItem polnCurrentSO = CompList.GetByID(m_PURCHASEORDERLINEITEM) as IPurchaseOrderLineItem;

            if (polnCurrentSO != null)
            {
                string sUOP = Converter.CastToString(GetControlValueContaining(m_VENDORPARTUOP_ControlId));

                if (sUOP == NullDefault.StringDefault)
                {
                    polnCurrentSO.UnitOfPurchase.Code = NullDefault.StringDefault;
                    resResult += SetControlValueContaining(m_UNITOFPURCHASE_ControlId, NullDefault.StringDefault);
                }
                else
                {
                    IUnitOfMeasure objUOM = NewComponent(m_UNITOFMEASURE_Moniker, CurrentUser) as IUnitOfMeasure;

                    if (objUOM != null)
                    {
                        objUOM.Code = sUOP;
                        resResult += objUOM.LoadByKey();

                        if (resResult.IsSuccess && !resResult.IsNoDataFound)
                        {
                            polnCurrentSO.UnitOfPurchase.Code = objUOM.Code;
                            resResult += SetControlValueContaining(m_UNITOFPURCHASE_ControlId, objUOM.Code);
                        }
                        else
                        {
                            resResult += DisplayValidationMessage(GetDecoratedName(m_VENDORPARTUOP_ControlId), "InvalidUOM");
                        }
                    }
                    else
                    {
                        resResult += new Result(this, (long)AppletResultCodes.NULLComponent, ResultSeverity.Error, "UnitOfMeasure Component is null in OnChangeUOM().");
                    }
                }
            }
            return resResult;
        }

        /// <summary>
        /// Runs only when the line's vendor part number is non-blank after trimming. The vendor
        /// comes from the purchase order, which is loaded here in create mode and assumed already
        /// loaded in modify mode.
        /// </summary>
        public Result OnChangeVendorPart()
        {
            Result resResult = Result.Success;
            IPurchaseOrderLineItem polnCurrentSO = CompList.GetByID(m_PURCHASEORDERLINEITEM) as IPurchaseOrderLineItem;

            if (polnCurrentSO != null &&
                 polnCurrentSO.VendorPartCatalog.VendorPartNumber.Trim().Length > 0)
            {
                bool bValid = false;

                if (GetStateValue(m_SVPURCHASEORDERLINEITEMKEY) == null)
                {
                    int iKey = (int)GetStateValue(m_SVPURCHASEORDERKEY);
                    polnCurrentSO.PurchaseOrder.PurchaseOrderKey = iKey;
                    resResult += polnCurrentSO.PurchaseOrder.LoadByKey();
                }

                // A purchase-order vendor key greater than 1 counts as having a vendor. It is
                // copied onto the vendor catalog entry before that entry is looked up; otherwise a
                // VendorNeeded message box is shown.
                if (resResult.IsSuccess && !resResult.IsNoDataFound)
                {
                    if (polnCurrentSO.PurchaseOrder.Vendor.VendorKey > 1)
                    {
                        polnCurrentSO.VendorPartCatalog.Vendor.VendorKey = polnCurrentSO.PurchaseOrder.Vendor.VendorKey;
                        bValid = true;
                    }
                    else
                    {
                        string sMsgId = "VendorNeeded";
                        resResult += LoadLocalString(ref sMsgId, sMsgId);
                        resResult += OpenMessageBox(sMsgId);
                    }
                }

                if (bValid)
                {
                    polnCurrentSO.VendorPartCatalog.IsDeleted = 0;
                    // Plain assignment rather than +=, so the returned result reflects only this
                    // catalog load.
                    resResult = polnCurrentSO.VendorPartCatalog.LoadByID();

                    // A found, non-deleted catalog entry supplies the purchase unit code and
                    // quantity per unit. These go into three controls, and the unit code is also
                    // set on the component.
                    if (resResult.IsSuccess && !resResult.IsNoDataFound)
                    {
                        SetControlValueContaining(m_VENDORPARTUOP_ControlId, polnCurrentSO.VendorPartCatalog.PurchaseUnitOfMeasure.Code);
                        SetControlValueContaining(m_UNITOFPURCHASE_ControlId, polnCurrentSO.VendorPartCatalog.PurchaseUnitOfMeasure.Code);
                        SetControlValueContaining(m_QTYPERUOP_ControlId, polnCurrentSO.VendorPartCatalog.QuantityPerUnitOfPurchase.ToString());
                        polnCurrentSO.UnitOfPurchase.Code = polnCurrentSO.VendorPartCatalog.PurchaseUnitOfMeasure.Code;
                    }
                }
            }

            return resResult;

        }

        /// <summary>
        /// Passes the purchase order's vendor key and the typed vendor part number to the vendor
        /// lookup popup. The key is read from the line's order in modify mode, or from a purchase
        /// order loaded by the saved key in create mode.
        /// </summary>
        public Result OnVendorCatalogPopup()
        {
            Result resResult = Result.Success;
            string sVendPartNumber = GetControlValueContaining(m_VENDORPART_ControlId).ToString();
            int iVendCatalogKey = 0;

            if (GetStateValue(m_SVPURCHASEORDERLINEITEMKEY) != null)
            {
                IPurchaseOrderLineItem iItem = (IPurchaseOrderLineItem)CompList.GetByID(m_PURCHASEORDERLINEITEM);
                iVendCatalogKey = iItem.PurchaseOrder.Vendor.VendorKey;
            }
            else
            {
                int iKey = (int)GetStateValue(m_SVPURCHASEORDERKEY);
                IPurchaseOrder iPO = (IPurchaseOrder)NewComponent("Welririx.Inventory.MaterialsManagement.PurchaseOrder");
                iPO.PurchaseOrderKey = iKey;
                resResult += iPO.LoadByKey();
                iVendCatalogKey = iPO.Vendor.VendorKey;
            }

            resResult += CallChildApplet("Welririx.Inventory.VendorPartCatalog.VendorLookupPopupApplet", new EventDelegate(OnReturnFromVendorCatalogPopup), iVendCatalogKey, sVendPartNumber);

            return resResult;
        }

        /// <summary>
        /// Only a single int parameter, the chosen vendor catalog key, is acted on. Anything else
        /// leaves the line untouched. The chosen entry is loaded, then OnChangeVendorPart re-checks
        /// the vendor and fills the unit fields.
        /// </summary>
        public Result OnReturnFromVendorCatalogPopup(params object[] parameters)
        {
            Result resResult = Result.Success;

            if (parameters != null && parameters.Length == 1 && parameters[0] is int)
            {
                int iVendCatKey = (int)parameters[0];
                IPurchaseOrderLineItem iItem = CompList.GetByID(m_PURCHASEORDERLINEITEM) as IPurchaseOrderLineItem;
                iItem.VendorPartCatalog.VendorCatalogKey = iVendCatKey;
                iItem.VendorPartCatalog.LoadByKey();
                resResult += OnChangeVendorPart();
            }

            return resResult;
        }


        /// <summary>
        /// Returns true when the relevant purchase order has a vendor key greater than 1. Modify
        /// mode reads the line's already-loaded order. Create mode loads the order by the saved key
        /// and returns false on a failed or empty load.
        /// </summary>
        public bool PurchaseOrderHasVendor()
        {
            bool bValid = false;
            Result oRes = Result.Success;
            IPurchaseOrder PO = (IPurchaseOrder)NewComponent("Welririx.Inventory.MaterialsManagement.PurchaseOrder");
            if (GetStateValue(m_SVPURCHASEORDERLINEITEMKEY) != null)
            {

                IPurchaseOrderLineItem lineitem = (IPurchaseOrderLineItem)CompList.GetByID(m_PURCHASEORDERLINEITEM);

                if (lineitem.PurchaseOrder.Vendor.VendorKey > 1)
                {
                    bValid = true;
                }
            }
            else
            {
                int iKey = (int)GetStateValue(m_SVPURCHASEORDERKEY);
                PO.PurchaseOrderKey = iKey;
                oRes = PO.LoadByKey();

                if (oRes.IsSuccess && !oRes.IsNoDataFound && PO.Vendor.VendorKey > 1)
                {
                    bValid = true;
                }
            }

            return bValid;
        }
        #endregion Client Operations

        #region OpenPopup Event Handlers

        /// <summary>
        /// Passes the current manufacturer control value to the manufacturer popup, and
        /// OnManufacturerPopupClosed handles the answer.
        /// </summary>
        public Result OnManufacturerPopup()
        {
            Result r = Result.Success;
            string param = (string)GetControlValContaining(m_MANUFACTURER_ControlId);

            r += CallChildApplet("Welririx.Resources.ManufacturerPopupApplet",
                                        new EventDelegate(OnManufacturerPopupClosed),param);
            return r;
        }

        /// <summary>
        /// Writes the first returned value, as a string, into the manufacturer control; with no
        /// parameters nothing changes.
        /// </summary>
        public Result OnManufacturerPopupClosed(params object[] parameters)
        {
            Result r = Result.Success;
            if (parameters != null && parameters.Length > 0)
            {
                string selectedManufacturer = parameters[0].ToString();

                string sCtrlName = GetDecoratedName(m_MANUFACTURER_ControlId);
                r += SetControlValue(sCtrlName, selectedManufacturer);
            }
            return r;
        }
        #endregion OpenPopup Event Handlers

        #region Validation Methods
        /// <summary>
        /// Loads the localized text for the message id and shows it in an info message box. A
        /// failed load or a failed box adds a FAILEDGeneric error.
        /// </summary>
        private Result DisplayMessage(string p_sMessageID)
        {
            Result resResult = Result.Success;
            string sMessageText = NullDefault.StringDefault;

            resResult += ServerApplication.Strings.LoadLocalString(ref sMessageText, this, p_sMessageID);

            if (resResult.IsSuccess)
            {
                resResult += OpenMessageBox(sMessageText, CmdShowMessageBox.MessageBoxType.Info);

                if (!resResult.IsSuccess)
                {
                    resResult += new Result(this, (long)AppletResultCodes.FAILEDGeneric, ResultSeverity.Error, "OpenMessageBox failed in DisplayMessage().");
                }
            }
            else
            {
                resResult += new Result(this, (long)AppletResultCodes.FAILEDGeneric, ResultSeverity.Error, "Unable to read resource file in DisplayMessage().");
            }

            return resResult;
        }

        /// <summary>
        /// Like DisplayMessage, but the text is attached to the given control as a validation
        /// message instead of shown in a box. Callers pass the decorated control name.
        /// </summary>
        private Result DisplayValidationMessage(string p_sControlId, string p_sMessageID)
        {
            Result resResult = Result.Success;
            string sMessageText = NullDefault.StringDefault;

            resResult += ServerApplication.Strings.LoadLocalString(ref sMessageText, this, p_sMessageID);

            if (resResult.IsSuccess)
            {
                resResult += Page.AddCommand(new CmdSetValidationMsg(p_sControlId, sMessageText));

                if (!resResult.IsSuccess)
                {
                    resResult += new Result(this, (long)AppletResultCodes.FAILEDGeneric, ResultSeverity.Error, "AddCommand failed in DisplayValidationMessage().");
                }
            }
            else
            {
                resResult += new Result(this, (long)AppletResultCodes.FAILEDGeneric, ResultSeverity.Error, "Unable to read resource file in DisplayValidationMessage().");
            }

            return resResult;
        }

        /// <summary>
        /// Looks up a non-deleted part by number. If found, the part's description and stock unit
        /// code are written to the page. If not found, the controls keep their values and no
        /// message is shown.
        /// </summary>
        private Result RetrievePartDetails(string p_sPartNo)
        {
            Result resResult = Result.Success;
            IPartCatalog objPartCatalog = NewComponent(m_PARTCATALOG_Moniker, CurrentUser) as IPartCatalog;

            if (objPartCatalog != null)
            {
                objPartCatalog.PartNumber = p_sPartNo;
                objPartCatalog.IsDeleted = 0;
                resResult += objPartCatalog.LoadByID();

                if (resResult.IsSuccess && !resResult.IsNoDataFound)
                {
                    string sBoundControlId = NullDefault.StringDefault;

                    // Set the part Description.
                    sBoundControlId = GetDecoratedName(m_DESCRIPTION_ControlId);
                    string sDescription = Converter.CastToString(GetControlValue(sBoundControlId));
                    resResult += SetControlValue(sBoundControlId, objPartCatalog.Description);

                    // Set the part UOP.
                    sBoundControlId = GetDecoratedName(m_UNITOFSALE_ControlId);
                    resResult += SetControlValue(sBoundControlId, objPartCatalog.StockUnitOfMeasure.Code);


                }
            }
            else
            {
                resResult += new Result(this, (long)AppletResultCodes.NULLComponent, ResultSeverity.Error, "PartCatalog Component is null in RetrievePartDetails().");
            }
            return resResult;
        }

        /// <summary>
        /// An empty part number counts as valid. A number with no catalog match shows InvalidPartNo
        /// on the part control and sets the flag false while the result stays successful, so
        /// callers must check the flag as well as the result.
        /// </summary>
        private Result ValidatePartNumber(IPurchaseOrderLineItem p_objPOLineItem, ref bool p_bValidPartNumber)
        {
            Result resResult = Result.Success;
            bool bValid = true;

            if (p_objPOLineItem.PartCatalog.PartNumber != NullDefault.StringDefault)
            {
                IPartCatalog iPartCat = NewComponent(m_PARTCATALOG_Moniker, CurrentUser) as IPartCatalog;

                if (iPartCat != null)
                {
                    iPartCat.PartNumber = p_objPOLineItem.PartCatalog.PartNumber;
                    iPartCat.IsDeleted = 0;
                    resResult += iPartCat.LoadByID();

                    if (resResult.IsSuccess && resResult.IsNoDataFound)
                    {
                        resResult += DisplayValidationMessage(GetDecoratedName(m_PARTNUMBER_ControlId), "InvalidPartNo");
                        bValid = false;
                    }
                }
                else
                {
                    bValid = false;
                    resResult += new Result(this, (long)AppletResultCodes.NULLComponent, ResultSeverity.Error, "PartCatalog Component is null in ValidatePartNumber().");
                }
            }

            p_bValidPartNumber = bValid;
            return resResult;
        }

        /// <summary>
        /// Follows the same pattern as ValidatePartNumber for the manufacturer code: empty is
        /// valid, no match shows InvalidManufacturer, and a null component sets the flag false and
        /// adds an error.
        /// </summary>
        private Result ValidateManufacturer(IPurchaseOrderLineItem p_objPOLineItem, ref bool p_bValidMfr)
        {
            Result resResult = Result.Success;
            bool bValid = true;

            if (p_objPOLineItem.Manufacturer.Code != NullDefault.StringDefault)
            {
                IManufacturer iMfr = NewComponent(m_MANUFACTURER_Moniker, CurrentUser) as IManufacturer;

                if (iMfr != null)
                {
                    iMfr.Code = p_objPOLineItem.Manufacturer.Code;
                    resResult += iMfr.LoadByID();

                    if (resResult.IsSuccess && resResult.IsNoDataFound)
                    {
                        resResult += DisplayValidationMessage(GetDecoratedName(m_MANUFACTURER_ControlId), "InvalidManufacturer");
                        bValid = false;
                    }
                }
                else
                {
                    bValid = false;
                    resResult += new Result(this, (long)AppletResultCodes.NULLComponent, ResultSeverity.Error, "Manufacturer Component is null in ValidateManufacturer().");
                }
            }

            p_bValidMfr = bValid;
            return resResult;
        }
        /// <summary>
        /// Same pattern for the manufacturer part number; the lookup uses only that number and
        /// reports a miss as InvalidMfgPart.
        /// </summary>
        private Result ValidateMfgPartCatalog(IPurchaseOrderLineItem p_objPOLineItem, ref bool p_bValidMfgCatalog)
        {
            Result resResult = Result.Success;
            bool bValid = true;

            if (p_objPOLineItem.ManufacturerPartCatalog.ManufacturerPartNumber != NullDefault.StringDefault)
            {
                IManufacturerCatalog iMfrCat = NewComponent(m_MANUFACTURERCATALOG_Moniker, CurrentUser) as IManufacturerCatalog;

                if (iMfrCat != null)
                {
                    iMfrCat.ManufacturerPartNumber = p_objPOLineItem.ManufacturerPartCatalog.ManufacturerPartNumber;
                    resResult += iMfrCat.LoadByID();

                    if (resResult.IsSuccess && resResult.IsNoDataFound)
                    {
                        resResult += DisplayValidationMessage(GetDecoratedName(m_MFGPARTCATALOG_ControlId), "InvalidMfgPart");
                        bValid = false;
                    }
                }
                else
                {
                    bValid = false;
                    resResult += new Result(this, (long)AppletResultCodes.NULLComponent, ResultSeverity.Error, "ManufacturerCatalog Component is null in ValidateMfgPartCatalog().");
                }
            }

            p_bValidMfgCatalog = bValid;
            return resResult;
        }

        /// <summary>
        /// Same pattern for the vendor part number; the lookup sets only that number, not a vendor
        /// key, and reports a miss as InvalidVendorPartNo on the vendor-part control.
        /// </summary>
        private Result ValidateVendorPartCatalog(IPurchaseOrderLineItem p_objPOLineItem, ref bool p_bValidVendorPart)
        {
            Result resResult = Result.Success;
            bool bValid = true;

            if (p_objPOLineItem.VendorPartCatalog.VendorPartNumber != NullDefault.StringDefault)
            {
                IVendorCatalog iMfrCat = NewComponent(m_VENDORCATALOG_Moniker, CurrentUser) as IVendorCatalog;

                if (iMfrCat != null)
                {
                    iMfrCat.VendorPartNumber = p_objPOLineItem.VendorPartCatalog.VendorPartNumber;
                    resResult += iMfrCat.LoadByID();

                    if (resResult.IsSuccess && resResult.IsNoDataFound)
                    {
                        resResult += DisplayValidationMessage(GetDecoratedName(m_VENDORPART_ControlId), "InvalidVendorPartNo");
                        bValid = false;
                    }
                }
                else
                {
                    bValid = false;
                    resResult += new Result(this, (long)AppletResultCodes.NULLComponent, ResultSeverity.Error, "VendorCatalog Component is null in ValidateVendorPartCatalog().");
                }
            }

            p_bValidVendorPart = bValid;
            return resResult;
        }
        #endregion
    }
}
