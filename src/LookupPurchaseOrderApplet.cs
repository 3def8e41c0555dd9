using System ;
using System.Web.UI ;

using Welririx.Core ;
using Welririx.Core.Business ;
using Welririx.UI.Web ;
using Welririx.UI.Web.Controls ;
using Welririx.UI.Web.Events ;

using Welririx.Inventory.MaterialsManagement ;

using Welririx.Search ;
using Welririx.Core.Configuration;

namespace Welririx.Inventory.MaterialsManagement
{
	/// <summary>
	/// LookupPO applet.
	/// </summary>
	/// <remarks>
	/// Deriving applets should execute their own <c>SetPaths()</c>, <c>SetDefaultValues()</c>,
	/// <c>CreateChildApplets()</c> and <c>InitView()</c> routines, and not call the base class
	/// versions of these routines, otherwise some of the built-in behavior will be lost.
	/// </remarks>
	public class LookupPurchaseOrderApplet : SearchApplet
	{
		#region  Constants
		/// <summary>
		/// The PO popup applet moniker.
		/// </summary>
		private const string m_PURCHASEORDER_SEARCHApplet = "Welririx.Inventory.MaterialsManagement.PurchaseOrderPopupApplet";
        /// <summary>
		/// The PO component moniker.
		/// </summary>
		private const string m_PURCHASEORDER_Moniker = "Welririx.Inventory.MaterialsManagement.PurchaseOrder";

		/// <summary>
		/// The product family.
		/// </summary>
		private const string sPRODUCTFAMILY = "Inventory.MaterialsManagement";

		/// <summary>
        /// The PO lookup HTML page name.
		/// </summary>
        private const string m_PurchaseOrder_LOOKUPPage = "LookupPurchaseOrder.ascx" ;
		/// <summary>
		/// The default navigation bar.
		/// </summary>
		private const string m_DEFAULT_NAVIGATION_BAR = "SearchDefaultNavBar" ;
		/// <summary>
        /// The PO edit box.
		/// </summary>
		private const string m_ebPurchaseOrder = "ebPurchaseOrder" ;
		/// <summary>
        /// The need by from edit box.
		/// </summary>
		private const string m_ebNeedByFrom = "ebNeedByFrom" ;
		/// <summary>
        /// The need by to edit box.
		/// </summary>
		private const string m_ebNeedByTo = "ebNeedByTo" ;
        /// <summary>
        /// The PO status drop down box.
        /// </summary>
        private const string m_ddPOStatus = "ddPurchaseOrderStatus";
        /// <summary>
        /// The PO results grid.
        /// </summary>
        private const string m_gdPurchaseOrderResults = "gdPurchaseOrderResults";
		
		/// <summary>
		/// Result Codes
		/// </summary>
		public struct AppletResultCodes
		{
            /// <summary>
            /// The control not found
            /// </summary>
            public const long CONTROLNotFound = 0;
            /// <summary>
            /// A NULL component
            /// </summary>
            public const long NULLComponent = 1;
            /// <summary>
            /// Failed for unknown reason.
            /// </summary>
            public const long FAILEDGeneric = 2;          
		}
		#endregion

        /// <summary>
        /// Set only by the modal InitView overload, and kept across postbacks through the state
        /// calls below; it switches the screen into select-and-return mode.
        /// </summary>
        private Boolean m_bOpenSearchAndSelect = false;

		#region Protected Methods
		/// <summary>
		/// Return the physical path for the application.
		/// </summary>
		protected override string PageUrl
		{
            get { return PagePath + @"/" + m_PurchaseOrder_LOOKUPPage; }
		}

		/// <summary>
		/// Must override this method to add the monikers of all the components used in a search criteria applet to
		/// the component list.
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

			// Initialize Component moniker list.
			rResult += this.CompList.Clear();
			// Add the monikers of all the components used in the search criteria applet.
			this.CompList.Add(m_PURCHASEORDER_Moniker, "PurchaseOrder");
			
