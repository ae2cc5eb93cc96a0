using System;
using System.Collections;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.CDR.CDRCommonApplet;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Applet for managing Process Manager trees for Licensing.
	/// </summary>
    public partial class LicenseProcessManagerApplet : CDRProcessManagerAppletBase
    {
        /// <summary>
        /// Invoked by popup.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public Result EndorsementAddOnPopupClosed(params object[] info)
        {
            string sProcessStateCode = "";
            // Runs only when the popup returned a grid and a source control was recorded when it
            // opened. The record is removed at once so a later popup cannot write to a stale
            // control.
            if (info != null && info.Length > 0 && info[0] is GridState && VContext.Session[SessionPopupSource] != null)
            {
                string sControlID = (string)VContext.Session[SessionPopupSource];
                VContext.Session.Remove(SessionPopupSource);
                GridState selectedRow = info[0] as GridState;
                if (selectedRow != null && selectedRow.SelectedRows.Count > 0)
                {
                    // The break leaves only the cell loop, so with several selected rows the code
                    // of the last row that has the column is kept.
                    foreach (GridState.GridRow gridRow in selectedRow.SelectedRows)
                    {
                        foreach (GridState.GridCell cell in gridRow.Cells)
                        {
                            if (cell.Column.ID != null && cell.Column.Bind.CompareTo("LicenseProcessState.Code") == 0)
                            {
                                sProcessStateCode = cell.Value.ToString();
                                break;
                            }
                        }
                    }
                }
                // An empty code means nothing usable was selected, and the control is left
                // unchanged.
                if (sProcessStateCode != "")
                {
                    return SetControlValue(sControlID, sProcessStateCode);
                }
            }
            return Result.Success;
        }

        /// <summary>
        /// Invoked by popup.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public Result InspectionAddOnPopupClosed(params object[] info)
        {
            string sProcessStateCode = "";
            // Same flow as EndorsementAddOnPopupClosed: fills the recorded source control with the
            // LicenseProcessState.Code of the selected rows.
            if (info != null && info.Length > 0 && info[0] is GridState && VContext.Session[SessionPopupSource] != null)
            {
                string sControlID = (string)VContext.Session[SessionPopupSource];
                VContext.Session.Remove(SessionPopupSource);
                GridState selectedRow = info[0] as GridState;
                if (selectedRow != null && selectedRow.SelectedRows.Count > 0)
                {
                    foreach (GridState.GridRow gridRow in selectedRow.SelectedRows)
                    {
                        foreach (GridState.GridCell cell in gridRow.Cells)
                        {
                            if (cell.Column.ID != null && cell.Column.Bind.CompareTo("LicenseProcessState.Code") == 0)
                            {
                                sProcessStateCode = cell.Value.ToString();
                                break;
                            }
                        }
                    }
                }
                if (sProcessStateCode != "")
                {
                    return SetControlValue(sControlID, sProcessStateCode);
                }
            }
            return Result.Success;

        }

        /// <summary>
        /// Invoked by popup closing.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public Result ReviewAddOnPopupClosed(params object[] info)
        {
            // Fills the recorded source control with the grid's selected key as text. No selection
            // leaves it unchanged.
            if (info != null && info.Length > 0 && info[0] is GridState && VContext.Session[SessionPopupSource] != null)
            {
                string sControlID = (string)VContext.Session[SessionPopupSource];
                VContext.Session.Remove(SessionPopupSource);
                GridState selectedRow = info[0] as GridState;
                if (selectedRow != null && selectedRow.SelectedKey != null)
                {
                    return SetControlValue(sControlID, Converter.CastToString(selectedRow.SelectedKey));
                }
            }
            return Result.Success;
        }

        /// <summary>
        /// Invoked by popup closing.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public Result ProcessStatePopupClosed(params object[] info)
        {
            if (info != null && info.Length > 0 && info[0] is GridState && VContext.Session[SessionPopupSource] != null)
            {
                string sControlID = (string)VContext.Session[SessionPopupSource];
                VContext.Session.Remove(SessionPopupSource);
                GridState selectedRow = info[0] as GridState;
                // The "is GridState" test above guarantees the "as" cast gives a non-null grid
                // here.
                if (selectedRow.SelectedKey != null)
                {
                    return SetControlValue(sControlID, Converter.CastToString(selectedRow.SelectedKey));
                }
            }
            return Result.Success;
        }

        /// <summary>
        /// Invoked by popup closing.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public Result ConditionAddOnPopupClosed(params object[] info)
        {
            if (info != null && info.Length > 0 && info[0] is GridState && VContext.Session[SessionPopupSource] != null)
            {
                string sControlID = (string)VContext.Session[SessionPopupSource];
                VContext.Session.Remove(SessionPopupSource);
                GridState selectedRow = info[0] as GridState;
                if (selectedRow != null && selectedRow.SelectedKey != null)
                {
                    return SetControlValue(sControlID, Converter.CastToString(selectedRow.SelectedKey));
                }
            }
            return Result.Success;
        }

        /// <summary>
        /// Invoked by popup closing.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public Result FeeAddOnPopupClosed(params object[] info)
        {
            if (info != null && info.Length > 0 && info[0] is GridState && VContext.Session[SessionPopupSource] != null)
            {
                string sControlID = (string)VContext.Session[SessionPopupSource];
                VContext.Session.Remove(SessionPopupSource);
                GridState selectedRow = info[0] as GridState;
                if (selectedRow != null && selectedRow.SelectedRows.Count > 0)
                {
                    foreach (GridState.GridRow gridRow in selectedRow.SelectedRows)
                    {
                        foreach (GridState.GridCell cell in gridRow.Cells)
                        {
                            if (cell.Column.ID != null && cell.Column.Bind.CompareTo("LicenseProcessState.ProcessStateKey") == 0)
                            {
                                // int.Parse throws on a non-numeric cell, and keys of 1 or less
                                // are ignored. Each selected row with a key above 1 sets the fee
                                // type's add-on state, so the last such row wins.
                                int iStateKey = int.Parse(cell.Value.ToString());
                                if (iStateKey > 1)
                                {
                                    IFeeType oFeeType = (IFeeType)CompList.GetByID(LicenseProcessManagerApplet.m_FeeType);
                                    if (oFeeType != null)
                                    {
                                        oFeeType.AddOnProcessState.ProcessStateKey = iStateKey;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }

                // The selected key, not the process state key, goes into the source control.
                if (selectedRow.SelectedKey != null)
                {
                    return SetControlValue(sControlID, Converter.CastToString(selectedRow.SelectedKey));
                }
            }
            return Result.Success;
        }

        /// <summary>
        /// Invoked by popup closing.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public Result ApTypePopupClosed(params object[] info)
        {
            if (info != null && info.Length > 0 && info[0] is GridState && VContext.Session[SessionPopupSource] != null)
            {
                string sControlID = (string)VContext.Session[SessionPopupSource];
                VContext.Session.Remove(SessionPopupSource);
                GridState selectedRow = info[0] as GridState;
                if (selectedRow != null && selectedRow.SelectedRows.Count > 0)
                {
                    foreach (GridState.GridRow gridRow in selectedRow.SelectedRows)
                    {
                        foreach (GridState.GridCell cell in gridRow.Cells)
                        {
                            if (cell.Column.ID != null && cell.Column.Bind.CompareTo("LicenseProcessState.ProcessStateKey") == 0)
                            {
                                int iStateKey = int.Parse(cell.Value.ToString());
                                if (iStateKey > 1)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                if (selectedRow.SelectedKey != null)
                {
                    return SetControlValue(sControlID, Converter.CastToString(selectedRow.SelectedKey));
                }
            }
            return Result.Success;
        }

        /// <summary>
        /// Add / update app type process state.
        /// </summary>
        /// <param name="bAdd"></param>
        /// <returns></returns>
        private Result OnLicenseApTypeProcessStateAddUpdate(bool bAdd)
        {
            Result result = Result.Success;
            //Check to see LicenseProcessState process state code.
            bool bContinue = true;
            //Get Application Types Grid
            GridState apTypesGrid = this.FindGridState("gApplicationTypes");

            ILicenseProcessState oProcessState = (ILicenseProcessState)CompList.GetByID(LicenseProcessManagerApplet.m_LicenseProcessState);
            // Rows are saved only under a parent state whose code is neither empty nor a single
            // space.
            if (oProcessState != null && oProcessState.Code.Length > 0 && oProcessState.Code.CompareTo(" ") != 0)
            {
                if (result.IsSuccess)
                {
                    try
                    {
                        IEnumerator enumGridRows;
                        // bAdd picks the grid's added rows, otherwise its updated rows. The loop
                        // stops at the first failed row.
                        if (bAdd)
                        {
                            enumGridRows = apTypesGrid.AddedRows.GetEnumerator();
                        }
                        else
                        {
                            enumGridRows = apTypesGrid.UpdatedRows.GetEnumerator();
                        }

                        while (result.IsSuccess && enumGridRows.MoveNext())
                        {
                            GridState.GridRow gridRow = (GridState.GridRow)enumGridRows.Current;
                            // One component is reused for every row, and Clear drops the previous
                            // row's values before the parent code is copied in.
                            ILicenseProcessState oApType = (ILicenseProcessState)CompList.GetByID(LicenseProcessManagerApplet.m_ApProcessState);
                            if (oApType != null)
                            {
                                oApType.Clear();
                                //set license process state key from parent object
                                oApType.Code = oProcessState.Code;
                                //set grid values
                                if (!bAdd)
                                {
                                    // Updated rows first load the stored record by gcKey, so
                                    // properties not in the grid keep their stored values. A key
                                    // of 1 or less skips the load.
                                    int processStateKey = 0;
                                    GridState.GridCell cCell = gridRow.Cells["gcKey"];
                                    processStateKey = int.Parse(cCell.Value.ToString());
                                    if (processStateKey > 1)
                                    {
                                        oApType.ProcessStateKey = processStateKey;
                                        result = oApType.LoadByKey();
                                    }
                                }
                                // Each cell is written to the property named by its column
                                // binding.
                                IEnumerator enumGridCells = gridRow.Cells.GetEnumerator();
                                while (result.IsSuccess && enumGridCells.MoveNext())
                                {
                                    result = oApType.SetProperty(((GridState.GridCell)enumGridCells.Current).Column.Bind, ((GridState.GridCell)enumGridCells.Current).Value);
                                }


                                if (result.IsSuccess)
                                {
                                    // When CheckBeforeAddOrUpdate returns false the row is skipped
                                    // without an error.
                                    bContinue = CheckBeforeAddOrUpdate(oApType, !bAdd);

                                    if (result.IsSuccess)
                                    {
                                        if (bContinue)
                                        {
                                            if (bAdd)
                                            {
                                                // Each row runs in its own transaction and is rolled
                                                // back when Add fails, so earlier rows stay
                                                // committed.
                                                result = oApType.BeginTransaction();
                                                if (result.IsSuccess)
                                                {
                                                    result = oApType.Add();
                                                    if (result.IsSuccess)
                                                    {
                                                        result = oApType.CommitTransaction();
                                                        if (result.IsSuccess)
                                                        {
                                                            // Only after the commit is the new state added to
                                                            // the parent's license type list and the grid's
                                                            // edits accepted.
                                                            oProcessState.LicenseType.LicenseProcessStates.Add(oApType);
                                                            apTypesGrid.AcceptEdits();
                                                            apTypesGrid.Refresh(true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        oApType.RollBackTransaction();
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                result = oApType.BeginTransaction();
                                                if (result.IsSuccess)
                                                {
                                                    result = oApType.Update();
                                                    if (result.IsSuccess)
                                                    {
                                                        result = oApType.CommitTransaction();
                                                        if (result.IsSuccess)
                                                        {
                                                            // After an update the parent is reloaded so its list
                                                            // reflects the stored change.
                                                            result = oProcessState.LoadByKey();
                                                            apTypesGrid.AcceptEdits();
                                                            apTypesGrid.Refresh(true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        oApType.RollBackTransaction();
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception becomes a severe result instead of propagating.
                        result = new Result(30138, ResultSeverity.Severe, "Exception adding grid data", e);
                    }
                }

            }
            return result;

        }

        /// <summary>
        /// Cancel button on process manager
        /// </summary>
        /// <returns></returns>
        public Result OnLicenseApTypeProcessStateCancel()
        {
            return CloseView();
        }

        /// <summary>
        /// Delete Application Type Process State
        /// </summary>
        /// <returns></returns>
        public Result OnLicenseApTypeProcessStateDelete()
        {
            Result result = Result.Success;
            try
            {
                GridState gridState = (GridState)GetControlValueContaining("gApplicationTypes");
                // No grid or no deleted key returns a warning without deleting anything.
                if (gridState == null || gridState.DeletedKeys.Count == 0)
                    return new Result(ErrorCode.UnknownProblem, ResultSeverity.Warning, "Could not find grid deleted keys in control list");

                // Only the first deleted key is handled per call.
                int iDelKey = (int)gridState.DeletedKeys[0];
                ILicenseProcessState oTypeProcessState = (ILicenseProcessState)NewComponent(LicenseProcessManagerApplet.ProcessStateMoniker, CurrentUser);

                if (oTypeProcessState != null)
                {
                    oTypeProcessState.ProcessStateKey = iDelKey;
                    result = oTypeProcessState.LoadByKey();

                    // A key with no stored record gets a message instead of a delete.
                    if (result.IsSuccess && result != Result.NoDataFound)
                    {
                        result = oTypeProcessState.BeginTransaction();
                        if (result.IsSuccess)
                        {
                            try
                            {
                                result = oTypeProcessState.Delete();
                                if (result.IsSuccess)
                                {
                                    result = oTypeProcessState.CommitTransaction();
                                    ILicenseProcessState oProcessState = (ILicenseProcessState)CompList.GetByID(LicenseProcessManagerApplet.m_LicenseProcessState);
                                    if (oProcessState != null)
                                    {
                                        // The in-memory list is changed only after the delete,
                                        // which keeps it in step with storage.
                                        oProcessState.LicenseType.LicenseProcessStates.RemoveByKey(iDelKey);
                                    }

                                }
                                else
                                {
                                    oTypeProcessState.RollBackTransaction();
                                }
                            }
                            catch (Exception e)
                            {
                                // An exception inside the transaction rolls it back before the
                                // error is shown.
                                oTypeProcessState.RollBackTransaction();
                                OpenErrorBox(e);
                            }
                        }
                    }
                    else
                    {
                        OpenMessageBox("Couldn't find the selected application type milestone in the system.");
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
        /// Save Application Type Process State
        /// </summary>
        /// <returns></returns>
        public Result OnLicenseApTypeProcessStateSave()
        {
            Result result = Result.Success;
            try
            {
                if (this.ValidatePageControls())
                {
                    // The mode decides the path: exactly "Update" updates, and any other mode
                    // adds.
                    string sMode = (string)this.GetStateValue("CurrentMode");
                    ILicenseProcessState oProcessState = (ILicenseProcessState)this.CompList.GetByID(LicenseProcessManagerApplet.m_ApProcessState);
                    if (oProcessState != null)
                    {
                        //Check Application Type
                        if (oProcessState.LicenseType.LicenseType.Length > 0 && oProcessState.LicenseType.LicenseTypeKey <= 1)
                        {
                            ILicenseType oAppType = (ILicenseType)ServerApplication.NewComponent(ApplicationTypeMoniker, null, CurrentUser);
                            if (oAppType != null)
                            {
                                oAppType.LicenseType = oProcessState.LicenseType.LicenseType;
                                result = oAppType.LoadByID();
                                if (result.IsSuccess && oAppType.LicenseTypeKey > 1)
                                {
                                    oProcessState.LicenseType.LicenseTypeKey = oAppType.LicenseTypeKey;
                                }
                            }

                        }
                        //Check to see LicenseProcessState process state code.
                        if (result.IsSuccess)
                        {
                            ILicenseProcessState oCurProcessState = (ILicenseProcessState)CompList.GetByID(LicenseProcessManagerApplet.m_LicenseProcessState);
                            if (oCurProcessState != null)
                            {
                                // Rejects a second state for the same license type under the
                                // parent. In Add mode any match blocks; in other modes only a
                                // match with a different process state key does. NoDataFound marks
                                // the rejection and stops the save below.
                                foreach (ILicenseProcessState oft in oCurProcessState.LicenseType.LicenseProcessStates)
                                {
                                    if (oft.LicenseType.LicenseTypeKey == oProcessState.LicenseType.LicenseTypeKey)
                                    {
                                        if (sMode == "Add")
                                        {
                                            result = Result.NoDataFound;
                                            OpenMessageBox("Found existing License Type");
                                            break;
                                        }
                                        else if (oft.ProcessStateKey == oProcessState.ProcessStateKey)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            result = Result.NoDataFound;
                                            OpenMessageBox("Found existing License Type");
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        if (result.IsSuccess && result != Result.NoDataFound)
                        {
                            result = oProcessState.BeginTransaction();
                            if (result.IsSuccess)
                            {
                                if (sMode.CompareTo("Update") == 0)
                                {
                                    result = oProcessState.Update();
                                }
                                else
                                {
                                    //Add Run User Info
                                    oProcessState.AddedBy = this.CurrentUser.UserName;
                                    // Set only on add, from the server's local clock.
                                    oProcessState.AddedDateTime = System.DateTime.Now;
                                    result = oProcessState.Add();
                                }
                                if (result.IsSuccess)
                                {
                                    result = oProcessState.CommitTransaction();
                                    // Closing the modal calls OnLicenseApTypeRefreshGrid on the
                                    // parent view.
                                    CloseModalView("OnLicenseApTypeRefreshGrid");
                                }
                                else
                                {
                                    oProcessState.RollBackTransaction();
                                }
                            }
                        }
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
        /// refresh grid.
        /// </summary>
        /// <returns></returns>
        public Result OnLicenseApTypeRefreshGrid()
        {
            Result result = Result.Success;
            ILicenseProcessState oProcessState = (ILicenseProcessState)CompList.GetByID(LicenseProcessManagerApplet.m_LicenseProcessState);
            // Same code rule as the add/update path. The grid is refreshed before the parent is
            // reloaded.
            if (oProcessState != null && oProcessState.Code.Length > 0 && oProcessState.Code.CompareTo(" ") != 0)
            {
                string sGridId = this.GetGridName("gApplicationTypes");
                GridState oGridState = (GridState)GetControlValueContaining(sGridId);
                if (oGridState != null)
                {
                    oGridState.Refresh(true);
                }
                result = oProcessState.LoadByKey();
            }
            return result;

        }

        /// <summary>
        /// Reinspection fee formula popup.
        /// </summary>
        /// <returns></returns>
        public Result OnReInspectionFeeFormulaPopup()
        {
            Result result = Result.Success;
            // The source control is recorded so the closed handler knows which control to fill.
            VContext.Session[SessionPopupSource] = VContext.SourceID;

            result = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseFeeSetupCalcIDPopupApplet",
                                     "OnReInspectionFeeFormulaPopupClosed",
                                     true,
                                     "Welririx.CDR.BusinessLicense.LicenseApplication",
                                     "ReInspectionFeeFormula",
                                     -1,
                                     "Formula Popup",
                                     0, 0, 0);

            return result;
        }

        /// <summary>
        /// Invoked by reinspection fee popup.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public Result OnReInspectionFeeFormulaPopupClosed(params object[] val)
        {
            Result result = Result.Success;
            string sControlID = "";
            // The recorded source is taken and removed even when nothing was selected.
            if (VContext.Session[SessionPopupSource] != null)
            {
                sControlID = (string)VContext.Session[SessionPopupSource];
                VContext.Session.Remove(SessionPopupSource);
            }

            if (val != null && val.Length > 0 && val[0] is GridState && sControlID != null && sControlID != "")
            {
                GridState oSelectedRow = val[0] as GridState;
                if (oSelectedRow != null && oSelectedRow.SelectedKey != null)
                {
                    // int.Parse throws on a non-numeric key, and keys of 1 or less are ignored.
                    int selectedKey = int.Parse(oSelectedRow.SelectedKey.ToString());
                    if (selectedKey > 1)
                    {
                        // The formula's dispName goes into the source control, while its key goes
                        // into the editor record of the inspection types grid.
                        SetControlValue(sControlID, oSelectedRow.SelectedRows[0].Cells["dispName"].Value);

                        GridState oInspTypesGrid = this.FindGridState("gridInspectionTypes");
                        if (oInspTypesGrid != null)
                        {
                            //Set the selected feetype key as reinspection fee formula key in inspection types grid.
                            oInspTypesGrid.SetCellValue("_EDITOR_RECORD_", oInspTypesGrid.Columns["gcReInspectionFeeFormulaKey"], selectedKey);
                        }
                    }
                }
            }
            return Result.Success;
        }

        /// <summary>
        /// Reinspection fee popup.
        /// </summary>
        /// <returns></returns>
        public Result ReInspectionFeePopup()
        {
            Result result = Result.Success;

            IFeeType oFeeType = (IFeeType)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.FeeType", null, CurrentUser);

            if (oFeeType != null)
            {
                // The fee type is limited to the license type of the inspection type collection
                // when one is loaded. Otherwise it reaches the popup unset.
                IInspectionTypeCollection oInspType = (IInspectionTypeCollection)CompList.GetByID(LicenseProcessManagerApplet.m_InspTypeCollCompId);
                if (oInspType != null)
                {
                    oFeeType.LicenseType.LicenseTypeKey = oInspType.LicenseType;
                }
                VContext.Session[SessionPopupSource] = VContext.SourceID;
                result = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseFeeDescPopupApplet", "ReInspectionFeePopupClosed", oFeeType);
            }

            return result;
        }


        /// <summary>
        /// Invoked by the re inspection fee popup.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public Result ReInspectionFeePopupClosed(params object[] val)
        {
            Result result = Result.Success;
            // Copies the selected fee's key, description and code into the editor record of the
            // inspection types grid, matching cells by column binding.
            GridState oInspGrid = this.FindGridState("gridInspectionTypes");
            IInspectionTypeCollection oInspections = (IInspectionTypeCollection)CompList.GetByID(LicenseProcessManagerApplet.m_InspTypeCollCompId);
            if (val != null && val.Length > 0 && val[0] is GridState)
            {
                GridState oSelectedRow = val[0] as GridState;
                if (oSelectedRow != null && oSelectedRow.SelectedRows.Count > 0)
                {
                    foreach (GridState.GridRow gridRow in oSelectedRow.SelectedRows)
                    {
                        foreach (GridState.GridCell cell in gridRow.Cells)
                        {
                            if (cell.Column.ID != null)
                            {
                                if (cell.Column.Bind.CompareTo("FeeType.FeeTypeKey") == 0)
                                {
                                    // int.Parse throws on a non-numeric cell, and a key of 1 or
                                    // less is not written.
                                    int feeTypeKey = int.Parse(cell.Value.ToString());
                                    if (feeTypeKey > 1 && oInspGrid != null)
                                    {
                                        oInspGrid.SetCellValue("_EDITOR_RECORD_", oInspGrid.Columns["gcReInspectionFeeKey"], feeTypeKey);
                                    }
                                }
                                else if (
                                    cell.Column.Bind.CompareTo("FeeType.FeeLibraryType.FeeDescription") == 0)
                                {
                                    string sFeeDescription = cell.Value.ToString();
                                    if (sFeeDescription != null && oInspGrid != null)
                                    {
                                        oInspGrid.SetCellValue("_EDITOR_RECORD_", oInspGrid.Columns["gcReInspectionFee"], sFeeDescription);
                                    }
                                }
                                else if (
                                    cell.Column.Bind.CompareTo("FeeType.FeeLibraryType.FeeCode") == 0)
                                {
                                    string sFeeCode = cell.Value.ToString();
                                    if (sFeeCode != null && oInspGrid != null)
                                    {
                                        oInspGrid.SetCellValue("_EDITOR_RECORD_", oInspGrid.Columns["gcReInspectionFeeCode"], sFeeCode);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return Result.Success;
        }

        /// <summary>
        /// Creates inspection schedule - invoked on create schedule link click
        /// </summary>
        /// <returns></returns>
        public Result OnCreateInspectionSchedule()
        {
            Result result = Result.Success;
            bool isLicense = false;
            // Keys start at 1, which counts as none here: only a state key above 1 is loaded.
            int appStateKey = 1;
            int licenseTypeKey = 1;

            TreeSelectionState selState = this.GetControlValue(LicenseProcessManagerApplet.m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
            if (selState == null)
            {
                return result;
            }
            string nodeId = selState.ActionNodeId;
            // "SCAT_" nodes carry the license type key between the prefix and the last "@AT", so
            // "SCAT_42@AT" gives 42.
            if (nodeId.StartsWith("SCAT_"))
            {
                licenseTypeKey = int.Parse(nodeId.Substring(5, nodeId.LastIndexOf("@AT") - 5));
            }
            else
            {
                // Other nodes have a four-character prefix, the license type key up to the last
                // "@", and an optional state key after it. Four characters then "17@305" gives 17
                // and 305, while ending in "17@" leaves the state key at 1. int.Parse throws if a
                // part is not numeric.
                isLicense = true;
                licenseTypeKey = int.Parse(nodeId.Substring(4, nodeId.LastIndexOf("@") - 4));
                if (nodeId.LastIndexOf("@") < nodeId.Length - 1)
                {
                    appStateKey = int.Parse(nodeId.Substring(nodeId.LastIndexOf("@") + 1));
                }
            }

            IPeriodicInspectionScheduleSetup oInspectionScheduleSetup =
            (IPeriodicInspectionScheduleSetup)this.CompList.GetByID(LicenseProcessManagerApplet.m_InspectionScheduleSetupCompId);
            if (oInspectionScheduleSetup != null)
            {
                // A reused component is cleared so a previous schedule's key and values do not
                // carry over.
                oInspectionScheduleSetup.Clear();
            }
            else
            {
                oInspectionScheduleSetup = (IPeriodicInspectionScheduleSetup)ServerApplication.NewComponent(
                "Welririx.CDR.BusinessLicense.PeriodicInspectionScheduleSetup", null, CurrentUser);
                this.CompList.Add(oInspectionScheduleSetup, LicenseProcessManagerApplet.m_InspectionScheduleSetupCompId);
            }
            if (oInspectionScheduleSetup != null)
            {
                oInspectionScheduleSetup.LicenseType.LicenseTypeKey = licenseTypeKey;
                result = oInspectionScheduleSetup.LicenseType.Load();
                // A state key above 1 ties the new schedule to that milestone.
                if (result.IsSuccess && appStateKey > 1)
                {
                    oInspectionScheduleSetup.AddOnProcessState.ProcessStateKey = appStateKey;
                    result = oInspectionScheduleSetup.AddOnProcessState.Load();
                }
                if (result.IsSuccess)
                {
                    // The flag is true for any node not starting with "SCAT_" and sets whether the
                    // edit applet shows its milestone label.
                    result = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseInspectionScheduleEditApplet", "InspectionScheduleAppletClosed",
                    oInspectionScheduleSetup, isLicense);
                }
            }
            return result;
        }

        /// <summary>
        /// Invoked on closing of inspection schedule create/edit applet
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public Result InspectionScheduleAppletClosed(params object[] val)
        {
            Result result = Result.Success;
            IPeriodicInspectionScheduleSetupCollection oInspectionScheduleSetupColl =
                (IPeriodicInspectionScheduleSetupCollection)this.CompList.GetByID(LicenseProcessManagerApplet.m_InspectionScheduleSetupCollCompId);
            if (oInspectionScheduleSetupColl != null)
            {
                // The collection is reloaded before the grid refresh so the grid shows the saved
                // schedule.
                result = oInspectionScheduleSetupColl.Load();
                if (result.IsSuccess)
                {
                    GridState oState = this.FindGridState("gridInspectionSchedules");
                    if (oState != null)
                    {
                        result = oState.Refresh(true);
                    }
                }

            }
            return result;
        }

        /// <summary>
        /// Invoked when inspection schedule grid edit link is clicked.
        /// </summary>
        /// <param name="val">Grid key of the selected schedule</param>
        /// <returns></returns>
        public Result OnEditInspectionSchedule(params object[] val)
        {
            Result result = Result.Success;
            bool isLicense = false;

            TreeSelectionState selState = this.GetControlValue(LicenseProcessManagerApplet.m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
            if (selState == null)
            {
                return result;
            }
            string nodeId = selState.ActionNodeId;
            if (!nodeId.StartsWith("SCAT_"))
            {
                isLicense = true;
            }
            IPeriodicInspectionScheduleSetup oInspectionScheduleSetup =
            (IPeriodicInspectionScheduleSetup)this.CompList.GetByID(LicenseProcessManagerApplet.m_InspectionScheduleSetupCompId);
            if (oInspectionScheduleSetup != null)
            {
                oInspectionScheduleSetup.Clear();
            }
            else
            {
                oInspectionScheduleSetup = (IPeriodicInspectionScheduleSetup)ServerApplication.NewComponent(
                "Welririx.CDR.BusinessLicense.PeriodicInspectionScheduleSetup", null, CurrentUser);
                this.CompList.Add(oInspectionScheduleSetup, LicenseProcessManagerApplet.m_InspectionScheduleSetupCompId);
            }
            // val[0] must be the schedule key as a boxed int, or the cast throws. A key with no
            // stored record opens nothing.
            if (oInspectionScheduleSetup != null && val.Length > 0)
            {
                oInspectionScheduleSetup.PeriodicInspectionScheduleSetupKey = (int)val[0];
                result = oInspectionScheduleSetup.LoadByKey();
                if (result.IsSuccess && !result.IsNoDataFound)
                {
                    result = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseInspectionScheduleEditApplet", "InspectionScheduleAppletClosed",
                    oInspectionScheduleSetup, isLicense);
                }
            }
            return result;
        }

    }
}
