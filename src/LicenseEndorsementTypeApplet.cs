/*
 * Drives a modal page that creates or edits one endorsement type under a license type, along with
 * its milestone (process state) links and the access groups named after its code. The calling
 * applet hands InitView an ArrayList. The components go into CompList under fixed IDs, and the
 * mode and milestone settings go into state values that InitialLoad, the popup callbacks and
 * OnSaveEndorsementType read back later. Popup launchers store the ID of the control that raised
 * them in session under SessionPopupSource; their close callbacks take that ID out again and write
 * the chosen value into that control. Saving writes the endorsement type, then each link held in
 * the pending process-state collection, then creates or renames the matching access group;
 * cancelling a type whose key is 1 or less deletes the process states already linked to it.
 */
namespace Welririx.CDR.BusinessLicense
{
    using System;
    using System.Collections;
    using System.Web.UI;
    
    using Welririx.Common;
    using Welririx.Common.Types;
    using Welririx.Core;
    using Welririx.Core.AccessControl;
    using Welririx.Core.Business;
    using Welririx.UI.Inquiry;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Events;
    using Welririx.UI.Web.Controls;
    using Security;

    /// <summary class="code-comment">
    /// Provides the ability to insert and update information related to Endorsement Types.
    /// </summary>
    public class LicenseEndorsementTypeApplet : ChildVisualApplet
    {
        #region constants

        // State Values
        private const string m_IsNew = "IsNew";
        /// <summary>
        /// State key for the process state key taken from the fourth InitView argument; InitView
        /// always saves it, using 1 when only three arguments arrive.
        /// </summary>
        private const string m_ProcState = "ProcState";
        /// <summary>
        /// State key for the milestone flag. InitView stores it only when it receives exactly five
        /// arguments, and InitialLoad treats a missing value as false.
        /// </summary>
        private const string m_IsMilestoneEndorsement="IsMilestoneEndorsement";
        private const string m_PROCESSMANAGER_TREE_ID = "trProcessManagerTree";
       
        // State Values
        private const string m_CREATEPAGETITLE = "Create Endorsement Type Page";
        private const string m_EDITPAGETITLE = "Edit Endorsement Type Page";

        // Component IDs
        private const string m_EndorsementType = "EndorsementType";
        /// <summary>
        /// CompList ID of the pending endorsement process-state collection. SetDefaultValues
        /// creates it, the milestone add callback and AddEndorsementProcessStateToCollection put
        /// links into it, and OnSaveEndorsementType writes each link it holds.
        /// </summary>
        private const string m_EndProcessCollection="EndorsementProcessStateCollection";
        private const string m_EndorsementTypes = "EndorsementTypes";

        // Components Monikers
        private const string EndorsementTypeMoniker = "Welririx.CDR.BusinessLicense.EndorsementType";
        private const string LicenseProcessStateMoniker = "Welririx.CDR.BusinessLicense.LicenseProcessState";
        private const string LicenseTypeMoniker = "Welririx.CDR.BusinessLicense.LicenseType";
        /// <summary>
        /// Child applet opened by OnZoomMilestone with a process state key and license type, and by
        /// OnAddMilestone with only the license type; each call gives it a different close
        /// callback.
        /// </summary>
        private const string LicenseEndorsementTypeMilestoneAppletMoniker = "Welririx.CDR.BusinessLicense.LicenseEndorsementTypeMilestoneApplet";
        
        // Page path relative to assembly.
        private const string m_DEFAULTPATH = "CDR/LicenseApplication/";
        /// <summary>
        /// CompList ID of the parent license type from the first InitView argument. OnAddMilestone
        /// registers a new empty license type under it when none is present, and
        /// OnSaveEndorsementType stops with NotFound without it.
        /// </summary>
        private const string m_LicenseType = "LicenseType";
        private const string DialogTitle = "Endorsement Type";
        private const string FeeCalcPopupTitle = "Formula Popup";
        private const string POPUPTITLE = "Endorsement Type";

        // Text Value
        private const string m_ENDORSEMENTTYPECOLLECTION_ID = "EndorsementTypeCollection";
        private const string m_ENDORSEMENTTYPE_ID = "EndorsementType";
        private const string m_CLASSNAME = "ClassName";

        // Constants for Endorsement Type Access Groups, other use
        private const int m_EndorsementTypeSourceAccessGroupKey = 3411;  //Endorsement Type

        #endregion

        private const string InspectionDetailTypeMoniker = "Welririx.CDR.BusinessLicense.EndorsmentType";
        private const string EndorsementTypePopupAppletMoniker = "Welririx.CDR.BusinessLicense.LicenseEndorsementTypeApplet";
        /// <summary>
        /// Process state picker shared by ProcessStatePopup and ProcessStateEndorsementPopup; both
        /// route its result through EndorsementAddOnPopupClosed.
        /// </summary>
        private const string ProcessStatePopupAppletMoniker = "Welririx.CDR.BusinessLicense.LicenseProcessStatePopupApplet";
        private const string FeeCalcPopupAppletMoniker = "Welririx.CDR.BusinessLicense.LicenseFeeSetupCalcIDPopupApplet";
        private const string LicenseApplicationMoniker = "Welririx.CDR.BusinessLicense.LicenseApplication";
        private const string EndorsementTypeClassExtension = ".CDR.BusinessLicense.EndorsementType";
        /// <summary>
        /// Appended to PagePath when InitView opens the modal edit window.
        /// </summary>
        private const string EndorsementEditPage = "/LicenseEndorsementEdit.aspx";
        
        // Property - To store the source ID of the popup.
        protected string SessionPopupSource
        {
            get
            {
                // The instance ID prefix keeps one applet instance's pending popup source apart
                // from another's in the same session. ProcessStatePopup,
                // ProcessStateEndorsementPopup and OnConditionFormulaPopup write VContext.SourceID
                // under this key before opening their popup; the close callbacks and
                // CleanUpStateSettings remove it.
                return VContext.InstanceId + "_SOURCE";
            }
        }

