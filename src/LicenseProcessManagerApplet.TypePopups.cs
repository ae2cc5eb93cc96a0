/*
 * Validates the endorsement, inspection and review checks on a process-state status check, and
 * opens popups whose selections are copied back into grid cells, controls or components. Each
 * validator runs three stages in order: resolve the type through a ValidateXType helper, check the
 * status or result value, then scan the parent's existing checks for a duplicate. A later stage
 * runs only while the result is still a success that is not NoDataFound, and a failure sets a
 * message on a grid column located through GetGridName. Popup openers save VContext.SourceID in
 * the session under SessionPopupSource before calling a child applet. The matching close handlers
 * read and remove that entry to find the control to fill. The process-state popups pick both the
 * child applet and its close callback from the "PROCESSSTATE" state value.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Collections.Generic;

using Welririx.CDR.CDRCommonApplet;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.UIControls;

namespace Welririx.CDR.BusinessLicense
{
    public partial class LicenseProcessManagerApplet : CDRProcessManagerAppletBase
    {
        /// <summary>
        /// Checks one endorsement row in three stages: its type, then its status, then duplicates
        /// among the parent's ProcessStateEndorsementStatusChecks. The first failing stage sets the
        /// returned result and its message. Unlike the inspection and review validators there is no
        /// add/edit flag, so no entry is skipped by key in the duplicate scan.
        /// </summary>
        Result ValidateEndorsements(IProcessStateEndorsementStatusCheck oEnd, IProcessStateStatusCheck obj)
        {
            Result res = Welririx.Core.Result.Success;

            // A missing type or an empty type code skips type validation, leaving res as Success
            // so the status and duplicate stages still run.
            if (oEnd.EndorsementType != null && oEnd.EndorsementType.Code.Length > 0)
            {
                // The new component is only tested for null. The variable is then pointed at the
                // row's own EndorsementType, and ValidateEndorsementType works on that object
                // through ref and may replace it.
                IEndorsementType endorsementType = (IEndorsementType)ServerApplication.NewComponent(
                    "Welririx.CDR.BusinessLicense.EndorsementType", null, CurrentUser);

                if (endorsementType != null)
                {
                    endorsementType = oEnd.EndorsementType;
                    // Validation messages are keyed by the full grid control ID, then "!", then
                    // the column ID. If no grid matches, GetGridName returns "" and the key
                    // becomes "!gcEndorsementType".
                    string gridName = GetGridName("gCheckTypeEndorsement");
                    string col = gridName + "!gcEndorsementType";

                    // Check permitted status is valid state
                    res = ValidateEndorsementType(ref endorsementType, oEnd.EndorsementType.LicenseType, true, col);
                    // The object produced through ref is written back only on success, so a failed
                    // lookup leaves the row's type as it was.
                    if (res.IsSuccess)
                        oEnd.EndorsementType = endorsementType;		// Replace detached object with loaded object
                }
            }
            
            // BlankValue means no status was chosen, so the status check is skipped.
            // Enum.IsDefined rejects integers cast into the enum that match no declared member.
            if (res.IsSuccess && !res.IsNoDataFound &&
                oEnd.EndorsementStatus != LicenseEndorsementStatus.BlankValue)
            {
                // Check EndorsementStatus
                res = Enum.IsDefined(typeof(LicenseEndorsementStatus), oEnd.EndorsementStatus) ? Result.Success : Result.NoDataFound;
                // At this point res can only be Success or NoDataFound, so the message appears
                // exactly when the status value is undefined.
                if (res.HasFailed || res.IsNoDataFound)
                {
                    string gridName = GetGridName("gCheckTypeEndorsement");
                    string col = gridName + "!gcEndorsementStatus";
                    SetValidationMessage(col, "Invalid value for Endorsement Status");
                }
            }
            // The duplicate scan needs a type to compare keys. A row with a null type passes this
            // stage without a scan.
            if (res.IsSuccess && !res.IsNoDataFound && oEnd.EndorsementType != null)
            {
                // Check for duplicates
                foreach (IProcessStateEndorsementStatusCheck endorsementStatus in obj.ProcessStateEndorsementStatusChecks)
                {
                    // A duplicate needs both the same type key and an equal status. For example,
                    // an existing check with type key 12 and status A matches a new row with key
                    // 12 and status A, but not one with key 12 and status B.
                    if (endorsementStatus.EndorsementType.EndorsementTypeKey == oEnd.EndorsementType.EndorsementTypeKey
                        && oEnd.EndorsementStatus.Equals(endorsementStatus.EndorsementStatus))
                    {
                        // A duplicate is reported as a Severe result carrying the E_AccessDenied
                        // code. The break stops the scan at the first match.
                        res = new Result((long)GenericCoreResults.E_AccessDenied, ResultSeverity.Severe,
                            "Found existing Endorsement Type and Endorsement Status check");
                        string gridName = GetGridName("gCheckTypeEndorsement");
                        string col = gridName + "!gcEndorsementType";
                        SetValidationMessage(col, "Found existing Endorsement Type and Endorsement Result check");
                        break;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Checks one inspection row in the same three stages as the endorsement validator, but
        /// validates the result code against the database instead of an enum. Pass bAdd as true for
        /// a new row, which is compared against every existing check. Pass false for an edited row,
        /// which skips the entry with its own ProcessStateInspectionStatusCheckKey so it cannot
        /// match itself.
        /// </summary>
        Result ValidateInspections(IProcessStateInspectionStatusCheck oInsp, IProcessStateStatusCheck obj, bool bAdd)
        {
            Result res = Welririx.Core.Result.Success;

            // A null type or empty type code skips type resolution, so the result and duplicate
            // stages can still run.
            if (oInsp.InspectionType != null && oInsp.InspectionType.Code.Length > 0)
            {
                IInspectionType inspectionType = (IInspectionType)ServerApplication.NewComponent(
                    "Welririx.CDR.BusinessLicense.InspectionType", null, CurrentUser);

                if (inspectionType != null)
                {
                    // As with endorsements, the created component only gates the block, and
                    // ValidateInspectionType receives the row's own InspectionType through ref.
                    inspectionType = oInsp.InspectionType;
                    string gridName = GetGridName("gCheckTypeInspection");
                    string col = gridName + "!gcInspectionType";

                    // Check permitted status is valid state
                    res = ValidateInspectionType(ref inspectionType, oInsp.InspectionType.LicenseType, true, col);
                    // Only a successful validation swaps in the object the helper returned.
                    if (res.IsSuccess)
                        oInsp.InspectionType = inspectionType;		// Replace detached object with loaded object
                }
            }
            // A null or empty result code means no result was chosen, and the database lookup is
            // skipped.
            if (res.IsSuccess && !res.IsNoDataFound &&
                oInsp.InspectionResult.Code != null && oInsp.InspectionResult.Code.Length > 0)
            {
                // CheckInDatabase returning NoDataFound or a failure marks the result column and
                // also stops the duplicate scan below.
                res = oInsp.InspectionResult.CheckInDatabase();
                if (res.HasFailed || res.IsNoDataFound)
                {
                    string gridName = GetGridName("gCheckTypeInspection");
                    string col = gridName + "!gcInspectionResult";
                    SetValidationMessage(col, "Invalid value for Inspection Result");
                }
            }
            // The duplicate scan reads oInsp.InspectionType.InspectionTypeKey for each existing
            // check, so it relies on the row having a type.
            if (res.IsSuccess && !res.IsNoDataFound)
            {
                // Check for duplicates
                foreach (IProcessStateInspectionStatusCheck inspCheck in obj.ProcessStateInspectionStatusChecks)
                {
                    // This condition reduces to bAdd or a differing key: when adding, every entry
                    // is compared, and when editing, the row's own entry is passed over.
                    if ((!bAdd && inspCheck.ProcessStateInspectionStatusCheckKey != oInsp.ProcessStateInspectionStatusCheckKey)
                        || bAdd)
                    {
                        if (inspCheck.InspectionType.InspectionTypeKey == oInsp.InspectionType.InspectionTypeKey)
                        {
                            // There are two ways to match. A blank new result matches an existing
                            // result that is empty or a single space. A non-blank new result
                            // matches case-insensitively through ToUpper. For example, "pass"
                            // matches "PASS", and blank matches " ", but blank does not match
                            // "PASS" and "PASS" does not match blank.
                            if ((oInsp.InspectionResult.Code.Length == 0 && (inspCheck.InspectionResult.Code.Length == 0 ||
                                inspCheck.InspectionResult.Code.CompareTo(" ") == 0)) ||
                                (oInsp.InspectionResult.Code.Length > 0 &&
                                inspCheck.InspectionResult.Code.ToUpper() == oInsp.InspectionResult.Code.ToUpper()))
                            {
                                // The first matching entry ends the scan with a Severe
                                // E_AccessDenied result and a message on the type column.
                                res = new Result((long)GenericCoreResults.E_AccessDenied, ResultSeverity.Severe,
                                    "Found existing Inspection Type and Inspection Result check");
                                string gridName = GetGridName("gCheckTypeInspection");
                                string col = gridName + "!gcInspectionType";
                                SetValidationMessage(col, "Found existing Inspection Type and Inspection Result check");
                                break;
                            }
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Checks one review row exactly as ValidateInspections checks inspections: resolve the
        /// type, look up the result code in the database, then scan ProcessStateReviewStatusChecks
        /// for duplicates. As there, bAdd chooses whether the row's own key is excluded from the
        /// scan.
        /// </summary>
        Result ValidateReviews(IProcessStateReviewStatusCheck oReview, IProcessStateStatusCheck obj, bool bAdd)
        {
            Result res = Result.Success;

            if (oReview.ReviewType != null && oReview.ReviewType.Code.Length > 0)
            {
                IReviewType reviewType = (IReviewType)ServerApplication.NewComponent(
                    "Welririx.CDR.BusinessLicense.ReviewType", null, CurrentUser);

                if (reviewType != null)
                {
                    // The created component only gates the block, and ValidateReviewType receives
                    // the row's own ReviewType through ref and may replace it.
                    reviewType = oReview.ReviewType;
                    string gridName = GetGridName("gCheckTypeReview");
                    string col = gridName + "!gcReviewType";

                    // Check permitted status is valid state
                    res = ValidateReviewType(ref reviewType, oReview.ReviewType.LicenseType, true, col);
                    if (res.IsSuccess)
                        oReview.ReviewType = reviewType;		// Replace detached object with loaded object
                }
            }
            // The review result is looked up only when its code is non-null and non-empty.
            // Otherwise this stage is skipped and res is unchanged.
            if (res.IsSuccess && !res.IsNoDataFound && oReview.ReviewResult.Code != null && oReview.ReviewResult.Code.Length > 0)
            {
                res = oReview.ReviewResult.CheckInDatabase();
                if (res.HasFailed || res.IsNoDataFound)
                {
                    string gridName = GetGridName("gCheckTypeReview");
                    string col = gridName + "!gcReviewResult";
                    SetValidationMessage(col, "Invalid value for Review Result");
                }
            }
            if (res.IsSuccess && !res.IsNoDataFound)
            {
                // Check for duplicates
                foreach (IProcessStateReviewStatusCheck reviewCheck in obj.ProcessStateReviewStatusChecks)
                {
                    // This is true when adding, or when the existing entry's key differs from the
                    // edited row's key.
                    if ((!bAdd && reviewCheck.ProcessStateReviewStatusCheckKey != oReview.ProcessStateReviewStatusCheckKey)
                        || bAdd)
                    {
                        if (reviewCheck.ReviewType.ReviewTypeKey == oReview.ReviewType.ReviewTypeKey)
                        {
                            // A blank review result matches an existing result that is empty or a
                            // single space. A non-blank one matches by case-insensitive
                            // comparison, so "ok" and "OK" count as the same result.
                            if ((oReview.ReviewResult.Code.Length == 0 && (reviewCheck.ReviewResult.Code.Length == 0 ||
                                reviewCheck.ReviewResult.Code.CompareTo(" ") == 0)) ||
                                (oReview.ReviewResult.Code.Length > 0 &&
                                reviewCheck.ReviewResult.Code.ToUpper() == oReview.ReviewResult.Code.ToUpper()))
                            {
                                res = new Result((long)GenericCoreResults.E_AccessDenied, ResultSeverity.Severe,
                                    "Found existing Review Type and Review Result check");
                                string gridName = GetGridName("gCheckTypeReview");
                                string col = gridName + "!gcReviewType";
                                SetValidationMessage(col, "Found existing Review Type and Review Result check");
                                break;
                            }
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Fetches the status check by its component ID and passes its CheckType to CheckTypeSwap.
        /// A missing component shows a message box instead. PerformToWindow is set in both cases.
        /// </summary>
        public void OnStatusCheckOptionSelect()
        {
            IProcessStateStatusCheck oStatCheck =
                (IProcessStateStatusCheck)CompList.GetByID(m_LicenseProcessStateStatusCheck);
            if (oStatCheck != null)
            {
                CheckTypeSwap(oStatCheck.CheckType);
            }
            else
            {
                OpenMessageBox("Unable to retreive ProcessStateStatusCheck from CompList.");
            }
            PerformToWindow = true;
        }

        /// <summary>
        /// Opens the fee description popup with a new FeeType whose LicenseType key is copied from
        /// the current status check's process state. It passes "True", the string form of true, as
        /// a further argument. If the FeeType cannot be created, no popup opens and Success is
        /// returned.
        /// </summary>
        public Result OnFeeTypePopup()
        {
            Result res = Result.Success;
            IFeeType oFeeType = (IFeeType)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.FeeType", null, CurrentUser);
            if (oFeeType != null)
            {
                IProcessStateStatusCheck oProcessState =
                    (IProcessStateStatusCheck)CompList.GetByID(m_LicenseProcessStateStatusCheck);

                // Without a status check in CompList, the FeeType goes to the popup with its
                // license type key left as created.
                if (oProcessState != null)
                {
                    oFeeType.LicenseType.LicenseTypeKey = oProcessState.ProcessState.LicenseType.LicenseTypeKey;
                }

                // The popup window for the generc search component takes longer to initialise than the function calling return
                // So we need to store the target from the source !!!!
                VContext.Session[SessionPopupSource] = VContext.SourceID;
                res = CallChildApplet(
                    "Welririx.CDR.BusinessLicense.LicenseFeeDescPopupApplet",
                    new EventDelegate(this.FeeTypePopupClosed), oFeeType, true.ToString());
            }
            return res;
        }

        /// <summary>
        /// Copies the fee type key, description and code from the popup's selected rows into the
        /// "_EDITOR_RECORD_" row of the gCheckTypeFee grid, matching popup cells by their Bind
        /// path. Each selected row writes the same three cells, so with several rows selected the
        /// last one's values remain. It returns Success even when nothing was copied.
        /// </summary>
        public Result FeeTypePopupClosed(params object[] val)
        {
            // The target grid is looked up once, before the popup data is examined. When it is not
            // found, each write below is skipped.
            GridState grdSC = FindGridState("gCheckTypeFee");
            if (((val != null) && (val.Length > 0)) && (val[0] is GridState))
            {
                GridState grdPopup = val[0] as GridState;
                if ((grdPopup != null) && (grdPopup.SelectedRows.Count > 0))
                {
                    foreach (GridState.GridRow grdRow in grdPopup.SelectedRows)
                    {
                        foreach (GridState.GridCell grdCell in grdRow.Cells)
                        {
                            if (grdCell.Column.ID != null)
                            {
                                if (grdCell.Column.Bind.CompareTo("FeeType.FeeTypeKey") == 0)
                                {
                                    // The key cell must hold integer text for int.Parse. Keys of 1
                                    // or less are not written to gcFeeTypeKey.
                                    int iFeeTypeKey = int.Parse(grdCell.Value.ToString());
                                    if (iFeeTypeKey > 1 && grdSC != null)
                                    {
                                        // The "_EDITOR_RECORD_" row ID directs the value into the
                                        // grid's editor record rather than a listed row.
                                        grdSC.SetCellValue("_EDITOR_RECORD_", grdSC.Columns["gcFeeTypeKey"], iFeeTypeKey);
                                    }
                                }
                                else if (grdCell.Column.Bind.CompareTo("FeeType.FeeLibraryType.FeeDescription") == 0)
                                {
                                    string sFeeDesc = (grdCell.Value.ToString());
                                    if (sFeeDesc != null && grdSC != null)
                                    {
                                        grdSC.SetCellValue("_EDITOR_RECORD_", grdSC.Columns["gcFeeType"], sFeeDesc);
                                    }
                                }
                                else if (grdCell.Column.Bind.CompareTo("FeeType.FeeLibraryType.FeeCode") == 0)
                                {
                                    string sFeeCode = (grdCell.Value.ToString());
                                    if (sFeeCode != null && grdSC != null)
                                    {
                                        grdSC.SetCellValue("_EDITOR_RECORD_", grdSC.Columns["gcFeeCode"], sFeeCode);
                                    }
                                }
                            } // if the field is bound to an edit or grid field
                        } // foreach grid cell in this row
                    } // foreach row in grid
                } // if there is selected records		
            } // if any return data exists
            return Result.Success;
        }

        // generic find grid that will match the base grid name and any of it's copies on the UI
        GridState FindGridState(string sGridID)
        {
            // Returns the first GridState in ControlValues whose key equals sGridID or contains
            // ":" followed by sGridID, so copies of a grid inside named containers are found too.
            // For example, "gCheckTypeFee" matches "tab1:gCheckTypeFee". Because the test is a
            // substring test, a key such as "tab1:gCheckTypeFee2" also qualifies. When several
            // keys qualify, the dictionary's enumeration order decides which one is returned, and
            // null is returned when none does.
            string sOtherGridID = ":" + sGridID;
            IDictionaryEnumerator e = VContext.ControlValues.GetEnumerator();
            while (e.MoveNext())
            {
                if (e.Key.ToString() == sGridID || e.Key.ToString().IndexOf(sOtherGridID) != -1)
                {
                    // The full type name must be exactly GridState. A key that matches but holds
                    // some other value, including a derived type, is passed over.
                    if (e.Value.GetType().FullName == "Welririx.UI.Web.Controls.GridState")
                    {
                        return (GridState)e.Value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Saves the calling control's ID for FeeGroupPopupClosed, then opens the generic search
        /// over "Welririx.CDR.FeeGroup" keyed by "FeeGroup.Code".
        /// </summary>
        public void OnFeeGroupPopup()
        {
            VContext.Session[SessionPopupSource] = VContext.SourceID;
            OpenGenericSearchWindow(
                new EventDelegate(FeeGroupPopupClosed),
                true, true, "Welririx.CDR.FeeGroup", "FeeGroup.Code");
        }
        /*
            This function is called when the popup window kicked off by the delegate closes, it is used to
            retrieving and then suitably updating application fields etc.
        */
        public Result FeeGroupPopupClosed(params object[] val)
        {
            // Writes the popup's SelectedKey, as text, into the control saved by OnFeeGroupPopup
            // and removes that session entry. When nothing was selected the entry is left in the
            // session, and Success is returned in every case.
            if ((val != null) && (val.Length > 0) && (val[0] is GridState))
            {
                GridState grdSC = val[0] as GridState;
                if (grdSC != null)
                {
                    string sKey = grdSC.SelectedKey == null ? null : grdSC.SelectedKey.ToString();
                    if (sKey != null)
                    {
                        //Set the html feed group code textbox.
                        string sCtlName = (string)VContext.Session[SessionPopupSource];
                        VContext.Session.Remove(SessionPopupSource);
                        SetControlValue(sCtlName, sKey);
                    }
                } // if the record editor is available
            } // if any return data exists
            return Result.Success;
        }

        private string GetGridName(string sName)
        {
            // Returns the first ControlValues key that ends with sName, or "" when none does.
            // Callers append "!column" to the result to address validation messages. Unlike
            // FindGridState, this does not check what type of value the key holds.
            string retString = "";
            string sFullID = "";
            IDictionaryEnumerator enumContext = VContext.ControlValues.GetEnumerator();
            if (enumContext != null)
            {
                while (enumContext.MoveNext())
                {
                    sFullID = enumContext.Key.ToString();
                    // An ending match finds the grid whether its ID is bare or prefixed by its
                    // containers, as in "tab1:gApplicationTypes".
                    if (sFullID.EndsWith(sName))
                    {
                        retString = sFullID;
                        break;
                    }
                }
            }
            return retString;
        }

        /// <summary>
        /// Returns true only when it cleared the IsInitialProcessState flag of the m_ApProcessState
        /// component because its license type already has a different initial milestone.
        /// CheckBeforeAddOrUpdate treats true as a failure.
        /// </summary>
        bool OnLicenseApTypeIsInitialCheck()
        {
            Result res = Result.Success;
            bool bChanged = false;

            // get initial state
            string sEditor = GetGridName("gApplicationTypes");
            string col = sEditor + "!gcType";

            ILicenseProcessState oApTypeLicenseProcess =
                (ILicenseProcessState)CompList.GetByID(m_LicenseProcessState);
            ILicenseProcessState oApProcessState =
                (ILicenseProcessState)CompList.GetByID(m_ApProcessState);

            // The check runs only when the main process state has a code that is neither empty nor
            // a single space and the edited process state exists.
            if (oApTypeLicenseProcess != null && oApTypeLicenseProcess.Code.Length > 0 && oApTypeLicenseProcess.Code.CompareTo(" ") != 0 && oApProcessState != null)
            {
                ILicenseType oLicenseType = (ILicenseType)NewComponent(ApplicationTypeMoniker, CurrentUser);
                if (oLicenseType != null)
                {
                    oLicenseType.LicenseTypeKey = oApProcessState.LicenseType.LicenseTypeKey;

                    // Keys of 1 or less and process states not flagged as initial skip the lookup,
                    // leaving bChanged false.
                    if (oLicenseType.LicenseTypeKey > 1 && oApProcessState.IsInitialProcessState == true)
                    {
                        res = oLicenseType.LoadByKey();

                        if (res.IsSuccess == true)
                        {
                            string szNewCode = "";
                            // CheckInitialState fills szNewCode. A flag is cleared only when it
                            // returns true and that code differs from this process state's code.
                            // For example, a returned "OPEN" against a state coded "REVIEW" clears
                            // the flag and returns true, while a returned "REVIEW" leaves the flag
                            // set.
                            if (oLicenseType.CheckInitialState(ref szNewCode))
                            {
                                if (szNewCode.CompareTo(oApProcessState.Code) != 0)
                                {
                                    // unable to initialize
                                    SetValidationMessage(col, "Another milestone is already an initial state for this License Type");
                                    oApProcessState.IsInitialProcessState = false;
                                    bChanged = true;
                                }
                            }
                        }
                    }
                }
            }
            return bChanged;
        }

        /// <summary>
        /// Returns false, with a message on the type column, in three cases: the license type text
        /// does not load, another process state already uses the same license type, or the
        /// initial-state check has to clear this state's initial flag. bUpdate distinguishes
        /// editing an existing process state from adding a new one.
        /// </summary>
        bool CheckBeforeAddOrUpdate(ILicenseProcessState obj, bool bUpdate)
        {
            Result res = Result.Success;
            bool bSucceed = true;
            string sEditor = GetGridName("gApplicationTypes");
            string col = sEditor + "!gcType";

            // The license type is loaded by its text only when that text is non-empty. NoDataFound
            // from the load is the only outcome treated as invalid here.
            if (obj != null && obj.LicenseType.LicenseType.Length > 0)
            {
                res = obj.LicenseType.LoadByID();
                if (res.IsNoDataFound)
                {
                    SetValidationMessage(col, "Invalid value for License Type");
                    bSucceed = false;
                }
            }
            if (bSucceed)
            {
                ILicenseProcessState oApTypeLicenseProcess = (ILicenseProcessState)
                    CompList.GetByID(m_LicenseProcessState);

                if (oApTypeLicenseProcess != null)
                {
                    foreach (ILicenseProcessState oSearch in oApTypeLicenseProcess.LicenseTypeProcessStates)
                    {
                        // The scan stops at the first process state with the same license type
                        // key. On update, that entry having the same ProcessStateKey means it is
                        // the row itself, so the check passes. Any other match, or any match when
                        // adding, fails. For example, adding a state for license type key 5 fails
                        // when key 5 is already listed.
                        if (oSearch.LicenseType.LicenseTypeKey == obj.LicenseType.LicenseTypeKey)
                        {
                            if (bUpdate == true)
                            {
                                if (oSearch.ProcessStateKey == obj.ProcessStateKey)
                                {
                                    break;
                                }
                                else
                                {
                                    SetValidationMessage(col, "Found existing License Type");
                                    bSucceed = false;
                                    break;
                                }
                            }
                            else
                            {
                                SetValidationMessage(col, "Found existing License Type");
                                bSucceed = false;
                                break;
                            }
                        }
                    }
                }
            }
            if (bSucceed == true)
            {
                // The initial-state check runs last and only if the earlier checks passed. Its
                // true result means the flag was cleared, which is inverted into a failure.
                bSucceed = !OnLicenseApTypeIsInitialCheck();
            }
            return bSucceed;
        }

        public void OnApTypePopup()
        {
            ProcessStatePopup();
        }

        /// <summary>
        /// Builds the popup arguments as [true, license type key] and opens the child applet chosen
        /// by the "PROCESSSTATE" state value. The key comes from the m_LicenseProcessState
        /// component, and that license type is loaded before the call. When either component is
        /// missing, the second argument stays null. A state value with no case opens nothing and
        /// returns Success.
        /// </summary>
        public Result OnProcessDefaultMileStone()
        {
            Result res = Result.Success;

            object[] parmList = new object[2];

            parmList[0] = true;

            ILicenseType oApType = (ILicenseType)CompList.GetByID(
                m_AppTypeCompId);

            ILicenseProcessState oLicenseTypeLicenseProcess =
                (ILicenseProcessState)CompList.GetByID(m_LicenseProcessState);

            if (oLicenseTypeLicenseProcess != null && oApType != null)
            {
                // Setting the key and then calling LoadByKey refreshes the license type component.
                // Its LicenseProcessStates collection is then tied to the same key.
                oApType.LicenseTypeKey = oLicenseTypeLicenseProcess.LicenseType.LicenseTypeKey;
                parmList[1] = oApType.LicenseTypeKey;
                oApType.LoadByKey();
                oApType.LicenseProcessStates.LicenseType = oLicenseTypeLicenseProcess.LicenseType.LicenseTypeKey;
            }

            // The popup window for the list of ap types takes longer to initialise than the function calling return
            // So we need to store the target from the source !!!!
            VContext.Session[SessionPopupSource] = VContext.SourceID;
            // Endorsements use their own popup applet, while every other case uses the
            // process-state popup with a different close callback. Licenses and CreateMilestone
            // share ProcessStatePopupClosed. The Details case matches on
            // m_DetailsGroupNodeDisplayText, which must be a constant to serve as a case label.
            string sCurrSelectedTab = (string)GetStateValue("PROCESSSTATE");
            switch (sCurrSelectedTab)
            {
                case "Inspections":
                    res = CallChildApplet(
                        "Welririx.CDR.BusinessLicense.LicenseProcessStatePopupApplet",
                        new EventDelegate(this.InspectionAddOnPopupClosed), parmList);
                    break;
                case "Endorsements":
                    res = CallChildApplet(
                        "Welririx.CDR.BusinessLicense.LicenseEndorsementPopupApplet",
                        new EventDelegate(this.EndorsementAddOnPopupClosed), parmList);
                    break;
                case "Reviews":
                    res = CallChildApplet(
                        "Welririx.CDR.BusinessLicense.LicenseProcessStatePopupApplet",
                        new EventDelegate(this.ReviewAddOnPopupClosed), parmList);
                    break;
                case "Conditions":
                    res = CallChildApplet(
                        "Welririx.CDR.BusinessLicense.LicenseProcessStatePopupApplet",
                        new EventDelegate(this.ConditionAddOnPopupClosed), parmList);
                    break;
                case "Fees":
                    res = CallChildApplet(
                        "Welririx.CDR.BusinessLicense.LicenseProcessStatePopupApplet",
                        new EventDelegate(this.FeeAddOnPopupClosed), parmList);
                    break;
                case "Licenses":
                    res = CallChildApplet(
                        "Welririx.CDR.BusinessLicense.LicenseProcessStatePopupApplet",
                        new EventDelegate(this.ProcessStatePopupClosed), parmList);
                    break;
                case m_DetailsGroupNodeDisplayText:
                    res = CallChildApplet(
                        "Welririx.CDR.BusinessLicense.LicenseProcessStatePopupApplet",
                        new EventDelegate(this.DetailsAddOnPopupClosed), parmList);
                    break;
                // CreateMilestone repeats the load from the m_LicenseProcessState component before
                // opening the popup. Its result is the same as the code above the switch.
                case "CreateMilestone":
                    /* add from main page */
                    ILicenseProcessState oLicenseProcess =
                        (ILicenseProcessState)CompList.GetByID(m_LicenseProcessState);

                    if (oLicenseProcess != null && oApType != null)
                    {
                        oApType.LicenseTypeKey = oLicenseProcess.LicenseType.LicenseTypeKey;
                        parmList[1] = oApType.LicenseTypeKey;
                        oApType.LoadByKey();
                        oApType.LicenseProcessStates.LicenseType = oLicenseProcess.LicenseType.LicenseTypeKey;
                    }

                    res = CallChildApplet(
                        "Welririx.CDR.BusinessLicense.LicenseProcessStatePopupApplet",
                        new EventDelegate(this.ProcessStatePopupClosed), parmList);
                    break;
            }
            return res;
        }

        /// <summary>
        /// Opens the same tab-dependent popups as OnProcessDefaultMileStone, but takes the key from
        /// the license type component itself, loading it only if it is not already loaded. Here the
        /// Details tab is matched by the literal "Details". Only CreateMilestone replaces the key
        /// with the one from the main process state.
        /// </summary>
        public Result ProcessStatePopup()
        {
            Result res = Result.Success;
            object[] parmList = new object[2];
            parmList[0] = true;

            ILicenseType oApType = (ILicenseType)CompList.GetByID(
                m_AppTypeCompId);

            if (oApType != null)
            {
                if (!oApType.IsLoaded)
                {
                    oApType.LoadByKey();
                }
                parmList[1] = oApType.LicenseTypeKey;
            }

            // The popup window for the list of ap types takes longer to initialise than the function calling return
            // So we need to store the target from the source !!!!
            VContext.Session[SessionPopupSource] = VContext.SourceID;
            string sCurrSelectedTab = (string)GetStateValue("PROCESSSTATE");
            switch (sCurrSelectedTab)
            {
                case "Inspections":
                    res = CallChildApplet(
                        "Welririx.CDR.BusinessLicense.LicenseProcessStatePopupApplet",
                        new EventDelegate(this.InspectionAddOnPopupClosed), parmList);
                    break;
                case "Endorsements":
                    res = CallChildApplet(
                        "Welririx.CDR.BusinessLicense.LicenseEndorsementPopupApplet",
                        new EventDelegate(this.EndorsementAddOnPopupClosed), parmList);
                    break;
                case "Reviews":
                    res = CallChildApplet(
                        "Welririx.CDR.BusinessLicense.LicenseProcessStatePopupApplet",
                        new EventDelegate(this.ReviewAddOnPopupClosed), parmList);
                    break;
                case "Conditions":
                    res = CallChildApplet(
                        "Welririx.CDR.BusinessLicense.LicenseProcessStatePopupApplet",
                        new EventDelegate(this.ConditionAddOnPopupClosed), parmList);
                    break;
                case "Fees":
                    res = CallChildApplet(
                        "Welririx.CDR.BusinessLicense.LicenseProcessStatePopupApplet",
                        new EventDelegate(this.FeeAddOnPopupClosed), parmList);
                    break;
                case "Licenses":
                    res = CallChildApplet(
                        "Welririx.CDR.BusinessLicense.LicenseProcessStatePopupApplet",
                        new EventDelegate(this.ProcessStatePopupClosed), parmList);
                    break;
                case "Details":
                    res = CallChildApplet(
                        "Welririx.CDR.BusinessLicense.LicenseProcessStatePopupApplet",
                        new EventDelegate(this.DetailsAddOnPopupClosed), parmList);
                    break;
                case "CreateMilestone":
                    /* add from main page */
                    ILicenseProcessState oLicenseProcess =
                        (ILicenseProcessState)CompList.GetByID(m_LicenseProcessState);

                    // With both components present, the key passed to the popup is overwritten by
                    // the main process state's license type key, and that type is reloaded.
                    if (oLicenseProcess != null && oApType != null)
                    {
                        oApType.LicenseTypeKey = oLicenseProcess.LicenseType.LicenseTypeKey;
                        parmList[1] = oApType.LicenseTypeKey;
                        oApType.LoadByKey();
                        oApType.LicenseProcessStates.LicenseType = oLicenseProcess.LicenseType.LicenseTypeKey;
                    }

                    res = CallChildApplet(
                        "Welririx.CDR.BusinessLicense.LicenseProcessStatePopupApplet",
                        new EventDelegate(this.ProcessStatePopupClosed), parmList);
                    break;
            }
            return res;
        }

        /// <summary>
        /// Requires a GridState result and a saved popup source, and removes that source from the
        /// session. For each selected row, the first ProcessStateKey cell above 1 becomes the
        /// review collection's AddOnProcessState. The break leaves only the cell loop, so a later
        /// selected row overwrites an earlier one. Finally it writes SelectedKey into the saved
        /// control and returns that write's result, or Success when there is nothing to write.
        /// </summary>
        public Result DetailsAddOnPopupClosed(params object[] info)
        {
            if (((info != null) && (info.Length > 0)) && (info[0] is GridState))
            {
                if (VContext.Session[SessionPopupSource] != null)
                {
                    string sCtlName = (string)VContext.Session[SessionPopupSource];
                    VContext.Session.Remove(SessionPopupSource);
                    GridState grdPopup = info[0] as GridState;
                    if ((grdPopup != null) && (grdPopup.SelectedRows.Count > 0))
                    {
                        foreach (GridState.GridRow grdRow in grdPopup.SelectedRows)
                        {
                            foreach (GridState.GridCell grdCell in grdRow.Cells)
                            {
                                if (grdCell.Column.ID != null && grdCell.Column.Bind.CompareTo("LicenseProcessState.ProcessStateKey") == 0)
                                {
                                    int iProcessStateKey = int.Parse(grdCell.Value.ToString());
                                    if (iProcessStateKey > 1)
                                    {
                                        IReviewTypeCollection reviewColl =
                                            (IReviewTypeCollection)CompList.GetByID(m_ReviewTypeCollCompId);
                                        // A missing review collection ends the cell loop for this
                                        // row, and the remaining rows are still examined.
                                        if (reviewColl == null)
                                        {
                                            break;
                                        }
                                        reviewColl.AddOnProcessState = iProcessStateKey;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // SelectedKey is converted to text with Converter.CastToString before it is
                    // placed in the control that opened the popup.
                    if (grdPopup.SelectedKey != null)
                    {
                        return SetControlValue(
                            sCtlName,
                            Welririx.Core.Converter.CastToString(grdPopup.SelectedKey));
                    }
                }
            }
            return Result.Success;
        }
    }
}