			// Display error message and return result if there are any problems.
			return rResult;
		}

		/// <summary>
		/// Function used to save any necessary variables to the state.
		/// </summary>
		protected override void SaveStateSettings()
		{
			base.SaveStateSettings();

			// Saved under the same key that RetrieveStateSettings reads and CleanUpStateSettings
			// clears; the three names must stay in step.
			this.SaveStateValue("mOpenSearchAndSelect", m_bOpenSearchAndSelect);
		}

		/// <summary>
		/// Function used to retrieve the variables stored in the SaveStateSettings function.
		/// </summary>
		/// <returns>
		/// A result object indicating the result of the operation.
		/// </returns>
		protected override Result RetrieveStateSettings()
		{
			// Declaration & Initialization
			Result rResult = Result.Success;

			// Cast straight to bool, so this assumes SaveStateSettings stored the value before; a
			// missing state entry would fail the unboxing here.
			m_bOpenSearchAndSelect = (bool)GetStateValue("mOpenSearchAndSelect");

			// Call base class function and combine result.
			rResult += base.RetrieveStateSettings();
			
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

			// Cleared so a later, non-modal use of the applet does not start out in select mode.
			this.ClearStateValue("mOpenSearchAndSelect");
		}
		#endregion

		#region Public Methods
        /// <summary>
        /// Initialize view.
        /// </summary>
        /// <returns>Result of the operation
        /// </returns>
        public override Result InitView()
		{
			// Declaration & Initialization
			Result rResult = Result.Success;

			// Call base class method
			rResult += base.InitView(false, PageUrl);
			
			// Display error message and return result if there are any problems.
			return rResult;
		}

		/// <summary>
		/// Overloaded method that initializes this applet as a modal search and select view.
		/// </summary>
		/// <param name="bModal">Modal flag.</param>
		/// <returns>
		/// A result object indicating the result of the operation.
		/// </returns>
		public Result InitView(bool bModal)
		{
			// Declaration & Initialization
			Result rResult = Result.Success;
            
            // The flag is set after the base call, and InitialLoad and PopulatePurchaseOrderStatus
            // read it, so they must run only after this overload has returned.
            rResult += base.InitView(true, false, PageUrl);
			
			
			m_bOpenSearchAndSelect = true;
			
			// Display error message and return result if there are any problems.
			return rResult;
		}
        #endregion

        #region Event Handlers
        /// <summary>
		/// Additional operations to be performed after the view is displayed for the first time.
		/// </summary>
		/// <returns>
		/// A result object indicating the result of the operation.
		/// </returns>
		protected override Result InitialLoad()
		{
			Result rResult = Result.Success;
			rResult += base.InitialLoad();
			
			if(rResult.IsSuccess)
			{
				// Runs only when the base load succeeded, and before the modal changes below; the
				// status list depends on m_bOpenSearchAndSelect.
				rResult += PopulatePurchaseOrderStatus();
			}

			// In select mode the second navigation bar button becomes an OK that calls OnSelect,
			// and its context menu is emptied so it offers no other action.
			if(m_bOpenSearchAndSelect == true)
			{
				NavigationBar navDynamic = (NavigationBar) this.FindControl("nbPOLookup");
				// Index 1 assumes the navigation bar in the page markup has at least two items;
				// that order comes from the markup, not from this class.
				navDynamic.Items[1].PredefinedType = 	Button.PredefinedButtons.ContextAlternateOk;
				navDynamic.Items[1].ClickRuleId = "OnSelect";
				navDynamic.Items[1].ContextMenu.Clear();


				Welririx.UI.Web.Controls.Grid grid = (Welririx.UI.Web.Controls.Grid) FindControl(m_gdPurchaseOrderResults);
				// Clearing the zoom on the key column stops a click on it from opening the order
				// while the screen is being used to pick one.
				grid.Columns["gcPurchaseOrderKey"].Zoom = "";
				grid.Columns["gcPurchaseOrderKey"].ZoomColumn = "";
			}

			// Display error message and return result if there are any problems.
			return rResult;
		}

