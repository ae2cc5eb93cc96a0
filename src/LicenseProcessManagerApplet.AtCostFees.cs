/*
 * Drives the fee setup screens of the license process manager for at-cost, regular and
 * additional-deposit fees. It swaps user controls into page placeholders based on a fee type's
 * Used For value and the value and quantity kinds the user picks, opens child popup applets and
 * applies what they return, and starts the add-fee flows from the process tree. Fee and license
 * type components are shared through CompList under the IDs in m_FeeType and m_AppTypeCompId, so
 * handlers that read them need an earlier step to have placed them there. Each popup opener saves
 * the triggering control's ID in session under SessionPopupSource, and the close handlers read it
 * back to choose which grid or control gets the selection.
 */
using System;
using System.Web;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.CDR;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.CDR.CDRCommonApplet;

namespace Welririx.CDR.BusinessLicense {
    #region Class: LicenseProcessManagerApplet
    public partial class LicenseProcessManagerApplet : CDRProcessManagerAppletBase {

        /// <summary>
        /// Prepares the at-cost fee page on first load: turns off the add-on controls, then loads
        /// the inspection or review grid for the current fee type. The bAddOn argument is not read
        /// here.
        /// </summary>
        private Result InitialLoadAtCostFeeSetup(bool bAddOn) {
            Result r = Result.Success;

            // The two steps' results are merged with += into one Result returned to the caller.
            r += DisableAddOn();
            
            //Swaps the AtCostFeeReview/Inspection grid
            r += SwapAtCostSetup();
            

            return r;
        }

        /// <summary>
        /// Reads the fee type component stored under m_FeeType and picks the grid user control for
        /// it; when no component is stored under that ID, nothing is set and success is returned.
        /// </summary>
        public Result SwapAtCostSetup() {
            Result rslt = Result.Success;
            IFeeType oFeeType = (IFeeType)CompList.GetByID(m_FeeType);
            if (oFeeType != null) {

                // Copies the fee type's Used For value into the ebUsedFor control before the grid
                // is chosen.
                rslt += SetControlValue("ebUsedFor", oFeeType.UsedFor);

                //Used For Inspection
                if (oFeeType.UsedFor == FeeTypeUsedFor.Inspection) 
                {
                    // An inspection fee gets the at-cost inspection grid in the
                    // uccSwapInspectionReview placeholder; a Used For value other than Inspection
                    // or Review leaves the placeholder as it was.
                    SwapView("uccSwapInspectionReview", PagePath + "/LicenseFeeAtCostInspectionGrid.ascx");
                }//Used for Review 
                else if (oFeeType.UsedFor == FeeTypeUsedFor.Review)
                {
                    SwapView("uccSwapInspectionReview", PagePath + "/LicenseFeeAtCostReviewGrid.ascx");
                }
            }
            return rslt;
        }

        /// <summary>
        /// Opens the inspection type picker for the current license type; when no license type
        /// component is stored under m_AppTypeCompId, no popup opens and success is returned.
        /// </summary>
        public Result OnFeeInspectionTypePopup() {
            Result rslt = Result.Success;
           
            // The first argument is a fixed true; the second slot is filled with the license type
            // key below once the component is found and loaded.
            object[] args = new object[] { true , null };

            ILicenseType oAppType = null;
            oAppType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);


            if (oAppType != null) {
                // Load is called so that LicenseTypeKey holds the stored value before it is passed
                // to the popup.
                oAppType.Load();
                args[1] = oAppType.LicenseTypeKey; // Application Type Key
                // Saving the ID of the control that raised this event lets
                // OnFeeInspectionReviewPopupClose tell whether the pick belongs to the inspection
                // grid or the review grid.
                VContext.Session[SessionPopupSource] = VContext.SourceID;
                // The result of the popup call replaces rslt; the close delegate is shared with
                // the review picker.
                rslt = CallChildApplet(
                    "Welririx.CDR.BusinessLicense.LicenseInspectionTypePopupApplet",
                    new EventDelegate(OnFeeInspectionReviewPopupClose),
                    args);
            }

            return rslt;
        }

        /// <summary>
        /// Same flow as OnFeeInspectionTypePopup but opens the review type picker; both pickers
        /// return through OnFeeInspectionReviewPopupClose, which uses the saved source ID to route
        /// the pick.
        /// </summary>
        public Result OnFeeReviewTypePopup() {
            Result rslt = Result.Success;

            object[] args = new object[] { true , null };

            ILicenseType oAppType = null;
            oAppType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);

            if (oAppType != null) {
                oAppType.Load();
                args[1] = oAppType.LicenseTypeKey; // Application Type Key
                VContext.Session[SessionPopupSource] = VContext.SourceID;
                rslt = CallChildApplet(
                    "Welririx.CDR.BusinessLicense.LicenseReviewTypePopupApplet",
                    new EventDelegate(OnFeeInspectionReviewPopupClose),
                    args);
            }

