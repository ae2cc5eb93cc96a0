/*
 * Save-time logic for the milestone (process state) editor of the license process manager applet.
 * Every method works on the same process state component, fetched from CompList by
 * m_LicenseProcessState, and endorsement work also uses the endorsement type component under
 * m_EndorTypeCompId. OnProcessStateSave runs page validation and then CheckProcessStateFlags. That
 * check tests the requested initial and final milestone flags against existing milestones, either
 * on the endorsement type or on the license type. It then validates the status code and closes the
 * modal view as an update or an add. AddProcessState stores the component in a transaction, links
 * it to the endorsement type and rebuilds the tree node.
 */
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using System;
using System.Data.SqlClient;
using Welririx.CDR.CDRCommonApplet;

namespace Welririx.CDR.BusinessLicense
{
    /// <summary>
    /// Description of a defined process for an application
    /// </summary>
    public partial class LicenseProcessManagerApplet : CDRProcessManagerAppletBase
    {
        /// <summary>
        /// Returns false after showing a message box for each milestone conflict it finds, and true
        /// otherwise, including when no process state component is found. It also edits the
        /// component in place, and those edits stay even when it returns false.
        /// </summary>
        private bool CheckProcessStateFlags()
        {
            //We need to check a few conditions before enabling the Save button on the Process State page.
            bool hasNoErrors = true;
            // Null means no process state is being edited, so nothing is checked and the method
            // returns true.
            var processState = (ILicenseProcessState)this.CompList.GetByID(m_LicenseProcessState);
            if (processState != null)
            {
                // get the main properties we need to check
                bool initState = false;
                bool finalState = false;
                // A missing state value leaves the flag false. The value is read once for the null
                // test and again for the cast.
                if (GetStateValue("InitialLicenseMilestone") != null)
                {
                    initState = (bool)GetStateValue("InitialLicenseMilestone");
                }
                if (GetStateValue("FinalLicenseMilestone") != null)
                {
                    finalState = (bool)GetStateValue("FinalLicenseMilestone");
                }
                // Read before the branch split but used only by the license-type branch, to load
                // the sibling milestones.
                int licenseTypeKey = processState.LicenseType.LicenseTypeKey;

                // An endorsement milestone cannot also carry license milestone meaning. The
                // license-only fields are reset here, before any conflict check runs.
                if (processState.IsUsedForEndorsement)
                {
                    //user wants to use this for endorsements
                    //clear out any fields that have meaning just for license process states,
                    //if they are checked as the initial or final license process states
                    if (initState)
                        processState.IsInitialProcessState = false;
                    if (finalState)
                        processState.IsCompletedProcessState = false;

                    processState.BusinessLicenseStatus.Clear();
                    processState.LicenseStatusDateType = LicenseStatusDate.BlankValue;
                    processState.SetStatusDateOnce = false;
                    processState.IsLicenseExpirationDateCalculationRequired = false;
                    processState.IsLicenseNextRenewalDateCalculationRequired = false;
                    
                    //get Endorsement Type and check
                    ENDORSE_STATES endorState = ENDORSE_STATES.IInitFalse_ICompFalse_CInitFalse_CCompFalse;
                    // With no stored value the default has every part False, so both milestone
                    // flags below come out false.
                    if (GetStateValue("EndorsementMilestoneStates") != null)
                    {
                        endorState = (ENDORSE_STATES)GetStateValue("EndorsementMilestoneStates");
                    }

                    // True only for the six listed values, each of which has CInitTrue in its
                    // name. For example, IInitFalse_ICompTrue_CInitTrue_CCompFalse gives
                    // initMilestone true and compMilestone false.
                    bool initMilestone = (endorState == ENDORSE_STATES.IInitFalse_ICompFalse_CInitTrue_CCompFalse ||
                        endorState == ENDORSE_STATES.IInitFalse_ICompFalse_CInitTrue_CCompTrue ||
                        endorState == ENDORSE_STATES.IInitFalse_ICompTrue_CInitTrue_CCompFalse ||
                        endorState == ENDORSE_STATES.IInitFalse_ICompTrue_CInitTrue_CCompTrue ||
                        endorState == ENDORSE_STATES.IInitTrue_ICompFalse_CInitTrue_CCompFalse ||
                        endorState == ENDORSE_STATES.IInitTrue_ICompFalse_CInitTrue_CCompTrue);
                    bool compMilestone;
                    // True only for the six cases listed, each of which has CCompTrue in its name.
                    // Every other value, including the default, gives false.
                    switch (endorState)
                    {
                        case ENDORSE_STATES.IInitFalse_ICompFalse_CInitFalse_CCompTrue:
                        case ENDORSE_STATES.IInitFalse_ICompFalse_CInitTrue_CCompTrue:
                        case ENDORSE_STATES.IInitFalse_ICompTrue_CInitFalse_CCompTrue:
                        case ENDORSE_STATES.IInitFalse_ICompTrue_CInitTrue_CCompTrue:
                        case ENDORSE_STATES.IInitTrue_ICompFalse_CInitFalse_CCompTrue:
                        case ENDORSE_STATES.IInitTrue_ICompFalse_CInitTrue_CCompTrue:
                            compMilestone = true;
                            break;
                        default:
                            compMilestone = false;
                            break;
                    }

                    var endorType = (IEndorsementType)this.CompList.GetByID(m_EndorTypeCompId);
                    if (endorType != null)
                    {
                        // An empty, single-space or "None" code counts as no endorsement type.
                        // Either milestone request is then an error, and both messages can be
                        // shown.
                        if(endorType.Code.Length == 0 || endorType.Code == " " ||
                            endorType.Code == "None")
                        {
                            if (initMilestone)
                            {
                                this.OpenMessageBox("Cannot designate an Initial Milestone without an Endorsement Type");
                                hasNoErrors = false;
                            }
                            if (compMilestone)
                            {
                                this.OpenMessageBox("Cannot designate a Final Milestone without an Endorsement Type");
                                hasNoErrors = false;
                            }
                        }
                        else
                        {
                            if (endorType.Code.Length == 0 || endorType.Code == " " ||
                                endorType.Code == "None")
                            {
                                endorType.EndorsementTypeKey = 1;
                            }
                            else if (endorType.EndorsementTypeKey <= 1)
                            {
                                endorType.LoadByID();
                            }

                            //we have the endorstype loaded...if the requested Initial or Final Process State
                            // is one already loaded, then that is a warning
                            if (compMilestone && endorType.FinalProcessState.ProcessStateKey > 1 && 
                                endorType.FinalProcessState.ProcessStateKey != processState.ProcessStateKey)
                            {
                                this.OpenMessageBox("Endorsement already has a Final Milestone");
                                hasNoErrors = false;
                            }
                            else if (initMilestone && endorType.InitialProcessState.ProcessStateKey > 1 && 
                                endorType.InitialProcessState.ProcessStateKey != processState.ProcessStateKey)
                            {
                                this.OpenMessageBox("Endorsement already has an Initial Milestone");
                                hasNoErrors = false;
                            }
                        }
                    }
                }
                else
                {
                    // License milestones are compared with every other milestone of the same
                    // license type, loaded with its collections into a fresh component.
                    var ltype = ServerApplication.NewComponent(ApplicationTypeMoniker, null, this.CurrentUser) as ILicenseType;
                    if (ltype != null)
                    {
                        var rsl = Result.Success;
                        ltype.LicenseTypeKey = licenseTypeKey;
                        ltype.ProcessCollectionsRecursively = true;
                        rsl = ltype.LoadByKey();
                        // A failed load or no data skips the scan, so the method returns true.
                        if (rsl.IsSuccess && !rsl.IsNoDataFound)
                        {
                            // Stops at the first conflict, so at most one message is shown. For
                            // each item the completed flag is checked before the initial flag.
                            foreach (ILicenseProcessState item in ltype.LicenseProcessStates)
                            {
                                if (item.IsCompletedProcessState)
                                {
                                    if (finalState && item.ProcessStateKey != processState.ProcessStateKey)
                                    {
                                        this.OpenMessageBox("License Type already has a Completed Milestone");
                                        hasNoErrors = false;
                                        break;
                                    }
                                }
                                if (item.IsInitialProcessState)
                                {
                                    if (initState && item.ProcessStateKey != processState.ProcessStateKey)
                                    {
                                        this.OpenMessageBox("License Type already has an Initial Milestone");
                                        hasNoErrors = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return hasNoErrors;
        }
        /// <summary>
        /// Handles Save on the milestone page. It closes the modal view only when every check
        /// passes; otherwise it leaves the page open with a message and returns a result.
        /// </summary>
        public Result OnProcessStateSave()
        {
            var result = Result.Success;
            Result validateresult = Result.Success;
            try
            {
                ILicenseProcessState processState = (ILicenseProcessState)this.CompList.GetByID(m_LicenseProcessState);
                if (processState != null)
                {
                    // The default next state is given the license type and reloaded before
                    // validation runs.
                    processState.DefaultNextState.LicenseType = processState.LicenseType;
                    processState.DefaultNextState.LoadByID();
                }
                //test for user keyed fields no errors and control field rules ok
                //then inform what screen to close
                if (this.ValidatePageControls() && CheckProcessStateFlags() && processState != null)
                {
                    if (!processState.IsUsedForEndorsement)
                    {
                        // The status is loaded on demand so that its Code is filled in. An empty
                        // code skips ValidateStatusCode, leaving validateresult as Success.
                        if (!processState.BusinessLicenseStatus.IsLoaded)
                        {
                            processState.BusinessLicenseStatus.Load();
                        }
                        if (processState.BusinessLicenseStatus.Code.Length > 0)
                        {
                            validateresult = processState.LicenseType.ValidateStatusCode(processState.BusinessLicenseStatus);
                        }
                        if (validateresult.IsSuccess == false)
                        {
                            this.SetValidationMessage("ebApplicationStatus", validateresult.Description);
                            // On an invalid status the message is attached to the status control,
                            // and the still-successful result is returned without closing the
                            // view.
                            return result;
                        }
                        else
                        {
                            // A license milestone carries no endorsement status, so both
                            // endorsement fields are blanked.
                            processState.EndorsementStatus = LicenseEndorsementStatus.BlankValue;
                            processState.EndorsementStatusDate = LicenseEndorsementStatusDate.Blank;
                        }
                    }
                    if (GetFormulaString("ebNextStateFormula") == "")
                    {
                        // A blank formula or default next state is cleared and its key set to 1.
                        // That is the value the > 1 tests in this file treat as not assigned.
                        processState.NextStateFormula.Clear();
                        processState.NextStateFormula.HandlerKey = 1;
                    }
                    if ((string)GetControlValue("ebDefaultNextState") == "")
                    {
                        processState.DefaultNextState.Clear();
                        processState.DefaultNextState.ProcessStateKey = 1;
                    }
                    // If "CurrentMode" was never saved, ToString throws and the catch below shows
                    // the error. Update mode skips the duplicate-code check.
                    var mode = GetStateValue("CurrentMode").ToString();
                    if (mode == "Update")
                    {
                        return this.CloseModalView("UpdateProcessState");
                    }

                    // A null control value makes Trim throw, and that exception is also reported
                    // by the catch.
                    string pstateid = (string)GetControlValue("ebProcessState");
                    pstateid = pstateid.Trim();

                    //the ProcessStateKey will be 0
                    ILicenseProcessState pstate = (ILicenseProcessState)ServerApplication.NewComponent(ProcessStateMoniker, null, this.CurrentUser);
                    if (pstate != null)
                    {
                        pstate.Code = pstateid;
                        result = pstate.LoadByID();
                        // In add mode, a fresh component is loaded by the trimmed code. A
                        // successful load that is not NoDataFound means the code is taken, so the
                        // message shows and the view stays open.
                        if (result.IsSuccess && result != Result.NoDataFound)
                        {
                            this.OpenMessageBox("Milestone " + pstateid + " already exists.");
                            return result;
                        }
                    }

                    // Only a new, unique code reaches this point, and it closes the view as an
                    // add.
                    result = this.CloseModalView("AddProcessState");
                }
            }
            catch (Exception ex)
            {
                this.OpenErrorBox(ex);
            }
            return result;
        }
        /// <summary>
        /// Reloads the status checks of the current milestone and refreshes their grid. It returns
        /// the result of the last load, or Success when no grid or valid code is found.
        /// </summary>
        public Result OnLicenseProcessStateRefreshGrid()
        {
            var result = Result.Success;
            //load up the Status Checks Grid
            ILicenseProcessState pstate = (ILicenseProcessState)this.CompList.GetByID(m_LicenseProcessState);
            // An empty or single-space code means there is no milestone to show checks for.
            if (pstate != null && pstate.Code.Length > 0 && pstate.Code.CompareTo(" ") != 0)
            {
                var grids = GetGridName("gLicenseStatusChecks");
                if (grids != null && grids.Length > 0)
                {
                    result = pstate.LoadByKey();//got to do this for some reason to be able to get the data
                    if (result.IsSuccess)
                    {
                        // Runs only if the reload by key succeeded. The grid is refreshed either
                        // way.
                        result = pstate.ProcessStateStatusChecks.Load();
                    }
                    var grid = (GridState)this.GetControlValueContaining(grids);
                    if (grid != null)
                    {
                        grid.Refresh(true);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Adds the selected business Log process type to the assigned business process manager tree
        /// </summary>
        public Result AddProcessState()
        {
            // On a successful commit, the license type's child nodes in the tree are rebuilt.
            Result result = Result.Success;
            try
            {
                var selectedNode = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;

                // With no node selected, the method returns Success and saves no "CurrentPage".
                if (selectedNode == null)
                    return result; //do nothing more until user makes some use of this feature

                //create our new state
                ILicenseProcessState pstate = (ILicenseProcessState)this.CompList.GetByID(m_LicenseProcessState);
                if (pstate != null)
                {
                    // The license type key is the text from index 4 up to the first '@' in the
                    // node id. For "abcd25@x" that is Substring(4, 6 - 4), which gives "25". With
                    // no '@' the length is negative, and a non-numeric part fails to parse. Both
                    // throw before the transaction starts and reach the outer catch.
                    pstate.LicenseType.LicenseTypeKey = int.Parse(selectedNode.ActionNodeId.Substring(4, selectedNode.ActionNodeId.IndexOf("@") - 4));
                    // Everything after this, including the endorsement link and the type update,
                    // is committed or rolled back as one unit.
                    pstate.BeginTransaction();

                    pstate.AddedBy = this.CurrentUser.UserName;
                    pstate.AddedDateTime = DateTime.Now;
                    try
                    {
                        //put pstate into DB if needed
                        //NOTE: if this pstate was already in the DB this just 'touches' it
                        pstate.ProcessCollectionsRecursively = true;
                        if (result.IsSuccess)
                        {
                            //user has to be made aware of any problems that were trapped by
                            //the constraint check
                            result = pstate.AddConstraints();
                        }
                        if(result.IsSuccess)
                            result = pstate.Add();
                        // Endorsement milestones are also recorded on the endorsement type, as a
                        // link row and, if requested, as its initial or final milestone.
                        if (result.IsSuccess && pstate.IsUsedForEndorsement)
                        {
                            //we need to keep track of the state in the parent endortype
                            var endorType = (IEndorsementType)this.CompList.GetByID(m_EndorTypeCompId);
                            if (endorType != null)
                            {
                                var endorState = (IEndorsementProcessState)
                                    ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.EndorsementProcessState", 
                                    null, this.CurrentUser);
                                var endorStates = ENDORSE_STATES.IInitFalse_ICompFalse_CInitFalse_CCompFalse;
                                if (GetStateValue("EndorsementMilestoneStates") != null)
                                {
                                    endorStates = (ENDORSE_STATES)GetStateValue("EndorsementMilestoneStates");
                                }
                                if (endorState != null)
                                {
                                    // Keys of 1 or less are treated as no endorsement type, so no
                                    // link is added and result stays as returned by Add.
                                    if (endorType.EndorsementTypeKey > 1)
                                    {
                                        endorState.ProcessState = pstate;
                                        endorState.EndorsementType = endorType;
                                        result = endorState.AddEndorsementProcessState();
                                        if (result.IsSuccess)
                                        {
                                            //handle Init/Final ProcessState
                                            if (endorStates == ENDORSE_STATES.IInitFalse_ICompFalse_CInitTrue_CCompFalse ||
                                                endorStates == ENDORSE_STATES.IInitFalse_ICompFalse_CInitTrue_CCompTrue ||
                                                endorStates == ENDORSE_STATES.IInitFalse_ICompTrue_CInitTrue_CCompFalse ||
                                                endorStates == ENDORSE_STATES.IInitFalse_ICompTrue_CInitTrue_CCompTrue ||
                                                endorStates == ENDORSE_STATES.IInitTrue_ICompFalse_CInitTrue_CCompFalse ||
                                                endorStates == ENDORSE_STATES.IInitTrue_ICompFalse_CInitTrue_CCompTrue)
                                            {
                                                endorType.InitialProcessState = pstate;
                                            }
                                            // The same six values that CheckProcessStateFlags
                                            // treats as a final milestone request. Any other value
                                            // leaves FinalProcessState unchanged.
                                            switch (endorStates)
                                            {
                                                case ENDORSE_STATES.IInitFalse_ICompFalse_CInitFalse_CCompTrue:
                                                case ENDORSE_STATES.IInitFalse_ICompFalse_CInitTrue_CCompTrue:
                                                case ENDORSE_STATES.IInitFalse_ICompTrue_CInitFalse_CCompTrue:
                                                case ENDORSE_STATES.IInitFalse_ICompTrue_CInitTrue_CCompTrue:
                                                case ENDORSE_STATES.IInitTrue_ICompFalse_CInitFalse_CCompTrue:
                                                case ENDORSE_STATES.IInitTrue_ICompFalse_CInitTrue_CCompTrue:
                                                    endorType.FinalProcessState = pstate;
                                                    break;
                                            }

                                            // Merges the link result with the type update result
                                            // through Result's + operator. The merged result
                                            // decides commit or rollback below.
                                            result = result + endorType.UpdateEndorsementType();
                                        }
                                    }
                                }
                                else
                                {
                                    // The endorsement process state component could not be
                                    // created. This critical result forces the rollback below.
                                    result = new Result(4144006L, ResultSeverity.Critical,
                                        "Endorsement process state update failure.");
                                }
                            }
                        }
                        if (result.IsSuccess)
                        {
                            pstate.CommitTransaction();
                            result = PopulateChildNodes(selectedNode.ActionNodeId);
                            // Marks the applet as having no unsaved changes, only after the
                            // commit.
                            this.IsClean = true;
                        }
                        else
                        {
                            // Any failing result from constraints, add, link or type update undoes
                            // the whole transaction.
                            pstate.RollBackTransaction();
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception inside the transaction is rolled back, then reported.
                        // Execution carries on to save "CurrentPage".
                        pstate.RollBackTransaction();
                        this.OpenErrorBox(ex);
                    }
                }
                // Runs after both commit and rollback, but not after the early return or an
                // exception caught by the outer handler.
                this.SaveStateValue("CurrentPage", "LicenseProcessManagerTree.aspx");
            }
            catch (Exception ex)
            {
                this.OpenErrorBox(ex);
            }
            return result;
        }
    }
}