        /// <summary>
		/// Method that handles the events raised by the PO and invokes the Search applet.
		/// </summary>
		/// <returns>
		/// A result object indicating the result of the operation.
		/// </returns>
		public Result OnClickPurchaseOrderPopup()
		{
			Result rResult = Result.Success;
			// Declaration and Initialization
			object p_objPurchaseOrder = this.GetControlValueContaining(m_ebPurchaseOrder);

			// Only a missing edit box is reported as an error; a present but empty box is still
			// passed on through CastToInt.
			if(p_objPurchaseOrder != null)
				rResult += CallChildApplet(m_PURCHASEORDER_SEARCHApplet, new EventDelegate(OnClosePurchaseOrderPopup), Converter.CastToInt(p_objPurchaseOrder));
			else 
				rResult += new Result(this, (long)AppletResultCodes.CONTROLNotFound, ResultSeverity.Error, "Unable to find control in OnClickPurchaseOrderPopup().");
			
			// Display error message and return result if there are any problems.
			return rResult;
		}
        /// <summary>
        /// Method invoked when purchase order search  popup window returns a value.
        /// </summary>
        /// <param name="p_objPurchaseOrder">An array of input parameters.</param>
        /// <returns>
        /// Result code that indicates whether the operation succeeded.
        /// </returns>
        public Result OnClosePurchaseOrderPopup(params object[] p_objPurchaseOrder)
        {
            // Declaration & Initialization
            Result rResult = Result.Success;

            if (p_objPurchaseOrder != null && p_objPurchaseOrder.Length > 0)
            {
                GridState grdstatePurchase = p_objPurchaseOrder[0] as GridState;
                // Nothing changes when the popup closes without a selection, so the edit box keeps
                // what the user typed.
                if (grdstatePurchase != null && grdstatePurchase.SelectedRows.Count > 0)
                {
                    rResult += this.SetControlValueContaining(m_ebPurchaseOrder, grdstatePurchase.SelectedKey);
                    rResult += this.Page.AddCommand(new CmdSetFocus(m_ebPurchaseOrder));
                }
            }

            // Display error message and return result if there are any problems.
            return rResult;
        }

        /// <summary>
        /// Deletion takes two steps: this asks for confirmation, and OnConfirmDeletePurchaseOrder
        /// does the work once the message box is answered.
        /// </summary>
        public Result OnClickDeletePurchaseOrder()
        {
            //declare variables
            Result rResult = Result.Success;
            
            Welririx.UI.Web.Controls.GridState grdState = this.GetControlValueContaining(m_gdPurchaseOrderResults) as Welririx.UI.Web.Controls.GridState;
            if(grdState != null)
            {
                if (grdState.SelectedRows.Count > 0)
                {
                    //get confirm message for deletion
                    string sConfMessage = NullDefault.StringDefault;
					rResult += ServerApplication.Strings.LoadLocalString(ref sConfMessage, (object) this, "ConfirmDelete");

					// The confirmation box opens only if the text loaded, and Cancel is its
					// default button.
					if (rResult.IsSuccess)
						rResult += OpenMessageBox(sConfMessage, CmdShowMessageBox.MessageBoxType.OkCancel, new EventDelegate(OnConfirmDeletePurchaseOrder),
							CmdShowMessageBox.MessageBoxButton.Cancel);
                }
                else
                {
                    rResult += DisplayMessage("SelectPurchaseOrder");
                }    
            }                

            return rResult;
        }