        /// <summary>
		/// Set Default Values on the component.
		/// </summary>
		/// <returns>Welririx.Core.Result</returns>
        protected override Result SetDefaultValues()
        {
            Result lResult = Result.Success;

            try
            {
                // The base result is what this method returns; an exception below is reported
                // through OpenErrorBox and does not change it.
                lResult = base.SetDefaultValues();

                // Clear the dynamic comp list from base.
                if (CompList != null)
                {
                    CompList.Clear();
                }
                // A new, empty endorsement type is registered here so that lookups by
                // m_EndorsementType find a component even when the caller passes null as the
                // second InitView argument.
                IEndorsementType lEndorsementType = (IEndorsementType)ServerApplication.NewComponent(EndorsementTypeMoniker, null, CurrentUser);
                if (lEndorsementType != null)
                {
                    CompList.Add(lEndorsementType, m_EndorsementType);
                }

                // Starts with no links. The initial and final milestones and any milestone added
                // through the grid are collected here until OnSaveEndorsementType writes them.
                IEndorsementProcessStateCollection lEndProcessCollection = (IEndorsementProcessStateCollection)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.EndorsementProcessStateCollection", null, CurrentUser);
                if (lEndProcessCollection != null)
                {
                    CompList.Add(lEndProcessCollection, m_EndProcessCollection);
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }

            return lResult;
        }

        /// <summary>
		/// Clean up session settings after unload finishes
		/// </summary>
        protected override void CleanUpStateSettings()
		{
            // Each state value this applet writes is cleared, and so is the session popup key. A
            // later instance therefore starts without a stale mode, milestone flag, deleted-page
            // flag, class name or popup source.
            base.CleanUpStateSettings();
            
            ClearStateValue("CurrentPage");
            ClearStateValue("IsPageDeleted");
            ClearStateValue(m_IsNew);
            ClearStateValue(m_CLASSNAME);
            ClearStateValue(m_ProcState);
            ClearStateValue(m_IsMilestoneEndorsement);
            VContext.Session.Remove(SessionPopupSource);
		}

        /// <summary>
        /// Retrieve State Settings 
        /// </summary>
        /// <returns>Welririx.Core.Result</returns>
		protected override Result RetrieveStateSettings()
        {
            // Adds nothing to the base; this applet's own values are read with GetStateValue where
            // they are needed.
            Result lResult = base.RetrieveStateSettings();
            return lResult;
        }

        /// <summary>
        /// Save State settings
        /// </summary>
        /// <param name="final"></param>
        protected override void SaveStateSettings(bool final)
        {
            base.SaveStateSettings(final);
        }

        private NavigationBar findNavBar(Control cont)
        {
            if (cont is NavigationBar)
                return cont as NavigationBar;
            if (cont.HasControls())
            {
                for (int curIndex = 0; curIndex < cont.Controls.Count; curIndex++)
                {
                    NavigationBar foundNN = findNavBar(cont.Controls[curIndex]);
                    if (foundNN != null)
                        return foundNN;
                }
            }
            return null;
        }// findNavBar


        /// <summary>
        /// Initialize this Child Applet, bringing information in from the calling Applet.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public override Result InitView(object parameters)
		{
            Result lResult = Result.Success;
            
			// Reset on each initialisation; only EndorsementDetailWizardClosed sets it to true,
			// and only when the detail wizard reports a delete.
			SaveStateValue("IsPageDeleted", false);
            
            // The cast sits before the try block, so parameters of a type other than ArrayList
            // throw to the caller instead of reaching OpenErrorBox. Null parameters skip to the
            // warning at the end.
            ArrayList args = (ArrayList)parameters;
            if (args != null)
            {
                try
                {
                    // Expected layout: [0] license type, [1] endorsement type, [2] mode text,
                    // optional [3] int process state key, optional [4] bool milestone flag. Any
                    // other count sets nothing, opens no window and still returns Success.
                    if (args.Count >= 3 && args.Count <= 5)
                    {
                        #region License Type

                        // A null license type is accepted and simply not registered;
                        // OnSaveEndorsementType then fails with NotFound unless OnAddMilestone
                        // registered one meanwhile.
                        ILicenseType oLicenseType = (ILicenseType)args[0];
                        if (oLicenseType != null)
                        {
                            CompList.Add(oLicenseType, m_LicenseType);
                        }

                        #endregion

                        #region IsMilestoneEndorsement,ProceddState Value
                        bool lIsMilestoneEndorsement = false;
                        // With four arguments the flag stays false and no state value is written,
                        // so InitialLoad also reads it as false.
                        if (args.Count == 5)
                        {
                            lIsMilestoneEndorsement = (bool)args[4];
                            SaveStateValue(m_IsMilestoneEndorsement,lIsMilestoneEndorsement);
                        }
                        // Defaults to 1 when no key is passed. Three arguments give 1, while four
                        // arguments with args[3] = 7 give 7.
                        int nProcState = 1;
                        if (args.Count >= 4)
                        {
                            nProcState = (int)args[3];
                        }
                        
                        SaveStateValue(m_ProcState, nProcState);

                        #endregion

                        #region Endorsement Type

                        IEndorsementType oEndType = (IEndorsementType)args[1];

                        
                        if (oEndType != null)
                        {
                            // The add-on process state is loaded only for a milestone endorsement
                            // with a key above 1. Five arguments with args[3] = 1, the same as the
                            // default, leave AddOnProcessState untouched.
                            if (lIsMilestoneEndorsement && nProcState > 1)
                            {
                                oEndType.AddOnProcessState.ProcessStateKey = nProcState;
                                oEndType.AddOnProcessState.LoadByKey();
                            }
                            // The caller's type is registered under the same ID that
                            // SetDefaultValues used for its empty type.
                            CompList.Add(oEndType, m_EndorsementType);
                        }

                        #endregion

                        #region IsNew

                        //saving add/edit
                        if (args[2].ToString() == "Add")
                        {
                            // Only the exact text "Add" marks a new type. Any other value, such as
                            // "Edit", stores false, which OnSaveEndorsementType reads as edit
                            // mode. A null third argument throws and is reported through
                            // OpenErrorBox.
                            SaveStateValue(m_IsNew, true);
                        }
                        else
                        {
                            SaveStateValue(m_IsNew, false);
                        }

                        #endregion

                        // Opened only after every state value above is saved, so the page's load
                        // and InitialLoad can read them.
                        lResult = OpenModalWindow(this.PagePath + EndorsementEditPage, 850, 836, DialogTitle);
                    }
                }
                catch (Exception ex)
                {
                    OpenErrorBox(ex);
                }
			}
            else
            {
                // Null parameters produce a warning with ArgumentsInvalidCount, and no window is
                // opened.
                lResult = new Result((long)AppErrorCodes.ArgumentsInvalidCount, ResultSeverity.Warning, "No associated license type provided.");
            }
            

            return lResult;
		}

        protected override Result InitialLoad()
        {
            Result lResult = Result.Success;
            bool blIsMilestoneEndorsement=false;
            // The base load runs first. If it fails, the status list is not filled, but the
            // control disabling below still runs.
            lResult = base.InitialLoad();
             // Initialize Default Status dropdown box.
            if (lResult.IsSuccess)
            {
                // This control is found by its decorated name, while the edit boxes below are
                // looked up by their plain IDs.
                DropDownBox ddbDefaultStatus = (DropDownBox)this.FindControl(GetDecoratedName("ddbDefaultStatus"));
                if (ddbDefaultStatus != null)
                {
                    DropDownItem oPendingApprovalItem = new DropDownItem();
                    DropDownItem oApprovedItem = new DropDownItem();
                    DropDownItem oRevokedItem = new DropDownItem();

                    if (oPendingApprovalItem != null && oApprovedItem != null && oRevokedItem != null)
                    {
                        // Each item uses the status enum name as both text and value, so the
                        // chosen default status is one of Submitted, Approved or Revoked.
                        oPendingApprovalItem.ID = "dbis0";
                        oPendingApprovalItem.Text = LicenseEndorsementStatus.Submitted.ToString();
                        oPendingApprovalItem.Value = LicenseEndorsementStatus.Submitted.ToString();
                        ddbDefaultStatus.AddItem(oPendingApprovalItem);

                        oApprovedItem.ID = "dbis1";
                        oApprovedItem.Text = LicenseEndorsementStatus.Approved.ToString();
                        oApprovedItem.Value = LicenseEndorsementStatus.Approved.ToString();
                        ddbDefaultStatus.AddItem(oApprovedItem);

                        oRevokedItem.ID = "dbis2";
                        oRevokedItem.Text = LicenseEndorsementStatus.Revoked.ToString();
                        oRevokedItem.Value = LicenseEndorsementStatus.Revoked.ToString();
                        ddbDefaultStatus.AddItem(oRevokedItem);
                    }
                    // Index 0 picks Submitted, the first item added.
                    ddbDefaultStatus.SelectedIndex = 0;
                }
            }

            // A missing value, as when InitView had fewer than five arguments, leaves the flag
            // false.
            if (GetStateValue(m_IsMilestoneEndorsement) != null)
            {
                blIsMilestoneEndorsement = (bool)GetStateValue(m_IsMilestoneEndorsement);
            }
          
            if (blIsMilestoneEndorsement)
            {
                // For a milestone endorsement the add-on milestone box is made read-only, because
                // InitView already loaded AddOnProcessState from the caller's key.
                EditBox edbAddOnMilestone = (EditBox)FindControl("ebAddOnMilestone");
                if (edbAddOnMilestone != null)
                {
                    edbAddOnMilestone.Enabled = false;
                }
            }
            // There is no null check here; SetDefaultValues or InitView must already have
            // registered an endorsement type under this ID.
            IEndorsementType lEndType = (IEndorsementType)CompList.GetByID(m_EndorsementType);
            // The test of a key of 1 or less is the same one OnCloseEndorsementType uses before
            // deleting linked process states; here it disables the initial and final milestone
            // boxes.
            if (lEndType.EndorsementTypeKey <= 1)
            {
                EditBox edbInitialProcessState = (EditBox)FindControl("ebInitialProcessState");
                if (edbInitialProcessState != null)
                {
                    edbInitialProcessState.Enabled = false;
                }
                EditBox edbFinalMilestone = (EditBox)FindControl("ebFinalMilestone");
                if (edbFinalMilestone != null)
                {
                    edbFinalMilestone.Enabled = false;
                }
            }
            return lResult;
        }

        #region Milestone CRUD

        /// <summary>
        /// Close callback of the milestone applet opened by OnZoomMilestone. It does nothing unless
        /// info holds at least one value and both the milestone grid state and the endorsement type
        /// are found.
        /// </summary>
        public Result EndorsementZoomMilestoneGridPopupClose(params object[] info)
        {
            Result lResult = Result.Success;
            if (info != null && info.Length > 0)
            {
                GridState lgdEndMilestone = (GridState)GetControlValue("gdMilestone");
                IEndorsementType lEndorsementType = (IEndorsementType)CompList.GetByID(m_EndorsementType);

                if (lgdEndMilestone != null && lEndorsementType != null)
                {
                    int nProcessStateKey=(int)info[0];

                    // info[0] must be an int process state key. Only the first link whose process
                    // state has that key is reloaded, so its grid row shows the stored data; for
                    // example, key 42 reloads the first matching link and the loop stops. With no
                    // match nothing is reloaded.
                    foreach(IEndorsementProcessState oEndProcessState in lEndorsementType.ProcessStates)
                    {
                        if(oEndProcessState.ProcessState.ProcessStateKey==nProcessStateKey)
                        {
                            oEndProcessState.LoadByKey();
                            break;
                        }     
                    }
                    // The grid is refreshed whether or not a link matched.
                    lgdEndMilestone.Refresh(true);
                }
            }
            return lResult;
        }

        /// <summary>
        /// Launch the Process State Detail Applet in edit mode.
        /// </summary>
        /// <returns></returns>
        public Result OnZoomMilestone(params object[] parameters)
        {
            Result status = Result.Success;
            ILicenseProcessState lProcState = (ILicenseProcessState)ServerApplication.NewComponent(LicenseProcessStateMoniker, null, CurrentUser);
            if (lProcState != null)
            {
                // parameters[0] must be the int key of the process state row being zoomed. The
                // state is loaded fresh so that its license type can be passed on.
                lProcState.ProcessStateKey = (int)parameters[0];
                lProcState.LoadByKey();
                // Here the milestone applet gets [process state key, license type], while
                // OnAddMilestone passes only the license type.
                object[] objArgs = new object[2] { lProcState.ProcessStateKey,lProcState.LicenseType};
               status= CallChildApplet(LicenseEndorsementTypeMilestoneAppletMoniker,new EventDelegate(EndorsementZoomMilestoneGridPopupClose),  objArgs);
            }
            return status;
        }
    
        public Result OnAddMilestone()
        {
            Result status = Result.Success;
            // When InitView received no license type, an empty one is created and registered, so
            // the milestone applet and later CompList lookups have a component to work with.
            ILicenseType lLicType = (ILicenseType)CompList.GetByID(m_LicenseType);
            if (lLicType == null)
            {
                lLicType = (ILicenseType)NewComponent(LicenseTypeMoniker);
                CompList.Add(lLicType, m_LicenseType);
            }
            status = CallChildApplet(LicenseEndorsementTypeMilestoneAppletMoniker,new EventDelegate(EndorsementAddOnMilestoneGridPopupClose), new object[] { lLicType });
            return status;
        }
        /// <summary>
        /// Close callback for OnAddMilestone. info[0] must be the int key of the chosen process
        /// state. A link between that state and the current endorsement type is written to the
        /// database at once rather than at save.
        /// </summary>
        public Result EndorsementAddOnMilestoneGridPopupClose(params object[] info)
        {
            Result lResult = Result.Success;
            if (info != null && info.Length > 0)
            {
                IEndorsementProcessStateCollection lColEndProcess = (IEndorsementProcessStateCollection)CompList.GetByID(m_EndProcessCollection);
                if (lColEndProcess != null)
                {
                    IEndorsementProcessState lEndProcessState = (IEndorsementProcessState)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.EndorsementProcessState", null, CurrentUser);
                    IEndorsementType lEndType = (IEndorsementType)CompList.GetByID(m_EndorsementType);
                    if (lEndProcessState != null && lEndType != null)
                    {
                        int ProcesssStateKey = (int)info[0];
                        lEndProcessState.ProcessState.ProcessStateKey = ProcesssStateKey;
                        lEndProcessState.ProcessState.LoadByKey();
                        lEndProcessState.EndorsementType = lEndType;
                        lResult = lEndProcessState.AddEndorsementProcessState();
                        
                        // Only a link that was written goes into the pending collection and the
                        // type's ProcessStates. OnSaveEndorsementType later calls
                        // AddEndorsementProcessState for each entry of that collection, this one
                        // included. OnCloseEndorsementType deletes the entries of ProcessStates
                        // when the type key is 1 or less.
                        if (lResult.IsSuccess)
                        {
                            lColEndProcess.Add(lEndProcessState);
                            // The result of adding to ProcessStates replaces the database result,
                            // so the grid refresh below depends on it.
                            lResult = lEndType.ProcessStates.Add(lEndProcessState);
                        }
                        if (lResult.IsSuccess)
                        {
                            GridState lgdEndMilestone = (GridState)GetControlValue("gdMilestone");
                            if (lgdEndMilestone != null)
                            {
                                lgdEndMilestone.Refresh(true);
                            }
                        }
                    }
                }
            }   
            return lResult;
        }

        #endregion

        #region Popup functions
               
        #region Popup Specific Code
       
        /// <summary>
        /// Process the returned settings from the component popup.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public Result EndorsementAddOnPopupClosed(params object[] info)
        {
            // Shared close callback of the two process state popups.
            Result status = Result.Success;
            if (VContext.Session[SessionPopupSource] != null)
            {
                string sourceControl = (string)VContext.Session[SessionPopupSource];
                // The source ID is removed before the result is examined, so a popup closed
                // without a selection leaves no stale source for the next popup.
                VContext.Session.Remove(SessionPopupSource);

                // info[0] is expected to be the popup's GridState. The selected key, converted to
                // a string, becomes the value of the control that opened the popup.
                if (info.Length > 0)
                {
                    GridState grid = (info[0] as GridState);

                    if (grid.SelectedKey != null)
                    {
                        // Save the returned data.
                        status = SetControlValue(sourceControl, Converter.CastToString(grid.SelectedKey));
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Display the Process State Search Page so the user can select a different attirbutes.
        /// </summary>
        /// <returns></returns>
        public Result ProcessStatePopup()
        {
            // Popup arguments are [true, license type key, 1]; if no license type is registered,
            // slot 1 stays null. A license type that is not yet loaded is loaded before its key is
            // read.
            Result lResult = Result.Success;
            object[] lcolProcState=new object[3];
            lcolProcState[0] = true;
            lcolProcState[2] = 1;
            ILicenseType lLicType = (ILicenseType)CompList.GetByID(m_LicenseType);
            if (lLicType != null)
            {
                if (!lLicType.IsLoaded)
                {
                    lLicType.LoadByKey();
                }
                lcolProcState[1] = lLicType.LicenseTypeKey;
            }
         
            // The raising control's ID is stored before the popup opens;
            // EndorsementAddOnPopupClosed reads it and removes it.
            VContext.Session[SessionPopupSource] = VContext.SourceID;
            lResult = CallChildApplet(ProcessStatePopupAppletMoniker, new EventDelegate(EndorsementAddOnPopupClosed), lcolProcState);
            return lResult;
        }
        /// <summary>
        /// Same popup and callback as ProcessStatePopup, but slot 2 carries the endorsement type
        /// component instead of 1. Slots 1 and 2 are filled only when both the license type and the
        /// endorsement type are registered.
        /// </summary>
        public Result ProcessStateEndorsementPopup()
        {
            Result lResult = Result.Success;
            object[] lcolProcState = new object[3];
            lcolProcState[0] = true;
            ILicenseType lLicType = (ILicenseType)CompList.GetByID(m_LicenseType);
            IEndorsementType lEndType = (IEndorsementType)CompList.GetByID(m_EndorsementType);
            if (lLicType != null && lEndType != null)
            {
                if (!lLicType.IsLoaded)
                {
                    lLicType.LoadByKey();
                }
                lcolProcState[1] = lLicType.LicenseTypeKey;
                lcolProcState[2] = lEndType;
               
            }
            VContext.Session[SessionPopupSource] = VContext.SourceID;
            lResult = CallChildApplet(ProcessStatePopupAppletMoniker, new EventDelegate(EndorsementAddOnPopupClosed), lcolProcState);
            return lResult;
        }
       

        /// <summary>
        /// method to update the access group name of endorsement type when updating endorsement type size
        /// </summary>
        /// <param name="endType">endorsement type component</param>
        private Result UpdateEndorsementTypeAccessGroup(ref IEndorsementType endType)
        {
            // Called from OnSaveEndorsementType in edit mode before UpdateEndorsementType, so
            // loading the type by key below still yields the stored code, which is compared with
            // the code about to be saved. Access names follow the path Application Types/<license
            // type>/Endorsement/<code>/<code>. A GetAccessId result above 0 counts as an existing
            // item.
            Result lResult = Result.Success;
            Result resultRO = Result.Success;

            try
            {
                if (endType != null)
                {
                    int isCurNameAlreadyUsed = 0;
                    int isNewNameAlreadyUsed = 0;

                    int ocurrences = 0;
                    // This second component is loaded by the same key, so it carries the stored
                    // values while endType carries the edited ones.
                    IEndorsementType endorsementType = (IEndorsementType)base.NewComponent(EndorsementTypeMoniker);
                    if (endorsementType != null)
                    {                        
                        endorsementType.EndorsementTypeKey = endType.EndorsementTypeKey;
                        endorsementType.LoadByKey();

                        // find out existing name.
                        isCurNameAlreadyUsed = CurrentUser.GetAccessId("CDR/Business License/Application Types/" + endorsementType.LicenseType.LicenseType + "/Endorsement/" +
                                                                       endorsementType.Code + "/" + endorsementType.Code, ref resultRO);
                        // find new name.
                        isNewNameAlreadyUsed = CurrentUser.GetAccessId("CDR/Business License/Application Types/" + endType.LicenseType.LicenseType + "/Endorsement/" +
                                                                        endType.Code + "/" + endType.Code, ref resultRO);

                        // Counts the types of the stored license type whose code equals the stored
                        // code; renaming is done only when this count is exactly 1.
                        foreach (IEndorsementType oComp in endorsementType.LicenseType.EndorsementTypes)
                        {
                            if (oComp.Code.CompareTo(endorsementType.Code) == 0)
                            {
                                ocurrences = ocurrences + 1;
                            }
                        }


                        // There are four outcomes. Same code: a group is created only if no item
                        // exists for it. New code whose item already exists: no change. New code,
                        // old item present and count 1: the old item and group are renamed. Any
                        // other case: a new group is added. For example, with stored code A, new
                        // code B, no item for B and one type coded A, the A item and group become
                        // B; with two types coded A, a new group B is added and A stays.
                        if (endorsementType.Code.CompareTo(endType.Code) != 0)
                        {
                            // When the new name already has an access item, no access change is
                            // made, whatever the count.
                            if (isNewNameAlreadyUsed > 0)
                            {
                                if (ocurrences == 1)
                                {
                                    // Target name already used Do nothing.
                                }
                            }
                            else
                            {
                                if (isCurNameAlreadyUsed > 0 && ocurrences == 1)
                                {
                                    // Do the update.
                                    lResult += UpdateTypeAccessGroup(isCurNameAlreadyUsed, endType.Code);
                                }

                                // --------------------------------------------------------
                                // Need to add Access Item for RO License Type/Endorsement.
                                // --------------------------------------------------------
                                else
                                {
                                    // Need Record Id for Access Item.
                                    int immedParentId = CurrentUser.GetAccessId("CDR/Business License/Application Types/" + endType.LicenseType.LicenseType + "/Endorsement/Endorsement", ref resultRO);
                                    // The parent item at Endorsement/Endorsement identifies the
                                    // group under which the new group is created; the new group's
                                    // contents are copied from the fixed source group.
                                    IAccessItem lGroupAccessItem = (IAccessItem)base.NewComponent("Welririx.Core.AccessControl.AccessItem");
                                    {
                                        if (lGroupAccessItem != null)
                                        {
                                            lGroupAccessItem.AccessId = immedParentId;
                                            lGroupAccessItem.LoadByKey();
                                            lGroupAccessItem.AccessGroup.LoadByKey();

                                            lResult += AddTypeAccessGroup(lGroupAccessItem.AccessGroup.AccessGroupKey, m_EndorsementTypeSourceAccessGroupKey, endType.Code);
                                        }
                                    }
                                }
                            }
                        }
                        else //same name. Could have been updating other data but we still need to ensure access items exist.
                        {
                            // --------------------------------------------------------
                            // Need to add Access Item for RO License Type/Endorsement.
                            // --------------------------------------------------------
                            if (isCurNameAlreadyUsed == 0)
                            {
                                // Need Record Id for Access Item.
                                int immedParentId = CurrentUser.GetAccessId("CDR/Business License/Application Types/" + endType.LicenseType.LicenseType + "/Endorsement/Endorsement", ref resultRO);
                                // Same creation as in the branch above, reached when the code is
                                // unchanged but no access item exists for it yet.
                                IAccessItem lGroupAccessItem = (IAccessItem)base.NewComponent("Welririx.Core.AccessControl.AccessItem");
                                {
                                    if (lGroupAccessItem != null)
                                    {
                                        lGroupAccessItem.AccessId = immedParentId;
                                        lGroupAccessItem.LoadByKey();
                                        lGroupAccessItem.AccessGroup.LoadByKey();

                                        lResult += AddTypeAccessGroup(lGroupAccessItem.AccessGroup.AccessGroupKey, m_EndorsementTypeSourceAccessGroupKey, endType.Code);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported through OpenErrorBox, and the result gathered so far is
                // returned.
                OpenErrorBox(ex);
            }

            return lResult;
        }

        /// <summary>
        /// method to modify/update the access group name and display name of endorsement type size
        /// </summary>
        /// <param name="nAccessId">access group id</param>
        /// <param name="sNewName">new endorsement type group name</param>
        /// <returns>Result</returns>
        private Result UpdateTypeAccessGroup(int nAccessId, string sNewName)
        {
            // The access item and its group are renamed inside one transaction. The group is
            // renamed only after the item update succeeds, and the transaction is committed only
            // when both succeed; otherwise it is rolled back.
            Result lResult = Result.Success;

            try
            {
                IAccessItem lAccessItem = (IAccessItem)base.NewComponent("Welririx.Core.AccessControl.AccessItem");
                if (lAccessItem != null)
                {
                    lAccessItem.AccessId = nAccessId;
                    lAccessItem.LoadByKey();
                    // The group is loaded along with the item because its name is changed too.
                    lAccessItem.AccessGroup.LoadByKey();

                    #region initialized for transaction
                    lAccessItem.BeginTransaction("Update Type Access Item");
                    #endregion

                    // set new access item name
                    lAccessItem.AccessName = sNewName;

                    lResult += lAccessItem.Update();

                    // set new access group name
                    if (lResult.IsSuccess)
                    {
                        lAccessItem.AccessGroup.AccessGroupName = sNewName;
                        lResult += lAccessItem.AccessGroup.Update();
                    }

                    #region transaction rollback
                    if (lResult.IsSuccess)
                    {
                        lAccessItem.CommitTransaction("Update Type Access Item");
                    }
                    else
                    {
                        lAccessItem.RollBackTransaction("Update Type Access Item");
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }

            return lResult;
        }

        #endregion

        #region UI Methods

        /// <summary>
        /// Save the Endorsement Type changes/additions to the database.
        /// </summary>
        /// <returns>Result</returns>
        public Result OnSaveEndorsementType()
        {
            // isEdit is the inverse of the IsNew state value from InitView; when no value is
            // stored, the save takes the add path.
            Result lResult = Result.Success;
            bool isEdit = false;

            
            if (GetStateValue(m_IsNew) != null)
            {
                isEdit = !(bool)GetStateValue(m_IsNew);
            }

            #region Main function starts
            try
            {
                // This collection is created empty and receives the new type only on the add path.
                // A null component stops the save with NotFound.
                IEndorsementTypeCollection lColEndType = (IEndorsementTypeCollection)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.EndorsementTypeCollection", null, CurrentUser);
                if (lColEndType == null)
                {
                    lResult = new Result((int)AppErrorCodes.NotFound, ResultSeverity.Error, "Could not load Endorsement Type Collection from component list.");
                }

                if (lResult.IsSuccess)
                {
                    // The parent license type is required. Its key scopes the duplicate check, the
                    // lookup by code and each process state lookup below.
                    ILicenseType litype = (ILicenseType)CompList.GetByID(m_LicenseType);
                    if (litype == null)
                    {
                        lResult = new Result((int)AppErrorCodes.NotFound, ResultSeverity.Error, "Could not load License Type Collection from component list.");
                    }

                    if (lResult.IsSuccess)
                    {
                        int nLicenseTypeKey = litype.LicenseTypeKey;
                        IEndorsementType lEndorsementType = (IEndorsementType)CompList.GetByID(m_EndorsementType);
                        if (lEndorsementType != null)
                        {
                            // A blank formula display name resets HandlerKey to 1, a value
                            // ConditionFormulaPopupClosed never stores because it accepts only
                            // keys above 1.
                            if (lEndorsementType.AddOnConditionFormula.HandlerDisplayName.Trim() == "")
                            {
                                lEndorsementType.AddOnConditionFormula.HandlerKey = 1;
                            }

                            // Get Endorsement Type from Database, or create a new one if it needs to be added.
                            IEndorsementType lEndType = (IEndorsementType)NewComponent(EndorsementTypeMoniker);
                            // In edit mode lEndType becomes the page's own component, so the key
                            // comparison further down matches. In add mode it is a fresh type
                            // looked up by license type key and code through LoadByID, and its
                            // resulting key decides below whether the add goes ahead.
                            if (lEndType != null)
                            {
                                if (isEdit)
                                {
                                    IEndorsementType editComp = (IEndorsementType)CompList.GetByID(m_EndorsementType);
                                    if (editComp != null)
                                    {
                                        lEndType = editComp;
                                    }
                                }
                                else
                                {
                                    lEndType.LicenseType.LicenseTypeKey = nLicenseTypeKey;
                                    lResult = lEndType.LicenseType.LoadByKey();
                                    lEndType.Code = lEndorsementType.Code;
                                    lResult = lEndType.LoadByID();
                                }

                                // In add mode only the LoadByID result decides whether anything
                                // below runs.
                                if (lResult.IsSuccess)
                                {
                                    #region Process State SetUp

                                    // Each of the add-on, initial and final process states is
                                    // loaded by its code within the parent license type when a
                                    // code is filled in, and is cleared otherwise. Only the
                                    // initial and final states are queued as links in the pending
                                    // collection.
                                    if (lEndorsementType.AddOnProcessState.Code.Length > 0)
                                    {
                                        lEndorsementType.AddOnProcessState.LicenseType.LicenseTypeKey = nLicenseTypeKey;
                                        lEndorsementType.AddOnProcessState.LicenseType.LoadByKey();
                                        lEndorsementType.AddOnProcessState.Load();
                                    }
                                    else
                                    {
                                        lEndorsementType.AddOnProcessState.Clear();
                                    }

                                    if (lEndorsementType.InitialProcessState.Code.Length > 0)
                                    {
                                        lEndorsementType.InitialProcessState.LicenseType.LicenseTypeKey = nLicenseTypeKey;
                                        lEndorsementType.InitialProcessState.LicenseType.LoadByKey();
                                        lEndorsementType.InitialProcessState.Load();
                                        AddEndorsementProcessStateToCollection(lEndorsementType.InitialProcessState, lEndorsementType);
                                    }
                                    else
                                    {
                                        lEndorsementType.InitialProcessState.Clear();
                                    }

                                    if (lEndorsementType.FinalProcessState.Code.Length > 0)
                                    {
                                        lEndorsementType.FinalProcessState.LicenseType.LicenseTypeKey =nLicenseTypeKey;
                                        lEndorsementType.FinalProcessState.LicenseType.LoadByKey();
                                        lEndorsementType.FinalProcessState.Load();
                                        AddEndorsementProcessStateToCollection(lEndorsementType.FinalProcessState, lEndorsementType);
                                    }
                                    else
                                    {
                                        lEndorsementType.FinalProcessState.Clear();
                                    }
                                    
                                    #endregion Process State SetUp

                                    #region Change to Component from CDS
                                    
                                    // Edit path, in this order: duplicate check over all types of
                                    // the license type, then access groups, then the type itself,
                                    // then the pending links.
                                    if (isEdit)
                                    {
                                        // Validate duplicates
                                        IEndorsementTypeCollection typeColl = (IEndorsementTypeCollection)
                                                              ServerApplication.NewComponent
                                                              ("Welririx.CDR.BusinessLicense.EndorsementTypeCollection", null,
                                                               this.CurrentUser);
                                        if (typeColl != null)
                                        {
                                            typeColl.LicenseType = lEndType.LicenseType.LicenseTypeKey;
                                            
                                            lResult += typeColl.Load();

                                            foreach (IEndorsementType checkComp in  typeColl)
                                            {
                                                // A duplicate is a type with a different key but the
                                                // same code. The first one found adds a
                                                // DBInvalidConcurrency error, shows a message and
                                                // ends the scan.
                                                if (checkComp.Code == lEndType.Code &&
                                                    checkComp.EndorsementTypeKey != lEndType.EndorsementTypeKey)
                                                {
                                                    lResult += new Result((long) AppErrorCodes.DBInvalidConcurrency, ResultSeverity.Error, "Duplicate Endorsement Type");
                                                    OpenMessageBox("Endorsement type " + lEndorsementType.Code + " with License type " + lEndorsementType.LicenseType.LicenseType + " already exists.");
                                                    break;
                                                }
                                            }

                                            if( lResult.IsSuccess )
                                            {
                                                if (lEndType.EndorsementTypeKey == lEndorsementType.EndorsementTypeKey)
                                                {
                                                    // Access groups are handled before
                                                    // UpdateEndorsementType so that
                                                    // UpdateEndorsementTypeAccessGroup can still load
                                                    // the stored code and compare it with the new one. A
                                                    // failure there skips the type update.
                                                    lResult = UpdateEndorsementTypeAccessGroup(ref lEndorsementType);
                                                    if (lResult.IsSuccess)
                                                    {
                                                        lResult = lEndorsementType.UpdateEndorsementType();
                                                    }
                                                    if (lResult.IsSuccess)
                                                    {
                                                        IEndorsementProcessStateCollection lendProcessCollection = (IEndorsementProcessStateCollection)CompList.GetByID(m_EndProcessCollection);
                                                        if (lendProcessCollection != null)
                                                        {
                                                            // Each pending link is given the type's key and then
                                                            // written. Results are combined, so one failed write
                                                            // does not stop the rest of the loop.
                                                            foreach (IEndorsementProcessState lEndProcSt in lendProcessCollection)
                                                            {
                                                                lEndProcSt.EndorsementType.EndorsementTypeKey = lEndorsementType.EndorsementTypeKey;
                                                                lResult += lEndProcSt.AddEndorsementProcessState();
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    OpenMessageBox("Endorsement type " + lEndorsementType.Code + " with License type " + lEndorsementType.LicenseType.LicenseType + " already exists.");
                                                }
                                            }
                                          
                                            
                                        }
                                    }
                                    else
                                    {
                                        // Add path: the save goes ahead only when the key LoadByID
                                        // left on lEndType equals the key of the component being
                                        // saved. A different key means the lookup by code found
                                        // another stored type, and only a message is shown.
                                        if (lEndType.EndorsementTypeKey == lEndorsementType.EndorsementTypeKey)
                                        {
                                            // The type is written first, so it exists before the
                                            // links and the access group refer to it.
                                            lResult = lEndorsementType.AddEndorsementType();
                                            if (lResult.IsSuccess)
                                            {
                                                lColEndType.Add(lEndorsementType);
                                            }
                                            if (lResult.IsSuccess)
                                            {
                                                IEndorsementProcessStateCollection lendProcessCollection = (IEndorsementProcessStateCollection)CompList.GetByID(m_EndProcessCollection);
                                                if (lendProcessCollection != null)
                                                {
                                                    foreach (IEndorsementProcessState lEndProcSt in lendProcessCollection)
                                                    {
                                                        // Each link here receives the type component itself,
                                                        // whereas the edit path copies only the key.
                                                        lEndProcSt.EndorsementType = lEndorsementType;
                                                        lResult += lEndProcSt.AddEndorsementProcessState();
                                                    }
                                                }
                                            }

                                            if (lResult.IsSuccess)
                                            {
                                                // Group must be added to the parent not to the Endorsemnet group item.
                                                lResult += CreateEndorsementTypeAccessGroup(ref lEndorsementType);
                                            }
                                        }
                                        else
                                        {
                                            OpenMessageBox("Endorsement type " + lEndorsementType.Code + " with License type " + lEndorsementType.LicenseType.LicenseType + " already exists.");
                                        }
                                        #endregion
                                    }

                                    // Reached after either path whatever their result, so the
                                    // modal view closes and the close result is combined into the
                                    // returned result.
                                    lResult += CloseModalView();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is shown through OpenErrorBox. The result gathered before it is
                // returned, and the view is not closed.
                OpenErrorBox(ex);
            }
            #endregion

            return lResult;
        }

        /// <summary>
        /// When the cancel button is clicked no changes are committed to the database
        /// but the applet is unloaded/deactivated.
        /// </summary>
        /// <returns></returns>
        public Result OnCloseEndorsementType()
        {
            // Cancel action. Only a type whose key is 1 or less has its linked process states
            // removed, which undoes links that EndorsementAddOnMilestoneGridPopupClose wrote at
            // once.
            Result lResult = Result.Success;
            IEndorsementType lEndType = (IEndorsementType)CompList.GetByID(m_EndorsementType);
            ILicenseProcessState lProcState = (ILicenseProcessState)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.LicenseProcessState", null, CurrentUser);

            if (lEndType != null && lProcState != null && lEndType.EndorsementTypeKey <= 1)
            {
                foreach (IEndorsementProcessState lEndProcState in lEndType.ProcessStates)
                {
                    // One process state component is reused, and Clear resets it before each key
                    // is loaded. The process state itself is deleted first, then its link; the
                    // first failure ends the loop.
                    lProcState.Clear();
                    lProcState.ProcessStateKey = lEndProcState.ProcessState.ProcessStateKey;
                    lProcState.LoadByKey();
                    lResult = lProcState.DeleteProcessState();
                    if (lResult.IsSuccess)
                    {
                        lResult = lEndProcState.DeleteEndorsementProcessState();
                    }
                    if (!lResult.IsSuccess)
                    {
                        break;
                    }
                }
            }
            // The view closes whatever the deletes returned, and the close result is combined with
            // the last delete result.
            lResult += CloseModalView();
            return lResult;
        }


        /// <summary>
        /// Queues a link between a process state and the endorsement type in the pending
        /// collection, but only when LoadByID reports no stored link, so a link already in the
        /// database is not queued again. The LoadByID result is returned; the callers in this class
        /// do not use it.
        /// </summary>
        private Result AddEndorsementProcessStateToCollection(ILicenseProcessState oProcessState, IEndorsementType oEndrType)
        {
            Result lResult = Result.Success;
            IEndorsementProcessStateCollection lCollEndorsementProcSt = (IEndorsementProcessStateCollection)CompList.GetByID(m_EndProcessCollection);
            IEndorsementProcessState lEndorProcSt = (IEndorsementProcessState)NewComponent("Welririx.CDR.BusinessLicense.EndorsementProcessState");
            if (lEndorProcSt != null)
            {
                lEndorProcSt.ProcessState.ProcessStateKey = oProcessState.ProcessStateKey;
                lEndorProcSt.EndorsementType.EndorsementTypeKey = oEndrType.EndorsementTypeKey;
                lResult = lEndorProcSt.LoadByID();
                if (lResult.IsNoDataFound && lCollEndorsementProcSt!=null)
                {
                    lCollEndorsementProcSt.Add(lEndorProcSt);
                }
            }
            
            return lResult;
        }

        /// <summary>
        /// method for create access group for endorsement type while endorsement type creation.
        /// </summary>
        /// <param name="endTypeComp">endorsement type component</param>
        /// <returns>Result</returns>
        private Result CreateEndorsementTypeAccessGroup(ref IEndorsementType endTypeComp)
        {
            // Creates the access group for a newly added type only when no access item exists yet
            // at Application Types/<license type>/Endorsement/<code>/<code>. If one already
            // exists, the result stays Success.
            Result lResult = Result.Success;

             try
            {
                #region initialized and declaration
                if (endTypeComp != null)
                {
                    Result lResultRO = Result.Success;
                    int nAccessId = 0;
                    #endregion

                    
                    // The license type is loaded so that its name can be used in the access paths.
                    endTypeComp.LicenseType.LoadByKey();

                    // make sure database does not already have access id for that group.
                    nAccessId = CurrentUser.GetAccessId("CDR/Business License/Application Types/" + endTypeComp.LicenseType.LicenseType + "/Endorsement/" + endTypeComp.Code + "/" + endTypeComp.Code, ref lResultRO);
                    if (nAccessId == 0)
                    {
                        // get endorsement parent access item
                        int immedParentId = CurrentUser.GetAccessId("CDR/Business License/Application Types/" + endTypeComp.LicenseType.LicenseType + "/Endorsement/Endorsement", ref lResultRO);
                        // The parent Endorsement/Endorsement item must be found without error and
                        // with an ID above 0; otherwise no group is created and Success is
                        // returned.
                        if (lResultRO.IsSuccess && immedParentId > 0)
                        {
                            IAccessItem lGroupAccessItem = (IAccessItem)base.NewComponent("Welririx.Core.AccessControl.AccessItem");
                            if (lGroupAccessItem != null)
                            {
                                lGroupAccessItem.AccessId = immedParentId;
                                lGroupAccessItem.LoadByKey();
                                lGroupAccessItem.AccessGroup.LoadByKey();

                                // create access group
                                lResult = AddTypeAccessGroup(lGroupAccessItem.AccessGroup.AccessGroupKey, m_EndorsementTypeSourceAccessGroupKey, endTypeComp.Code);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }

            return lResult;
        }

        /// <summary>
        /// method to add endorsement type related access group
        /// </summary>
        /// <param name="nParentGroupKey">parent group of the type group</param>
        /// <param name="nSourceGroupKey">source group of the type group</param>
        /// <param name="sGroupName">group name of the type group</param>
        /// <returns>Result</returns>
        private Result AddTypeAccessGroup(int nParentGroupKey, int nSourceGroupKey, string sGroupName)
        {
            // Creates a group named sGroupName under the parent group and fills it from the source
            // group. Nothing is created when the parent group fails to load or is not found.
            Result lResult = Result.Success;

            try
            {
                IAccessGroup lTypeAccessGroup = (IAccessGroup)base.NewComponent("Welririx.Core.AccessControl.AccessGroup");
                if (lTypeAccessGroup != null)
                {
                    int accessKey = 0;

                    // check if the parent access group is exists in database
                    lTypeAccessGroup.AccessGroupParent.AccessGroupKey = nParentGroupKey;
                    lResult += lTypeAccessGroup.AccessGroupParent.LoadByKey();

                    // Both conditions must hold: a successful load that still reports no data also
                    // stops the creation.
                    if (lResult.IsSuccess && !lResult.IsNoDataFound)
                    {
                        // set the type access group name and related property
                        lTypeAccessGroup.AccessGroupName = sGroupName;
                        lTypeAccessGroup.SourceGroupKey = nSourceGroupKey;
                        lTypeAccessGroup.Display = true;

                        // call business object method to add the group with the proper source access group.
                        lResult += lTypeAccessGroup.addAccessGrp(ref accessKey);

                        // Copying runs only after the group was added successfully.
                        if (lResult.IsSuccess)
                        {
                            // copy for endorsement type group that is related with the source group in db
                            IAccessGroupCollection lTypeAccessGroupCollection = (IAccessGroupCollection)base.NewComponent("Welririx.Core.AccessControl.AccessGroupCollection");
                            if (lTypeAccessGroupCollection != null)
                            {
                                int processedGroups = 0;
                                // CopyGroups copies from the source group into the new group's
                                // key. The count it reports through processedGroups is not used.
                                lResult += lTypeAccessGroupCollection.CopyGroups(nSourceGroupKey, lTypeAccessGroup.AccessGroupKey, ref processedGroups);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }

            return lResult;
        }

        /// <summary>
        /// CSR #90437, This process is no longer required, it's now handled by the AgencyUtils Applet.
        /// </summary>
        [Obsolete("CSR #90437, This process is no longer required, it's now handled by the AgencyUtils Applet.")]
        private Result RemoveAgencyPageExtension(string PageClass)
        {
            Result lResult = Result.Success;

            return lResult;
        }

        #endregion

        public Result OnConditionFormulaPopup()
        {
            Result status = Result.Success;

            // Save the number of the source the popup was called from.
            VContext.Session[SessionPopupSource] = VContext.SourceID;
            // The source control's ID is stored first so that ConditionFormulaPopupClosed can
            // write the chosen formula's display name back into that control.
            status = CallChildApplet(FeeCalcPopupAppletMoniker, new EventDelegate(ConditionFormulaPopupClosed), new object[8] { true, LicenseApplicationMoniker, "AddOnCondition", -1 , FeeCalcPopupTitle, WebStringKeys.AccessInquiry, WebStringKeys.AccessExplore, WebStringKeys.AccessCancel });
     
            return status;
        }

        /// <summary>
        /// Close callback of the formula popup. The stored source ID is taken out of session first,
        /// whatever the popup returned.
        /// </summary>
        public Result ConditionFormulaPopupClosed(params object[] val)
        {
            string sSessionSource = "";
            IEndorsementType lEndType = (IEndorsementType)CompList.GetByID(m_EndorsementType);
            if (VContext.Session[SessionPopupSource] != null)
            {
                sSessionSource = (string)VContext.Session[SessionPopupSource];
                VContext.Session.Remove(SessionPopupSource);
            }

            if (val != null && val.Length > 0 && val[0] is GridState)
            {
                GridState grid = (GridState)val[0];
                if (grid != null && grid.SelectedKey != null)
                {
                    // The selected key must parse as an int, or int.Parse throws. Only keys above
                    // 1 become the add-on condition handler: key 5 sets HandlerKey to 5, while key
                    // 1 leaves the handler as it was.
                    int itemSelected = int.Parse(grid.SelectedKey.ToString());
                    if (itemSelected > 1 && lEndType != null)
                    {
                        lEndType.AddOnConditionFormula.HandlerKey = itemSelected;
                    }
                    if (sSessionSource != null)
                    {
                        // The dispName cell of the first selected row is what appears in the
                        // source control, and it is written for any parsed key, including 1.
                        return SetControlValue(sSessionSource, grid.SelectedRows[0].Cells["dispName"].Value.ToString());
                    }
                }
            }
            return Result.Success;
        }



        #endregion

        /// <summary>
        ///  to launch popup
        /// </summary>
        /// <returns></returns>
        public Result OnTest()
        {
            Result lResult = Result.Success;
            // Opens the endorsement type popup applet with no arguments and no close callback.
            lResult = CallChildApplet(EndorsementTypePopupAppletMoniker);
            return lResult;
        }

        public void OnPage()
        {
            IEndorsementType lEndType = (IEndorsementType)CompList.GetByID(m_EndorsementType);
            // The detail wizard gets the current endorsement type. Its outcome arrives in
            // EndorsementDetailWizardClosed, and the result of this call is discarded.
            CallChildApplet("Welririx.CDR.BusinessLicense.LicenseEndorsementDetailWiz", new EventDelegate(EndorsementDetailWizardClosed), new object[1] { lEndType });
        }

        /// <summary>
        /// Only a two-value reply is used: val[0] is a string and val[1] an int dialog result. A
        /// Delete result flags the page as deleted and keeps val[0] in state as the class name; any
        /// other result makes val[0] the type's detail page name. Replies of other lengths change
        /// nothing.
        /// </summary>
        public Result EndorsementDetailWizardClosed(params object[] val)
        {
            Result lResult = Result.Success;
            if (val != null && val.Length > 1)
            {
                IEndorsementType lEndType = (IEndorsementType)CompList.GetByID(m_EndorsementType);
                if (lEndType != null)
                {
                    if (val.Length == 2)
                    {
						int result = (int)val[1];
						if (result == (int)DialogResult.Delete)
						{
							this.SaveStateValue("IsPageDeleted", true);
							SaveStateValue(m_CLASSNAME, ((string)val[0]));
						}
						else
						{
							lEndType.DetailPageName = (string)val[0];
						}
                       
                    }
                }
            }
            return lResult;
        }


        #region ActionFunctions

        public void OnRecordResultCancel()
        {
            // CompList is emptied before the view closes, so none of the components stay
            // registered.
            CompList.Clear();
            // This needs the IsNew value that InitView saved, because a missing value throws on
            // the cast. New types close the modal view; others use CloseView.
            if ((bool)GetStateValue(m_IsNew) == true)
            {
                CloseModalView();
            }
            else
            {
                CloseView();
            }
                        
        }

        #endregion

        /// <summary>
        /// Unlike EndorsementAddOnPopupClosed, this removes the session source only when info holds
        /// a GridState and a source is stored. In that case the selected key, as a string, is
        /// written into the source control.
        /// </summary>
        public Result DetailsAddOnPopupClosed(params object[] info)
        {
            if (info != null && info.Length > 0 && info[0] is GridState && VContext.Session[SessionPopupSource] != null)
            {
                string sSourceControl = (string)VContext.Session[SessionPopupSource];
                VContext.Session.Remove(SessionPopupSource);
                GridState lGridState = info[0] as GridState;

                if (lGridState.SelectedKey != null)
                {
                    return SetControlValue(sSourceControl, Converter.CastToString(lGridState.SelectedKey));
                }
            }

            return Result.Success;
        }

        
    }
}
