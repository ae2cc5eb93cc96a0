/*
 * Handlers for editing license process states (milestones), their links to endorsement types, and
 * their status checks, driven by a tree control, a grid and modal pages. UpdateProcessState saves
 * the loaded process state inside a transaction. It then reconciles endorsement-type links from
 * session values: "InitLoadEndorsement", "InitialEndorsementType", and the ENDORSE_STATES flag set
 * that the select and deselect handlers at the end build up under "EndorsementMilestoneStates". On
 * success it commits and reloads the tree branch for the license type. The status check handlers
 * store an "Add" or "Update" mode and open a modal page, which the save handler later reads; a
 * delete handler removes one checked grid row.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.CDR.BusinessLicense;
using Welririx.CDR.CDRCommonApplet;

namespace Welririx.CDR.BusinessLicense
{
    public partial class LicenseProcessManagerApplet : CDRProcessManagerAppletBase
    {
        /// <summary>
        /// Saves the process state held in the component list and realigns endorsement-type records
        /// around it. Returns Success untouched when no tree selection exists. Failures roll back
        /// the process-state transaction and skip the tree refresh.
        /// </summary>
        public Result UpdateProcessState()
        {
            Result result = Result.Success;
            try
            {
                TreeSelectionState state = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                // Returning here also skips saving "CurrentPage", so the page value from the
                // previous action stays in place.
                if (state == null) { return result; }
                string actionNodeId = state.ActionNodeId;
                // When the component is missing, the save and all endorsement work are skipped,
                // but "CurrentPage" is still set below.
                ILicenseProcessState processState = (ILicenseProcessState)CompList.GetByID(m_LicenseProcessState);
                if (processState != null)//Update Component Transaction
                {
                    // Everything up to the commit or rollback after the endorsement branches
                    // shares this transaction's outcome: any failed result accumulated on the way
                    // leads to RollBackTransaction instead of CommitTransaction.
                    processState.BeginTransaction();
                    try
                    {
                        // result is still Success here, so Update always runs; its result gates
                        // both endorsement branches below.
                        if (result.IsSuccess) { result = processState.Update(); }
                        bool bInitLoadEndorsement = false;
                        string strInitialEndorsementType = "";
                        // InitLoadEndorsement defaults to false when absent. A missing
                        // InitialEndorsementType becomes "None" when it is true and "" otherwise.
                        // Both values are later treated alike as "no previous endorsement type".
                        if (GetStateValue("InitLoadEndorsement") != null) { bInitLoadEndorsement = (bool)GetStateValue("InitLoadEndorsement"); }
                        if (GetStateValue("InitialEndorsementType") == null) { if (bInitLoadEndorsement) { strInitialEndorsementType = "None"; } else { strInitialEndorsementType = ""; } }
                        else { strInitialEndorsementType = GetStateValue("InitialEndorsementType").ToString(); }
                        // Process state flagged for endorsement: compare the endorsement type now
                        // chosen with the one recorded on load, and add, move or remove links
                        // accordingly.
                        if (result.IsSuccess && processState.IsUsedForEndorsement)
                        {
                            // A missing endorsement type component yields the fatal 4144006
                            // result, which forces a rollback.
                            IEndorsementType endorsementType = (IEndorsementType)CompList.GetByID(m_EndorTypeCompId);
                            // With no stored flags, every flag counts as false, so no initial or
                            // final assignment happens further down.
                            ENDORSE_STATES endorseState = ENDORSE_STATES.IInitFalse_ICompFalse_CInitFalse_CCompFalse;
                            if (GetStateValue("EndorsementMilestoneStates") != null) { endorseState = (ENDORSE_STATES)GetStateValue("EndorsementMilestoneStates"); }
                            if (endorsementType != null)
                            {
                                // A code counts as chosen only if it is non-empty, not a single
                                // space and not "None"; otherwise the removal branch further below
                                // runs.
                                if (endorsementType.Code.Length > 0 && endorsementType.Code != " " && endorsementType.Code != "None")
                                {
                                    // No previous type: create a new endorsement process state
                                    // linking this process state to the chosen type, and add its
                                    // result to the running result.
                                    if (strInitialEndorsementType == "None" || strInitialEndorsementType.Length == 0)
                                    {
                                        IEndorsementProcessState endorsementProcState = (IEndorsementProcessState)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.EndorsementProcessState", null, CurrentUser);
                                        if (endorsementProcState != null)
                                        {
                                            endorsementProcState.EndorsementType = endorsementType;
                                            endorsementProcState.ProcessState = processState;
                                            result += endorsementProcState.AddEndorsementProcessState();
                                        }
                                    }
                                    else if (strInitialEndorsementType != endorsementType.Code)
                                    {
                                        // Type changed: load the previous type by its code and
                                        // this process state's license type, so its references to
                                        // this state can be released and handed to the new type.
                                        IEndorsementType previousEndorType = (IEndorsementType)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.EndorsementType", null, CurrentUser);
                                        if (previousEndorType != null)
                                        {
                                            previousEndorType.Code = strInitialEndorsementType;
                                            previousEndorType.LicenseType = processState.LicenseType;
                                            // This assignment replaces the accumulated result, so
                                            // the steps below depend only on whether the previous
                                            // type loaded with data.
                                            result = previousEndorType.LoadByID();
                                            if (result.IsSuccess && !result.IsNoDataFound)
                                            {
                                                // Only one reference is released because of the
                                                // else-if. If the previous type's initial and final
                                                // states both equal this one, only the initial state
                                                // is reset to key 1 and reloaded.
                                                if (previousEndorType.InitialProcessState.ProcessStateKey == processState.ProcessStateKey)
                                                {
                                                    previousEndorType.InitialProcessState.ProcessStateKey = 1;
                                                    previousEndorType.InitialProcessState.LoadByKey();
                                                    result += previousEndorType.UpdateEndorsementType();
                                                }
                                                else if (previousEndorType.FinalProcessState.ProcessStateKey == processState.ProcessStateKey)
                                                {
                                                    previousEndorType.FinalProcessState.ProcessStateKey = 1;
                                                    previousEndorType.FinalProcessState.LoadByKey();
                                                    result += previousEndorType.UpdateEndorsementType();
                                                }
                                                if (result.IsSuccess)
                                                {
                                                    // Moves the first link on the previous type that
                                                    // points at this process state over to the new type;
                                                    // the break stops after one match.
                                                    foreach (IEndorsementProcessState previousEndorProcState in previousEndorType.ProcessStates)
                                                    { if (previousEndorProcState.ProcessState.ProcessStateKey == processState.ProcessStateKey) { previousEndorProcState.EndorsementType = endorsementType; result += previousEndorProcState.UpdateEndorsementProcessState(); break; } }
                                                }
                                                // The six listed states are exactly those named with
                                                // CInitTrue. In each of them the new type takes this
                                                // process state as its initial state.
                                                if (endorseState == ENDORSE_STATES.IInitFalse_ICompFalse_CInitTrue_CCompFalse ||
                                                    endorseState == ENDORSE_STATES.IInitFalse_ICompFalse_CInitTrue_CCompTrue ||
                                                    endorseState == ENDORSE_STATES.IInitFalse_ICompTrue_CInitTrue_CCompFalse ||
                                                    endorseState == ENDORSE_STATES.IInitFalse_ICompTrue_CInitTrue_CCompTrue ||
                                                    endorseState == ENDORSE_STATES.IInitTrue_ICompFalse_CInitTrue_CCompFalse ||
                                                    endorseState == ENDORSE_STATES.IInitTrue_ICompFalse_CInitTrue_CCompTrue)
                                                {
                                                    endorsementType.InitialProcessState = processState;
                                                    result += endorsementType.UpdateEndorsementType();
                                                }
                                                // The six listed states are exactly those named with
                                                // CCompTrue. In each of them the new type takes this
                                                // process state as its final state; both blocks can
                                                // run, giving two UpdateEndorsementType calls.
                                                if (endorseState == ENDORSE_STATES.IInitFalse_ICompFalse_CInitFalse_CCompTrue ||
                                                    endorseState == ENDORSE_STATES.IInitFalse_ICompFalse_CInitTrue_CCompTrue ||
                                                    endorseState == ENDORSE_STATES.IInitFalse_ICompTrue_CInitFalse_CCompTrue ||
                                                    endorseState == ENDORSE_STATES.IInitFalse_ICompTrue_CInitTrue_CCompTrue ||
                                                    endorseState == ENDORSE_STATES.IInitTrue_ICompFalse_CInitFalse_CCompTrue ||
                                                    endorseState == ENDORSE_STATES.IInitTrue_ICompFalse_CInitTrue_CCompTrue)
                                                {
                                                    endorsementType.FinalProcessState = processState;
                                                    result += endorsementType.UpdateEndorsementType();
                                                }
                                            }
                                        }
                                        else { result = new Result(4144006L, ResultSeverity.Fatal, "Endorsement process state update failure."); }
                                    }
                                    else
                                    {
                                        // Same type as on load: only flag changes matter. The
                                        // component created here is checked for null, and a null
                                        // yields the fatal 4144006 result.
                                        IEndorsementType previousEndorType = (IEndorsementType)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.EndorsementType", null, CurrentUser);
                                        if (previousEndorType != null)
                                        {
                                            // States with IInitFalse and CInitTrue make this
                                            // process state the type's initial state. Those with
                                            // IInitTrue and CInitFalse reset the initial state to
                                            // key 1. Equal flags leave the initial state alone.
                                            if (endorseState == ENDORSE_STATES.IInitFalse_ICompFalse_CInitTrue_CCompFalse ||
                                                endorseState == ENDORSE_STATES.IInitFalse_ICompFalse_CInitTrue_CCompTrue ||
                                                endorseState == ENDORSE_STATES.IInitFalse_ICompTrue_CInitTrue_CCompFalse ||
                                                endorseState == ENDORSE_STATES.IInitFalse_ICompTrue_CInitTrue_CCompTrue)
                                            {
                                                endorsementType.InitialProcessState = processState;
                                                result += endorsementType.UpdateEndorsementType();
                                            }
                                            else if (endorseState == ENDORSE_STATES.IInitTrue_ICompFalse_CInitFalse_CCompFalse ||
                                                endorseState == ENDORSE_STATES.IInitTrue_ICompFalse_CInitFalse_CCompTrue)
                                            {
                                                // The initial state is reloaded after its key
                                                // changes, so the saved type carries the loaded
                                                // key-1 record.
                                                endorsementType.InitialProcessState.ProcessStateKey = 1;
                                                endorsementType.InitialProcessState.LoadByKey();
                                                result += endorsementType.UpdateEndorsementType();
                                            }
                                            // Same rule for the final state, using the IComp and
                                            // CComp flags. For example,
                                            // IInitTrue_ICompFalse_CInitFalse_CCompTrue resets the
                                            // initial state to key 1 and assigns this process
                                            // state as final, with two updates.
                                            if (endorseState == ENDORSE_STATES.IInitFalse_ICompFalse_CInitFalse_CCompTrue ||
                                                endorseState == ENDORSE_STATES.IInitFalse_ICompFalse_CInitTrue_CCompTrue ||
                                                endorseState == ENDORSE_STATES.IInitTrue_ICompFalse_CInitFalse_CCompTrue ||
                                                endorseState == ENDORSE_STATES.IInitTrue_ICompFalse_CInitTrue_CCompTrue)
                                            {
                                                endorsementType.FinalProcessState = processState;
                                                result += endorsementType.UpdateEndorsementType();
                                            }
                                            else if (endorseState == ENDORSE_STATES.IInitFalse_ICompTrue_CInitFalse_CCompFalse ||
                                                endorseState == ENDORSE_STATES.IInitFalse_ICompTrue_CInitTrue_CCompFalse)
                                            {
                                                endorsementType.FinalProcessState.ProcessStateKey = 1;
                                                endorsementType.FinalProcessState.LoadByKey();
                                                result += endorsementType.UpdateEndorsementType();
                                            }
                                        }
                                        else { result = new Result(4144006L, ResultSeverity.Fatal, "Endorsement process state update failure."); }
                                    }
                                }
                                else
                                {
                                    // Type cleared but one was recorded on load: delete this
                                    // process state's link from that type, then release its
                                    // initial or final reference. Unlike the changed-type case,
                                    // only Code is set before loading.
                                    if (strInitialEndorsementType != "None" && strInitialEndorsementType.Length > 0)
                                    {
                                        IEndorsementType previousEndorType = (IEndorsementType)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.EndorsementType", null, CurrentUser);
                                        if (previousEndorType != null)
                                        {
                                            previousEndorType.Code = strInitialEndorsementType;
                                            result = previousEndorType.LoadByID();
                                            if (result.IsSuccess && !result.IsNoDataFound)
                                            {
                                                foreach (IEndorsementProcessState previousEndorProcState in previousEndorType.ProcessStates)
                                                { if (previousEndorProcState.ProcessState.ProcessStateKey == processState.ProcessStateKey) { result += previousEndorProcState.DeleteEndorsementProcessState(); break; } }
                                                // References are reset only when the link delete
                                                // succeeded. The reset mirrors the else-if above, so
                                                // at most one of initial or final changes.
                                                if (result.IsSuccess)
                                                {
                                                    if (previousEndorType.InitialProcessState.ProcessStateKey == processState.ProcessStateKey)
                                                    {
                                                        previousEndorType.InitialProcessState.ProcessStateKey = 1;
                                                        previousEndorType.InitialProcessState.LoadByKey();
                                                        result += previousEndorType.UpdateEndorsementType();
                                                    }
                                                    else if (previousEndorType.FinalProcessState.ProcessStateKey == processState.ProcessStateKey)
                                                    {
                                                        previousEndorType.FinalProcessState.ProcessStateKey = 1;
                                                        previousEndorType.FinalProcessState.LoadByKey();
                                                        result += previousEndorType.UpdateEndorsementType();
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else { result = new Result(4144006L, ResultSeverity.Fatal, "Endorsement process state update failure."); }
                        }
                        else if (result.IsSuccess && !processState.IsUsedForEndorsement)
                        {
                            // Process state no longer flagged for endorsement. Cleanup happens
                            // only if it was loaded as an endorsement milestone and a real
                            // previous code exists; this check also rejects " ".
                            if (bInitLoadEndorsement)
                            {
                                if (strInitialEndorsementType.Length > 0 && strInitialEndorsementType != " " && strInitialEndorsementType != "None")
                                {
                                    // Any failure to create this component leaves result as it
                                    // was, so the save still commits.
                                    IEndorsementType previousEndorType = (IEndorsementType)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.EndorsementType", null, CurrentUser);
                                    if (previousEndorType != null)
                                    {
                                        previousEndorType.Code = strInitialEndorsementType;
                                        result = previousEndorType.LoadByID();
                                        if (result.IsSuccess && !result.IsNoDataFound)
                                        {
                                            // Deletes the first link pointing at this process
                                            // state.
                                            foreach (IEndorsementProcessState previousEndorProcState in previousEndorType.ProcessStates)
                                            { if (previousEndorProcState.ProcessState.ProcessStateKey == processState.ProcessStateKey) { result += previousEndorProcState.DeleteEndorsementProcessState(); break; } }
                                            {
                                                // The reset below runs whether or not the delete
                                                // succeeded; any failure is still carried in result
                                                // and causes a rollback.
                                                if (previousEndorType.InitialProcessState.ProcessStateKey == processState.ProcessStateKey)
                                                {
                                                    previousEndorType.InitialProcessState.ProcessStateKey = 1;
                                                    previousEndorType.InitialProcessState.LoadByKey();
                                                    result += previousEndorType.UpdateEndorsementType();
                                                }
                                                else if (previousEndorType.FinalProcessState.ProcessStateKey == processState.ProcessStateKey)
                                                {
                                                    previousEndorType.FinalProcessState.ProcessStateKey = 1;
                                                    previousEndorType.FinalProcessState.LoadByKey();
                                                    result += previousEndorType.UpdateEndorsementType();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Commit comes before the tree refresh, so the repopulated nodes read the
                        // saved data.
                        if (result.IsSuccess)
                        {
                            processState.CommitTransaction();
                            // Builds the branch query from the license type key; a key of 12 gives
                            // "IPS_12@PS".
                            string nodeQuery = "IPS_" + processState.LicenseType.LicenseTypeKey.ToString() + "@PS";
                            // The refresh result becomes the method's result.
                            result = PopulateChildNodes(nodeQuery);
                        }
                        else { processState.RollBackTransaction(); }
                    }
                    catch (Exception e) { processState.RollBackTransaction(); result = new Result(30138, ResultSeverity.Severe, "Exception updating milestone", e); base.OpenErrorBox(e); }
                }
                // Reached after both success and caught failures in the transaction block. It is
                // skipped only when an exception escapes to the outer catch.
                SaveStateValue("CurrentPage", "LicenseProcessManagerTree.aspx");
            }
            catch (Exception ex) { base.OpenErrorBox(ex); }
            // After an outer exception the error box is shown, but the result returned is whatever
            // it held when the exception occurred.
            return result;
        }

        /// <summary>
        /// Prepares the shared status check component for a new record under the last selected tree
        /// node, then opens the status check page in a modal window.
        /// </summary>
        public Result OnLicenseStatusCheckAdd()
        {
            Result result = Result.Success;
            TreeSelectionState state = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
            if (state == null) { return result; }
            // Uses the last entry of the selected node ids as the target node.
            string nodeId = state.SelectedNodeIds[state.SelectedNodeIds.Count - 1];
            ILicenseProcessState processState = (ILicenseProcessState)CompList.GetByID(m_LicenseProcessState);
            // Node ids carry nine leading characters before the numeric key; an id of nine
            // characters followed by "105" gives 105. A shorter id or non-digit tail throws, and
            // nothing here catches it.
            int pskey = int.Parse(nodeId.Substring(9, nodeId.Length - 9));
            // Keys of 1 or less open nothing and return Success.
            if (pskey > 1)
            {
                IProcessStateStatusCheck loadRecord = (IProcessStateStatusCheck)CompList.GetByID(m_LicenseProcessStateStatusCheck);
                if (loadRecord != null)
                {
                    // Clearing first keeps values from a previously edited check out of the new
                    // one; only the parent process-state key is then set.
                    loadRecord.Clear();
                    loadRecord.ProcessState.ProcessStateKey = pskey;
                    // The save handler reads this mode to choose Add over Update.
                    SaveStateValue("CurrentStatusCheckMode", "Add");
                    SaveStateValue("CurrentPage", "LicenseProcessManagerStatusCheck.aspx");
                    result = this.OpenModalWindow(PagePath + "/LicenseProcessManagerStatusCheck.aspx", 600, 836, "Status Check");
                }
            }
            return result;
        }

        /// <summary>
        /// Closes the modal page and asks for "OnLicenseProcessStateRefreshGrid" so the grid
        /// reloads. Always returns Success, whatever CloseModalView reports.
        /// </summary>
        public Result OnStatusCheckClose()
        {
            Result result = Result.Success;
            CloseModalView("OnLicenseProcessStateRefreshGrid");
            return result;
        }

        /// <summary>
        /// Loads an existing status check into the shared component by the given key and opens it
        /// for editing. The key must be a boxed int, or the cast throws.
        /// </summary>
        public Result OnLicenseStatusCheckChange(object key)
        {
            Result result = Result.Success;
            IProcessStateStatusCheck loadRecord = (IProcessStateStatusCheck)CompList.GetByID(m_LicenseProcessStateStatusCheck);
            if (loadRecord != null)
            {
                // Keys of 1 or less are ignored and return Success.
                if ((int)key > 1)
                {
                    loadRecord.ProcessStateStatusCheckKey = (int)key;
                    result = loadRecord.LoadByKey();
                    // The page opens only when the load succeeded and found data; otherwise the
                    // load result is returned.
                    if (result.IsSuccess && result != Result.NoDataFound)
                    {
                        SaveStateValue("CurrentStatusCheckMode", "Update");
                        SaveStateValue("CurrentPage", "LicenseProcessManagerStatusCheck.aspx");
                        result = this.OpenModalWindow(PagePath + "/LicenseProcessManagerStatusCheck.aspx", 600, 836, "Status Check");
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Deletes the first key the grid reports as deleted. It uses a fresh component, so the
        /// shared one used for editing is left alone.
        /// </summary>
        public Result OnLicenseStatusCheckDelete()
        {
            Result result = Result.Success;
            try
            {
                GridState gState = (GridState)GetControlValueContaining("gLicenseStatusChecks");
                // With no grid state or no deleted keys, an error result is returned without any
                // dialog.
                if (gState == null || gState.DeletedKeys.Count == 0) { return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Could not find grid deleted keys in control list"); }
                // Only the first deleted key is processed; further keys in the list are ignored.
                int deletedKey = (int)gState.DeletedKeys[0];
                IProcessStateStatusCheck deleteRecord = (IProcessStateStatusCheck)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ProcessStateStatusCheck", null, CurrentUser);
                if (deleteRecord != null)
                {
                    deleteRecord.ProcessStateStatusCheckKey = deletedKey;
                    result = deleteRecord.LoadByKey();
                    if (result.IsSuccess && result != Result.NoDataFound)
                    {
                        // A failed BeginTransaction is returned as is, with no message shown.
                        result = deleteRecord.BeginTransaction();
                        if (result.IsSuccess)
                        {
                            try
                            {
                                result = deleteRecord.Delete();
                                if (result.IsSuccess)
                                {
                                    result = deleteRecord.CommitTransaction();
                                    // Also drops the row from the parent process state's in-memory
                                    // collection, so the grid matches the database without a
                                    // reload.
                                    ILicenseProcessState parent = (ILicenseProcessState)CompList.GetByID(m_LicenseProcessState);
                                    if (parent != null)
                                    { parent.ProcessStateStatusChecks.RemoveByKey(deletedKey); }
                                }
                                else { deleteRecord.RollBackTransaction(); }
                            }
                            catch (Exception exc) { deleteRecord.RollBackTransaction(); base.OpenErrorBox(exc); result = new Result(30138L, ResultSeverity.Error, "Exception deleting grid data", exc); }
                        }
                    }
                    else
                    { base.OpenMessageBox("Couldn't find the selected status check in the system."); }
                }
            }
            catch (Exception ex) { base.OpenErrorBox(ex); }
            // After a caught exception the error box is shown, and the result returned is whatever
            // it held before the exception.
            return result;
        }

        /// <summary>
        /// Saves the shared status check in the mode stored by the add or change handler, then
        /// closes the modal with a grid refresh. If page validation fails, nothing is saved and
        /// Success is returned.
        /// </summary>
        public Result OnProcessStateStatusCheckSave()
        {
            Result result = Result.Success;
            try
            {
                if (ValidatePageControls())
                {
                    // A missing mode makes CompareTo below throw; the outer catch then shows the
                    // error box.
                    String mode = (String)GetStateValue("CurrentStatusCheckMode");
                    IProcessStateStatusCheck LPSStatusCheck = (IProcessStateStatusCheck)CompList.GetByID(m_LicenseProcessStateStatusCheck);
                    if (LPSStatusCheck != null)
                    {
                        // Empty formula text clears both formulas. Otherwise, with check type
                        // 1008, a CheckFormula handler above 1 is copied into
                        // CheckEndorsementFormula. With check type 1005, an endorsement handler
                        // above 1 is moved into CheckFormula and the endorsement formula is
                        // cleared.
                        if (GetFormulaString("ebLicenseCheckFormula") == "") { LPSStatusCheck.CheckEndorsementFormula.Clear(); LPSStatusCheck.CheckFormula.Clear(); }
                        else if (LPSStatusCheck.CheckFormula.HandlerKey > 1) { if ((int)LPSStatusCheck.CheckType == 1008) { LPSStatusCheck.CheckEndorsementFormula.HandlerKey = LPSStatusCheck.CheckFormula.HandlerKey; } }
                        else if (LPSStatusCheck.CheckEndorsementFormula.HandlerKey > 1 && (int)LPSStatusCheck.CheckType == 1005)
                        {
                            LPSStatusCheck.CheckFormula.HandlerKey = LPSStatusCheck.CheckEndorsementFormula.HandlerKey;
                            LPSStatusCheck.CheckEndorsementFormula.Clear();
                        }
                        result = LPSStatusCheck.BeginTransaction();
                        if (result.IsSuccess)
                        {
                            if (mode.CompareTo("Update") == 0) { result = LPSStatusCheck.Update(); }
                            else
                            {
                                // Only new records get the adding user and local time; updates
                                // leave these fields as loaded.
                                LPSStatusCheck.AddedBy = base.CurrentUser.UserName;
                                LPSStatusCheck.AddedDateTime = DateTime.Now;
                                result = LPSStatusCheck.Add();
                            }
                            // A failed Add or Update is rolled back and rethrown with its
                            // description. The outer catch shows it, and the failed result is
                            // returned.
                            if (result.IsSuccess)
                            {
                                result = LPSStatusCheck.CommitTransaction();
                                // The modal closes only after a successful commit, so a failed
                                // commit keeps the page open.
                                if (result.IsSuccess)
                                { result = CloseModalView("OnLicenseProcessStateRefreshGrid"); }
                            }
                            else { LPSStatusCheck.RollBackTransaction(); throw new Exception(result.Description); }
                        }
                    }
                }
            }
            catch (Exception ex) { base.OpenErrorBox(ex); }
            return result;
        }

        /// <summary>
        /// Delegates to the rule that swaps the milestone to endorsement use.
        /// </summary>
        public Result OnSelectForEndorsement()
        {
            return this.Rule_swapMilestoneEndorsement();
        }

        /// <summary>
        /// Delegates to the rule that swaps the milestone back to license use.
        /// </summary>
        public Result OnDeselectForEndorsement()
        {
            return this.Rule_swapMilestoneLicense();
        }

        /// <summary>
        /// Sets the CInit flag in the stored flag set and keeps the other three flags. With nothing
        /// stored, all-false becomes IInitFalse_ICompFalse_CInitTrue_CCompFalse.
        /// </summary>
        public void OnInitialEndorsementSelect()
        {
            ENDORSE_STATES eMState = ENDORSE_STATES.IInitFalse_ICompFalse_CInitFalse_CCompFalse;
            if (GetStateValue("EndorsementMilestoneStates") != null) { eMState = (ENDORSE_STATES)GetStateValue("EndorsementMilestoneStates"); }
            // Any state not listed, including those already carrying CInitTrue, is saved back
            // unchanged.
            if (eMState == ENDORSE_STATES.IInitFalse_ICompFalse_CInitFalse_CCompFalse) { eMState = ENDORSE_STATES.IInitFalse_ICompFalse_CInitTrue_CCompFalse; }
            else if (eMState == ENDORSE_STATES.IInitFalse_ICompFalse_CInitFalse_CCompTrue) { eMState = ENDORSE_STATES.IInitFalse_ICompFalse_CInitTrue_CCompTrue; }
            else if (eMState == ENDORSE_STATES.IInitFalse_ICompTrue_CInitFalse_CCompFalse) { eMState = ENDORSE_STATES.IInitFalse_ICompTrue_CInitTrue_CCompFalse; }
            else if (eMState == ENDORSE_STATES.IInitFalse_ICompTrue_CInitFalse_CCompTrue) { eMState = ENDORSE_STATES.IInitFalse_ICompTrue_CInitTrue_CCompTrue; }
            else if (eMState == ENDORSE_STATES.IInitTrue_ICompFalse_CInitFalse_CCompFalse) { eMState = ENDORSE_STATES.IInitTrue_ICompFalse_CInitTrue_CCompFalse; }
            else if (eMState == ENDORSE_STATES.IInitTrue_ICompFalse_CInitFalse_CCompTrue) { eMState = ENDORSE_STATES.IInitTrue_ICompFalse_CInitTrue_CCompTrue; }
            // UpdateProcessState reads this value when the process state is saved.
            SaveStateValue("EndorsementMilestoneStates", eMState);
        }

        /// <summary>
        /// Sets the CComp flag the same way; for example, IInitTrue_ICompFalse_CInitTrue_CCompFalse
        /// becomes IInitTrue_ICompFalse_CInitTrue_CCompTrue. Unlisted states, including those
        /// already carrying CCompTrue, are saved back unchanged.
        /// </summary>
        public void OnCompleteEndorsementSelect()
        {
            ENDORSE_STATES eMState = ENDORSE_STATES.IInitFalse_ICompFalse_CInitFalse_CCompFalse;
            if (GetStateValue("EndorsementMilestoneStates") != null) { eMState = (ENDORSE_STATES)GetStateValue("EndorsementMilestoneStates"); }
            if (eMState == ENDORSE_STATES.IInitFalse_ICompFalse_CInitFalse_CCompFalse) { eMState = ENDORSE_STATES.IInitFalse_ICompFalse_CInitFalse_CCompTrue; }
            else if (eMState == ENDORSE_STATES.IInitFalse_ICompFalse_CInitTrue_CCompFalse) { eMState = ENDORSE_STATES.IInitFalse_ICompFalse_CInitTrue_CCompTrue; }
            else if (eMState == ENDORSE_STATES.IInitFalse_ICompTrue_CInitFalse_CCompFalse) { eMState = ENDORSE_STATES.IInitFalse_ICompTrue_CInitFalse_CCompTrue; }
            else if (eMState == ENDORSE_STATES.IInitFalse_ICompTrue_CInitTrue_CCompFalse) { eMState = ENDORSE_STATES.IInitFalse_ICompTrue_CInitTrue_CCompTrue; }
            else if (eMState == ENDORSE_STATES.IInitTrue_ICompFalse_CInitFalse_CCompFalse) { eMState = ENDORSE_STATES.IInitTrue_ICompFalse_CInitFalse_CCompTrue; }
            else if (eMState == ENDORSE_STATES.IInitTrue_ICompFalse_CInitTrue_CCompFalse) { eMState = ENDORSE_STATES.IInitTrue_ICompFalse_CInitTrue_CCompTrue; }
            SaveStateValue("EndorsementMilestoneStates", eMState);
        }

        /// <summary>
        /// Clears the CInit flag and keeps the other three. States already carrying CInitFalse fall
        /// through and are saved unchanged; with nothing stored, all-false is saved.
        /// </summary>
        public void OnInitialEndorsementDeselect()
        {
            ENDORSE_STATES eMState = ENDORSE_STATES.IInitFalse_ICompFalse_CInitFalse_CCompFalse;
            if (GetStateValue("EndorsementMilestoneStates") != null) { eMState = (ENDORSE_STATES)GetStateValue("EndorsementMilestoneStates"); }
            if (eMState == ENDORSE_STATES.IInitFalse_ICompFalse_CInitTrue_CCompFalse) { eMState = ENDORSE_STATES.IInitFalse_ICompFalse_CInitFalse_CCompFalse; }
            else if (eMState == ENDORSE_STATES.IInitFalse_ICompFalse_CInitTrue_CCompTrue) { eMState = ENDORSE_STATES.IInitFalse_ICompFalse_CInitFalse_CCompTrue; }
            else if (eMState == ENDORSE_STATES.IInitFalse_ICompTrue_CInitTrue_CCompFalse) { eMState = ENDORSE_STATES.IInitFalse_ICompTrue_CInitFalse_CCompFalse; }
            else if (eMState == ENDORSE_STATES.IInitFalse_ICompTrue_CInitTrue_CCompTrue) { eMState = ENDORSE_STATES.IInitFalse_ICompTrue_CInitFalse_CCompTrue; }
            else if (eMState == ENDORSE_STATES.IInitTrue_ICompFalse_CInitTrue_CCompFalse) { eMState = ENDORSE_STATES.IInitTrue_ICompFalse_CInitFalse_CCompFalse; }
            else if (eMState == ENDORSE_STATES.IInitTrue_ICompFalse_CInitTrue_CCompTrue) { eMState = ENDORSE_STATES.IInitTrue_ICompFalse_CInitFalse_CCompTrue; }
            SaveStateValue("EndorsementMilestoneStates", eMState);
        }
    }
}
