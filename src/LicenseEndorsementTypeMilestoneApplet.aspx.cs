/*
 * Drives the modal editor for an endorsement milestone (a license process state) tied to a license
 * type. InitView stores the license type in CompList and opens the editor page; SetDefaultValues
 * puts a fresh process state component in CompList; InitialLoad flags it as used for endorsement,
 * loads the existing record when a key above 1 was given, and adjusts the controls.
 * OnProcessStateSave validates the form and then updates or adds the record, closing the modal
 * view with the saved key. The lookup popups record the calling control ID in session, and their
 * close handlers read and remove it to fill that control.
 */
#region Using directives

using System;
using System.Collections;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Data;
using Welririx.UI.Web.Events;

#endregion

namespace Welririx.CDR.BusinessLicense
{
    public class LicenseEndorsementTypeMilestoneApplet : ChildVisualApplet  
    {
         #region Const...

        /// <summary>
        /// CompList IDs for the process state, license type and endorsement type components. The
        /// save, popup and load handlers all look the components up by these keys.
        /// </summary>
        const string m_ProcessState = "LicenseProcessState";
        const string m_LicenseType = "LicenseType";
        const string m_EndorsementType = "EndorsementType";   
        #endregion
        

        /// <summary>
        /// The key includes the instance ID, so each applet instance keeps its own popup return
        /// target in a shared session.
        /// </summary>
        protected string SessionPopupSource { get { return VContext.InstanceId + "_SOURCE";  } }

        protected int ProcStateKey
        {
            // A missing state value reads as 1, and 1 means add mode. Only values above 1 make
            // InitialLoad load a record and make a save update instead of add. For example,
            // InitView(42, licenseType) stores 42, which selects edit mode.
            get    {   return this.GetStateValue("ProcStateKey") != null ? (int)this.GetStateValue("ProcStateKey"):1;   }
            set    {   this.SaveStateValue("ProcStateKey", value);  }
        }

        // 1 - I won't add more parameters to the InitView method. Please add the parameters to controls that provide default values.
        #region public Result InitView(params object[] parameters)

        public Result InitView(params object[] parameters)
        {
            Result result = Result.Success;

            // One argument is the license type. Two arguments are the process state key followed
            // by the license type. Any other count, including none, falls back to the base
            // InitView, which neither stores a license type nor opens the milestone window.
            if (parameters.Length == 1)
                result = InitView(parameters[0]);
            else if (parameters.Length == 2)    // Edit mode, pass process state key to init view
            {
                // The first argument must be a boxed int, or this cast throws.
                ProcStateKey = (int)parameters[0];
                result = InitView(parameters[1]);
            }
            else 
                result = base.InitView();

            return result; 
        }
        #endregion

        public Result InitView(object objLicenseType)
        {
            Result result = Result.Success;

            // A null argument just skips storing the license type, and the window still opens.
            // AddProcessState, OnApTypePopup and OnRuleStatusSearch later read the type back from
            // CompList.
            ILicenseType iLicenseType = (ILicenseType)objLicenseType;
            if (iLicenseType != null)
                CompList.Add(iLicenseType, m_LicenseType);

            // Opens the milestone page as an 800 by 681 modal window titled "Milestone".
            result = OpenModalWindow(this.PagePath + "/LicenseProcessManagerProcessState.aspx", 800, 681, "Milestone");

            return result;

        }
        #region protected override Result InitialLoad()

        /// <summary>
        /// Runs against the component placed in CompList by SetDefaultValues. In add mode the
        /// component stays empty; in edit mode it is loaded by the saved key.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;
            ILicenseProcessState iLicenseProcessState = (ILicenseProcessState)CompList.GetByID(m_ProcessState);
           
            if (iLicenseProcessState != null)
            {
                // Set before any load, so the flag is already on the component when the record is
                // read or later saved.
                iLicenseProcessState.IsUsedForEndorsement = true;
                if (ProcStateKey > 1)
                {
                    iLicenseProcessState.ProcessStateKey = ProcStateKey;
                    iLicenseProcessState.LoadByKey();
                }
            }

            // The edit page is shared with non-endorsement milestones. Here the default status and
            // endorsement date lists are enabled, and the initial and completed checkboxes and the
            // endorsement type list are hidden. The used-for-endorsement checkbox stays disabled
            // because the flag is forced on above.
            DropDownBox ddbDefaultStatus = (DropDownBox)FindControl("ddbDefaultStatus");
            if (ddbDefaultStatus != null)
                ddbDefaultStatus.Enabled = true;

            DropDownBox ddlEndorsementDate = (DropDownBox)FindControl("ddlEndorsementDate");
            if (ddlEndorsementDate != null)
                ddlEndorsementDate.Enabled = true;

