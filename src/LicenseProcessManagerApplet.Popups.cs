/*
 * Handles the popup side of the license process manager applet: it opens child applets and modal
 * pages for initial deposit fees, milestones, penalty codes, bill types and license categories,
 * then copies what the user picked back into the business objects held in CompList or into page
 * controls. Each open handler passes parameters to CallChildApplet with a close delegate, and the
 * close handler receives the popup's GridState or key string through params object[]. Tree node
 * IDs carry keys as text between a prefix, '*', '@' and a suffix, and are parsed to route tree
 * expansion and fee creation.
 */
namespace Welririx.CDR.BusinessLicense
{
    using System;  
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using Welririx.Core;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;
    using Welririx.UI.Web.Events;
    using Welririx.Core.Business;
    using Welririx.CDR;
    using Welririx.CDR.CodeEnforcement;
    using Welririx.Billing; 
    using CDRCommonApplet;

    public partial class LicenseProcessManagerApplet : CDRProcessManagerAppletBase
    {
        #region Constants
        /// <summary>
        /// Each value packs four flags as bits, read from the name: IInit is 8, IComp 4, CInit 2
        /// and CComp 1. For example, IInitTrue_ICompFalse_CInitTrue_CCompTrue is 8 + 2 + 1 = 11. No
        /// member has both IInit and IComp true, so values 12 to 15 have no name.
        /// </summary>
        protected enum ENDORSE_STATES
        {
            IInitFalse_ICompFalse_CInitFalse_CCompFalse = 0,
            IInitFalse_ICompFalse_CInitFalse_CCompTrue = 1,
            IInitFalse_ICompFalse_CInitTrue_CCompFalse = 2,
            IInitFalse_ICompFalse_CInitTrue_CCompTrue = 3,  
            IInitFalse_ICompTrue_CInitFalse_CCompFalse = 4,
            IInitFalse_ICompTrue_CInitFalse_CCompTrue = 5,
            IInitFalse_ICompTrue_CInitTrue_CCompFalse = 6,
            IInitFalse_ICompTrue_CInitTrue_CCompTrue = 7,
            IInitTrue_ICompFalse_CInitFalse_CCompFalse = 8,
            IInitTrue_ICompFalse_CInitFalse_CCompTrue = 9,
            IInitTrue_ICompFalse_CInitTrue_CCompFalse = 10,
            IInitTrue_ICompFalse_CInitTrue_CCompTrue = 11
        }

        /// <summary>
        /// InitialLoad also accepts this enum as the stored CurrentPage value, and of its members
        /// only LicenseType triggers a load there.
        /// </summary>
        private enum LicenseCurrentPage
        {
            ApplicationTree = 0,
            LicenseType = 1,
            Category = 2
        }

        private enum LicensePageMode
        {
            Add = 0,
            Update = 1,
            Delete = 2
        }

        private enum DetailsParentNodeType
        {
            ApplicationTypeNode = 0,
            ProcessStateNode = 1
        }
        #endregion Constants

        #region SearchCriteria