        public Result OnConfirmDeletePurchaseOrder(params object[] p_objInput)
        {
            Result rResult = Result.Success;

            // An empty callback or a null first argument is treated as no confirmation, so nothing
            // is deleted.
            if (p_objInput != null && p_objInput.Length > 0 && p_objInput[0] != null)
            {
                // The grid is read again at confirmation time; the selected key is the one current
                // when the user answers.
                Welririx.UI.Web.Controls.GridState grdState = this.GetControlValueContaining(m_gdPurchaseOrderResults) as Welririx.UI.Web.Controls.GridState;
                if(grdState != null)
                {
                    // Reset fields and result values
                    IPurchaseOrder purchaseOrder = this.NewComponent(m_PURCHASEORDER_Moniker, this.CurrentUser) as IPurchaseOrder;
                    if (purchaseOrder != null)
                    {
                        purchaseOrder.PurchaseOrderKey = Converter.CastToInt(grdState.SelectedKey); //key

                        // The order is loaded before the delete so that DeletePurchaseOrder runs
                        // on the stored record and not on a bare key.
                        rResult += purchaseOrder.LoadByKey(); //load out po info by the key to delete
                        if(rResult.IsSuccess)
                        {
                            rResult += purchaseOrder.DeletePurchaseOrder();
                            if(rResult.IsSuccess)
                            {
                                rResult += PerformSearch(); //refresh
                            }
                            else if(rResult.Code == 9013999)
                            {
                                string sErrorMessage = "CannotDeletePurchaseOrder";
                                LoadLocalString(ref sErrorMessage, sErrorMessage);
                                // Assigned, not added, so the failing delete result is swapped for
                                // the message box result and the user sees the localised text, not
                                // the raw error.
                                rResult = OpenMessageBox(sErrorMessage);

                                // The grid is refreshed after a refused delete as well, so it
                                // shows current data.
                                rResult += PerformSearch(); //refresh the grid values for possible other POs	
                            }
                        }
                        
                    }
                    else
                    {
                        rResult += new Result(this, (long)AppletResultCodes.NULLComponent, ResultSeverity.Error,
                            "PurchaseOrder Component is null in OnConfirmDeletePurchaseOrder().");
                    }
                }
                else 
                    rResult += new Result(this, (long)AppletResultCodes.CONTROLNotFound, ResultSeverity.Error, "Purchase Order grid not found in OnConfirmDeletePurchaseOrder().");

            }
            return rResult;
        }

        public Result OnSelect(object o)
        {
            Result rResult = Result.Success;
            // This uses a direct cast, not "as", so a control value of another type throws here
            // instead of being skipped.
            GridState grdState = (GridState) this.GetControlValContaining(m_gdPurchaseOrderResults);
            if(grdState != null && grdState.SelectedRows.Count > 0)
            {
                // Only the first selected row is returned, and the value comes from cell 0, so the
                // grid's first column has to hold the value the caller expects.
                rResult += this.CloseModalView(grdState.SelectedRows[0].Cells[0].Value);
            }
            return rResult;
        }

        public Result OnVendorPopup()
        {
            Result rResult = Result.Success;

            // A direct cast; the vendor value must be a string or null.
            string p_VendorNo = (string)this.GetControlValContaining("ebVendor");
            string p_VendorPopupMoniker = @"Welririx.Resources.VendorPopupApplet";

            // Invoke Vendor popup applet.
            rResult += CallChildApplet(p_VendorPopupMoniker, new EventDelegate(OnVendorPopupClosed), p_VendorNo);

            // Display error message and return result if there are any problems.
            return rResult;
        }

        /// <summary>
        /// parameters[0].ToString() throws if the popup returns a null first element; only the
        /// array itself is checked.
        /// </summary>
        public Result OnVendorPopupClosed(params object[] parameters)
        {
            // Declaration & Initialization
            Result rResult = Result.Success;

            // Check if there is anything in the parameter array .
            if (parameters != null && parameters.Length > 0)
            {
                // Pick only the first array object and set Vendor name and key.
                string p_stSelVendorNumber = parameters[0].ToString();

                // Decorate the Name and set the control value.
                string p_sVendorNo = GetDecoratedName("ebVendor");
                // The value is written under the decorated control name, which is how this applet
                // addresses its controls on the page.
                rResult += this.SetControlValue(p_sVendorNo, p_stSelVendorNumber);
            }

            // Display error message and return result if there are any problems.
            return rResult;
        }