            CheckBox cbInitialProcessState = (CheckBox)FindControl("cbInitialProcessState");
            if (cbInitialProcessState != null)
                cbInitialProcessState.Visible = false;

            CheckBox cbCompletedProcessState = (CheckBox)FindControl("cbCompletedProcessState");
            if (cbCompletedProcessState != null)
                cbCompletedProcessState.Visible = false;

            CheckBox chkUsedForEndorsement = (CheckBox)FindControl("chkUsedForEndorsement");
            if (chkUsedForEndorsement != null)
                chkUsedForEndorsement.Enabled = false;


            DropDownBox ddbEndorsementType = (DropDownBox)FindControl("ddbEndorsementType");
            if (ddbEndorsementType != null)
                ddbEndorsementType.Visible = false;
            
            return result;            
        }
        #endregion

        /// <summary>
        /// Returns the value of the first control whose key ends with sID, in hashtable enumeration
        /// order, or "" if none matches. The suffix match lets a prefixed key such as
        /// "x_ebNextStateFormula" still match "ebNextStateFormula".
        /// </summary>
        private string GetFormulaString(string sID)
        {
            string sString = "";
            string sControlKey = null;
            IDictionaryEnumerator oEnum = VContext.ControlValues.GetEnumerator();
            if (oEnum != null)
            {
                while (oEnum.MoveNext())
                {
                    sControlKey = oEnum.Key.ToString();
                    if (sControlKey.EndsWith(sID))
                    {
                        sString = oEnum.Value.ToString();	// Get the value from the hash
                        break;
                    }
                }
            }
            return sString;
        }

        #region protected Result SetDefaultValues()

        /// <summary>
        /// Calls the base first, then empties CompList and adds a newly created LicenseProcessState
        /// component under m_ProcessState. Any exception is shown in an error box and the base
        /// result is returned.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;

            try
            {
                result = base.SetDefaultValues();
                
                if (CompList != null)
                    CompList.Clear();

                ILicenseProcessState iLicenseProcessState = (ILicenseProcessState)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.LicenseProcessState", null, CurrentUser);
                if (iLicenseProcessState != null)
                    CompList.Add(iLicenseProcessState, m_ProcessState);

               
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
            return result;
        }

