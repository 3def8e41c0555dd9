/*
 * Creates a purchase order from a page: SetDefaultValues puts a new PurchaseOrder component into
 * CompList, and OnClickSave takes it back out to save it. InitView(bool) opens the page in a modal
 * window and records whether the new order's key should go back to the caller. That flag survives
 * postbacks through the save, retrieve and clean-up state overrides. After a save, the applet
 * either closes the modal and hands the key to the parent delegate, or goes to the home page and
 * opens the order's info viewer. A vendor popup fills the vendor box, and a shared PreRender
 * handler titles the three contact controls.
 */
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Welririx.Inventory.MaterialsManagement
{
    /// <summary>
    /// Applet for CreatePurchaseOrder page.
    /// </summary>
    public class CreatePurchaseOrderApplet : VisualApplet
    {
        #region Member Constants
        /// <summary>
        /// Key under which the PurchaseOrder component is stored in CompList; SetDefaultValues adds
        /// it under this key and OnClickSave looks it up with the same key.
        /// </summary>
        private const string m_PURCHASEORDER = "PurchaseOrder";
        private const string m_PURCHASEORDER_Moniker = "Welririx.Inventory.MaterialsManagement.PurchaseOrder";
        private const string m_PURCHASEORDERInfoviewer_Moniker = "Welririx.Inventory.MaterialsManagement.PurchaseOrderInfoViewerApplet";
        private const string sPRODUCTFAMILY = "Inventory.MaterialsManagement";

        private const string m_PurchaseOrder_CREATEPage = "CreatePurchaseOrder.aspx";

        /// <summary>
        /// Control IDs of the three contact containers; PreRenderContacts switches on these values,
        /// so they must match the IDs on the page.
        /// </summary>
        private const string m_uccVendorContact = "uccVendorContact";
        private const string m_uccPOContact = "uccPOContact";
        private const string m_uccInvoiceContact = "uccInvoiceContact";
        /// <summary>
        /// ID of the group box searched for inside the first child control of each contact
        /// container.
        /// </summary>
        private const string m_gbContact = "GroupBox123";
        #endregion

        #region Member Variables
        /// <summary>
        /// When true, a successful save closes the modal and returns the new key to the parent
        /// instead of navigating home; it is persisted under the state key "mReturnPOKey".
        /// </summary>
        private bool m_bReturnPOKey;
        #endregion

        #region Construction
        /// <summary>
        /// Default constructor.
        /// </summary>
        public CreatePurchaseOrderApplet()
            : base()
        {
        }
        #endregion

        #region Custom Properties
        protected override string PageUrl
        {
            get { return PagePath + "/CreatePurchaseOrder.aspx"; }
        }
        #endregion

        #region Applet Properties and Methods
        protected override Result SetDefaultValues()
        {
            Result res = Result.Success;
            // The base defaults are added first, and the component is only created if they
            // succeeded.
            res += base.SetDefaultValues();

            if (res.IsSuccess)
            {
                IPurchaseOrder comp = NewComponent(m_PURCHASEORDER_Moniker, CurrentUser) as IPurchaseOrder;
                if (comp != null)
                {
                    CompList.Add(comp, m_PURCHASEORDER);
                }
                else
                {
                    // No entry is added to CompList in this case, so a later OnClickSave also
                    // reports a null component.
                    res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrder component is null in SetDefaultValues().");
                }
            }
            return res;
        }

        /// <summary>
        /// Clean up the view state.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            // Clears the same state key that SaveStateSettings and RetrieveStateSettings use.
            ClearStateValue("mReturnPOKey");
        }

        /// <summary>
        /// Save state settings into view state.
        /// </summary>
        /// <param name="final"></param>
        protected override void SaveStateSettings(bool final)
        {
            base.SaveStateSettings(final);
            SaveStateValue("mReturnPOKey", m_bReturnPOKey);
        }

        /// <summary>
        /// Retrieve state settings from view state.
        /// </summary>
        /// <returns></returns>
        protected override Result RetrieveStateSettings()
        {
            // Restores the flag saved by SaveStateSettings under the same key, before the base
            // retrieval runs.
            m_bReturnPOKey = (bool)GetStateValue("mReturnPOKey");
            return base.RetrieveStateSettings();
        }
        #endregion

        #region InitView Methods
        /// <summary>
        /// This method is called when the page is loaded by an applet container.
        /// We call the SetViewPage() method to specify which aspx page should be opened when this applet is loaded.
        /// </summary>
        /// <returns></returns>
        public override Result InitView()
        {
            Result result = Result.Success;
            result += SetViewPage(PageUrl);
            return result;
        }

        /// <summary>
        /// This method is called to set the returnPOKey flag when the page is loaded by an applet container.
        /// The page is opened in a modal window.
        /// </summary>
        /// <returns></returns>
        public Result InitView(bool returnPOKey)
        {
            Result result = Result.Success;

            // Stored before the window opens so that SaveStateSettings can persist it for the
            // postback that performs the save.
            m_bReturnPOKey = returnPOKey;

            string appletTitle = "CreatePurchaseOrder";
            // "CreatePurchaseOrder" is passed both as the lookup key and as the ref variable that
            // receives the window title.
            result += LoadLocalString(ref appletTitle, appletTitle);

            result += OpenModalWindow(PageUrl, 800, 636, appletTitle);

            return result;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Each contact container that is found gets PreRenderContacts on its PreRender event, and
        /// a missing one is skipped; the hooks are attached before the base load runs.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;

            UserControlContainer vendorContactUCC = (UserControlContainer)FindControl(m_uccVendorContact);
            if (vendorContactUCC != null)
            {
                vendorContactUCC.PreRender += new EventHandler(PreRenderContacts);
            }

            UserControlContainer poContactUCC = (UserControlContainer)FindControl(m_uccPOContact);
            if (poContactUCC != null)
            {
                poContactUCC.PreRender += new EventHandler(PreRenderContacts);
            }

            UserControlContainer invoiceContactUCC = (UserControlContainer)FindControl(m_uccInvoiceContact);
            if (invoiceContactUCC != null)
            {
                invoiceContactUCC.PreRender += new EventHandler(PreRenderContacts);
            }

            result += base.InitialLoad();
            return result;
        }
        #endregion

        #region IFW_COMMANDBAR_EVENTS
        /// <summary>
        /// Final call to add PO and return to parent.
        /// </summary>
        /// <returns></returns>
        public Result OnClickSave()
        {
            Result res = Result.Success;
            if (ValidatePageControls())
            {
                res += ValidateChildApplets();
                // The save also needs a severity of None, so a child validation that only adds a
                // warning still stops it.
                if (res.IsSuccess && (res.Severity == ResultSeverity.None))
                {
                    IPurchaseOrder poComp = CompList.GetByID(m_PURCHASEORDER) as IPurchaseOrder;
                    if (poComp != null)
                    {
                        // The status is set before AddPurchaseOrder so the order is stored as
                        // Open.
                        poComp.POStatus = PurchaseOrderStatus.Open;
                        res += poComp.AddPurchaseOrder();

                        if (res.IsSuccess)
                        {
                            if (m_bReturnPOKey)
                            {
                                // The key goes to ParentDelegate; when PurchaseManagerApplet opens
                                // this applet, that delegate is OpenPurchaseOrderInfoviewer, which
                                // reads the key as parameters[0].
                                res += CloseModalView(ParentDelegate, poComp.PurchaseOrderKey);
                            }
                            else
                            {
                                res += ReturnToHomePage();
                                // Used when the page was not opened to return a key: after going
                                // home, the info viewer opens on the newly created order.
                                res += CallChildApplet(m_PURCHASEORDERInfoviewer_Moniker, null, poComp.PurchaseOrderKey);
                            }
                        }
                    }
                    else
                    {
                        res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "PurchaseOrder component is null in OnClickSave().");
                    }
                }
            }
            return res;
        }
        #endregion

        #region MODAL CHILDAPPLETS
        /// <summary>
        /// Launches the Vendor Search Applet.
        /// </summary>
        /// <returns></returns>
        public Result OnVendorPopup()
        {
            Result result = Result.Success;
            // The current text of the vendor box is passed as the popup's starting value.
            string initVendor = (string)GetControlValContaining("ebVendor");
            result += CallChildApplet("Welririx.Resources.VendorPopupApplet", new EventDelegate(OnVendorPopupClosed), initVendor);
            return result;
        }

        /// <summary>
        /// Sets the vendor id.
        /// </summary>
        /// <param name="parameters">The selected vendor id.</param>
        /// <returns></returns>
        public Result OnVendorPopupClosed(params object[] parameters)
        {
            Result result = Result.Success;

            // A popup that closes without parameters leaves the vendor box unchanged.
            if (parameters != null && parameters.Length > 0)
            {
                string vendorId = parameters[0].ToString();

                result += SetControlValue(GetDecoratedName("ebVendor"), vendorId);
            }
            return result;
        }
        #endregion MODAL CHILD APPLETS

        #region Page Events
        /// <summary>
        /// Changes the group box title on the controls based of its control.
        /// We need to do this because we are reusing the same control with different titles.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ea"></param>
        private void PreRenderContacts(object sender, EventArgs ea)
        {
            // Picks a title from the sender's ID; an unknown ID keeps the default title, which is
            // still written to the group box.
            if (sender is Control)
            {
                string controlID = ((Control)sender).ID;
                string title = NullDefault.StringDefault;

                switch (controlID)
                {
                    case m_uccVendorContact:
                        title = "Vendor Contact";
                        break;
                    case m_uccPOContact:
                        title = "P.O. Contact";
                        break;
                    case m_uccInvoiceContact:
                        title = "Invoice Contact";
                        break;
                    default:
                        break;
                }

                // Only the first child control of the container is searched, so the hosted user
                // control must be its first child.
                GroupBox gbContact = (GroupBox)((Control)sender).Controls[0].FindControl(m_gbContact);
                if (gbContact != null)
                {
                    gbContact.GroupBoxTitle = title;
                }
            }
        }
        #endregion

        #region AppletResultCodes
        public struct AppletResultCodes
        {
            /// <summary>
            /// Code used for both "component is null" errors in this applet.
            /// </summary>
            public const long NULLComponent = 0;
        }
        #endregion
    }
}
