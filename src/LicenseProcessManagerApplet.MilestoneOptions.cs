/*
 * Handles a business license process manager's milestone flags, formula and check-type popups,
 * grid add/update dispatch and deletion of status-check records for a process state. Each popup
 * opener stores the triggering control's ID in the session under SessionPopupSource. The matching
 * closed callback reads that ID to know which control, and which business object, receives the
 * user's pick. Most handlers fetch the current status check from CompList by
 * m_LicenseProcessStateStatusCheck and branch on its CheckType, so that value decides which popup
 * opens, which grid is read and which delete routine runs. Milestone selections are kept only in
 * applet state values, not on business objects.
 */
using System;
using System.Collections;
using Welririx.CDR.CDRCommonApplet;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
    ///  Manager for business license workflow process state
	/// </summary>
    public partial class LicenseProcessManagerApplet : CDRProcessManagerAppletBase
    {
        #region Public methods

        #region Apply Formula Event Handlers

        /// <summary>
        /// LicenseTypeFormulaPopup button handler for EndorsementFormula.The Deselect event.
        /// </summary>
        public void OnCompleteEndorsementDeselect()
        {
            // Starts from the all-false state, so a missing "EndorsementMilestoneStates" value is
            // treated as nothing set; a stored value replaces it.
            ENDORSE_STATES eStates = ENDORSE_STATES.IInitFalse_ICompFalse_CInitFalse_CCompFalse;
            if (this.GetStateValue("EndorsementMilestoneStates") != null)
            {
                // The stored object is cast straight to ENDORSE_STATES, so this state value must
                // only ever hold that enum.
                eStates = (ENDORSE_STATES)this.GetStateValue("EndorsementMilestoneStates");
            }

            // Each branch keeps the first three flags in the state name and clears only the
            // trailing CComp flag, e.g. IInitTrue_ICompFalse_CInitTrue_CCompTrue becomes
            // IInitTrue_ICompFalse_CInitTrue_CCompFalse. A value that matches none of the six
            // branches is saved back exactly as it was read.
            if(eStates == ENDORSE_STATES.IInitFalse_ICompFalse_CInitFalse_CCompTrue)
            {
                eStates = ENDORSE_STATES.IInitFalse_ICompFalse_CInitFalse_CCompFalse;
            }
            else if(eStates == ENDORSE_STATES.IInitFalse_ICompFalse_CInitTrue_CCompTrue)
            {
                eStates = ENDORSE_STATES.IInitFalse_ICompFalse_CInitTrue_CCompFalse;
            }
            else if(eStates == ENDORSE_STATES.IInitFalse_ICompTrue_CInitFalse_CCompTrue)
            {
                eStates = ENDORSE_STATES.IInitFalse_ICompTrue_CInitFalse_CCompFalse;
            }
            else if(eStates == ENDORSE_STATES.IInitFalse_ICompTrue_CInitTrue_CCompTrue)
            {
                eStates = ENDORSE_STATES.IInitFalse_ICompTrue_CInitTrue_CCompFalse;
            }
            else if(eStates == ENDORSE_STATES.IInitTrue_ICompFalse_CInitFalse_CCompTrue)
            {
                eStates = ENDORSE_STATES.IInitTrue_ICompFalse_CInitFalse_CCompFalse;
            }
            else if(eStates == ENDORSE_STATES.IInitTrue_ICompFalse_CInitTrue_CCompTrue)
            {
                eStates = ENDORSE_STATES.IInitTrue_ICompFalse_CInitTrue_CCompFalse;
            }

            // Written back unconditionally, so after the first deselect the state value exists
            // even if it was absent before.
            this.SaveStateValue("EndorsementMilestoneStates", eStates);
        }

        /// <summary>
        /// The four milestone handlers only store a boolean in applet state under
        /// "InitialLicenseMilestone" or "FinalLicenseMilestone". Selecting twice simply stores true
        /// again, and no license object is touched here.
        /// </summary>
        public void OnSelectInitialMilestone()
        {
            this.SaveStateValue("InitialLicenseMilestone", true);
        }

        public void OnDeselectInitialMilestone()
        {
            this.SaveStateValue("InitialLicenseMilestone", false);
        }

        public void OnSelectFinalMilestone()
        {
            this.SaveStateValue("FinalLicenseMilestone", true);
        }

        public void OnDeselectFinalMilestone()
        {
            this.SaveStateValue("FinalLicenseMilestone", false);
        }

        /// <summary>
		/// Enforcement Status Code popup, EvenetDelegate Handler
        /// </summary>
        public Result OnCaseInfoStatusPopupClosed(params object[] val)
        {
            Result Res = Result.Success;

            // Both the callback arguments and the source control ID recorded by
            // OnCaseInfoStatusPopup must be present. If either is missing, the popup result is
            // dropped and Success is still returned.
            if(val != null && this.VContext.Session[SessionPopupSource] != null)
            {
                if(val.Length > 0 && val[0] is GridState)
                {
                    GridState grid = val[0] as GridState;
                    // The selected key, as text, becomes the value of the control that opened the
                    // popup; with no selection that control keeps its value. The session entry is
                    // not removed here, so it stays until another popup opener overwrites it.
                    if(grid.SelectedKey != null)
                    {
                        this.SetControlValue((string)this.VContext.Session[SessionPopupSource], grid.SelectedKey.ToString());
                    }
                }
            }        

            return Res;
        }

        /// <summary>
		/// Enforcement Status Code popup
        /// </summary>
        public Result OnCaseInfoStatusPopup()
        {

            Result Res = Result.Success;

            // Records which control opened the popup, so OnCaseInfoStatusPopupClosed can write the
            // chosen code back into it.
            this.VContext.Session[SessionPopupSource] = this.VContext.SourceID;

            // Opens a system search over the CodeEnforcement StatusCode component, keyed on
            // "StatusCode.Code", with OnCaseInfoStatusPopupClosed registered to receive the user's
            // choice.
            Res = this.SystemPopupSearch("Welririx.CDR.CodeEnforcement.StatusCode", "StatusCode.Code", new EventDelegate(OnCaseInfoStatusPopupClosed));
        
			return Res;    
        }

        /// <summary>
        /// Show popup to set End Endorsement state Formula
        /// </summary>
        public Result OnNextStateEndorsementFormulaPopup()
        {
            Result Res = Result.Success;
            // The defaults set up a next-state formula popup. The popup ID and the three integer
            // IDs are replaced together below, so the popup's texts always match the formula kind.
            string szPopupID = "EndorsementStatusCheck";
            
            //5022 - Assign a Check Formula,5013 - Assign a Next State Formula
            int nLabelID = 5013;
            //5024 - Check Formula. 5015 - Next State Formula
            int nGridColumnHeaderID = 5015;
            //5023 - Check Formula. 5014 - Next State Formula
            int nEditLabelID = 5014;

            // Saved before the child applet opens, because NextStateFormulaPopupClosed reads and
            // removes this entry to decide where the chosen formula goes.
            this.VContext.Session[SessionPopupSource] = this.VContext.SourceID;

            // A source control ID ending with m_LicenseProcessStateStatusCheck switches the popup
            // to the "CheckFormula" variant and its alternate label, header and edit-label IDs.
            if (this.VContext.SourceID.EndsWith(m_LicenseProcessStateStatusCheck))
            {
                szPopupID = "CheckFormula";
                nLabelID = 5022;
                nGridColumnHeaderID = 5024;
                nEditLabelID = 5023;
            }

            // The child applet receives, in order, the Endorsement component name, the popup ID, a
            // title and the three IDs. Its closed event goes to NextStateFormulaPopupClosed, the
            // same callback OnNextStateFormulaPopup uses.
            Res = base.CallChildApplet(
                "Welririx.CDR.BusinessLicense.LicenseFeeSetupCalcIDPopupApplet",
                new EventDelegate(this.NextStateFormulaPopupClosed),
                new object[]{"Welririx.CDR.BusinessLicense.Endorsement", szPopupID, "Formula Popup", nLabelID, nGridColumnHeaderID, nEditLabelID});

            return Res;
        }
        
        /// <summary>
        /// Show popup to set formulae for the NextState or the CheckFormula
        /// </summary>
        public Result OnNextStateFormulaPopup()
        {
            Result Res = Result.Success;
            // Same setup as OnNextStateEndorsementFormulaPopup, except that the suffix tested is
            // the literal "CheckFormula" and the formulas come from the LicenseApplication
            // component.
            string szPopupID = "NextStateFormula";
            //5022 - Assign a Check Formula,5013 - Assign a Next State Formula
            int nLabelID = 5013;
            //5024 - Check Formula. 5015 - Next State Formula
            int nGridColumnHeaderID = 5015;
            //5023 - Check Formula. 5014 - Next State Formula
            int nEditLabelID = 5014;

            this.VContext.Session[SessionPopupSource] = this.VContext.SourceID;

            // E.g. a source ID ending in "ebLicenseCheckFormula" also ends with "CheckFormula", so
            // szPopupID becomes "CheckFormula" and the IDs switch to the check-formula set. Any
            // other source keeps "NextStateFormula".
            if (this.VContext.SourceID.EndsWith("CheckFormula"))
            {
                szPopupID = "CheckFormula";
                nLabelID = 5022;
                nGridColumnHeaderID = 5024;
                nEditLabelID = 5023;
            }

            Res = base.CallChildApplet(
                "Welririx.CDR.BusinessLicense.LicenseFeeSetupCalcIDPopupApplet",
                new EventDelegate(this.NextStateFormulaPopupClosed),
                new object[]{"Welririx.CDR.BusinessLicense.LicenseApplication", szPopupID, "Formula Popup", nLabelID, nGridColumnHeaderID, nEditLabelID});

            return Res;
        }

        /// <summary>
        /// Resolves formula text typed into the check-formula edit box to an event handler key and
        /// assigns that key to the current status check's CheckFormula.
        /// </summary>
        public Result OnFormulaTextChange()
        {
        	string szText = "";
            Result res = Result.Success;
            int nSubFormulaID = 0;

            // Formula names are looked up among the handlers attached to this component's
            // "CheckFormula" event. Moniker splits the full name into the family part and
            // component part that the event needs.
            string strFam = "Welririx.CDR.BusinessLicense.LicenseApplication";
            string strEvent = "CheckFormula";
            // Blank or whitespace-only text skips the lookup entirely and returns Success without
            // changing the formula.
            if(!String.IsNullOrEmpty(this.GetControlValue(this.GetDecoratedName("ebLicenseCheckFormula")).ToString().Trim()))
            {
                szText = this.GetControlValue(this.GetDecoratedName("ebLicenseCheckFormula")).ToString().Trim();
                // A new event component is created for the current user on each text change and is
                // used only for this lookup.
                IWelririxEvent chEvent = (IWelririxEvent)ServerApplication.NewComponent("Welririx.Core.WelririxEvent", null, this.CurrentUser);
                chEvent.ProductFamilyName = Moniker.GetFamilyName(strFam);
                chEvent.BusinessObjectName = Moniker.GetCompName(strFam);
                chEvent.Name = strEvent;

                // If the event cannot be loaded, its failing Result is returned and the check
                // formula is left unchanged.
                res = chEvent.Load(); 
                if (res.IsSuccess)
                {
                   // The associated handlers are loaded explicitly before they are enumerated; the
                   // result of that load is not checked.
                   chEvent.AssociatedEvents.Load();
                   foreach(IEventHandler eventHandler in chEvent.AssociatedEvents)
                   { 
                       // Matching is on display name, ignoring case, and the first match wins.
                       // E.g. the text "fee total" matches a handler shown as "Fee Total".
                       if(eventHandler.HandlerDisplayName.Equals(szText, StringComparison.InvariantCultureIgnoreCase))
                       {
						   nSubFormulaID = eventHandler.HandlerKey;
                           break;
                       }
                   }
                
                    // nSubFormulaID stays 0 when no handler matches, and keys of 1 or less are
                    // never assigned. Only a found handler with a key above 1 replaces the current
                    // CheckFormula handler; otherwise the Success from Load is still returned.
                    if(nSubFormulaID > 1)
                    {
                        IProcessStateStatusCheck procStatusCheck = (IProcessStateStatusCheck)this.CompList.GetByID(m_LicenseProcessStateStatusCheck);
                        if (procStatusCheck != null)
                        {
                            procStatusCheck.CheckFormula.HandlerKey = nSubFormulaID;
                        }
                    }
                }
            }
            return res;        
        }

        /// <summary>
        /// Event handler for Formula popup
        /// </summary>
        public Result NextStateFormulaPopupClosed(params object[] val)
        {
        	string szKey = "";
            // Fetched before the source is known, but used only when the source is not a
            // check-formula control.
            ILicenseProcessState procState = (ILicenseProcessState)this.CompList.GetByID(m_LicenseProcessState);
            // Reads and removes the source control ID set by the popup opener, so a later callback
            // cannot reuse it.
            if(this.VContext.Session[SessionPopupSource] != null)
            {
                szKey = (string)this.VContext.Session[SessionPopupSource];
                this.VContext.Session.Remove(SessionPopupSource);
            }

            if(val != null && val.Length > 0 && val[0] is GridState)
            {
                GridState grid = val[0] as GridState;
                if(grid != null && grid.SelectedKey != null)
                {
                    // SelectedKey must be an integer string, because Int32.Parse throws otherwise.
                    int nSubFormulaID = Int32.Parse(grid.SelectedKey.ToString());
                    // Keys of 1 or below are not written to any formula. The display text below is
                    // still copied into the source control.
                    if (nSubFormulaID > 1)
                    {
						// E.g. a source ending in "CheckFormula" with key 7 sets the status
						// check's CheckFormula.HandlerKey to 7. Any other source sets the process
						// state's NextStateFormula.HandlerKey to 7 instead.
						if (szKey.EndsWith("CheckFormula")) 
                        {
                            IProcessStateStatusCheck procStatusCheck = (IProcessStateStatusCheck)this.CompList.GetByID(m_LicenseProcessStateStatusCheck);
                            if (procStatusCheck != null)
                            {
                                procStatusCheck.CheckFormula.HandlerKey = nSubFormulaID;
                            }
                        }
                        else if(procState!=null)
						{
							procState.NextStateFormula.HandlerKey = nSubFormulaID;
						}
                    }

        			// Shows the chosen formula's name by copying the "dispName" cell of the first
        			// selected row into the source control, and returns that call's Result.
        			if(szKey != null)
                        return this.SetControlValue(szKey, grid.SelectedRows[0].Cells["dispName"].Value.ToString());
                }
            }

            return Result.Success;
        }

        /// <summary>
        /// Format String for formula expression.
        /// </summary>
        private string GetFormulaString(string sID)
        {
            string szResult = "";
        	string szKey = null;
  
            // Scans the posted control values and returns the first value whose key ends with sID,
            // or an empty string when none does. Because matching is by suffix, the dictionary's
            // enumeration order decides which control wins when several keys end the same way.
            IDictionaryEnumerator ide = this.VContext.ControlValues.GetEnumerator();
            if(ide != null)
            {
                while(ide.MoveNext())
                {
                    szKey = ide.Key.ToString();
                    if(szKey.EndsWith(sID))
                    {
                        szResult = ide.Value.ToString();
                        break;
                    }
                }
            }

            return szResult;
        }

        #endregion

        #region Status Check Condition Approval and Unapproved Handlers

        /// <summary>
		/// Show popup to set check type for formula step.
        /// </summary>
        public Result OnBuildingProcessStateCheckTypesPopup()
        {
            Result Res = Result.Success;
            // Slot 0 is always true. Slot 1 carries the license type key of the current process
            // state, or stays null when no process state is in CompList.
            object[] objPopupParams = new object[2];
            objPopupParams[0] = true;

            ILicenseProcessState procState = (ILicenseProcessState)this.CompList.GetByID(m_LicenseProcessState);
            if (procState != null) 
            {
                objPopupParams[1] = procState.LicenseType.LicenseTypeKey;
            }
            // Recorded before the check type is examined, so the source ID is stored even when no
            // popup opens below.
            this.VContext.Session[SessionPopupSource] = this.VContext.SourceID;

            IProcessStateStatusCheck procStatusCheck = (IProcessStateStatusCheck)this.CompList.GetByID(m_LicenseProcessStateStatusCheck);
            if (procStatusCheck != null) 
            {
                // Both condition check types share the condition-type popup. Every popup opened
                // here reports back to AllCheckTypePopupClosed.
                if (procStatusCheck.CheckType == LicenseProcessStateCheckType.ConditionApproved || procStatusCheck.CheckType == LicenseProcessStateCheckType.ConditionUnapproved)
                {
                    Res = base.CallChildApplet(
                        "Welririx.CDR.BusinessLicense.LicenseConditionTypePopupApplet",
                        new EventDelegate(this.AllCheckTypePopupClosed),
                        new object[]{objPopupParams[0], objPopupParams[1], true.ToString()});
                }
                else if(procStatusCheck.CheckType == LicenseProcessStateCheckType.Endorsement)
                {
                    // The endorsement popup gets the booleans false and true as its third and
                    // fourth arguments. The other popups get the string form of true as a single
                    // third argument.
                    Res = base.CallChildApplet(
                        "Welririx.CDR.BusinessLicense.LicenseEndorsementPopupApplet",
                        new EventDelegate(this.AllCheckTypePopupClosed),
                        new object[]{objPopupParams[0], objPopupParams[1], false,true});
                }            
            	else if(procStatusCheck.CheckType == LicenseProcessStateCheckType.Inspection)
                {
                    Res = base.CallChildApplet(
                        "Welririx.CDR.BusinessLicense.LicenseInspectionTypePopupApplet",
                        new EventDelegate(this.AllCheckTypePopupClosed),
                        new object[]{objPopupParams[0], objPopupParams[1], true.ToString()});
                }
                else if(procStatusCheck.CheckType == LicenseProcessStateCheckType.Review)
                {
                    // Check types without a branch, such as Fee, Formula or CaseInfo, open nothing
                    // and leave Res as Success.
                    Res = base.CallChildApplet(
                        "Welririx.CDR.BusinessLicense.LicenseReviewTypePopupApplet",
                        new EventDelegate(this.AllCheckTypePopupClosed),
                        new object[]{objPopupParams[0], objPopupParams[1], true.ToString()});
                }
            }

            return Res;
        }

        /// <summary>
        /// Applies a row picked in a check-type popup: the type's code goes into the control that
        /// opened the popup and, for keys above 1, the key goes into the editor record of the
        /// matching check-type grid.
        /// </summary>
        public Result AllCheckTypePopupClosed(params object[] val)
        {
            if(val != null && val.Length > 0 && val[0] is GridState)
            {
                GridState grid = val[0] as GridState;
                // Nothing happens unless the popup returned a grid with at least one selected row;
                // Success is returned either way.
                if(grid != null && grid.SelectedRows.Count > 0)
                {
                    // Read and removed before the status check is fetched, so the entry is
                    // consumed even if no status check is found.
                    string szKey = (string)this.VContext.Session[SessionPopupSource];
                    this.VContext.Session.Remove(SessionPopupSource);

                    IProcessStateStatusCheck procStatusCheck = (IProcessStateStatusCheck)this.CompList.GetByID(m_LicenseProcessStateStatusCheck);
                    if (procStatusCheck != null)
                    {
                        int i = 0; 
                        //For popups that only project one column thats not Key (Condition/Endorsement/Fee/Inspection)
                        //Key column is not the first column
                        for (i = 0; i < grid.Columns.Count; i++)
                        {
                            // The loop stops at the first column whose ID is the code column for
                            // the current check type, e.g. "InspectionType.Code" for an inspection
                            // check. The index i then addresses the same cell in the selected row.
                            if(procStatusCheck.CheckType == LicenseProcessStateCheckType.ConditionApproved || procStatusCheck.CheckType == LicenseProcessStateCheckType.ConditionUnapproved)
                            {
                                if(grid.Columns[i].ID == "ConditionType.Code")
                                    break;
                            }
                       
                            if(procStatusCheck.CheckType == LicenseProcessStateCheckType.Endorsement)
                            {
                                if(grid.Columns[i].ID == "EndorsementType.Code")
                                    break;
                            }

                            if(procStatusCheck.CheckType == LicenseProcessStateCheckType.Inspection)
                            {
                                if(grid.Columns[i].ID == "InspectionType.Code")
                                    break;
                            }
                            
                            if(procStatusCheck.CheckType == LicenseProcessStateCheckType.Review)
                            {
                                if(grid.Columns[i].ID == "ReviewType.Code")
                                    break;
                            }  
                        }
                        // Only the first selected row is used, even when several rows are
                        // selected.
                        this.SetControlValue(szKey, Converter.CastToString(grid.SelectedRows[0].Cells[i].Value));
                        // Keys of 1 or below update only the display control; the edit grid's
                        // record is left alone.
                        if(Int32.Parse(grid.SelectedKey.ToString()) > 1)
                        {
                            GridState gridCheckEdit = null;
                            // Conditions, inspections and reviews choose their grid by check type.
                            // The endorsement grid is chosen instead by the source control ID
                            // ending in "gcEndorsementType".
                            if(procStatusCheck.CheckType == LicenseProcessStateCheckType.ConditionApproved || procStatusCheck.CheckType == LicenseProcessStateCheckType.ConditionUnapproved)
                                gridCheckEdit = this.FindGridState("gCheckTypeCond");
                            else if(szKey.EndsWith("gcEndorsementType"))
                                gridCheckEdit = this.FindGridState("gCheckTypeEndorsement");
                            else if(procStatusCheck.CheckType == LicenseProcessStateCheckType.Inspection)
                                gridCheckEdit = this.FindGridState("gCheckTypeInspection");
                            else if(procStatusCheck.CheckType == LicenseProcessStateCheckType.Review)
                                gridCheckEdit = this.FindGridState("gCheckTypeReview");

                            // The key is written into the first column of the grid's
                            // "_EDITOR_RECORD_" row.
                            if(gridCheckEdit != null)
                                gridCheckEdit.SetCellValue("_EDITOR_RECORD_", gridCheckEdit.Columns[0], grid.SelectedKey);
                        }
                    }
                }
            }
            return Result.Success;
        }

        /// <summary>
		/// Swap View for particular check type.
        /// </summary>
        /// <param name="nCheckType"></param>
        private Result CheckTypeSwap(LicenseProcessStateCheckType nCheckType)
        {
            // Each check type maps to its own user control, loaded under base.PagePath into the
            // "uccCheckTypeGridSwap" container. Any value not listed loads the empty check-type
            // grid view.
            Result res = Result.Success;

            switch (nCheckType)
            {
                case LicenseProcessStateCheckType.Endorsement:
                {
                    res = this.SwapView("uccCheckTypeGridSwap", (base.PagePath + "/LicenseProcessManagerStatusCheckEndorsement.ascx"));
                    break;
                }
                case LicenseProcessStateCheckType.EndorsementFormula:
                {
                    res = this.SwapView("uccCheckTypeGridSwap", (base.PagePath + "/LicenseProcessManagerStatusCheckEndorsementFormula.ascx"));
                    break;
                }
                case LicenseProcessStateCheckType.ConditionApproved:
                {
                    res = this.SwapView("uccCheckTypeGridSwap", (base.PagePath + "/LicenseProcessManagerStatusCheckConditionApproval.ascx"));
                    break;
                }
                case LicenseProcessStateCheckType.ConditionUnapproved:
                {
                    res = this.SwapView("uccCheckTypeGridSwap", (base.PagePath + "/LicenseProcessManagerStatusCheckConditionUnapproved.ascx"));
                    break;
                }
                case LicenseProcessStateCheckType.Fee:
                {
                    res = this.SwapView("uccCheckTypeGridSwap", (base.PagePath + "/LicenseProcessManagerStatusCheckFee.ascx"));
                    break;
                }
                case LicenseProcessStateCheckType.Inspection:
                {
                    res = this.SwapView("uccCheckTypeGridSwap", (base.PagePath + "/LicenseProcessManagerStatusCheckInspection.ascx"));
                    break;
                }
                case LicenseProcessStateCheckType.Review:
                {
                    res = this.SwapView("uccCheckTypeGridSwap", (base.PagePath + "/LicenseProcessManagerStatusCheckReview.ascx"));
                    break;
                }
                 case LicenseProcessStateCheckType.CaseInfo:
                {
                    res = this.SwapView("uccCheckTypeGridSwap", (base.PagePath + "/LicenseProcessManagerStatusCheckOpenCase.ascx"));
                    break;
                }                
                case LicenseProcessStateCheckType.Formula:
                {
                    res = this.SwapView("uccCheckTypeGridSwap", (base.PagePath + "/LicenseProcessManagerStatusCheckFormula.ascx"));
                    break;
                }
                // None has its own message view, separate from the empty-grid view used by the
                // default case.
                case LicenseProcessStateCheckType.None:
                {
                    res = this.SwapView("uccCheckTypeGridSwap", (base.PagePath + "/LicenseProcessManagerStatusCheckNoneMessage.ascx"));
                    break;
                }
                 case LicenseProcessStateCheckType.Renewal:
                {
                    res = this.SwapView("uccCheckTypeGridSwap", (base.PagePath + "/LicenseProcessManagerStatusCheckRenewal.ascx"));
                    break;
                }
                default:
                {
                    res = this.SwapView("uccCheckTypeGridSwap", (base.PagePath + "/LicenseProcessManagerCheckTypeGridEmpty.ascx"));
                    break;
                }
            }

            //Perform a window refresh when User selects any item in the grid.
            PerformToWindow = true;

            // PerformToWindow is set whatever the swap returned, and the swap's Result is passed
            // back to the caller.
            return res;
        }
        #endregion 

        #region Virtual methods

		protected override Result BindAddedGridRows(GridState grid, out bool bContinue)
		{
            // Both binding overrides let processing continue and delegate, with an empty component
            // name, to AddGridRows or UpdateGridRows respectively.
            bContinue = true;
            return AddGridRows(grid, "");
        }

		protected override Result BindUpdatedGridRows(GridState grid, out bool bContinue)
        {
            bContinue = true;
            return UpdateGridRows(grid, "");
        }

        protected override Result AddGridRows(GridState grid, string comp)
        {
            Result res = Result.Success;
            // The check-type branch depends only on the current status check's type, not on which
            // grid raised the event. Here the Add*CheckType helpers receive true, for a newly
            // added row.
            IProcessStateStatusCheck procStatusCheck = (IProcessStateStatusCheck)this.CompList.GetByID(m_LicenseProcessStateStatusCheck);
            if (procStatusCheck != null)
            {
                if (procStatusCheck.CheckType == LicenseProcessStateCheckType.ConditionApproved || procStatusCheck.CheckType == LicenseProcessStateCheckType.ConditionUnapproved)
                {
                    res = AddConditionCheckType(true);
                }
                else if (procStatusCheck.CheckType == LicenseProcessStateCheckType.Endorsement)
                {
                    res = AddEndorsementCheckType(true);
                }
                else if (procStatusCheck.CheckType == LicenseProcessStateCheckType.Fee)
                {
                    res = AddFeeCheckType(true);
                }
                else if (procStatusCheck.CheckType == LicenseProcessStateCheckType.Inspection) 
                {
                    res = AddInspectionCheckType(true);
                }
                else if (procStatusCheck.CheckType == LicenseProcessStateCheckType.Review) 
                {
                    res = AddReviewCheckType(true);
                }
                else if (procStatusCheck.CheckType == LicenseProcessStateCheckType.CaseInfo) 
                {
                    res = AddOpenCaseCheckType(true);
                }
            }

            // When the grid is bound to the process-state collection, that collection's add/update
            // also runs, and its Result replaces any Result from the check-type branch.
            if (grid.Bind.EndsWith(m_ApProcessStateColl)) 
            {
                res = OnLicenseApTypeProcessStateAddUpdate(true);
            }            

            return res;
        }

        protected override Result UpdateGridRows(GridState grid, string comp)
        {
            Result res = Result.Success;
            // Mirrors AddGridRows but passes false, so the same helpers run in update mode for the
            // current check type.
            IProcessStateStatusCheck procStatusCheck = (IProcessStateStatusCheck)this.CompList.GetByID(m_LicenseProcessStateStatusCheck);
            if (procStatusCheck != null)
            {
                if (procStatusCheck.CheckType == LicenseProcessStateCheckType.ConditionApproved || procStatusCheck.CheckType == LicenseProcessStateCheckType.ConditionUnapproved)
                {
                    res = AddConditionCheckType(false);
                }
                else if (procStatusCheck.CheckType == LicenseProcessStateCheckType.Endorsement)
                {
                    res = AddEndorsementCheckType(false);
                }
                else if (procStatusCheck.CheckType == LicenseProcessStateCheckType.Fee)
                {
                    res = AddFeeCheckType(false);
                }
                else if (procStatusCheck.CheckType == LicenseProcessStateCheckType.Inspection) 
                {
                    res = AddInspectionCheckType(false);
                }
                else if (procStatusCheck.CheckType == LicenseProcessStateCheckType.Review) 
                {
                    res = AddReviewCheckType(false);
                }
                else if (procStatusCheck.CheckType == LicenseProcessStateCheckType.CaseInfo) 
                {
                    res = AddOpenCaseCheckType(false);
                }
            }

			// As in AddGridRows, this Result overwrites the check-type Result whenever the grid is
			// bound to m_ApProcessStateColl.
			if (grid.Bind.EndsWith(m_ApProcessStateColl)) 
            {
                res = OnLicenseApTypeProcessStateAddUpdate(false);
            }            

            return res;
        }

        #endregion

        #region Check Type Add/Update/Delete Handlers
        /// <summary>
        /// Remove an existing status check of the current check type from the process state
        /// </summary>
        public Result OnCheckTypeGridDelete()
        {
            Result res = Result.Success;

            // Each check type reads its own grid, found by a name fragment, and only the first
            // deleted key is processed. A grid that is missing or has no deleted keys yields an
            // UnknownProblem error Result. Check types with no branch, such as Formula or None,
            // delete nothing and return Success.
            IProcessStateStatusCheck procStatusCheck = (IProcessStateStatusCheck)this.CompList.GetByID(m_LicenseProcessStateStatusCheck);
            if (procStatusCheck != null)
            {
                //
                // Condition Check Grid Delete
                //
                if (procStatusCheck.CheckType == LicenseProcessStateCheckType.ConditionApproved || procStatusCheck.CheckType == LicenseProcessStateCheckType.ConditionUnapproved)
                {
                    GridState gridCond = (GridState)this.GetControlValueContaining("gCheckTypeCond"); 
                    if (gridCond == null || gridCond.DeletedKeys.Count == 0)
                    {
                        return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Could not find grid deleted keys in control list");
                    }
                    
                    // The deleted key is unboxed directly to int, so the grid must hold it as a
                    // boxed int.
                    int nDeletedKey = (int)gridCond.DeletedKeys[0];
                    res = DeleteConditionStatusCheck(nDeletedKey);
                }
                //
                // Endorsement Type Grid Delete
                //
                else if (procStatusCheck.CheckType == LicenseProcessStateCheckType.Endorsement)
                {
                    GridState gridEndorsement = (GridState)this.GetControlValueContaining("gCheckTypeEndorsement"); 
                    if (gridEndorsement == null || gridEndorsement.DeletedKeys.Count == 0)
                    {
                        return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Could not find grid deleted keys in control list");
                    }
                    
                    int nDeletedKey = (int)gridEndorsement.DeletedKeys[0];
                    res = DeleteEndorsementStatusCheck(nDeletedKey);
                }
                //
                // Fee Grid Delete
                //
                else if (procStatusCheck.CheckType == LicenseProcessStateCheckType.Fee)
                {
                    GridState gridFee = (GridState)this.GetControlValueContaining("gCheckTypeFee"); 
                    if (gridFee == null || gridFee.DeletedKeys.Count == 0)
                    {
                        return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Could not find grid deleted keys in control list");
                    }
                    
                    int nDeletedKey = (int)gridFee.DeletedKeys[0];
                    res = DeleteFeeStatusCheck(nDeletedKey);
                }
                //
                // Inspection Grid Delete
                //
                else if (procStatusCheck.CheckType == LicenseProcessStateCheckType.Inspection)
                {
                    GridState gridInspection = (GridState)this.GetControlValueContaining("gCheckTypeInspection"); 
                    if (gridInspection == null || gridInspection.DeletedKeys.Count == 0)
                    {
                        return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Could not find grid deleted keys in control list");
                    }
                    
                    int nDeletedKey = (int)gridInspection.DeletedKeys[0];
                    res = DeleteInspectionStatusCheck(nDeletedKey);
                }
                //
                // Review Grid Delete
                //
                else if (procStatusCheck.CheckType == LicenseProcessStateCheckType.Review)
                {
                    GridState gridReview= (GridState)this.GetControlValueContaining("gCheckTypeReview"); 
                    if (gridReview == null || gridReview.DeletedKeys.Count == 0)
                    {
                        return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Could not find grid deleted keys in control list");
                    }
                    
                    int nDeletedKey = (int)gridReview.DeletedKeys[0];
                    res = DeleteReviewStatusCheck(nDeletedKey);
                }
                //
                // Case grid delete
                //
                else if (procStatusCheck.CheckType == LicenseProcessStateCheckType.CaseInfo)
                {
                    GridState gridCase = (GridState)this.GetControlValueContaining("gOpenCheckTypeStatus"); 
                    if (gridCase == null || gridCase.DeletedKeys.Count == 0)
                    {
                        return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Could not find grid deleted keys in control list");
                    }
                    
                    int nDeletedKey = (int)gridCase.DeletedKeys[0];
                    res = DeleteOpenCaseStatusCheck(nDeletedKey);
                }
            }

            return res;
        }

        private Result DeleteOpenCaseStatusCheck(int nDeletedKey)
        {
            Result res = Result.Success;
            
            // When the parent status check is loaded, the child record is loaded by key, deleted
            // inside its own transaction and then dropped from the parent's collection. When the
            // parent is not loaded, the child is only removed from the in-memory collection.
            IProcessStateStatusCheck caseProcessStateStatusCheck = (IProcessStateStatusCheck)this.CompList.GetByID(m_LicenseProcessStateStatusCheck);
            if (caseProcessStateStatusCheck != null) 
            {    
                if (caseProcessStateStatusCheck.IsLoaded)
                {
                    // The child record is created fresh and loaded by the deleted key, so deletion
                    // works from the key alone rather than from the grid row.
                    IProcessStateCaseStatusCheck caseStatusCheck = (IProcessStateCaseStatusCheck)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ProcessStateCaseStatusCheck", null, this.CurrentUser);
                    if (caseStatusCheck != null)
                    {
                        caseStatusCheck.ProcessStateCaseStatusCheckKey = nDeletedKey;
                        // A key that fails to load ends the method with that failing Result, and
                        // no transaction is started.
                        res =caseStatusCheck.LoadByKey();
                        if (res.IsSuccess)
                        {
                            res = caseStatusCheck.BeginTransaction();
                            if(res.IsSuccess)
                            {
                                res = caseStatusCheck.Delete();
                                if (res.IsSuccess)
                                    res = caseProcessStateStatusCheck.ProcessStateCaseStatusChecks.RemoveByKey(nDeletedKey);
                            }
						
                            // The commit runs only if both the delete and the collection removal
                            // succeeded. The commit's Result becomes the return value, and the
                            // grid refresh runs after it whether or not the commit succeeded.
                            if(res.IsSuccess)
                            {
                                res = caseStatusCheck.CommitTransaction();
                                //Refresh grid with the latest changes in the collection
                                OnLicenseProcessStateRefreshGrid();
                            }
                            else
                                caseStatusCheck.RollBackTransaction();
                        }
                    }
                }
                else
                    res = caseProcessStateStatusCheck.ProcessStateCaseStatusChecks.RemoveByKey(nDeletedKey);
            }

            return res;
        }

        private Result DeleteConditionStatusCheck(int nDeletedKey)
        {
            Result res = Result.Success;
            
            // Same steps as DeleteOpenCaseStatusCheck, applied to condition status checks and the
            // ProcessStateConditionStatusChecks collection.
            IProcessStateStatusCheck condProcessStateStatusCheck = (IProcessStateStatusCheck)this.CompList.GetByID(m_LicenseProcessStateStatusCheck);
            if (condProcessStateStatusCheck != null) 
            {    
                if (condProcessStateStatusCheck.IsLoaded)
                {
                    IProcessStateConditionStatusCheck condStatusCheck = (IProcessStateConditionStatusCheck)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ProcessStateConditionStatusCheck", null, this.CurrentUser);
                    if (condStatusCheck != null)
                    {
                        condStatusCheck.ProcessStateConditionStatusCheckKey = nDeletedKey;
                        res =condStatusCheck.LoadByKey();
                        if (res.IsSuccess)
                        {
                            res = condStatusCheck.BeginTransaction();
                            if(res.IsSuccess)
                            {
                                res = condStatusCheck.Delete();
                                if (res.IsSuccess)
                                    res = condProcessStateStatusCheck.ProcessStateConditionStatusChecks.RemoveByKey(nDeletedKey);
                            }
						
                            // On any failure the transaction is rolled back. The rollback's own
                            // Result is ignored, so the caller gets the earlier failure.
                            if(res.IsSuccess)
                            {
                                res = condStatusCheck.CommitTransaction();
                                //Refresh grid with the latest changes in the collection
                                OnLicenseProcessStateRefreshGrid();
                            }
                            else
                                condStatusCheck.RollBackTransaction();
                        }
                    }
                }
                else
                    res = condProcessStateStatusCheck.ProcessStateConditionStatusChecks.RemoveByKey(nDeletedKey);
            }

            return res;
        }

        private Result DeleteFeeStatusCheck(int nDeletedKey)
        {
            Result res = Result.Success;
            
            // Same steps again, applied to fee status checks and the ProcessStateFeeStatusChecks
            // collection.
            IProcessStateStatusCheck feeProcessStateStatusCheck = (IProcessStateStatusCheck)this.CompList.GetByID(m_LicenseProcessStateStatusCheck);
            if (feeProcessStateStatusCheck != null) 
            {    
                if (feeProcessStateStatusCheck.IsLoaded)
                {
                    IProcessStateFeeStatusCheck feeStatusCheck = (IProcessStateFeeStatusCheck)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ProcessStateFeeStatusCheck", null, this.CurrentUser);
                    if (feeStatusCheck != null)
                    {
                        feeStatusCheck.ProcessStateFeeStatusCheckKey = nDeletedKey;
                        res =feeStatusCheck.LoadByKey();
                        if (res.IsSuccess)
                        {
                            res = feeStatusCheck.BeginTransaction();
                            if(res.IsSuccess)
                            {
                                res = feeStatusCheck.Delete();
                                if (res.IsSuccess)
                                    res = feeProcessStateStatusCheck.ProcessStateFeeStatusChecks.RemoveByKey(nDeletedKey);
                            }
						
                            // E.g. if Delete succeeds but RemoveByKey fails, res holds the removal
                            // failure, the transaction is rolled back and that failure is returned
                            // without a grid refresh.
                            if(res.IsSuccess)
                            {
                                res = feeStatusCheck.CommitTransaction();
                                //Refresh grid with the latest changes in the collection
                                OnLicenseProcessStateRefreshGrid();
                            }
                            else
                                feeStatusCheck.RollBackTransaction();
                        }
                    }
                }
                else
                    res = feeProcessStateStatusCheck.ProcessStateFeeStatusChecks.RemoveByKey(nDeletedKey);
            }

            return res;
        }
        #endregion

        #endregion
    }    
}