        /// <summary>
        /// Starts adding an initial deposit fee type from the selected tree node. It puts a fresh
        /// fee type in CompList under m_FeeType and opens LicenseFeeInitialDeposit.aspx as a modal
        /// window. A node ending in m_ApplicationTypeNodeSuffix makes a fee for a license type with
        /// IsMileStone false. A node ending in m_ProcessStateNodeSuffix makes a fee tied to a
        /// milestone and sets IsMileStone true. Any other node opens nothing. Exceptions go to
        /// OpenErrorBox, and the result reached so far is returned.
        /// </summary>
        public Result OnAddInitialFeeType()
        {
            Result oPostResult = Result.Success;

            try
            {
                // Without tree selection state nothing happens, and Result.Success is returned.
                TreeSelectionState oTreeState = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (oTreeState != null)
                {
                    string sNodeID = "";
                    bool bStateNode = false;

                    //Check for the selected grid.  Is this one of the SubTask grids
                    oPostResult = NodeTypeMatch(oTreeState, "gridFeeTypes", "gcProcess1", m_INITIALDEPOSITPREFIX, out bStateNode);
                    // NodeTypeMatch sets bStateNode; when it fails, its result is returned as it
                    // is.
                    if (oPostResult.IsSuccess)
                    {
                        // A state node supplies its own ID. Otherwise the ID saved earlier under
                        // FeeTypeNode is used, and with neither the ID stays empty.
                        if (bStateNode)
                            sNodeID = oTreeState.ActionNodeId;
                        else if (GetStateValue("FeeTypeNode") != null)
                            sNodeID = GetStateValue("FeeTypeNode").ToString();

                        // An empty ID adds a failure with code 21 instead of throwing.
                        if (sNodeID.Length == 0)
                        {
                            oPostResult += new Welririx.Core.Result(21, ResultSeverity.Failed, "Invalid Node Selection");
                        }
                        else
                        {
                            // The license type must be in CompList before either branch runs, so a
                            // new empty one is added when it is missing.
                            ILicenseType oLicenseType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
                            if (oLicenseType == null)
                            {
                                oLicenseType = (ILicenseType)NewComponent(ApplicationTypeMoniker);
                                CompList.Add(oLicenseType, m_AppTypeCompId);
                            }

                            // The state key m_FeeType holds the text Initial, while the CompList
                            // entry with the same ID holds the fee type object; the two stores are
                            // separate.
                            SaveStateValue(m_FeeType, "Initial");

                            if (sNodeID.EndsWith(m_ApplicationTypeNodeSuffix))
                            {
                                IFeeType oComp = (IFeeType)NewComponent("Welririx.CDR.BusinessLicense.FeeType");
                                CompList.RemoveByID(m_FeeType);
                                CompList.Add(oComp, m_FeeType);
                                // 15 is the length of m_INITIALDEPOSITPREFIX, so the key is the
                                // text between the prefix and '@'. For
                                // INITIALDEPOSIT_42@LICENSETYPE, IndexOf('@') is 17, giving
                                // Substring(15, 2) = 42. Non-numeric text makes int.Parse throw,
                                // and the catch reports it.
                                oComp.LicenseType.LicenseTypeKey = int.Parse(sNodeID.Substring(15, sNodeID.IndexOf("@") - 15));

                                // These state values are read on the next request: InitialLoad
                                // sees CurrentPage LicenseFeeInitialDeposit.aspx and calls
                                // InitialLoadInitialDepositFeeSetup(true).
                                SaveStateValue("PROCESSSTATE", "Fees");
                                IsMileStone = false;
                                SaveStateValue("CurrentMode", "Add");
                                SaveStateValue("CurrentPage", "LicenseFeeInitialDeposit.aspx");
                                oPostResult = OpenModalWindow(PagePath + "/LicenseFeeInitialDeposit.aspx", 590, 436, "Initial Deposit Fee Type");
                            }
                            else if (sNodeID.EndsWith(m_ProcessStateNodeSuffix))
                            {
                                // Process state IDs hold two keys split by '*'. For
                                // INITIALDEPOSIT_7*42@PROCESSSTATE, IndexOf('*') is 16, so the
                                // process state key is Substring(15, 1) = 7. The license type key
                                // starts at 17 and runs to '@' at 19, giving 42.
                                int iProcessStateKey = int.Parse(sNodeID.Substring(15, sNodeID.IndexOf("*") - 15));
                                int iStartIndex = sNodeID.IndexOf("*") + 1;
                                int iLicenseTypeKey = int.Parse(sNodeID.Substring(iStartIndex, sNodeID.IndexOf("@") - iStartIndex));
                                // The license type's fee types are scoped to this license type and
                                // process state before Load.
                                oLicenseType.LicenseTypeKey = iLicenseTypeKey;
                                oLicenseType.FeeTypes.LicenseType = iLicenseTypeKey;
                                oLicenseType.FeeTypes.AddOnProcessState = iProcessStateKey;

                                oPostResult = oLicenseType.FeeTypes.Load();

                                // The replacement fee type is cleared and then given both keys, so
                                // nothing from an earlier fee carries over.
                                IFeeType oComp = (IFeeType)ServerApplication.NewComponent(
                                    "Welririx.CDR.BusinessLicense.FeeType", null, CurrentUser);
                                CompList.RemoveByID(m_FeeType);
                                CompList.Add(oComp, m_FeeType);
                                oComp.Clear();

                                oComp.AddOnProcessState.ProcessStateKey = iProcessStateKey;
                                oComp.LicenseType.LicenseTypeKey = iLicenseTypeKey;
                                oComp.FeeTypeKey = 1; // For initial deposit type fee
                                oComp.FeeLibraryType.CDRProductFamily = CDRProductFamily.CDRBusinessLicensing;
                                // The modal opens only when the milestone loads. On failure, that
                                // result is returned and IsMileStone keeps its earlier value.
                                oPostResult = oComp.AddOnProcessState.LoadByKey();
                                if (oPostResult.IsSuccess)
                                {
                                    IsMileStone = true;

                                    SaveStateValue("PROCESSSTATE", "Fees");
                                    SaveStateValue("CurrentMode", "Add");
                                    SaveStateValue("CurrentPage", "LicenseFeeInitialDeposit.aspx");
                                    oPostResult = OpenModalWindow(PagePath + "/LicenseFeeInitialDeposit.aspx", 590, 436, "Initial Deposit Fee Type");
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                OpenErrorBox(exc);
            }

            return oPostResult;
        }

        /// <summary>
        /// Opens the process state picker for the current license type. Parameter 0 is true.
        /// Parameter 1 is the license type key, and the object is loaded first if it is not yet
        /// loaded; the parameter stays null when no license type is in CompList. The requesting
        /// control's SourceID is saved in session under SessionPopupSource, so
        /// FeeInitialMileStonePopupClose knows which control to fill.
        /// </summary>
        public Result OnProcessStateInitialFeePopup()
        {
            Result oPostResult = Result.Success;
            object[] p_oParams = new object[2];
            p_oParams[0] = true;  // Indicating not creating add on fee type in initial setting 

            ILicenseType oLicenseType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
            if (oLicenseType != null)
            {
                if (!oLicenseType.IsLoaded)
                    oLicenseType.LoadByKey();

                p_oParams[1] = oLicenseType.LicenseTypeKey;
            }

            VContext.Session[SessionPopupSource] = VContext.SourceID;
            oPostResult = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseProcessStatePopupApplet",
                new EventDelegate(FeeInitialMileStonePopupClose), p_oParams);
            return oPostResult;
        }

        /// <summary>
        /// Runs when the process state picker closes. It acts only if the first argument is a
        /// GridState and a source control ID is in session; otherwise it returns Result.Success.
        /// </summary>
        public Result FeeInitialMileStonePopupClose(params object[] info)
        {
            if (info != null && info.Length > 0 && info[0] is GridState
                && VContext.Session[SessionPopupSource] != null)
            {
                string sSourceID = (string)VContext.Session[SessionPopupSource];
                // The session entry is removed at once, so a later popup close cannot reuse this
                // source ID.
                VContext.Session.Remove(SessionPopupSource);

                GridState gs = info[0] as GridState;
                if (gs != null && gs.SelectedRows.Count > 0)
                {
                    foreach (GridState.GridRow r in gs.SelectedRows)
                    {
                        foreach (GridState.GridCell gc in r.Cells)
                        {
                            if (gc.Column.ID != null &&
                                gc.Column.Bind.CompareTo("ApplicationProcessState.ProcessStateKey") == 0)
                            {
                                int iProcessStateKey = int.Parse(gc.Value.ToString());
                                if (iProcessStateKey > 1)
                                {
                                    IFeeType oFeeType = (IFeeType)CompList.GetByID(m_FeeType);
                                    if (oFeeType == null || sSourceID == "edAdditionalMilestone" ||
                                        sSourceID != "ebPayFeeMilestone")
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // The grid's selected key is written as text into the control that opened the
                // popup, and the result of that call is returned.
                if (gs.SelectedKey != null)
                    return SetControlValue(sSourceID, Converter.CastToString(gs.SelectedKey));
            }

            return Result.Success;
        }

        private Result PopulateChildNodes(string strNodeId)
        {
            Result oPostResult = Result.Success;
            try
            {
                if (strNodeId == m_ProcessState_ID || strNodeId.EndsWith("@PS"))
                {
                    oPostResult = PopulateProcessStates(strNodeId);
                }
                else if (strNodeId.StartsWith("AF_"))
                {
                    oPostResult = GetFeeScheduleChildNodes(strNodeId);
                }
                else if (strNodeId == m_FEESCHEDULES_ID)
                {
                    oPostResult = LoadFeeSchedules(strNodeId);
                }
                else if (strNodeId.StartsWith("GRP_"))
                {
                    oPostResult = PopulateCodeViolationGroup(strNodeId);
                }
                else if (strNodeId == m_APPLICATIONTYPES_ID || strNodeId.EndsWith("@AT"))
                {
                    oPostResult = GetApplicationTypesChildNodes(strNodeId);
                }
                else if (strNodeId.StartsWith("PS@"))
                {
                    oPostResult = PopulateProcessStateNode(strNodeId);
                    // Only the PS@ branch changes the right-hand view, and only after the node
                    // loads.
                    if (oPostResult.IsSuccess)
                        SwapView("uccTypes", PagePath + "/LicenseApplicationTypesGrid.ascx");
                }
            }
            catch (Exception exc)
            {
                OpenErrorBox(exc);
            }
            return oPostResult;
        }

        #endregion SearchCriteria

        #region Popup

        /// <summary>
        /// Builds a context menu entry from a display text and a rule, and sets its ViewAccessId. A
        /// failure while adding is shown through OpenErrorBox, and the entry is skipped.
        /// </summary>
        private void AddPopupMenuCommand(ref MenuCommandCollection commands, string sDisplayText, string sRule, int nViewAccessId)
        {
            try
            {
                MenuCommand command = new MenuCommand(sDisplayText, sRule);
                command.ViewAccessId = nViewAccessId;
                commands.Add(command);
            }
            catch (Exception exc)
            {
                OpenErrorBox(exc);
            }
        }

        /// <summary>
        /// Checks the review type code entered for a license type. When the code is valid, it
        /// replaces the caller's object through ref with one loaded from the database. A null
        /// object or empty code returns success unchanged. On failure or no data the ref stays as
        /// given, and a message is set only if bDisplayMessage is true. With a key above 1, the
        /// object loaded by that key is kept when its code and description match, ignoring case.
        /// Otherwise, or with a key of 1 or less, the object found by code is loaded and used.
        /// </summary>
        private Result ValidateReviewType(ref IReviewType oReviewType, ILicenseType oApType, bool bDisplayMessage, string sMsgID)
        {
            Result oResult = Result.Success;

            if (oReviewType != null && oReviewType.Code.Length > 0)
            {
                IReviewType oType = (IReviewType)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ReviewType", null, CurrentUser);
                if (oType != null)
                {
                    oType.Code = oReviewType.Code;
                    oType.LicenseType = oApType;

                    // oType is matched by code within oApType, and its result is what the method
                    // returns, including a no-data result.
                    oResult = oType.ValidateReviewType();

                    if (oResult.HasFailed || oResult.IsNoDataFound)
                    {
                        if (bDisplayMessage)
                        {
                            SetValidationMessage(sMsgID, "Invalid value for Review Type");
                        }
                    }
                    else if (oReviewType.ReviewTypeKey > 1)
                    {
                        IReviewType oTypeKey = (IReviewType)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ReviewType", null, CurrentUser);
                        if (oTypeKey != null)
                        {
                            oTypeKey.ReviewTypeKey = oReviewType.ReviewTypeKey;
                            oTypeKey.LoadByKey();

                            // The key wins only if it still names the same code and description.
                            // For example, key 12 sent with code ABC, whose stored code is XYZ,
                            // falls back to the object found by code.
                            if (oReviewType.Code.ToUpper().Equals(oTypeKey.Code.ToUpper()) &&
                                oReviewType.Description.ToUpper().Equals(oTypeKey.Description.ToUpper()))
                            {
                                oReviewType = oTypeKey;
                            }
                            else
                            {
                                oType.LoadByKey();
                                oReviewType = oType;
                            }
                        }
                    }
                    else
                    {
                        oType.LoadByKey();
                        oReviewType = oType;
                    }
                }
            }
            return oResult;
        }

        /// <summary>
        /// Follows the same rules as ValidateReviewType for endorsement types: a blank code is
        /// accepted untouched, a bad code optionally sets the message under sMsgID, and a good code
        /// swaps the ref for the keyed or code-matched object.
        /// </summary>
        private Result ValidateEndorsementType(ref IEndorsementType oEndorsementType, ILicenseType oApType,
            bool bDisplayMessage, string sMsgID)
        {
            Result oResult = Result.Success;

            if (oEndorsementType != null && oEndorsementType.Code.Length > 0)
            {
                IEndorsementType oType = (IEndorsementType)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.EndorsementType", null, CurrentUser);
                if (oType != null)
                {
                    oType.Code = oEndorsementType.Code;
                    oType.LicenseType = oApType;

                    oResult = oType.ValidateEndorsementType();

                    if (oResult.HasFailed || oResult.IsNoDataFound)
                    {
                        if (bDisplayMessage)
                        {
                            SetValidationMessage(sMsgID, "Invalid value for Endorsement Type");
                        }
                    }
                    else if (oEndorsementType.EndorsementTypeKey > 1)
                    {
                        IEndorsementType oTypeKey = (IEndorsementType)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.EndorsementType", null, CurrentUser);
                        if (oTypeKey != null)
                        {
                            oTypeKey.EndorsementTypeKey = oEndorsementType.EndorsementTypeKey;
                            oTypeKey.LoadByKey();

                            if (oEndorsementType.Code.ToUpper().Equals(oTypeKey.Code.ToUpper()) &&
                                oEndorsementType.Description.ToUpper().Equals(oTypeKey.Description.ToUpper()))
                            {
                                oEndorsementType = oTypeKey;
                            }
                            else
                            {
                                oType.LoadByKey();
                                oEndorsementType = oType;
                            }
                        }
                    }
                    else
                    {
                        oType.LoadByKey();
                        oEndorsementType = oType;
                    }
                }
            }
            return oResult;
        }

        /// <summary>
        /// Same flow as ValidateReviewType for inspection types. The null test and the empty-code
        /// test are separate steps, but both return success with the ref unchanged.
        /// </summary>
        private Result ValidateInspectionType(ref IInspectionType oInspectionType, ILicenseType oApType,
            bool bDisplayMessage, string sMsgID)
        {
            Result oResult = Result.Success;

            if (oInspectionType != null)
            {
                if (oInspectionType.Code.Length > 0)
                {
                    IInspectionType oType = (IInspectionType)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.InspectionType", null, CurrentUser);
                    if (oType != null)
                    {
                        oType.Code = oInspectionType.Code;
                        oType.LicenseType = oApType;

                        oResult = oType.ValidateInspectionType();

                        if (oResult.HasFailed || oResult.IsNoDataFound)
                        {
                            if (bDisplayMessage)
                            {
                                SetValidationMessage(sMsgID, "Invalid value for Inspection Type");
                            }
                        }
                        else if (oInspectionType.InspectionTypeKey > 1)
                        {
                            IInspectionType oTypeKey = (IInspectionType)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.InspectionType", null, CurrentUser);
                            if (oTypeKey != null)
                            {
                                oTypeKey.InspectionTypeKey = oInspectionType.InspectionTypeKey;
                                oTypeKey.LoadByKey();

                                if (oInspectionType.Code.ToUpper().Equals(oTypeKey.Code.ToUpper()) &&
                                    oInspectionType.Description.ToUpper().Equals(oTypeKey.Description.ToUpper()))
                                {
                                    oInspectionType = oTypeKey;
                                }
                                else
                                {
                                    oType.LoadByKey();
                                    oInspectionType = oType;
                                }
                            }
                        }
                        else
                        {
                            oType.LoadByKey();
                            oInspectionType = oType;
                        }
                    }
                }
            }
            return oResult;
        }

        /// <summary>
        /// Validates an open case status check before it is added to or updated in obj. An empty
        /// status returns success with no checks. The status must exist as a code enforcement
        /// status code, and when it does, the entered text is replaced by the stored code. It then
        /// rejects duplicates. When bAdd is true, every existing check is compared. When it is
        /// false, the check with the same key is skipped, so a record does not clash with itself.
        /// </summary>
        private Result ValidateOpenCases(IProcessStateCaseStatusCheck oOpen, IProcessStateStatusCheck obj, bool bAdd)
        {
            Result oResult = Result.Success;

            if (oOpen.CaseInfoStatus.Length > 0)
            {
                IStatusCode oStatus = (IStatusCode)NewComponent("Welririx.CDR.CodeEnforcement.StatusCode", CurrentUser);
                if (oStatus != null)
                {
                    oStatus.Code = oOpen.CaseInfoStatus;

                    oResult = oStatus.CheckInDatabase();
                    if (oResult.HasFailed || oResult.IsNoDataFound)
                    {
                        string g = GetGridName("gOpenCheckTypeStatus");
                        // Validation messages target a grid cell by joining the grid name and the
                        // column ID with '!'.
                        string ctrlId = g + "!gcStatus";
                        SetValidationMessage(ctrlId, "Invalid value for Status Code");
                    }
                    else
                    {
                        oOpen.CaseInfoStatus = oStatus.Code;
                    }
                }


                if (oResult.IsSuccess && !oResult.IsNoDataFound)
                {
                    foreach (IProcessStateCaseStatusCheck oCheck in obj.ProcessStateCaseStatusChecks)
                    {

                        if ((!bAdd && oCheck.ProcessStateCaseStatusCheckKey != oOpen.ProcessStateCaseStatusCheckKey)
                            || bAdd)
                        {
                            // Two checks clash when both statuses are empty or when they are equal
                            // ignoring case. The first clash sets code 21, shows the message and
                            // ends the scan.
                            if ((oOpen.CaseInfoStatus.Length == 0 && oCheck.CaseInfoStatus.Length == 0)
                                || (oOpen.CaseInfoStatus.Length > 0 && oCheck.CaseInfoStatus.ToUpper() == oOpen.CaseInfoStatus.ToUpper()))
                            {
                                oResult = new Result(21, ResultSeverity.Failed, "Found existing Open Case Status Check");

                                string g = GetGridName("gOpenCheckTypeStatus");
                                string ctrlId = g + "!gcStatus";

                                SetValidationMessage(ctrlId, "Found existing Open Case Status Code");
                                break;
                            }
                        }
                    }
                }
            }
            return oResult;
        }
        #endregion Popup

        #region Penalty Code

        /// <summary>
        /// Opens the penalty code picker and passes the current text of the control whose ID
        /// contains ebPenaltyAssessmentCode, so the popup can start from it.
        /// </summary>
        public Result OnPenaltyCodePopupOpen()
        {
            Result oResult = Result.Success;

            oResult += CallChildApplet(m_PenaltyAssessmentCode_POPUPApplet, 
                new EventDelegate(OnPenaltyCodePopupClose), 
                new object[] { Converter.CastToString(GetControlValueContaining(m_CODEControl)) });

            return oResult;
        }

        /// <summary>
        /// Copies the PenaltyCode.Code cell of the first selected row into that control. With no
        /// arguments or no selected rows, the control is left as it is.
        /// </summary>
        public Result OnPenaltyCodePopupClose(params object[] p_objGridState)
        {
            Result oResult = Result.Success;

            if (p_objGridState != null && p_objGridState.Length > 0)
            {
                GridState oGridstate = (GridState)p_objGridState[0];
                if (oGridstate.SelectedRows.Count > 0)
                {
                    SetControlValueContaining(m_CODEControl, Converter.CastToString
                        (oGridstate.SelectedRows[0].Cells["PenaltyCode.Code"].Value));
                }
            }

            return oResult;
        }

        #endregion Penalty Code

        #region BillType
        /// <summary>
        /// Opens the bill type picker with true as its only parameter; OnBillTypePopupClose
        /// receives the selection.
        /// </summary>
        public Result OnBillTypePopup()
        {
            Result oResult = Result.Success;

            oResult = CallChildApplet("Welririx.CDR.BillTypePopupApplet", 
                new EventDelegate(OnBillTypePopupClose), new object[] { true });

            return oResult;
        }
        /// <summary>
        /// For each selected row, the BillType.BillTypeKey cell is parsed, and keys of 1 or less
        /// are ignored. A valid key loads the bill type held under m_BillTypeCompId and is set on
        /// the license type. With several rows the last valid one wins; for example, rows with keys
        /// 5 and 9 leave 9. Nothing changes when no license type is in CompList.
        /// </summary>
        public Result OnBillTypePopupClose(params object[] val)
        {
            Result oResult = Result.Success;

            if ((val != null) && (val.Length > 0) && (val[0] is GridState))
            {
                GridState gs = val[0] as GridState;
                if (gs != null && gs.SelectedRows.Count > 0)
                {
                    foreach (GridState.GridRow r in gs.SelectedRows)
                    {
                        foreach (GridState.GridCell gc in r.Cells)
                        {
                            if (gc.Column.ID != null &&
                                gc.Column.Bind.CompareTo("BillType.BillTypeKey") == 0)
                            {
                                int iBillTypeKey = int.Parse(gc.Value.ToString());
                                if (iBillTypeKey > 1)
                                {
                                    ILicenseType oAP = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
                                    IBillType oBillType = (IBillType)CompList.GetByID(m_BillTypeCompId);
                                    if (oAP != null)
                                    {
                                        oBillType.BillTypeKey = iBillTypeKey;
                                        oBillType.LoadByKey();

                                        oAP.BillTypeKey = iBillTypeKey;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return oResult;
        }
        #endregion BillType

        #region License Category

        /// <summary>
        /// Opens the category lookup with true as its parameter; the close handler receives the
        /// chosen category key as a string.
        /// </summary>
        public Result OnCategoryPopup()
        {
            Result oResult = Result.Success;

            oResult += CallChildApplet("Welririx.CDR.BusinessLicense.CategoryLookupApplet",
                new EventDelegate(OnCategoryPopupClose), new object[] { true });

            return oResult;
        }

        /// <summary>
        /// Sets the license type's category from the picked key. The text m_ROOT_ID means no
        /// category: the name becomes the default string and the key becomes m_RootKey, which is 1.
        /// Any other text is parsed as a key, for example 17, then loaded, and its name and key are
        /// copied. A no-data load leaves the license type unchanged. A missing license type or
        /// category object returns a Severe result with an AppletResultCodes code. A non-string or
        /// empty argument does nothing.
        /// </summary>
        public Result OnCategoryPopupClose(params object[] val)
        {
            Result oResult = Result.Success;

            if ((val != null) && (val.Length > 0) && (val[0] is string))
            {
                string strCatKey = val[0] as string;
                if (strCatKey != null && strCatKey.Length > 0)
                {
                    if (strCatKey.Equals(m_ROOT_ID))
                    {
                        ILicenseType oComp = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
                        if (oComp != null)
                        {
                            oComp.LicenseTypeCategory.CategoryName = NullDefault.StringDefault;
                            oComp.LicenseTypeCategory.LicenseTypeCategoryKey = m_RootKey;
                        }
                        else
                        {
                            return new Result(AppletResultCodes.NULLComplist, ResultSeverity.Severe,
                                "Not able to retrieve an LicenseType object from a complist in function "
                                + "OnCategoryPopupClose()");
                        }
                    }
                    else
                    {
                        ILicenseTypeCategory oCategory = (ILicenseTypeCategory)ServerApplication.NewComponent(
                            "Welririx.CDR.BusinessLicense.LicenseTypeCategory", null, CurrentUser);

                        if (oCategory != null)
                        {
                            oCategory.LicenseTypeCategoryKey = int.Parse(strCatKey);
                            oResult += oCategory.LoadByKey();

                            if (oResult.IsSuccess && !oResult.IsNoDataFound)
                            {
                                ILicenseType oComp = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
                                if (oComp != null)
                                {
                                    oComp.LicenseTypeCategory.CategoryName = oCategory.CategoryName;
                                    oComp.LicenseTypeCategory.LicenseTypeCategoryKey = oCategory.LicenseTypeCategoryKey;
                                }
                                else
                                {
                                    return new Result(AppletResultCodes.NULLComplist, ResultSeverity.Severe,
                                        "Not able to retrieve an LicenseType object from a complist in function OnCategoryPopupClose()");
                                }
                            }
                        }
                        else
                        {
                            return new Result(AppletResultCodes.NULLMemoryReference, ResultSeverity.Severe,
                                "Not able to create a new object of LicenseTypeCategory in function OnCategoryPopupClose()");
                        }
                    }
                }
            }

            return oResult;
        }

        #endregion License Category

        #region Codes


        /// <summary>
        /// Codes for the Severe results raised in this applet; for example, NULLComplist is used
        /// when the license type is missing from CompList. They are static fields, not constants.
        /// </summary>
        public struct AppletResultCodes
        {
            public static long FAILEDLicenseTypeCloning = 1;
            public static long NOTFOUNDTreeState = 2;
            public static long NULLMemoryReference = 3;
            public static long NULLComplist = 4;
        }
        #endregion Codes
    }
}
