/*
 * Builds the inspection-related parts of the license process manager. It adds a Periodic
 * Inspection Schedules node to the process tree and swaps the detail view to the schedule grid or
 * the application types grid, depending on the selected node ID. It runs formula picker popups for
 * the license type's expiration and next renewal dates, and it turns rows added to the inspection
 * types grid into stored inspection types. The "SSL_type@state" key that AddInspectionScheduleNode
 * builds is the format LoadInspectionSchedulesGrid later parses to pick the process state.
 * Components are kept between requests in CompList under member IDs, and each popup's callback
 * finds its target control through a session entry that the opening handler writes and the closing
 * handler removes.
 */
using System;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.CDR;
using Welririx.UI.Web.Attributes;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Controls.Formatters;
using Welririx.UI.Web.Controls.FormField;
using Welririx.UI.Web.Events;
using Welririx.CDR.CDRCommonApplet;

namespace Welririx.CDR.BusinessLicense
{
    /// <summary>
    /// Summary description for LicenseProcessManagerApplet.
    /// </summary>
    public partial class LicenseProcessManagerApplet : CDRProcessManagerAppletBase
    {
        /// <summary>
        /// Add Periodic Inspection Schedule node to tree.
        /// </summary>
        private Result AddInspectionScheduleNode(int dApTypeKey, int dProcStateKey, string nodeID)
        {
            // The result is never reassigned in this method, so callers always get success.
            // Problems are reported only through OpenErrorBox.
            Result result = Result.Success;

            try
            {
                // Without the periodic schedule view right, no node is added and the method still
                // returns success.
                if (CurrentUser.HasAccess(nAccIDPeriodicSchedView))
                {
                    // Process state key 1 gets a node keyed from the parent ID. For example,
                    // parent "ABC_17" gives "SCAT_17", because Substring(4) drops the first four
                    // characters. A nodeID shorter than four characters makes Substring throw,
                    // which ends in the catch block.
                    if (dProcStateKey == 1)
                    {
                        TreeNodeWeb nodePISched = new TreeNodeWeb("SCAT_" + nodeID.Substring(4), "Periodic Inspection Schedules");
                        nodePISched.IconUrl = "none";
                        // The add command is queued under nodeID first, then CmdNoMoreTreeNodes is
                        // queued for the new node's key, so the page receives both commands in
                        // this order.
                        Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, nodePISched, true));
                        Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, "SCAT_" + nodeID.Substring(4)));

                    }
                    else
                    {
                        // Any other state encodes both keys in the node ID. For example, type 12
                        // and state 3 give "SSL_12@3". LoadInspectionSchedulesGrid recognises the
                        // "SSL_" prefix and reads the state back from after the last "@".
                        string strNodeKey = "SSL_" + dApTypeKey.ToString() + "@" + dProcStateKey.ToString();
                        TreeNodeWeb nodePISched = new TreeNodeWeb(strNodeKey, "Periodic Inspection Schedules");
                        nodePISched.IconUrl = "none";
                        Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, nodePISched, true));
                        Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, strNodeKey));
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
                return result;
            }
        }

        /// <summary>
        /// Swaps the uccTypes view to the inspection schedules grid for "SSL_" nodes and to the
        /// application types grid for any other node. bHandled is set to true before anything else,
        /// so the caller sees the node as handled on every path, including when an exception is
        /// caught and shown.
        /// </summary>
        private void LoadInspectionSchedulesGrid(string nodeID, out bool bHandled)
        {
            bHandled = true;

            try
            {
                // Only node IDs built by the non-state-1 branch of AddInspectionScheduleNode carry
                // this prefix. "SCAT_" nodes and all others fall through to the application types
                // grid.
                if (nodeID.StartsWith("SSL_"))
                {
                    // load the Periodic Inspection Schedule Collection.
                    IPeriodicInspectionScheduleSetupCollection PISetupColl = (IPeriodicInspectionScheduleSetupCollection)CompList.GetByID(m_InspectionScheduleSetupCollCompId);
                    // The collection cached in CompList is reused and emptied. If there is none, a
                    // new one is created and registered under m_InspectionScheduleSetupCollCompId,
                    // so later requests find the same instance.
                    if (PISetupColl != null)
                    {
                        PISetupColl.Clear();
                    }
                    else
                    {
                        PISetupColl = (IPeriodicInspectionScheduleSetupCollection)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.PeriodicInspectionScheduleSetupCollection", null, CurrentUser);
                        CompList.Add(PISetupColl, m_InspectionScheduleSetupCollCompId);
                    }
                    // This re-checks for null because NewComponent may return nothing. In that
                    // case only a message box is shown and the view is not swapped.
                    if (PISetupColl != null)
                    {
                        // Stores the schedule setup component ID under the PROCESSSTATE state key
                        // before the collection is loaded.
                        SaveStateValue("PROCESSSTATE", m_InspectionScheduleSetupCompId);
                        // Reads the state after the last "@". In "SSL_12@3" the "@" is at index 6,
                        // below Length - 1 (7), so 3 is parsed. In "SSL_12@" the "@" is at index
                        // 6, equal to Length - 1, so state 1 is used. With no "@", LastIndexOf
                        // gives -1, the whole ID goes to int.Parse, and the resulting exception is
                        // shown by the catch block.
                        if (nodeID.LastIndexOf("@") < nodeID.Length - 1)
                        {
                            PISetupColl.AddOnProcessState = int.Parse(nodeID.Substring(nodeID.LastIndexOf("@") + 1));
                        }
                        else
                        {
                            PISetupColl.AddOnProcessState = 1;
                        }
                        // Load runs only after AddOnProcessState has been assigned, and the grid
                        // view is swapped in only after the load.
                        PISetupColl.Load();
                        CmdSwapView cmdSwapView;
                        SwapView("uccTypes", PagePath + "/LicenseInspectionSchedulesGrid.ascx", out cmdSwapView);
                    }
                    else
                    {
                        OpenMessageBox("Failed to create PeriodicInspectionScheduleCollection component.");
                    }
                }
                else
                {
                    CmdSwapView cmdSwapView;
                    SwapView("uccTypes", PagePath + "/LicenseApplicationTypesGrid.ascx", out cmdSwapView);
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }

        }

        /// <summary>
        /// Opens the formula picker child applet for the license application's
        /// ExpirationDateFormula and registers OnExpireDateFormulaPopupClosed as its callback. The
        /// ID of the control that raised the event is saved in session first, because the callback
        /// runs on a later request and needs that ID to write back the chosen name.
        /// </summary>
        public Result OnExpireDateFormulaPopup()
        {
            Result result = Result.Success;
           VContext.Session[SessionPopupSource] = VContext.SourceID;

            // The trailing numeric arguments are passed through unchanged.
            // OnNextRenewalDateFormulaPopup passes a different set for its own formula.
            result = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseFeeSetupCalcIDPopupApplet", new EventDelegate(OnExpireDateFormulaPopupClosed), "Welririx.CDR.BusinessLicense.LicenseApplication", "ExpirationDateFormula", "Formula Popup", 4895, 4897, 4896);
            return result;
        }

        /// <summary>
        /// Callback for the expiration date formula popup. It takes the saved source control ID out
        /// of session and removes the entry. It expects val[0] to be a GridState with a selected
        /// key and writes the key to the cached license type's ExpirationDateFormula. Any other
        /// input returns success without changing anything.
        /// </summary>
        public Result OnExpireDateFormulaPopupClosed(params object[] val)
        {
            string _pickbackcontrolId = "";

            // The license type is read from CompList under m_AppTypeCompId, the same cache the
            // rest of the applet uses for the type being edited.
            ILicenseType licenseType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);

            if (VContext.Session[SessionPopupSource] != null)
            {
                _pickbackcontrolId = (string)VContext.Session[SessionPopupSource];
                // The entry is removed as soon as it is read, so a second callback for the same
                // popup finds no saved control ID.
                VContext.Session.Remove(SessionPopupSource);
            }
            if (val != null && val.Length > 0)
            {

                if (val[0] is GridState)
                {
                    GridState grid = val[0] as GridState;

                    if (grid != null && grid.SelectedKey != null)
                    {
                        // SelectedKey is converted through its text, so it must hold an integer;
                        // other text throws out of this handler.
                        int nSelKey = int.Parse(grid.SelectedKey.ToString());

                        // Only keys above 1 are written. For example, key 7 replaces the handler,
                        // while key 1 leaves the current one in place. Key 1 is also what
                        // OnCreateInspectionType assigns when a formula display name is blank.
                        if (nSelKey > 1)
                        {
                            licenseType.ExpirationDateFormula.HandlerKey = nSelKey;
                        }
                        if (_pickbackcontrolId != null)
                        {
                            // The display text comes from the dispName cell of the first selected
                            // row, so SelectedRows must hold at least one row whenever SelectedKey
                            // is set.
                            return SetControlValue(_pickbackcontrolId, grid.SelectedRows[0].Cells["dispName"].Value.ToString());
                        }
                    }
                }


            }

            return Result.Success;
        }

        /// <summary>
        /// Same flow as the expiration popup, but it targets NextRenewalDateFormula and calls back
        /// into OnNextRenewalDateFormulaPopupClosed. Both popups use the single SessionPopupSource
        /// entry, so opening one overwrites the source ID saved by the other.
        /// </summary>
        public Result OnNextRenewalDateFormulaPopup()
        {
            Result result = Result.Success;
            VContext.Session[SessionPopupSource] = VContext.SourceID;

            result = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseFeeSetupCalcIDPopupApplet", new EventDelegate(OnNextRenewalDateFormulaPopupClosed), "Welririx.CDR.BusinessLicense.LicenseApplication", "NextRenewalDateFormula", "Formula Popup", 8603, 8604, 8605);
            return result;
        }

        /// <summary>
        /// Mirror of OnExpireDateFormulaPopupClosed that writes the selected key to
        /// NextRenewalDateFormula instead. The same rules apply: the session entry is removed, only
        /// keys above 1 are stored, and the first selected row's dispName text is pushed to the
        /// source control.
        /// </summary>
        public Result OnNextRenewalDateFormulaPopupClosed(params object[] val)
        {
            string _pickbackcontrolId = "";

            ILicenseType licenseType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);

            if (VContext.Session[SessionPopupSource] != null)
            {
                _pickbackcontrolId = (string)VContext.Session[SessionPopupSource];
                VContext.Session.Remove(SessionPopupSource);
            }
            if (val != null && val.Length > 0)
            {

                if (val[0] is GridState)
                {
                    GridState grid = val[0] as GridState;

                    if (grid != null && grid.SelectedKey != null)
                    {
                        int nSelKey = int.Parse(grid.SelectedKey.ToString());

                        if (nSelKey > 1)
                        {
                            licenseType.NextRenewalDateFormula.HandlerKey = nSelKey;
                        }
                        if (_pickbackcontrolId != null)
                        {
                            return SetControlValue(_pickbackcontrolId, grid.SelectedRows[0].Cells["dispName"].Value.ToString());
                        }
                    }
                }


            }

            return Result.Success;
        }

        /// <summary>
        /// Handles getting list inspection types which was added to grid and creates new inspection. 
        /// </summary>
        public Result OnCreateInspectionType()
        {
            // Each row in the grid's AddedRows becomes a separate inspection type, added and
            // committed in its own transaction together with its access group. The license type
            // key comes from the cached inspection type collection.
            Result result = Result.Success;
            // Fee codes and descriptions are captured while reading cells, so each fee lookup
            // below runs only when both its code and its description were supplied.
            string maxFeeCode = "";
            string maxFeeDesc = "";
            string reInspFeeCode = "";
            string reInspFeeDesc = "";

            try
            {
                IInspectionTypeCollection inspTypeColl = (IInspectionTypeCollection)CompList.GetByID(m_InspTypeCollCompId);
                // Without the cached collection there is no license type to attach new types to,
                // so the method returns an error before touching the grid.
                if (inspTypeColl == null)
                {
                    return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Could not load Inspection Type Collection from component list.");
                }
                int nLicTypeKey = inspTypeColl.LicenseType;
                IInspectionType newInspType = (IInspectionType)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.InspectionType", null, CurrentUser);

                if (newInspType != null)
                {
                    // The grid state is found by a control ID containing "gridInspectionTypes". A
                    // missing grid or no added rows is reported as an error, and nothing is
                    // created.
                    GridState gState = (GridState)GetControlValueContaining("gridInspectionTypes");
                    if (gState == null || gState.AddedRows.Count == 0)
                    {
                        return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Could not find grid or grids added rows in control list");
                    }

                    try
                    {
                        foreach (GridState.GridRow gridRow in gState.AddedRows)
                        {
                            // A failed Add, access group creation or commit leaves result
                            // unsuccessful, so the remaining rows are skipped. After a duplicate,
                            // result holds whatever LoadByID returned, so later rows run only if
                            // that result counts as success.
                            if (result.IsSuccess)
                            {
                                // A fresh component is created for each row, so properties set on
                                // one row's inspection type do not reach the next one.
                                newInspType = (IInspectionType)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.InspectionType", null, CurrentUser);

                                if (result.IsSuccess)
                                {
                                    // Cells are routed by their column binding. Nested formula and
                                    // fee members are set directly on their sub-objects, and every
                                    // other binding goes through SetProperty. EndsWith accepts
                                    // bindings that carry a prefix, while AddOnProcessState.Code
                                    // must match exactly.
                                    foreach (GridState.GridCell cell in gridRow.Cells)
                                    {
                                        string bind = cell.Column.Bind;
                                        if (bind.EndsWith("AddOnConditionFormula.HandlerDisplayName"))
                                        {
                                            newInspType.AddOnConditionFormula.HandlerDisplayName = (string)cell.Value;
                                        }
                                        else if (bind.EndsWith("AddOnConditionFormula.HandlerKey"))
                                        {
                                            // Blank key cells are skipped, so the key keeps its
                                            // default instead of int.Parse failing on blank text.
                                            // The same guard appears on every HandlerKey and
                                            // FeeTypeKey column.
                                            if (cell.Value.ToString().Length > 0)
                                            {
                                                newInspType.AddOnConditionFormula.HandlerKey = int.Parse(cell.Value.ToString());
                                            }

                                        }
                                        else if (bind == "AddOnProcessState.Code")
                                        {
                                            newInspType.AddOnProcessState.Code = (string)cell.Value;
                                        }
                                        else if (bind.EndsWith("MaximumInspectionFormula.HandlerKey") )
                                        {
                                            if (cell.Value.ToString().Length > 0)
                                            {
                                                newInspType.MaximumInspectionFormula.HandlerKey = int.Parse(cell.Value.ToString());
                                            }
                                        }
                                        else if (bind.EndsWith("MaximumInspectionFormula.HandlerDisplayName"))
                                        {
                                            newInspType.MaximumInspectionFormula.HandlerDisplayName = (string)cell.Value;
                                        }
                                        else if (bind.EndsWith("MaximumInspectionFee.FeeTypeKey") )
                                        {
                                            if (cell.Value.ToString().Length > 0)
                                            {
                                                newInspType.MaximumInspectionFee.FeeTypeKey = int.Parse(cell.Value.ToString());
                                            }
                                        }
                                        else if (bind.EndsWith("ReInspectionFeeFormula.HandlerDisplayName"))
                                        {
                                            newInspType.ReInspectionFeeFormula.HandlerDisplayName = (string)cell.Value;
                                        }
                                        else if (bind.EndsWith("ReInspectionFeeFormula.HandlerKey"))
                                        {
                                            if (cell.Value.ToString().Length > 0)
                                            {
                                                newInspType.ReInspectionFeeFormula.HandlerKey = int.Parse(cell.Value.ToString());
                                            }
                                        }
                                        else if (bind.EndsWith("MaximumInspectionFee.FeeDescription"))
                                        {
                                            // Fee description and code are written to the fee's
                                            // library type and also kept in the locals that gate
                                            // the fee lookups further down.
                                            newInspType.MaximumInspectionFee.FeeLibraryType.FeeDescription = (string)cell.Value;
                                            maxFeeDesc = (string)cell.Value;
                                        }
                                        else if (bind.EndsWith("MaximumInspectionFee.FeeCode"))
                                        {
                                            newInspType.MaximumInspectionFee.FeeLibraryType.FeeCode = (string)cell.Value;
                                            maxFeeCode = (string)cell.Value;
                                        }
                                        else if (bind.EndsWith("ReInspectionFee.FeeDescription"))
                                        {
                                            newInspType.ReInspectionFee.FeeLibraryType.FeeDescription = (string)cell.Value;
                                            reInspFeeDesc = (string)cell.Value;
                                        }
                                        else if (bind.EndsWith("ReInspectionFee.FeeCode"))
                                        {
                                            newInspType.ReInspectionFee.FeeLibraryType.FeeCode = (string)cell.Value;
                                            reInspFeeCode = (string)cell.Value;
                                        }
                                        else if (bind.EndsWith("AssignmentGroupFormula.HandlerDisplayName"))
                                        {
                                            newInspType.AssignmentGroupFormula.HandlerDisplayName = (string)cell.Value;
                                        }
                                        else if (bind.EndsWith("AssignmentGroupFormula.HandlerKey"))
                                        {
                                            if (cell.Value.ToString().Length > 0)
                                            {
                                                newInspType.AssignmentGroupFormula.HandlerKey = int.Parse(cell.Value.ToString());
                                            }

                                        }
                                        else if (bind.EndsWith("ScheduleConditionFormula.HandlerDisplayName"))
                                        {
                                            newInspType.ScheduleConditionFormula.HandlerDisplayName = (string)cell.Value;
                                        }
                                        else if (bind.EndsWith("ScheduleConditionFormula.HandlerKey"))
                                        {
                                            if (cell.Value.ToString().Length > 0)
                                            {
                                                newInspType.ScheduleConditionFormula.HandlerKey = int.Parse(cell.Value.ToString());
                                            }

                                        }
                                        else
                                        {
                                            // Any binding not matched above is passed to
                                            // SetProperty with the raw cell value.
                                            newInspType.SetProperty(bind, cell.Value);
                                        }

                                    }

                                    // A blank assignment group name, after Trim, falls back to
                                    // handler key 1 and overrides any key read from the grid.
                                    // Whitespace-only names count as blank.
                                    if (newInspType.AssignmentGroupFormula.HandlerDisplayName.Trim() == "")
                                    {
                                        newInspType.AssignmentGroupFormula.HandlerKey = 1;
                                    }

                                    // The schedule condition formula follows the same rule: a
                                    // blank or whitespace-only name forces handler key 1.
                                    if (newInspType.ScheduleConditionFormula.HandlerDisplayName.Trim() == "")
                                     {
                                         newInspType.ScheduleConditionFormula.HandlerKey = 1;
                                     }

                                    // The collection's process state key is applied only when it
                                    // is above 1. Otherwise the process state stays as it was read
                                    // from the grid.
                                    if (inspTypeColl.AddOnProcessState > 1)
                                    {
                                        newInspType.AddOnProcessState.ProcessStateKey = inspTypeColl.AddOnProcessState;
                                    }

                                    // The license type is set from the collection's key and loaded
                                    // before LoadByID, which serves as the duplicate check. Any
                                    // outcome other than no data found is treated as an existing
                                    // record: it is reported by message box and the row is not
                                    // added.
                                    newInspType.LicenseType.LicenseTypeKey = nLicTypeKey;
                                    newInspType.LicenseType.LoadByKey();
                                    result = newInspType.LoadByID();
                                    if (!result.IsNoDataFound)
                                    {
                                        OpenMessageBox("Inspection type " + newInspType.Code + " with License type " + newInspType.LicenseType.LicenseType + " already exists.");
                                    }
                                    else
                                    {
                                        // A process state code from the grid is resolved under the
                                        // same license type. Without a code, the process state is
                                        // cleared.
                                        if (newInspType.AddOnProcessState.Code.Length > 0)
                                        {
                                            newInspType.AddOnProcessState.LicenseType.LicenseTypeKey = nLicTypeKey;
                                            newInspType.AddOnProcessState.LicenseType.LoadByKey();
                                            newInspType.AddOnProcessState.Load();
                                        }
                                        else
                                        {
                                            newInspType.AddOnProcessState.Clear();
                                        }
                                        // The maximum inspection fee is resolved only when both
                                        // code and description were given. It is looked up under
                                        // this license type within the business licensing product
                                        // family, with FeeTypeKey reset to 0 before the library
                                        // lookup. The fee itself is loaded afterwards.
                                        if (maxFeeCode.Length > 0 && maxFeeDesc.Length > 0)
                                        {
                                            newInspType.MaximumInspectionFee.LicenseType.LicenseTypeKey = nLicTypeKey;
                                            newInspType.MaximumInspectionFee.LicenseType.LoadByKey();
                                            newInspType.MaximumInspectionFee.FeeLibraryType.CDRProductFamily = CDRProductFamily.CDRBusinessLicensing;
                                            newInspType.MaximumInspectionFee.FeeLibraryType.FeeCode = maxFeeCode;
                                            newInspType.MaximumInspectionFee.FeeLibraryType.FeeDescription = maxFeeDesc;
                                            newInspType.MaximumInspectionFee.FeeLibraryType.FeeTypeKey = 0;
                                            newInspType.MaximumInspectionFee.FeeLibraryType.LoadByID();
                                            newInspType.MaximumInspectionFee.LoadByID();
                                        }

                                        // The reinspection fee is resolved in the same order, also
                                        // only when both its code and its description are present.
                                        if (reInspFeeCode.Length > 0 && reInspFeeDesc.Length > 0)
                                        {
                                            newInspType.ReInspectionFee.LicenseType.LicenseTypeKey = nLicTypeKey;
                                            newInspType.ReInspectionFee.LicenseType.LoadByKey();
                                            newInspType.ReInspectionFee.FeeLibraryType.CDRProductFamily = CDRProductFamily.CDRBusinessLicensing;
                                            newInspType.ReInspectionFee.FeeLibraryType.FeeCode = reInspFeeCode;
                                            newInspType.ReInspectionFee.FeeLibraryType.FeeDescription = reInspFeeDesc;
                                            newInspType.ReInspectionFee.FeeLibraryType.FeeTypeKey = 0;
                                            newInspType.ReInspectionFee.FeeLibraryType.LoadByID();
                                            newInspType.ReInspectionFee.LoadByID();
                                        }
                                        // Just before saving, formulas with no display name and
                                        // fees missing a code or description are cleared, which
                                        // discards any key read from the grid for them.
                                        if (newInspType.AddOnConditionFormula.HandlerDisplayName.Length == 0)
                                        {
                                            newInspType.AddOnConditionFormula.Clear();
                                        }
                                        if (newInspType.MaximumInspectionFormula.HandlerDisplayName.Length == 0)
                                        {
                                            newInspType.MaximumInspectionFormula.Clear();
                                        }
                                        if (maxFeeCode.Length == 0 || maxFeeDesc.Length == 0)
                                        {
                                            newInspType.MaximumInspectionFee.Clear();
                                        }
                                       
                                        if (reInspFeeCode.Length == 0 || reInspFeeDesc.Length == 0)
                                        {
                                            newInspType.ReInspectionFee.Clear();
                                        }
                                       
                                        
                                        // Add and the access group creation share one transaction
                                        // named after this method. The group is created only after
                                        // Add succeeds, and a failure in either step rolls the row
                                        // back.
                                        result = newInspType.BeginTransaction("OnCreateInspectionType");
                                        result = newInspType.Add();
                                        if (result.IsSuccess)
                                        {
                                            // The access group result is combined with the Add
                                            // result through +, and the combined result decides
                                            // between commit and rollback.
                                            result = result + CreateInspectionTypeAccessGroup(ref newInspType);

                                            if (result.IsSuccess)
                                            {
                                                result = newInspType.CommitTransaction("OnCreateInspectionType");
                                                if (result.IsSuccess)
                                                {
                                                    // Only a committed row marks the applet clean and
                                                    // joins the cached collection, so the collection
                                                    // gains only types that were stored.
                                                    IsClean = true;
                                                    inspTypeColl.Add(newInspType);
                                                }
                                            }
                                            else
                                            {
                                                newInspType.RollBackTransaction("OnCreateInspectionType");
                                            }
                                        }
                                        else
                                        {
                                            newInspType.RollBackTransaction("OnCreateInspectionType");
                                        }

                                    }


                                }

                            }
                        }
                        // The grid is refreshed once after the loop, also when some rows were
                        // skipped, rolled back or reported as duplicates.
                        gState.Refresh(true);
                    }
                    catch (Exception ex)
                    {
                        // An exception while processing rows is shown here and the method returns
                        // the last result. Rows committed before the exception stay committed.
                        OpenErrorBox(ex);
                    }

                }

            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }

            return result;
        }

        /// <summary>
        /// Creates the security access group for a new endorsement type when none exists yet. The
        /// group's path is "CDR/Business License/Application Types/{license
        /// type}/Endorsement/{code}/{code}". For example, license type X with code C1 gives
        /// ".../X/Endorsement/C1/C1". The new group is placed under the group of the license type's
        /// ".../Endorsement/Endorsement" access item.
        /// </summary>
        private Result CreateEnforsementTypeAccessGroup(ref IEndorsementType EndorsementType)
        {
            Result result = Result.Success;
            try
            {
                if (EndorsementType != null)
                {
                    Result resultCreateAccess = Result.Success;
                    int accessId = 0;

                    //-- add this group to Security tree
                    EndorsementType.LicenseType.LoadByKey();

                    // The license type is loaded just before this call so its name is available
                    // for the path.
                    accessId = CurrentUser.GetAccessId("CDR/Business License/Application Types/" +
                                              EndorsementType.LicenseType.LicenseType + "/Endorsement/" +
                                              EndorsementType.Code + "/" +
                                              EndorsementType.Code, ref resultCreateAccess);
                   // An access ID of 0 means no group exists for this code, so one is created. If
                   // a group already exists, nothing is added and success is returned.
                   if (accessId == 0)
                    {
                        int accessTypeId = (CurrentUser.GetAccessId("CDR/Business License/Application Types/" +
                                                              EndorsementType.LicenseType.LicenseType +
                                                                "/Endorsement/Endorsement", ref resultCreateAccess));
                        // resultCreateAccess now holds the outcome of this second lookup. A group
                        // is added only when the template item was found with an ID above 0.
                        if (resultCreateAccess.IsSuccess && accessTypeId > 0)
                        {
                            IAccessItem accessItem = (IAccessItem)NewComponent("Welririx.Core.AccessControl.AccessItem");
                            if (accessItem != null)
                            {
                                accessItem.AccessId = accessTypeId;
                                accessItem.LoadByKey();
                                accessItem.AccessGroup.LoadByKey();
                                // The parent group key comes from the template item's access
                                // group. m_EndorsementTypeSourceAccessGroupKey and the endorsement
                                // code are handed to AddTypeAccessGroup, whose result becomes this
                                // method's result.
                                result = AddTypeAccessGroup(accessItem.AccessGroup.AccessGroupKey,
                                    m_EndorsementTypeSourceAccessGroupKey, EndorsementType.Code);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are shown and not rethrown; result is returned as it stood when the
                // exception occurred.
                OpenErrorBox(ex);
            }
            return result;
        }

        /// <summary>
        /// Same steps as CreateEnforsementTypeAccessGroup, but under the Inspection branch of the
        /// path and with m_InspTypeSourceAccessGroupKey as the source group. OnCreateInspectionType
        /// calls it inside the open transaction and commits only if the combined result is a
        /// success.
        /// </summary>
        private Result CreateInspectionTypeAccessGroup(ref IInspectionType InspectionType)
        {
            Result result = Result.Success;
            try
            {
                if (InspectionType != null)
                {
                    Result resultCreateAccess = Result.Success;
                    int accessId = 0;

                    //-- add this group to Security tree
                    InspectionType.LicenseType.LoadByKey();

                    // Looks up ".../{license type}/Inspection/{code}/{code}". An access ID of 0
                    // means the inspection type has no group yet.
                    accessId = CurrentUser.GetAccessId("CDR/Business License/Application Types/" +
                                              InspectionType.LicenseType.LicenseType + "/Inspection/" +
                                              InspectionType.Code + "/" +
                                              InspectionType.Code, ref resultCreateAccess);
                    if (accessId == 0)
                    {
                        int accessTypeId = (CurrentUser.GetAccessId("CDR/Business License/Application Types/" +
                                                          InspectionType.LicenseType.LicenseType +
                                                            "/Inspection/Inspection", ref resultCreateAccess));
                        // The group is added only when the ".../Inspection/Inspection" template
                        // lookup succeeded with an ID above 0.
                        if (resultCreateAccess.IsSuccess && accessTypeId > 0)
                        {   
                            IAccessItem accessItem = (IAccessItem)NewComponent("Welririx.Core.AccessControl.AccessItem");
                            if (accessItem != null)
                            {
                                accessItem.AccessId = accessTypeId;
                                accessItem.LoadByKey();
                                accessItem.AccessGroup.LoadByKey();
                                // The new group is created under the template item's access group
                                // and named from the inspection type code.
                                result = AddTypeAccessGroup(accessItem.AccessGroup.AccessGroupKey,
                                    m_InspTypeSourceAccessGroupKey, InspectionType.Code);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return result;
        }

        /// <summary>
        /// Keeps an endorsement type's access group in step with its code. The stored version is
        /// reloaded by key to get the old code, the access IDs for the old and new paths are looked
        /// up, and the result of every group change is accumulated with +.
        /// </summary>
        private Result UpdateEndorsementTypeAccessGroup(ref IEndorsementType objEndorsementType)
        {
            Result result = Result.Success;
            // resultAccessId is overwritten by each GetAccessId call, so at any point it reflects
            // only the most recent lookup.
            Result resultAccessId = Result.Success;

            try
            {
                if (objEndorsementType != null)
                {
                    int nOldAccessId = 0;
                    int nAccessId = 0;
                    int nCount = 0;

                    // A separate component is loaded from the store by key, so OldEndorsementType
                    // holds the saved code while objEndorsementType carries the edited one.
                    IEndorsementType OldEndorsementType = (IEndorsementType)NewComponent("Welririx.CDR.BusinessLicense.EndorsementType");
                    if (OldEndorsementType != null)
                    {
                        OldEndorsementType.EndorsementTypeKey = objEndorsementType.EndorsementTypeKey;
                        OldEndorsementType.LoadByKey();
                        nOldAccessId = CurrentUser.GetAccessId("CDR/Business License/Application Types/" +
                                                          OldEndorsementType.LicenseType.LicenseType + "/Endorsement/" +
                                                          OldEndorsementType.Code + "/" +
                                                          OldEndorsementType.Code, ref resultAccessId);
                        nAccessId = CurrentUser.GetAccessId("CDR/Business License/Application Types/" +
                                                          objEndorsementType.LicenseType.LicenseType + "/Endorsement/" +
                                                          objEndorsementType.Code + "/" +
                                                          objEndorsementType.Code, ref resultAccessId);

                        // Counts the endorsement types under the old license type that use the old
                        // code. A count of 1 means no other type shares the old group.
                        foreach (IEndorsementType item in OldEndorsementType.LicenseType.EndorsementTypes)
                        {
                            if (item.Code.CompareTo(OldEndorsementType.Code) == 0)
                            {
                                nCount = nCount + 1;
                            }
                        }

                        // When the code changed: if a group already exists for the new code, the
                        // old group is deleted, but only if it is unshared. Otherwise, if the old
                        // group exists and is unshared, it is renamed to the new code. Failing
                        // both, a new group is added under the license type's Endorsement template
                        // group.
                        if (OldEndorsementType.Code.CompareTo(objEndorsementType.Code) != 0)
                        {
                            if (nAccessId > 0)
                            {
                                if (nCount == 1)   // check in ref endorsement type collection
                                {
                                    // With a shared old code (nCount above 1), the old group is
                                    // kept untouched and the existing new-code group is used as it
                                    // is.
                                    result = result + DeleteTypeAccessGroup(nOldAccessId);
                                }

                            }
                            else if (nOldAccessId > 0 && nCount == 1)   // check in ref endorsement type collection
                            {
                                // Renaming keeps the existing access ID, so the group is carried
                                // over to the new code instead of being created again.
                                result = result + UpdateTypeAccessGroup(nOldAccessId, objEndorsementType.Code);
                            }
                            else
                            {
                                // This branch is reached when no group exists for the new code and
                                // the old group is missing or shared, so a new group is created
                                // from the template item's access group.
                                int accessTypeId = (CurrentUser.GetAccessId("CDR/Business License/Application Types/" +
                                                                                  objEndorsementType.LicenseType.LicenseType +
                                                                                    "/Endorsement/Endorsement", ref resultAccessId));
                                IAccessItem accessItem = (IAccessItem)NewComponent("Welririx.Core.AccessControl.AccessItem");
                                if (accessItem != null)
                                {
                                    accessItem.AccessId = accessTypeId;
                                    accessItem.LoadByKey();
                                    accessItem.AccessGroup.LoadByKey();
                                    result = result + AddTypeAccessGroup(accessItem.AccessGroup.AccessGroupKey,
                                        m_EndorsementTypeSourceAccessGroupKey, objEndorsementType.Code);
                                }
                            }

                        }
                        else if (resultAccessId.Code == 2934002 && nOldAccessId == 0)
                        {
                            // Same creation steps as the changed-code fallback: the template item
                            // is loaded, then a group for the current code is added under its
                            // access group.
                            int accessTypeId = (CurrentUser.GetAccessId("CDR/Business License/Application Types/" +
                                                                                  objEndorsementType.LicenseType.LicenseType +
                                                                                    "/Endorsement/Endorsement", ref resultAccessId));
                            IAccessItem accessItem = (IAccessItem)NewComponent("Welririx.Core.AccessControl.AccessItem");
                            if (accessItem != null)
                            {
                                accessItem.AccessId = accessTypeId;
                                accessItem.LoadByKey();
                                accessItem.AccessGroup.LoadByKey();
                                result = result + AddTypeAccessGroup(accessItem.AccessGroup.AccessGroupKey,
                                    m_EndorsementTypeSourceAccessGroupKey, objEndorsementType.Code);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are shown without rethrowing, and the results accumulated up to that
                // point are returned.
                OpenErrorBox(ex);
            }

            return result;
        }
    }
}