            return rslt;
        }

        /// <summary>
        /// Close handler for both type pickers: adds the picked inspection or review type to the
        /// current fee type unless a link with that key is already there, then refreshes the
        /// matching grid. It acts only when the first argument is a GridState with at least one
        /// selected row; anything else returns success with no change.
        /// </summary>
        public Result OnFeeInspectionReviewPopupClose(params object[] val) {
            Result rslt = Result.Success;
            bool keySelected = false;

            if (val != null && val.Length > 0 && val[0] is GridState) {
                GridState gsSelection = val[0] as GridState;

                if (gsSelection != null && gsSelection.SelectedRows.Count > 0) {
                    // The source saved by the opener decides the target; it is matched by the end
                    // of the control ID, so an ID ending in gridFeeTypeInspection goes to
                    // inspections and one ending in gridFeeTypeReview goes to reviews.
                    string sSource = (string)VContext.Session[SessionPopupSource];

                    // Only a selected key that parses to a number above 1 is taken; a key of 1 or
                    // less is ignored with no message.
                    if (int.Parse(gsSelection.SelectedKey.ToString()) > 1) {
                        
                        //Assisgn a new Inspecion Type
                        if (sSource.EndsWith("gridFeeTypeInspection")) {
                            IFeeType oFeeType;
                            oFeeType = (IFeeType)CompList.GetByID(m_FeeType);

                            if (oFeeType != null) {
                                int inspectionTypeKey = (int)gsSelection.SelectedKey;

                                // Scans the fee type's current inspection links for the picked
                                // key; for example, if links exist for keys 5 and 9 and 9 is
                                // picked, keySelected becomes true and no duplicate is added.
                                foreach (IFeeInspectionTypeLink item in oFeeType.InspectionTypes) {
                                    if (item.InspectionType.InspectionTypeKey == inspectionTypeKey) {
                                        keySelected = true;
                                        break;
                                    }
                                }

                                if (!keySelected) {
                                    IFeeInspectionTypeLink oInspTypeLink;
                                    // A new link component is created only when the key is not yet
                                    // linked; if creation yields null, nothing is added and no
                                    // message is shown.
                                    oInspTypeLink = (IFeeInspectionTypeLink)NewComponent("Welririx.CDR.BusinessLicense.FeeInspectionTypeLink");

                                    if (oInspTypeLink != null) {
                                        // The link is added to the collection first and its
                                        // inspection type key set after, so the grid refresh below
                                        // sees the new row with its key.
                                        oFeeType.InspectionTypes.Add(oInspTypeLink);
                                        oInspTypeLink.InspectionType.InspectionTypeKey = (int)gsSelection.SelectedKey;

                                        // The grid is found by a control ID containing
                                        // gridFeeTypeInspection; Refresh(true) redraws it from the
                                        // fee type's updated collection.
                                        GridState gstateInspTypes = (GridState)GetControlValueContaining("gridFeeTypeInspection");
                                        if (gstateInspTypes != null) {
                                            gstateInspTypes.Refresh(true);
                                        }
                                    }
                                }
                                else {
                                    // A duplicate pick tells the user and leaves the collection
                                    // unchanged.
                                    OpenMessageBox("Inspection Type already exists within this Fee Type.");
                                }
                            }
                        }//Assign a new Review Type
                        else if (sSource.EndsWith("gridFeeTypeReview")) {
                            IFeeType oFeeType;
                            oFeeType = (IFeeType)CompList.GetByID(m_FeeType);

                            if (oFeeType != null) {
                                int reviewTypeKey = (int)gsSelection.SelectedKey;

                                // Same duplicate check as the inspection branch, over the fee
                                // type's review links and their ReviewTypeKey.
                                foreach (IFeeReviewTypeLink item in oFeeType.ReviewTypes) {
                                    if (item.ReviewType.ReviewTypeKey == reviewTypeKey) {
                                        keySelected = true;
                                        break;
                                    }
                                }

                                if (!keySelected) {
                                    IFeeReviewTypeLink oReviewTypeLink;
                                    oReviewTypeLink = (IFeeReviewTypeLink)NewComponent("Welririx.CDR.BusinessLicense.FeeReviewTypeLink");

                                    if (oReviewTypeLink != null) {
                                        // As with inspections, the link joins ReviewTypes before
                                        // its key is set, and the review grid is then refreshed.
                                        oFeeType.ReviewTypes.Add(oReviewTypeLink);
                                        oReviewTypeLink.ReviewType.ReviewTypeKey = (int)gsSelection.SelectedKey;

                                        GridState gstateReviewTypes = (GridState)GetControlValueContaining("gridFeeTypeReview");
                                        if (gstateReviewTypes != null) {
                                            gstateReviewTypes.Refresh(true);
                                        }
                                    }
                                }
                                else {
                                    OpenMessageBox("Review Type already exists within this Fee Type.");
                                }
                            }
                        }
                    
                    }
                }
            }

            return rslt;
        }


        /// <summary>
        /// Loads the user controls for the value and quantity parts of an at-cost fee from three
        /// dropdowns: Used For, value kind and quantity kind. If any of the three dropdowns has no
        /// value, no control is swapped.
        /// </summary>
        public Result OnAtCostFeeQtyValueSwap() {
            Result rslt = Result.Success;

            // This method will change the usercontrol based on the 'Used For' condition

            string sUsedFor = (string)GetControlValueContaining("ddbTestUsedFor");
            // The value kind is either ValCalculationID, meaning a formula, or ValDecimalValue,
            // meaning a fixed number; the quantity dropdown uses the matching Qty names.
            string sFeeValueType = (string)GetControlValueContaining("ddbFeeValue");
            string sFeeQtyType = (string)GetControlValueContaining("ddbFeeQty");

            // Formula controls depend on Used For, since inspection and review each have their own
            // formula pages, while the decimal controls below are the same for both.
            if (sUsedFor != null && sFeeValueType != null && sFeeQtyType != null) {
                
                //Inspection
                if (sUsedFor == m_InspectionDetailsNodeDisplayText) {

                    //If condition to check if user choose the inspection value formula id
                    if (sFeeValueType == "ValCalculationID") {
                        // Value and quantity are checked separately, so one call can swap both
                        // placeholders, such as an inspection value formula together with a
                        // decimal quantity.
                        SwapView("uccValueSwap", PagePath + "/LicenseFeeAtCostInspectionValueFormula.ascx");
                    }

                    //If condition to check if user choose the inspection quantity formula id
                    if (sFeeQtyType == "QtyCalculationID") {
                        SwapView("uccQtySwap", PagePath + "/LicenseFeeAtCostInspectionQtyFormula.ascx");
                    }
                }//Review
                else if (sUsedFor == m_ReviewDetailsNodeDisplayText) {

                    //If condition to check if user choose the review value formula id
                    if (sFeeValueType == "ValCalculationID") {
                        SwapView("uccValueSwap", PagePath + "/LicenseFeeAtCostReviewValueFormula.ascx");
                    }

                    //If condition to check if user choose the review quantity formula id
                    if (sFeeQtyType == "QtyCalculationID") {
                        SwapView("uccQtySwap", PagePath + "/LicenseFeeAtCostReviewQtyFormula.ascx");
                    }
                }

                //If condition to check if user choose the decimal quantity
                if (sFeeQtyType == "QtyDecimalValue") {
                    // Because each dropdown holds one kind, a formula swap and a decimal swap
                    // never both run on the same placeholder in one call.
                    SwapView("uccQtySwap", PagePath + "/LicenseFeeAtCostQtyDecimal.ascx");
                }

                //If condition to check if user choose the decimal value
                if (sFeeValueType == "ValDecimalValue") {
                    SwapView("uccValueSwap", PagePath + "/LicenseFeeAtCostValueDecimal.ascx");
                }

            }

            return rslt;
        }

        /// <summary>
        /// Opens the formula ID popup for the minimum balance value; the arguments are the license
        /// application component name, the property name MinimumBalance, the window title and three
        /// fixed GUIDs passed to the popup as they stand.
        /// </summary>
        public Result OnFeeMinBalanceValueCalcIDPopup() {
            Result rslt = Result.Success;
            
            // The source ID is saved so FeeSetupCalcIDPopupClosed knows which control receives the
            // chosen formula.
            VContext.Session[SessionPopupSource] = VContext.SourceID;

            rslt = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseFeeSetupCalcIDPopupApplet",
                new EventDelegate(FeeSetupCalcIDPopupClosed),
                new object[] {  "Welririx.CDR.BusinessLicense.LicenseApplication",
                                "MinimumBalance",
                                "Formula Popup",
                                 new Guid("{8C4D62FE-0ECD-42cc-AAC6-6DCDD3A59BB4}"),
                                 new Guid("{E2626E2C-2C20-4fe9-8B14-007018B0EE59}"),
                                 new Guid("{75DCBF71-9FBE-4f0f-BE1A-1634F24510A6}")});

            return rslt;
        }
        /// <summary>
        /// Same popup as OnFeeMinBalanceValueCalcIDPopup, for the inspection at-cost fee value;
        /// only the property name and the three GUIDs differ.
        /// </summary>
        public Result OnFeeInspectionValueCalcIDPopup() {
            Result rslt = Result.Success;

            VContext.Session[SessionPopupSource] = VContext.SourceID;

            rslt = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseFeeSetupCalcIDPopupApplet",
                new EventDelegate(FeeSetupCalcIDPopupClosed),
                new object[] {  "Welririx.CDR.BusinessLicense.LicenseApplication",
                                "InspectionAtCostFeeValue",
                                "Formula Popup",
                                Guid.Parse("{F62860C8-BB95-4ef2-948D-5C5AE139BE36}"),
                                 Guid.Parse("{2BC027C9-FF04-4066-AC61-B0999BD5F113}"),
                                 Guid.Parse("{39B46427-C7C8-4aa9-8F38-8AB20B48A95E}") });

            return rslt;
        }
        /// <summary>
        /// Formula ID popup for the review at-cost fee value, with its own property name and GUIDs
        /// and the same close handler.
        /// </summary>
        public Result OnFeeReviewValueCalcIDPopup() {
            Result rslt = Result.Success;

            VContext.Session[SessionPopupSource] = VContext.SourceID;

            rslt = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseFeeSetupCalcIDPopupApplet",
                new EventDelegate(FeeSetupCalcIDPopupClosed),
                new object[] {  "Welririx.CDR.BusinessLicense.LicenseApplication",
                                "ReviewAtCostFeeValue",
                                "Formula Popup",
                                 Guid.Parse("{3409E832-4FFA-49b0-B1DE-E2E73E35294E}"),
                                 Guid.Parse("{776E45F1-20E5-424e-8C48-671B3874CE18}"),
                                 Guid.Parse("{D1D86BC1-6A43-4925-91E8-B086F338A36B}") });

            return rslt;
        }

        /// <summary>
        /// Formula ID popup for the inspection at-cost fee quantity.
        /// </summary>
        public Result OnFeeInspectionQtyCalcIDPopup() {
            Result rslt = Result.Success;

            VContext.Session[SessionPopupSource] = VContext.SourceID;

            rslt = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseFeeSetupCalcIDPopupApplet",
                new EventDelegate(FeeSetupCalcIDPopupClosed),
                new object[] {  "Welririx.CDR.BusinessLicense.LicenseApplication",
                                "InspectionAtCostFeeQty",
                                "Formula Popup",
                                 new Guid("{5398C03D-18C7-41a5-A46E-F3E6E751F54E}"),
                                 new Guid("{6A9796CC-1C94-44ae-9C6B-641280F703A9}"),
                                 new Guid("{1540A777-216E-4dc2-935E-EE3B8E14B48E}") });

            return rslt;
        }
        /// <summary>
        /// Formula ID popup for the review at-cost fee quantity; all five formula popups share one
        /// close handler and differ only in the arguments passed.
        /// </summary>
        public Result OnFeeReviewQtyCalcIDPopup() {
            Result rslt = Result.Success;

            VContext.Session[SessionPopupSource] = VContext.SourceID;

            rslt = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseFeeSetupCalcIDPopupApplet",
                new EventDelegate(FeeSetupCalcIDPopupClosed),
                new object[] {  "Welririx.CDR.BusinessLicense.LicenseApplication",
                                "ReviewAtCostFeeQty",
                                "Formula Popup",
                                 new Guid("{9D72EB5F-2DB8-4967-846B-BB3B83F5FD6E}"),
                                 new Guid("{53F816D6-DE08-46af-B57A-B8271814C5D6}"),
                                 new Guid("{2A7923A1-7253-4910-A967-94C128DFEFD1}") });
            
            return rslt;
        }

        /// <summary>
        /// Opens the fee description picker for the initial deposit fee, using a new fee type
        /// object that is not put into CompList, so the stored fee type under m_FeeType is only
        /// read.
        /// </summary>
        public Result OnInitialDepositFeeTypePopup() {
            Result rslt = Result.Success;

            VContext.Session[SessionPopupSource] = VContext.SourceID;

            // The popup needs all three components; if the new fee type cannot be made, or either
            // the license type or current fee type is missing from CompList, no popup opens and
            // success is returned.
            IFeeType oFeeType = (IFeeType)NewComponent("Welririx.CDR.BusinessLicense.FeeType");
            ILicenseType oAppType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
            IFeeType oCompFeeType = (IFeeType)CompList.GetByID(m_FeeType);

            if (oFeeType != null && oAppType != null && oCompFeeType != null) {

                // The temporary fee type takes the license type key and the description of the
                // current fee's initial deposit library fee, and its license type is loaded by
                // that key so the popup sees a full license type.
                oFeeType.LicenseType.LicenseTypeKey = oAppType.LicenseTypeKey;
                oFeeType.FeeDescription = oCompFeeType.InitialDepositFeeLibraryType.FeeDescription;
                oFeeType.LicenseType.LoadByKey();
                
                // Returns through ReturnInitialDepsoit, which writes the pick into the control
                // whose ID was saved in session above.
                rslt = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseFeeDescPopupApplet",
                    new EventDelegate(ReturnInitialDepsoit),
                    new object[] { oFeeType });
            }

            return rslt;
        }

        /// <summary>
        /// Opens the same fee description picker as OnInitialDepositFeeTypePopup, but passes the
        /// stored fee type itself after loading it, instead of a temporary copy.
        /// </summary>
        public Result OnAtCostFeeTypePopup() {
            Result rslt = Result.Success;
            
            VContext.Session[SessionPopupSource] = VContext.SourceID;

            //Variables
            IFeeType oFeeType = (IFeeType)CompList.GetByID(m_FeeType);

            //Invoke the popup window
            if (oFeeType != null) {
                oFeeType.Load();
                rslt = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseFeeDescPopupApplet",
                    new EventDelegate(ReturnInitialDepsoit),
                    new object[] { oFeeType });
            }

            return rslt;
        }

        /// <summary>
        /// Close handler for both fee description pickers: writes the text in the third cell, at
        /// index 2, of the first selected row into the control whose ID was saved in session by the
        /// opener. When the argument is not a GridState, the saved source is missing, or no key is
        /// selected, it returns success and changes nothing.
        /// </summary>
        public Result ReturnInitialDepsoit(params object[] info) {
            if (info != null && info.Length > 0) {
                if (info[0] is GridState && VContext.Session[SessionPopupSource] != null) {
                    GridState gsSelection = info[0] as GridState;

                    string sSource = (string)VContext.Session[SessionPopupSource];
                    if (gsSelection.SelectedKey != null) {
                        // The control ID comes from session as saved before the popup opened, so
                        // the value goes back to whichever field launched it.
                        return SetControlValue(sSource, gsSelection.SelectedRows[0].Cells[2].Value.ToString());
                    }
                }
            }

            return Result.Success;
        }

        /// <summary>
        /// Starts adding an at-cost fee from the process tree: finds the selected node, makes sure
        /// a license type component exists, sets up a new fee type under m_FeeType and opens the
        /// at-cost fee window in add mode. Any exception is shown in an error box and the Result as
        /// it stood is returned.
        /// </summary>
        public Result OnAddAtCostFeeType() {
            Result rslt = Result.Success;

            try {
                // Check to make sure that the node selected is of the correct node type
                TreeSelectionState tsState = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (null != tsState) {
                    string strNodeId = "";
                    bool bFeeNodeSelected = false;
                    // NodeTypeMatch checks the tree selection against the at-cost prefix and
                    // reports through bFeeNodeSelected whether the clicked node itself is a fee
                    // node; a failed result skips the rest.
                    rslt = NodeTypeMatch(tsState, "gridFeeTypes", "gcProcess1", m_ATCOSTPREFIX, out bFeeNodeSelected);
                    if (rslt.IsSuccess) {
                        // The clicked node's ID is used when it is a fee node; otherwise the node
                        // saved in state as FeeTypeNode is used, and with neither the ID stays
                        // empty.
                        if (bFeeNodeSelected)
                            strNodeId = tsState.ActionNodeId;
                        else if (null != GetStateValue("FeeTypeNode"))
                            strNodeId = GetStateValue("FeeTypeNode").ToString();

                        // An empty node ID adds error 21 and opens nothing.
                        if (strNodeId.Length == 0) {
                            rslt += new Result(21, ResultSeverity.Error, "Invalid Node Selection");
                        }
                        else {
                            // A license type component is created and stored under m_AppTypeCompId
                            // when none is there, so the process-state branch below always has one
                            // to load fee types into.
                            ILicenseType oAppType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
                            if (oAppType == null) {
                                oAppType = (ILicenseType)NewComponent(ApplicationTypeMoniker);
                                CompList.Add(oAppType, m_AppTypeCompId);
                            }

                            // m_FeeType is used both as the CompList ID and as a state key; here
                            // the state value records that the fee being added is at-cost.
                            SaveStateValue(m_FeeType, "AtCost");

                            
                            //Application Type
                            if (strNodeId.EndsWith(m_ApplicationTypeNodeSuffix)) {

                                IFeeType oFeeType = (IFeeType)NewComponent("Welririx.CDR.BusinessLicense.FeeType");
                                // Any fee type already stored under m_FeeType is removed before
                                // the new one is added, so the page edits the new fee.
                                CompList.RemoveByID(m_FeeType);
                                CompList.Add(oFeeType, m_FeeType);

                                // The license type key sits between the prefix and "@"; for
                                // example, with a three-character prefix and an ID starting prefix
                                // then 12@, IndexOf("@") is 5 and Substring(3, 2) gives 12.
                                oFeeType.LicenseType.LicenseTypeKey = int.Parse(strNodeId.Substring(m_ATCOSTPREFIX.Length, strNodeId.IndexOf("@") - m_ATCOSTPREFIX.Length));

                                SaveStateValue("PROCESSSTATE", "Fees");
                                // A fee added under a license type node is marked as not a
                                // milestone; the process-state branch sets it to true.
                                IsMileStone = false;
                                SaveStateValue("CurrentPage", "LicenseFeeAtCost.aspx");
                                SaveStateValue("CurrentMode", "Add");
                                // The current page and add mode are saved in state before the
                                // modal window opens, so the page can tell it is adding an at-cost
                                // fee.
                                rslt = OpenModalWindow(PagePath + "/LicenseFeeAtCost.aspx", 560, 496, "At Cost Fee Type");
                            }
                            else if (strNodeId.EndsWith(m_ProcessStateNodeSuffix)) {
                                // Both keys come from the process-state node ID; for example, with
                                // a three-character prefix followed by 42*7@, IndexOf("*") is 5 so
                                // Substring(3, 2) gives 42, then startPos is 6 and IndexOf("@") is
                                // 7 so Substring(6, 1) gives 7.
                                int AddOnProcessStateKey = int.Parse(strNodeId.Substring(m_ATCOSTPREFIX.Length, strNodeId.IndexOf("*") - m_ATCOSTPREFIX.Length));
                                int startPos = strNodeId.IndexOf("*") + 1;
                                int ApplicationTypeKey = int.Parse(strNodeId.Substring(startPos, strNodeId.IndexOf("@") - startPos));

                                // The license type's fee type list is loaded for this license type
                                // and process state pair.
                                oAppType.LicenseTypeKey = ApplicationTypeKey;
                                oAppType.FeeTypes.LicenseType = ApplicationTypeKey;
                                oAppType.FeeTypes.AddOnProcessState = AddOnProcessStateKey;
                                rslt = oAppType.FeeTypes.Load();

                                // This fee type is made through ServerApplication with the current
                                // user, then replaces any fee type under m_FeeType and is cleared
                                // before its keys are set.
                                IFeeType oFeeType = (IFeeType)Welririx.Core.ServerApplication
                                                                        .NewComponent("Welririx.CDR.BusinessLicense.FeeType",
                                                                                                            null,
                                                                                                            CurrentUser);
                                CompList.RemoveByID(m_FeeType);
                                CompList.Add(oFeeType, m_FeeType);
                                oFeeType.Clear();
                                oFeeType.AddOnProcessState.ProcessStateKey = AddOnProcessStateKey;
                                oFeeType.LicenseType.LicenseTypeKey = ApplicationTypeKey;
                                // The fee type key is set to 1 and the library fee's product
                                // family to business licensing before the process state is loaded.
                                oFeeType.FeeTypeKey = 1;
                                oFeeType.FeeLibraryType.CDRProductFamily = CDRProductFamily.CDRBusinessLicensing;
                                // rslt is replaced by the process state load, so only that load
                                // decides whether the window opens; if it fails, nothing opens and
                                // the failed result is returned.
                                rslt = oFeeType.AddOnProcessState.LoadByKey();

                                if (rslt.IsSuccess) {
                                    IsMileStone = true;
                                    SaveStateValue("PROCESSSTATE", "Fees");
                                    SaveStateValue("CurrentPage", "LicenseFeeAtCost.aspx");
                                    SaveStateValue("CurrentMode", "Add");
                                    rslt = OpenModalWindow(PagePath + "/LicenseFeeAtCost.aspx", 560, 496, "At Cost Fee Type");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e) {
                OpenErrorBox(e);
            }
            return rslt;
        }

        /// <summary>
        /// Starts adding a regular fee the same way as OnAddAtCostFeeType, with the regular prefix,
        /// the Regular state value and the standard fee window; it also makes a library fee type
        /// for the license-type-node case.
        /// </summary>
        public Result OnAddRegularFeeType() {
            Result rslt = Result.Success;

            try {
                // Check to make sure that the node selected is of the correct node type
                TreeSelectionState tsState = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (null != tsState) {
                    string strNodeId = "";
                    bool bFeeNodeSelected = false;
                    // Node matching uses the regular fee prefix, and all later key parsing in this
                    // method uses that prefix's length.
                    rslt = NodeTypeMatch(tsState, "gridFeeTypes", "gcProcess1", m_REGULARPREFIX, out bFeeNodeSelected);
                    if (rslt.IsSuccess) {
                        if (bFeeNodeSelected)
                            strNodeId = tsState.ActionNodeId;
                        else if (null != GetStateValue("FeeTypeNode"))
                            strNodeId = GetStateValue("FeeTypeNode").ToString();

                        if (strNodeId.Length == 0) {
                            rslt += new Result(21, ResultSeverity.Error, "Invalid Node Selection");
                        }
                        else {

                            ILicenseType oAppType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
                            if (oAppType == null) {
                                oAppType = (ILicenseType)NewComponent(ApplicationTypeMoniker);
                                CompList.Add(oAppType, m_AppTypeCompId);
                            }

                            // Records in state that the fee being added is a regular fee.
                            SaveStateValue(m_FeeType, "Regular");

                            //Application Type
                            if (strNodeId.EndsWith(m_ApplicationTypeNodeSuffix)) {

                                IFeeType oFeeType = (IFeeType)NewComponent("Welririx.CDR.BusinessLicense.FeeType");
                                CompList.RemoveByID(m_FeeType);
                                CompList.Add(oFeeType, m_FeeType);

                                // Only this flow makes a separate library fee type, stored under
                                // m_FeeTypeLib after removing any earlier one, and attaches it to
                                // the new fee type as its FeeLibraryType.
                                Welririx.CDR.IFeeType oFeeTypeLib = (Welririx.CDR.IFeeType)NewComponent("Welririx.CDR.FeeType");
                                CompList.RemoveByID(m_FeeTypeLib);
                                CompList.Add(oFeeTypeLib, m_FeeTypeLib);

                                oFeeType.FeeLibraryType = oFeeTypeLib;

                                // The license type key is read between the regular prefix and "@",
                                // as in the at-cost flow.
                                oFeeType.LicenseType.LicenseTypeKey = int.Parse(strNodeId.Substring(m_REGULARPREFIX.Length, strNodeId.IndexOf("@") - m_REGULARPREFIX.Length));

                                SaveStateValue("PROCESSSTATE", "Fees");
                                IsMileStone = false;
                                SaveStateValue("CurrentMode", "Add");
                                // Mode and page are saved before the standard fee window opens.
                                SaveStateValue("CurrentPage", "LicenseFeeStandard.aspx");
                                rslt = OpenModalWindow(PagePath + "/LicenseFeeStandard.aspx", 590, 386, "Standard Fee Type");
                            }
                            else if (strNodeId.EndsWith(m_ProcessStateNodeSuffix)) {
                                // Keys are parsed from the process-state node ID as in
                                // OnAddAtCostFeeType, using the regular prefix length.
                                int AddOnProcessStateKey = int.Parse(strNodeId.Substring(m_REGULARPREFIX.Length, strNodeId.IndexOf("*") - m_REGULARPREFIX.Length));
                                int startPos = strNodeId.IndexOf("*") + 1;
                                int ApplicationTypeKey = int.Parse(strNodeId.Substring(startPos, strNodeId.IndexOf("@") - startPos));

                                oAppType.LicenseTypeKey = ApplicationTypeKey;
                                oAppType.FeeTypes.LicenseType = ApplicationTypeKey;
                                oAppType.FeeTypes.AddOnProcessState = AddOnProcessStateKey;
                                rslt = oAppType.FeeTypes.Load();

                                // The fee type is made through ServerApplication with the current
                                // user and replaces whatever was under m_FeeType; no separate
                                // library fee type is stored in this branch.
                                IFeeType oFeeType = (IFeeType)Welririx.Core.ServerApplication
                                                                        .NewComponent("Welririx.CDR.BusinessLicense.FeeType",
                                                                                                            null,
                                                                                                            CurrentUser);
                                CompList.RemoveByID(m_FeeType);
                                CompList.Add(oFeeType, m_FeeType);
                                oFeeType.Clear();
                                oFeeType.AddOnProcessState.ProcessStateKey = AddOnProcessStateKey;
                                oFeeType.LicenseType.LicenseTypeKey = ApplicationTypeKey;
                                oFeeType.FeeTypeKey = 1;
                                oFeeType.FeeLibraryType.CDRProductFamily = CDRProductFamily.CDRBusinessLicensing;
                                // Only a successful process state load opens the standard fee
                                // window, marked as a milestone.
                                rslt = oFeeType.AddOnProcessState.LoadByKey();

                                if (rslt.IsSuccess) {
                                    IsMileStone = true;
                                    SaveStateValue("PROCESSSTATE", "Fees");
                                    SaveStateValue("CurrentMode", "Add");
                                    SaveStateValue("CurrentPage", "LicenseFeeStandard.aspx");
                                    rslt = OpenModalWindow(PagePath + "/LicenseFeeStandard.aspx", 590, 386, "Standard Fee Type");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e) {
                OpenErrorBox(e);
            }
            return rslt;
        }

        /// <summary>
        /// Starts adding an additional deposit fee by the same steps as OnAddAtCostFeeType, with
        /// the additional deposit prefix, the Additional state value and the additional deposit
        /// window.
        /// </summary>
        public Result OnAddAdditionalFeeType() {
            Result rslt = Result.Success;

            try {
                // Check to make sure that the node selected is of the correct node type
                TreeSelectionState tsState = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (null != tsState) {
                    string strNodeId = "";
                    bool bFeeNodeSelected = false;
                    // Node matching uses the additional deposit prefix, and its length drives the
                    // key parsing below.
                    rslt = NodeTypeMatch(tsState, "gridFeeTypes", "gcProcess1", m_ADDITIONALDEPOSITPREFIX, out bFeeNodeSelected);
                    if (rslt.IsSuccess) {
                        if (bFeeNodeSelected)
                            strNodeId = tsState.ActionNodeId;
                        else if (null != GetStateValue("FeeTypeNode"))
                            strNodeId = GetStateValue("FeeTypeNode").ToString();

                        if (strNodeId.Length == 0) {
                            rslt += new Result(21, ResultSeverity.Error, "Invalid Node Selection");
                        }
                        else {

                            ILicenseType oAppType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
                            if (oAppType == null) {
                                oAppType = (ILicenseType)NewComponent(ApplicationTypeMoniker);
                                CompList.Add(oAppType, m_AppTypeCompId);
                            }

                            // Records in state that the fee being added is an additional deposit
                            // fee.
                            SaveStateValue(m_FeeType, "Additional");

                            //Application Type
                            if (strNodeId.EndsWith(m_ApplicationTypeNodeSuffix)) {

                                IFeeType oFeeType = (IFeeType)NewComponent("Welririx.CDR.BusinessLicense.FeeType");
                                CompList.RemoveByID(m_FeeType);
                                CompList.Add(oFeeType, m_FeeType);

                                // The license type key sits between the additional deposit prefix
                                // and "@".
                                oFeeType.LicenseType.LicenseTypeKey = int.Parse(strNodeId.Substring(m_ADDITIONALDEPOSITPREFIX.Length, strNodeId.IndexOf("@") - m_ADDITIONALDEPOSITPREFIX.Length));

                                SaveStateValue("PROCESSSTATE", "Fees"); 
                                IsMileStone = false;
                                SaveStateValue("CurrentMode", "Add");
                                SaveStateValue("CurrentPage", "LicenseFeeAdditionalDeposit.aspx");
                                // The additional deposit window opens in add mode after the state
                                // values are saved.
                                rslt = OpenModalWindow(PagePath + "/LicenseFeeAdditionalDeposit.aspx", 590, 406, "Additional Deposit Fee Type");
                            }
                            else if (strNodeId.EndsWith(m_ProcessStateNodeSuffix)) {
                                // Process state key and license type key are parsed from the node
                                // ID as in OnAddAtCostFeeType, using this prefix's length.
                                int AddOnProcessStateKey = int.Parse(strNodeId.Substring(m_ADDITIONALDEPOSITPREFIX.Length, strNodeId.IndexOf("*") - m_ADDITIONALDEPOSITPREFIX.Length));
                                int startPos = strNodeId.IndexOf("*") + 1;
                                int ApplicationTypeKey = int.Parse(strNodeId.Substring(startPos, strNodeId.IndexOf("@") - startPos));

                                oAppType.LicenseTypeKey = ApplicationTypeKey;
                                oAppType.FeeTypes.LicenseType = ApplicationTypeKey;
                                oAppType.FeeTypes.AddOnProcessState = AddOnProcessStateKey;
                                rslt = oAppType.FeeTypes.Load();

                                // The new fee type replaces any under m_FeeType, is cleared, and
                                // gets key 1, both parent keys and the business licensing product
                                // family.
                                IFeeType oFeeType = (IFeeType)Welririx.Core.ServerApplication
                                                                        .NewComponent("Welririx.CDR.BusinessLicense.FeeType",
                                                                                                            null,
                                                                                                            CurrentUser);
                                CompList.RemoveByID(m_FeeType);
                                CompList.Add(oFeeType, m_FeeType);
                                oFeeType.Clear();
                                oFeeType.AddOnProcessState.ProcessStateKey = AddOnProcessStateKey;
                                oFeeType.LicenseType.LicenseTypeKey = ApplicationTypeKey;
                                oFeeType.FeeTypeKey = 1;
                                oFeeType.FeeLibraryType.CDRProductFamily = CDRProductFamily.CDRBusinessLicensing;
                                // The window opens, marked as a milestone, only when this process
                                // state load succeeds.
                                rslt = oFeeType.AddOnProcessState.LoadByKey();

                                if (rslt.IsSuccess) {
                                    IsMileStone = true;
                                    SaveStateValue("PROCESSSTATE", "Fees"); 
                                    SaveStateValue("CurrentMode", "Add");
                                    SaveStateValue("CurrentPage", "LicenseFeeAdditionalDeposit.aspx");
                                    rslt = OpenModalWindow(PagePath + "/LicenseFeeAdditionalDeposit.aspx", 590, 406, "Additional Deposit Fee Type");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e) {
                // Exceptions from parsing, casting or component calls are shown in an error box
                // rather than thrown to the caller.
                OpenErrorBox(e);
            }
            return rslt;
        }
    }
    #endregion Class: LicenseProcessManagerApplet
}