        /// <summary>
        /// Drops the pending popup target and the stored process state key, so a later use of this
        /// applet starts in add mode.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            VContext.Session.Remove(SessionPopupSource);
            ClearStateValue("ProcStateKey");
        }
        #endregion

        /// <summary>
        /// Copies the stored license type's key onto the new milestone before inserting it. If
        /// either component is missing, nothing is saved and Success is returned. On success, the
        /// modal view closes and returns the new process state key.
        /// </summary>
        public Result AddProcessState()
        {
            Result result = Result.Success;
            try
            {
                ILicenseProcessState iLicenseProcessState = (ILicenseProcessState)CompList.GetByID(m_ProcessState);

                if (iLicenseProcessState != null)
                {
                    ILicenseType iLicenseType = (ILicenseType)CompList.GetByID(m_LicenseType);

                    if (iLicenseType != null)
                    {
                        iLicenseProcessState.LicenseType.LicenseTypeKey = iLicenseType.LicenseTypeKey;
                        result= iLicenseProcessState.AddProcessState();
                        if (result.IsSuccess)
                            CloseModalView(true, iLicenseProcessState.ProcessStateKey);
                    }
                }
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
            return result;
        }

        /// <summary>
        /// Saves the loaded milestone in place. On success, the modal view closes and returns its
        /// key, as in the add path.
        /// </summary>
        public Result UpdateProcessState()
        {
            Result result = Result.Success;
            try
            {
                ILicenseProcessState iLicenseProcessState = (ILicenseProcessState)CompList.GetByID(m_ProcessState);

                if (iLicenseProcessState != null)
                {
                    result = iLicenseProcessState.UpdateProcessState();
                    if (result.IsSuccess)
                        CloseModalView(true, iLicenseProcessState.ProcessStateKey);
                }
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
            return result;

        }

        /// <summary>
        /// Entry point for saving. Before validation, the default next state is resolved by ID
        /// under the milestone's license type, and a non-empty status code is checked against the
        /// database.
        /// </summary>
        public Result OnProcessStateSave()
        {
            Result result = Result.Success;
            try
            {
                ILicenseProcessState iLicenseProcessState = (ILicenseProcessState)CompList.GetByID(m_ProcessState);
                if (iLicenseProcessState != null)
                {
                    iLicenseProcessState.DefaultNextState.LicenseType = iLicenseProcessState.LicenseType;
                    iLicenseProcessState.DefaultNextState.LoadByID();
                    if (iLicenseProcessState.BusinessLicenseStatus.Code.Length > 0)
                        iLicenseProcessState.BusinessLicenseStatus.CheckInDatabase();
                }

                // CheckProcessStateFlags currently returns true, so ValidatePageControls alone
                // gates the save.
                if (ValidatePageControls() && CheckProcessStateFlags())
                {
                    // When the licensed-professional option is checked, only one milestone per
                    // license type may carry it, and it needs a professional type. Each failure
                    // sets a validation message and returns without saving. The returned result is
                    // still Success.
                    if ((bool)GetControlValue("cbLicensedPro"))
                    {
                        if (iLicenseProcessState.LicenseType.CheckProcessStateAddLicenseOption(iLicenseProcessState))
                        {
                            if ((string)GetControlValue("ebLicensedProfessional") == "")
                            {
                                SetValidationMessage("ebLicensedProfessional", "Licensed Professional Type must have a value.");
                                return result;
                            }
                        }
                        else
                        {
                            SetValidationMessage("ebLicensedProfessional", "Add License for Licensed Professional option already exists for another Milestone.");
                            return result;
                        }
                    }

                    if (iLicenseProcessState != null)
                    {                        
                        // An empty formula box clears the formula and resets its handler key to 1,
                        // so no stale formula is saved with the milestone.
                        if (GetFormulaString("ebNextStateFormula") == "")
                        {
                            iLicenseProcessState.NextStateFormula.Clear();     // Clear formula info
                            iLicenseProcessState.NextStateFormula.HandlerKey = 1;
                        }

                        // An empty default next state is likewise cleared, with its key reset to
                        // 1, the same placeholder ProcStateKey uses for no record.
                        if ((string)GetControlValue("ebDefaultNextState") == "")
                        {
                            iLicenseProcessState.DefaultNextState.Clear();   // Clear Default Next State Info
                            iLicenseProcessState.DefaultNextState.ProcessStateKey = 1;
                        }
                    }

                    // A key above 1 came from InitView in edit mode, so the existing record is
                    // updated. Otherwise the trimmed code entered by the user is checked for
                    // duplicates, and a new record is added.
                    if (ProcStateKey > 1)
                        result = UpdateProcessState();
                    else
                    {
                        string sProcessState = (string)GetControlValue("ebProcessState");
                        sProcessState = sProcessState.Trim();

                        // determine if process state exists or not as ebProcessState is assigned as key. A check is done for add mode.

                        ILicenseProcessState iTestProcessState = (ILicenseProcessState)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.LicenseProcessState", null, CurrentUser);
                        if (iTestProcessState != null)
                        {
                            // Checks whether the entered code already exists. A successful load
                            // that is not NoDataFound means a milestone with that code exists, so
                            // the add is refused with a validation message.
                            iTestProcessState.Code = sProcessState;
                            result = iTestProcessState.LoadByID();

                            if (result.IsSuccess && result != Result.NoDataFound)
                            {
                                SetValidationMessage("ebProcessState", "Milestone " + sProcessState + " already exists.");
                                return result;
                            }
                        }
                       
                        result = AddProcessState();
                    }
                }
            }
            catch (Exception e)
            {
                OpenErrorBox(e);           
            }
            return result;
        }

        /// <summary>
        /// Always returns true. It is the second condition for saving in OnProcessStateSave.
        /// </summary>
        private bool CheckProcessStateFlags()
        {
            return true;
        }
        #region public Result OnApTypePopup()

        /// <summary>
        /// Opens the process state lookup for the current license type. Parameter 0 is true.
        /// Parameter 1 is the license type key, which stays null when no license type is stored.
        /// The type is loaded first if needed, so its key is populated.
        /// </summary>
        public Result OnApTypePopup()
        {
            Result result = Result.Success;
            object[] parameters = new object[2];
            parameters[0] = true;

            ILicenseType iLicenseType = (ILicenseType)CompList.GetByID(m_LicenseType);
            if (iLicenseType != null)
            {
                if (!iLicenseType.IsLoaded)
                    iLicenseType.LoadByKey();
                parameters[1] = iLicenseType.LicenseTypeKey;
            }

            // Records which control started the popup, so EndorsementAddOnPopupClosed knows where
            // to write the chosen code.
            VContext.Session[SessionPopupSource] = VContext.SourceID;
            result = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseProcessStatePopupApplet", new EventDelegate(EndorsementAddOnPopupClosed), parameters);

            return result;
            
        }
        #endregion

        /// <summary>
        /// Fills the control recorded by OnApTypePopup. The return target is consumed from session
        /// only when the first argument is a GridState and a target exists.
        /// </summary>
        public Result EndorsementAddOnPopupClosed(params object[] info)
        {
            string sProcessStateCode = "";
            
            if ((info != null) && (info.Length > 0) && (info[0] is GridState) && (VContext.Session[SessionPopupSource] != null))
            {
                string sReturnControlID = (string)VContext.Session[SessionPopupSource];
                VContext.Session.Remove(SessionPopupSource);
                GridState gs = info[0] as GridState;
                if (gs != null && gs.SelectedRows.Count > 0)
                {
                    // The break leaves only the cell loop. With several selected rows, the code
                    // from the last row that has a "LicenseProcessState.Code" cell wins.
                    foreach (GridState.GridRow row in gs.SelectedRows)
                    {
                        foreach (GridState.GridCell oCell in row.Cells)
                        {
                            if (oCell.Column.ID != null)
                            {
                                if (oCell.Column.Bind.CompareTo("LicenseProcessState.Code") == 0)
                                {
                                    sProcessStateCode = oCell.Value.ToString();
                                    break;
                                }
                            }   
                        }
                    }
                }

                if (sProcessStateCode != "")
                    return SetControlValue(sReturnControlID, sProcessStateCode);
                  
            }

            return Result.Success;
        }

        #region public Result ConditionFormulaPopupClosed(params object[] val)

        /// <summary>
        /// The session target is read and removed whether or not a grid was returned, so the target
        /// is consumed even if the popup closes without a selection.
        /// </summary>
        public Result ConditionFormulaPopupClosed(params object[] val)
        {
            string sControlID = "";
            
            IEndorsementType iEndorsementType = (IEndorsementType)CompList.GetByID(m_EndorsementType);

            if (VContext.Session[SessionPopupSource] != null)
            {
                sControlID = (string)VContext.Session[SessionPopupSource];
                VContext.Session.Remove(SessionPopupSource);
            }


            if ((val != null) && (val.Length > 0) && (val[0] is GridState))
            {
                GridState gs = val[0] as GridState;

                 if (gs != null)
                 {
                     if (gs.SelectedKey != null)
                     {
                         // Keys of 1 or below are treated as no formula and leave the handler key
                         // unchanged. Key 5, for example, becomes the endorsement type's add-on
                         // condition handler key.
                         int iKey = int.Parse(gs.SelectedKey.ToString());
                         if (iKey > 1)
                         {
                             if (iEndorsementType != null)
                                 iEndorsementType.AddOnConditionFormula.HandlerKey = iKey;
                         }

                         // Shows the display name from the first selected row's "dispName" cell,
                         // not the key.
                         if (sControlID != "")
                             return SetControlValue(sControlID, gs.SelectedRows[0].Cells["dispName"].Value.ToString());
                     }
                 }
            }

            return Result.Success;
        }
        #endregion


        #region public Result OnRuleStatusSearch()


        /// <summary>
        /// Opens the status code lookup for the current license type. The milestone is loaded first
        /// if it has not been loaded yet. The return target is recorded in session for
        /// OnRuleStatusSearchClose.
        /// </summary>
        public Result OnRuleStatusSearch()
        {
            Result result = Result.Success;

            ILicenseProcessState iLicenseProcessState = (ILicenseProcessState)CompList.GetByID(m_ProcessState);

            if (iLicenseProcessState != null)
            {
                if (!iLicenseProcessState.IsLoaded)
                    iLicenseProcessState.LoadByKey();

                VContext.Session[SessionPopupSource] = VContext.SourceID;
                result = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseStatusCodePopupApplet", new EventDelegate(OnRuleStatusSearchClose),
                                        true, ((ILicenseType)CompList.GetByID(m_LicenseType)).LicenseTypeKey);
            }

            return result;

        }
        #endregion

        /// <summary>
        /// Writes the selected row key, as a string, into the control recorded in session, and
        /// removes that session entry.
        /// </summary>
        public Result OnRuleStatusSearchClose(params object[] info)
        {

            if ((info != null) && (info.Length > 0) && (info[0] is GridState) && (VContext.Session[SessionPopupSource] != null))
            {
                string sReturnControlID = (string)VContext.Session[SessionPopupSource];
                VContext.Session.Remove(SessionPopupSource);
                GridState gs = info[0] as GridState;
                if (gs.SelectedKey != null)
                    return SetControlValue(sReturnControlID, Converter.CastToString(gs.SelectedKey));
            }

            return Result.Success;
        }

        /// <summary>
        /// Same pattern as OnRuleStatusSearchClose: the selected key goes into the recorded
        /// control, and the session entry is removed.
        /// </summary>
        public Result ProcessStatePopupClosed(params object[] info)
        {
            if ((info != null) && (info.Length > 0) && (info[0] is GridState) && (VContext.Session[SessionPopupSource] != null))
            {
                string sReturnControlID = (string)VContext.Session[SessionPopupSource];
                VContext.Session.Remove(SessionPopupSource);
                GridState gs = info[0] as GridState;
                if (gs.SelectedKey != null)
                    return SetControlValue(sReturnControlID, Converter.CastToString(gs.SelectedKey));
            }

            return Result.Success;
        }
    }
}