        /// <summary>
        /// Fills the PO status drop down box with values from the status enumeration
        /// </summary>
        /// <returns>Result code indicating whether the operation failed or succeeded.</returns>
        private Result PopulatePurchaseOrderStatus()
        {
            // Declaration & Initialization
            Result rResult = Result.Success;

            //Find the drop down box.
            Welririx.UI.Web.Controls.DropDownBox dbStatus = this.FindControl("SearchCombo_ddPurchaseOrderStatus") as Welririx.UI.Web.Controls.DropDownBox;
            if (dbStatus != null)
            {
                EnumerationUtil enumUtil = ServerApplication.EnumerationsConfig.GetEnumerationUtil(typeof(PurchaseOrderStatus));

                // The normal search shows every status; select mode below offers only Approved and
                // Draft.
                if (m_bOpenSearchAndSelect == false)
                {
                    
                    //Get the list of string names for this enumeration.
                    string[] sNames = System.Enum.GetNames(typeof(PurchaseOrderStatus));

                    //Iterate through the list of values converting the string to a enumeration value, 
                    //then get the description of the enumerated value and build the
                    // drop down box.
                    foreach (string sName in sNames)
                    {
                        PurchaseOrderStatus eStatus = (PurchaseOrderStatus)System.Enum.Parse(
                            typeof(PurchaseOrderStatus), sName);
                        // AllOpen gets a single space as its value, which is how the "All" choice
                        // is told apart from the one-letter status codes.
                        if (eStatus == PurchaseOrderStatus.AllOpen)
                        {
                            dbStatus.Items.Add(new DropDownItem("All", Converter.CastToString(' '), NullDefault.StringDefault));
                        }
                        else
                        {
                            string sValue = "";
                            switch (eStatus)
                            {
                                case PurchaseOrderStatus.Approved:
                                    sValue = Converter.CastToString('A');
                                    break;
                                case PurchaseOrderStatus.Cancelled:
                                    sValue = Converter.CastToString('C');
                                    break;
                                case PurchaseOrderStatus.Complete:
                                    sValue = Converter.CastToString('M');
                                    break;
                                case PurchaseOrderStatus.Closed:
                                    // Closed uses 'L', not 'C', because 'C' is already taken by
                                    // Cancelled; these letters must match what the search filters
                                    // on.
                                    sValue = Converter.CastToString('L');
                                    break;
                                case PurchaseOrderStatus.Draft:
                                    sValue = Converter.CastToString('D');
                                    break;
                                case PurchaseOrderStatus.Open:
                                    sValue = Converter.CastToString('O');
                                    break;
                                case PurchaseOrderStatus.Submitted:
                                    sValue = Converter.CastToString('S');
                                    break;
                            }
                        dbStatus.Items.Add(new DropDownItem(enumUtil.GetDisplayText(eStatus), sValue, NullDefault.StringDefault));
                    }
                    }
                }
                
                else
                {
                    dbStatus.Items.Add(new DropDownItem(enumUtil.GetDisplayText(PurchaseOrderStatus.Approved), Converter.CastToString('A'), NullDefault.StringDefault));
                    dbStatus.Items.Add(new DropDownItem(enumUtil.GetDisplayText(PurchaseOrderStatus.Draft), Converter.CastToString('D'), NullDefault.StringDefault));
                }
            }
            else
            {
                rResult += new Result(this, (long)AppletResultCodes.CONTROLNotFound, ResultSeverity.Error, "Unable to find control in PopulatePurchaseOrderStatus().");
            }

            return rResult;
        }
        #endregion

        #region Helper Methods
        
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
            // Starts from the library's default string, which is kept if the load fails.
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

            return rResult;
        }

        #endregion

	}
}
