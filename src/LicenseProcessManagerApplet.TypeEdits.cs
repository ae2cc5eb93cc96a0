/*
 * Handles the edit and delete events for the license type setup grids in this process manager
 * applet. Grid state is read by control ID and copied onto business components. Those components
 * are loaded, changed and updated or deleted, and then the component collections held in CompList
 * are reloaded or trimmed. Deleting an endorsement or review type also deletes the access group
 * whose path is built from the license type name and the type code. The review condition popup
 * needs a set order of calls: OnReviewConditionRule stores the source control ID in session before
 * opening the popup, and ReviewConditionFormulaPopupClosed reads that entry and removes it.
 */
#region Imports

using System;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.AccessControl;
using System.Collections.Generic;
using ZENLELIX.CDR.Lib;
using Welririx.CDR.BusinessLicense;
using CDR = Welririx.CDR.BusinessLicense;
using ZENLELIX.CDR.Applets.CDRWorkflowLib;
using Welririx.SPF;
using System.Web.UI.WebControls;

#endregion

namespace Welririx.CDR.BusinessLicense
{
	public partial class LicenseProcessManagerApplet : CDRCommonApplet.CDRProcessManagerAppletBase
	{
        #region Public Methods

        /// <summary>
        /// Takes the GridState passed back in val[0] and copies fee values from its selected rows
        /// into the "_EDITOR_RECORD_" row of gridInspectionTypes. It matches each cell by its
        /// column's Bind path: the fee type key goes to gcFeeTypeKey, the fee description to
        /// gcMaxInspFee and the fee code to gcFeeCode. It has the same params object[] shape as the
        /// delegate callback ReviewConditionFormulaPopupClosed below.
        /// </summary>
        public Result MaxInspFeePopupClosed(params object[] val)
        {
            Result oResult = Result.Success;
            // The target grid is looked up once, before the loop. If it is null, the loops still
            // run, but every write below is skipped.
            GridState grdMaxInspFee = FindGridState("gridInspectionTypes");

            // Only a non-null, non-empty payload whose first element is a GridState is used. Any
            // other payload leaves the grid unchanged.
            if (val != null && val.Length > 0 && val[0] is GridState)
            {
                GridState selState = (GridState)val[0];
                if (selState != null && selState.SelectedRows.Count > 0)
                {
                    // Every selected row writes to the same editor row cells, so when several rows
                    // are selected, the values of the last row are the ones left.
                    foreach (GridState.GridRow row in selState.SelectedRows)
                    {
                        foreach (GridState.GridCell cell in row.Cells)
                        {
                            // A cell whose column has no ID is skipped, even if its Bind path
                            // would match one of the branches below.
                            if (cell.Column.ID != null)
                            {
                                // A CompareTo result of 0 means the Bind path compares equal to
                                // the whole string, not just a suffix of it.
                                if (cell.Column.Bind.CompareTo("FeeType.FeeTypeKey") == 0)
                                {
                                    // int.Parse throws on an empty or non-numeric value. Nothing
                                    // in this method catches the exception, so it propagates to
                                    // the caller.
                                    int licFeeTypeKey= int.Parse(cell.Value.ToString());
                                    // Keys of 1 or below are not copied. For example, a selected
                                    // key of 1 leaves gcFeeTypeKey as it was, while a key of 7
                                    // writes 7.
                                    if (licFeeTypeKey > 1 && grdMaxInspFee != null)
                                    {
                                        grdMaxInspFee.SetCellValue("_EDITOR_RECORD_",
                                            grdMaxInspFee.Columns["gcFeeTypeKey"],
                                            licFeeTypeKey);
                                    }

                                }
                                else if (cell.Column.Bind.CompareTo("FeeType.FeeLibraryType.FeeDescription") == 0)
                                {
                                    // Only null is tested here, so an empty description is still
                                    // written into gcMaxInspFee.
                                    string licFeeDesc = cell.Value.ToString();
                                    if (licFeeDesc != null && grdMaxInspFee != null)
                                    {
                                        grdMaxInspFee.SetCellValue("_EDITOR_RECORD_",
                                            grdMaxInspFee.Columns["gcMaxInspFee"],
                                            licFeeDesc);
                                    }
                                }
                                else if (cell.Column.Bind.CompareTo("FeeType.FeeLibraryType.FeeCode") == 0)
                                {
                                    // Same rule as the description: an empty code is written into
                                    // gcFeeCode, and only a null value is skipped.
                                    string licFeeCode = cell.Value.ToString();
                                    if (licFeeCode != null && grdMaxInspFee != null)
                                    {
                                        grdMaxInspFee.SetCellValue("_EDITOR_RECORD_",
                                            grdMaxInspFee.Columns["gcFeeCode"],
                                            licFeeCode);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Success is returned whether or not any cell was written.
            return Result.Success;
        }

        #endregion

        #region Public Methods - Inspection Type

        /// <summary>
        /// This function saves any changes made in the inspection types grid.
        /// </summary>
        public Result OnEditInspectionType()
        {
            // For each updated grid row, the method creates a fresh inspection type component and
            // rejects a code that already belongs to another key. It then loads the row's record
            // by key, applies the cells, resolves the add-on process state and the two fees, and
            // clears any values the user emptied. Each row is saved in its own transaction. After
            // the loop, the collection is reloaded and the grid is refreshed.
            Result oResult = Result.Success;
            // F holds the maximum inspection fee and R the re-inspection fee, each as a code and a
            // description read from the row. A fee's library lookup further down runs only when
            // both its code and its description are non-empty. The values are reset for each row.
            string feeCodeF = "";
            string feeDescF = "";
            string feeCodeR = "";
            string feeDescR = "";

            try
            {
                // Get the inspection type collection.
                IInspectionTypeCollection oInspTypeColl = (IInspectionTypeCollection)CompList.GetByID(m_InspTypeCollCompId);

                // Check for component load failure.
                if (oInspTypeColl == null)
                    return new Result(ErrorCode.UnknownProblem, ResultSeverity.Severe,
                        "Could not load Inspection Type Collection from component list.");

                // Save this for future use.
                int nLicTypeKey = oInspTypeColl.LicenseType;

                // Get a new instance of the inspection type component.
                IInspectionType oInspTypeUpd = (IInspectionType)ServerApplication.NewComponent(
                    "Welririx.CDR.BusinessLicense.InspectionType", null, CurrentUser);

                // Check for component creation failure.
                if (oInspTypeUpd != null)
                {
                    // Get the updated rows in the Grid.
                    GridState grdInspTypes = (GridState)GetControlValueContaining("gridInspectionTypes");

                    // A grid with no updated rows returns a severe result, so the collection is
                    // not reloaded and the grid is not refreshed.
                    if (grdInspTypes == null || grdInspTypes.UpdatedRows.Count == 0)
                        return new Result(ErrorCode.UnknownProblem, ResultSeverity.Severe,
                            "Could not find grid or updated rows in control list");

                    try
                    {
                        // These flags record the display name and fee cells the user emptied. The
                        // matching sub-objects are cleared only after every cell has been applied,
                        // so an emptied value removes the formula or fee instead of leaving the
                        // loaded one in place. The flags are reset for each row.
                        bool processFormulaClr = false;
                        bool maxInspFormulaClr = false;
                        bool schedFormulaClr = false;
                        bool maxInspFeeClr = false;
                        bool reInspFeeClr = false;
                        bool assignFormulaClr = false;
                        // Set to false when the row's code already belongs to a different
                        // inspection type; the row is then skipped without saving.
                        bool editItem = true;

                        //Update the attribute collection info
                        foreach (GridState.GridRow row in grdInspTypes.UpdatedRows)
                        {
                            // Once a row leaves oResult failing, for example through a failed
                            // load, access group update or Update call, every later row is
                            // skipped. Rows already committed stay saved, because each row commits
                            // its own transaction.
                            if (oResult.IsSuccess)
                            {
                                // Get a new instance of the inspection type component.
                                oInspTypeUpd = (IInspectionType)ServerApplication.NewComponent(
                                    "Welririx.CDR.BusinessLicense.InspectionType", null, CurrentUser);

                                if (oResult.IsSuccess)
                                {
                                    editItem = true;
                                    processFormulaClr = false;
                                    maxInspFormulaClr = false;
                                    schedFormulaClr = false;
                                    maxInspFeeClr = false;
                                    reInspFeeClr = false;
                                    assignFormulaClr = false;
                                    feeCodeF = "";
                                    feeDescF = "";
                                    feeCodeR = "";
                                    feeDescR = "";
                                    // gcKey is parsed before any other cell. An empty or
                                    // non-numeric key throws, and the inner catch rolls back and
                                    // shows the error. The collection reload and grid refresh are
                                    // then skipped.
                                    int nInspTypeKey = int.Parse(row.Cells["gcKey"].Value.ToString());
                                    oInspTypeUpd.Code = row.Cells["gcType"].Value.ToString();
                                    oInspTypeUpd.Description = row.Cells["gcDescription"].Value.ToString();
                                    // The process state key is seeded from the gcProcessStateKey
                                    // column. The AddOnProcessState.Code and
                                    // AddOnProcessState.ProcessStateKey cells below can override
                                    // it.
                                    oInspTypeUpd.AddOnProcessState.ProcessStateKey = int.Parse(
                                        row.Cells["gcProcessStateKey"].Value.ToString());

                                    // Get the Inspection Type by the LCTY. The LCTY is needed internally to determine
                                    // if the Inspection Type already exists in the system.
                                    oInspTypeUpd.LicenseType.LicenseTypeKey = nLicTypeKey;
                                    oInspTypeUpd.LicenseType.LoadByKey();

                                    // Look up to see if this new Inspection Type already exists.
                                    // If it does, it will just be reloaded into the IInspectionType
                                    // object and the KeyCode of the 'new' Inspection Type will be lost,
                                    // which will cause confusion.
                                    // Load it.
                                    oResult = oInspTypeUpd.LoadByID();

                                    // Example: the user changes the code of the row with key 12 to
                                    // one that LoadByID finds on key 9. Since 9 is not 12, a
                                    // message is shown and the row is skipped. If the lookup finds
                                    // key 12 itself (code unchanged) or finds no data, the edit
                                    // goes ahead.
                                    if (!oResult.IsNoDataFound && nInspTypeKey !=
                                        oInspTypeUpd.InspectionTypeKey)
                                    {
                                        OpenMessageBox("Inspection Type already exists");
                                        editItem = false;
                                    }
                                    if (editItem)
                                    {
                                        // The row's own key is restored and the record is reloaded
                                        // by key. This replaces whatever LoadByID pulled in, and
                                        // the grid cells are then applied on top of it.
                                        oInspTypeUpd.InspectionTypeKey = nInspTypeKey;
                                        oResult = oInspTypeUpd.LoadByKey();

                                        // Check the component load results.
                                        if (oResult.IsSuccess)
                                        {
                                            // Update the Inspection Type with data from the Grid.
                                            foreach (GridState.GridCell cell in row.Cells)
                                            {
                                                // Cells are dispatched by their Bind path. Most
                                                // tests use EndsWith, so a longer path ending in the
                                                // same property still matches.
                                                // AddOnProcessState.Code needs an exact match. Any
                                                // path not listed falls through to SetProperty.
                                                string strCheckColumn = cell.Column.Bind;
                                                if (strCheckColumn.EndsWith("AddOnConditionFormula.HandlerDisplayName"))
                                                {
                                                    // A display name that is empty or only whitespace
                                                    // sets the clear flag. An empty HandlerKey cell is
                                                    // simply skipped, so whether a formula is cleared
                                                    // depends on its display name column alone.
                                                    if (cell.Value.ToString().Trim() != "")
                                                        oInspTypeUpd.AddOnConditionFormula.HandlerDisplayName = (string)cell.Value;
                                                    else
                                                        processFormulaClr = true;
                                                }
                                                else if (strCheckColumn.EndsWith("AddOnConditionFormula.HandlerKey"))
                                                {
                                                    if (cell.Value.ToString().Length > 0)
                                                        oInspTypeUpd.AddOnConditionFormula.HandlerKey = int.Parse(cell.Value.ToString());
                                                }
                                                else if (strCheckColumn == "AddOnProcessState.Code")
                                                {
                                                    // An empty code sets key 1. The ProcessStateKey
                                                    // branch below will not overwrite a key of 1. That
                                                    // guard only works when this Code cell comes before
                                                    // the ProcessStateKey cell; otherwise the
                                                    // ProcessStateKey branch sees the value seeded from
                                                    // gcProcessStateKey.
                                                    if ((string)cell.Value == "")
                                                        oInspTypeUpd.AddOnProcessState.ProcessStateKey = 1;
                                                    else
                                                        oInspTypeUpd.AddOnProcessState.Code = (string)cell.Value;
                                                }
                                                else if (strCheckColumn.EndsWith("MaximumInspectionFormula.HandlerKey"))
                                                {
                                                    if (cell.Value.ToString().Length > 0)
                                                        oInspTypeUpd.MaximumInspectionFormula.HandlerKey = int.Parse(cell.Value.ToString());
                                                }
                                                else if (strCheckColumn.EndsWith("MaximumInspectionFormula.HandlerDisplayName"))
                                                {
                                                    if (cell.Value.ToString().Trim() != "")
                                                        oInspTypeUpd.MaximumInspectionFormula.HandlerDisplayName = (string)cell.Value;
                                                    else
                                                        maxInspFormulaClr = true;
                                                }
                                                else if (strCheckColumn.EndsWith("MaximumInspectionFee.FeeTypeKey"))
                                                {
                                                    if (cell.Value.ToString().Length > 0)
                                                        oInspTypeUpd.MaximumInspectionFee.FeeTypeKey = int.Parse(cell.Value.ToString());
                                                }
                                                else if (strCheckColumn.EndsWith("MaximumInspectionFee.FeeCode"))
                                                {
                                                    // The code is set on the fee and also kept in
                                                    // feeCodeF for the library lookup after the loop. An
                                                    // empty code marks the whole maximum inspection fee
                                                    // for clearing.
                                                    if (cell.Value.ToString().Length > 0)
                                                    {
                                                        oInspTypeUpd.MaximumInspectionFee.FeeCode = (string)cell.Value;
                                                        feeCodeF = (string)cell.Value;
                                                    }
                                                    else
                                                        maxInspFeeClr = true;
                                                }
                                                else if (strCheckColumn.EndsWith("MaximumInspectionFee.FeeDescription"))
                                                {
                                                    // Same rule as the code: an empty description clears
                                                    // the whole maximum inspection fee, and otherwise
                                                    // the description is kept in feeDescF.
                                                    if (cell.Value.ToString().Length > 0)
                                                    {
                                                        oInspTypeUpd.MaximumInspectionFee.FeeDescription = (string)cell.Value;
                                                        feeDescF = (string)cell.Value;
                                                    }
                                                    else
                                                        maxInspFeeClr = true;
                                                }
                                                else if (strCheckColumn.EndsWith("ReInspectionFee.FeeDescription"))
                                                {
                                                    // The re-inspection values are set on the fee's
                                                    // FeeLibraryType rather than on the fee itself.
                                                    // Either half being empty clears the whole
                                                    // re-inspection fee.
                                                    if (cell.Value.ToString().Length > 0)
                                                    {
                                                        oInspTypeUpd.ReInspectionFee.FeeLibraryType.FeeDescription = (string)cell.Value;
                                                        feeDescR = (string)cell.Value;
                                                    }
                                                    else
                                                        reInspFeeClr = true;
                                                }
                                                else if (strCheckColumn.EndsWith("ReInspectionFee.FeeCode"))
                                                {
                                                    if (cell.Value.ToString().Length > 0)
                                                    {
                                                        oInspTypeUpd.ReInspectionFee.FeeLibraryType.FeeCode = (string)cell.Value;
                                                        feeCodeR = (string)cell.Value;
                                                    }
                                                    else
                                                        reInspFeeClr = true;
                                                }
                                                else if (strCheckColumn.EndsWith("AssignmentGroupFormula.HandlerDisplayName"))
                                                {
                                                    if (cell.Value.ToString().Trim() != "")
                                                        oInspTypeUpd.AssignmentGroupFormula.HandlerDisplayName = (string)cell.Value;
                                                    else
                                                        assignFormulaClr = true;
                                                }
                                                else if (strCheckColumn.EndsWith("AssignmentGroupFormula.HandlerKey"))
                                                {
                                                    if (cell.Value.ToString().Length > 0)
                                                        oInspTypeUpd.AssignmentGroupFormula.HandlerKey = int.Parse(cell.Value.ToString());
                                                }
                                                else if (strCheckColumn.EndsWith("ScheduleConditionFormula.HandlerDisplayName"))
                                                {
                                                    if (cell.Value.ToString().Trim() != "")
                                                        oInspTypeUpd.ScheduleConditionFormula.HandlerDisplayName = (string)cell.Value;
                                                    else
                                                        schedFormulaClr = true;
                                                }
                                                else if (strCheckColumn.EndsWith("ScheduleConditionFormula.HandlerKey"))
                                                {
                                                    if (cell.Value.ToString().Length > 0)
                                                        oInspTypeUpd.ScheduleConditionFormula.HandlerKey = int.Parse(cell.Value.ToString());
                                                }
                                                else if (strCheckColumn.EndsWith("AddOnProcessState.ProcessStateKey"))
                                                {
                                                    // The cell only overwrites the key when it is
                                                    // non-empty and the key is not 1. For example, with
                                                    // key 1 already set by an empty code, a cell value
                                                    // of 4 is ignored.
                                                    if (oInspTypeUpd.AddOnProcessState.ProcessStateKey != 1 && cell.Value.ToString().Length > 0)
                                                        oInspTypeUpd.AddOnProcessState.ProcessStateKey = int.Parse(cell.Value.ToString());
                                                }
                                                else
                                                {
                                                    // Any Bind path not matched above goes to
                                                    // SetProperty with the raw cell value. A new grid
                                                    // column bound to a property path is therefore
                                                    // applied without a new branch here.
                                                    oInspTypeUpd.SetProperty(strCheckColumn, cell.Value);
                                                }
                                            }

                                            // clear assignment group formula
                                            if (assignFormulaClr)
                                            {
                                                // The assignment group and schedule formulas are
                                                // cleared here, before the process state and fee
                                                // lookups. The other emptied values are cleared
                                                // further down.
                                                oInspTypeUpd.AssignmentGroupFormula.Clear();
                                            }

                                            // Clear Schedule formula
                                            if (schedFormulaClr)
                                            {
                                                oInspTypeUpd.ScheduleConditionFormula.Clear();
                                            }

                                            // Set add on constrain properties
                                            if (oInspTypeUpd.AddOnProcessState.Code.Length > 0)
                                            {
                                                oInspTypeUpd.AddOnProcessState.LicenseType.LicenseTypeKey = nLicTypeKey;
                                                oResult = oInspTypeUpd.AddOnProcessState.LicenseType.LoadByKey();

                                                oResult += oInspTypeUpd.AddOnProcessState.Load();

                                                if (oResult == Result.NoDataFound)
                                                {
                                                    // When the combined result equals NoDataFound, the
                                                    // process state key becomes -1 instead of the key
                                                    // taken from the grid.
                                                    oInspTypeUpd.AddOnProcessState.ProcessStateKey = -1;
                                                }
                                            }
                                            else
                                            {
                                                oInspTypeUpd.AddOnProcessState.Clear();
                                            }

                                            // Set the Inspection Fee and Re-Inspection Fee License Type.
                                            // Can't set the fee codes and description unless
                                            // we have the license type key. Handling like this, since
                                            // the license type key could come before these values.

                                            if (feeCodeF.Length > 0 && feeDescF.Length > 0)
                                            {
                                                // Example: code "A1" with an empty description skips
                                                // this block. The empty description has already set
                                                // maxInspFeeClr, so the fee is cleared below.
                                                oInspTypeUpd.MaximumInspectionFee.LicenseType.LicenseTypeKey = nLicTypeKey;
                                                oInspTypeUpd.MaximumInspectionFee.LicenseType.LoadByKey();
                                                oInspTypeUpd.MaximumInspectionFee.FeeLibraryType.CDRProductFamily = CDRProductFamily.CDRBusinessLicensing;
                                                oInspTypeUpd.MaximumInspectionFee.FeeLibraryType.FeeCode = feeCodeF;
                                                oInspTypeUpd.MaximumInspectionFee.FeeLibraryType.FeeDescription = feeDescF;
                                                // The library fee type key is zeroed before the ID
                                                // lookup, so a key left over from the loaded record
                                                // or from a FeeTypeKey cell is not carried into it.
                                                oInspTypeUpd.MaximumInspectionFee.FeeLibraryType.FeeTypeKey = 0;
                                                oInspTypeUpd.MaximumInspectionFee.FeeLibraryType.LoadByID();
                                                // The library type is loaded first and the fee
                                                // second, so the fee's own lookup runs with the
                                                // library type already loaded.
                                                oInspTypeUpd.MaximumInspectionFee.LoadByID();
                                            }

                                            if (feeCodeR.Length > 0 && feeDescR.Length > 0)
                                            {
                                                oInspTypeUpd.ReInspectionFee.LicenseType.LicenseTypeKey = nLicTypeKey;
                                                oInspTypeUpd.ReInspectionFee.LicenseType.LoadByKey();
                                                oInspTypeUpd.ReInspectionFee.FeeLibraryType.CDRProductFamily = CDRProductFamily.CDRBusinessLicensing;
                                                oInspTypeUpd.ReInspectionFee.FeeLibraryType.FeeCode = feeCodeR;
                                                oInspTypeUpd.ReInspectionFee.FeeLibraryType.FeeDescription = feeDescR;
                                                oInspTypeUpd.ReInspectionFee.FeeLibraryType.FeeTypeKey = 0;
                                                oInspTypeUpd.ReInspectionFee.FeeLibraryType.LoadByID();
                                                // The re-inspection fee is resolved the same way as
                                                // the maximum inspection fee, with its own code and
                                                // description.
                                                oInspTypeUpd.ReInspectionFee.LoadByID();
                                            }

                                            // The below ifs clear the emptied formulas and fees
                                            if (processFormulaClr)
                                            {
                                                // These clears run after the fee lookups. A fee
                                                // whose code or description was emptied never
                                                // reaches its lookup, because the empty half fails
                                                // the length test above.
                                                oInspTypeUpd.AddOnConditionFormula.Clear();
                                            }
                                            if (maxInspFormulaClr)
                                            {
                                                oInspTypeUpd.MaximumInspectionFormula.Clear();
                                            }
                                            if (maxInspFeeClr)
                                            {
                                                oInspTypeUpd.MaximumInspectionFee.Clear();
                                            }
                                            if (reInspFeeClr)
                                            {
                                                oInspTypeUpd.ReInspectionFee.Clear();
                                            }

                                            // Update Inspection Type
                                            oResult = oInspTypeUpd.BeginTransaction("OnEditInspectionType");

                                            if (oResult.IsSuccess)
                                            {
                                                // The access group update runs inside the
                                                // transaction and before Update. If it fails, Update
                                                // is skipped and the transaction is rolled back.
                                                oResult = UpdateInspectionTypeAccessGroup(ref oInspTypeUpd);
                                                if (oResult.IsSuccess)
                                                {
                                                    oResult = oInspTypeUpd.Update();
                                                    if (oResult.IsSuccess)
                                                    {
                                                        // IsClean is set as soon as Update succeeds, before
                                                        // the commit result is known.
                                                        this.IsClean = true;
                                                        oResult = oInspTypeUpd.CommitTransaction("OnEditInspectionType");
                                                    }
                                                    else
                                                    {
                                                        // += keeps the failed Update result and adds the
                                                        // rollback's result to it.
                                                        oResult += oInspTypeUpd.RollBackTransaction("OnEditInspectionType");
                                                    }
                                                }
                                                else
                                                {
                                                    oResult += oInspTypeUpd.RollBackTransaction("OnEditInspectionType");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Reload the inspection type collection.
                        oResult += oInspTypeColl.Load();

                        // Refresh the control before returning.
                        grdInspTypes.Refresh(true);
                    }
                    catch (Exception oException)
                    {
                        // Any exception in the row loop lands here, for example a bad number or a
                        // null cell value. The rollback goes to whichever component instance was
                        // current at that moment. The reload and refresh are skipped, and oResult
                        // keeps its last value.
                        oInspTypeUpd.RollBackTransaction("OnEditInspectionType");
                        OpenErrorBox(oException);
                    }
                }
            }
            catch (Exception oException)
            {
                // Catches failures from the collection lookup and component creation. The returned
                // oResult can still be Success here.
                OpenErrorBox(oException);
            }
            // If component creation returned null, no row was processed and Success is returned
            // here.
            return oResult;
        }

        #endregion

        #region Public Methods - Review Type

        /// <summary>
        /// Reads the control ID stored in session by OnReviewConditionRule and writes the chosen
        /// formula's display name into that control. It also puts the formula key into
        /// gcConditionKey of the review types grid's "_EDITOR_RECORD_" row. Success is returned in
        /// every case that does not throw.
        /// </summary>
        public Result ReviewConditionFormulaPopupClosed(params object[] val)
        {
            Result oResult = Result.Success;
            string sControlID = "";
            if (VContext.Session[SessionPopupSource] != null)
            {
                // Removing the entry means a stored source ID serves one popup close only. A later
                // close without a new OnReviewConditionRule call starts from an empty ID.
                sControlID = (string)VContext.Session[SessionPopupSource];
                VContext.Session.Remove(SessionPopupSource);
            }
            if (val != null && val.Length > 0 && val[0] is GridState)
            {
                GridState selState = (GridState)val[0];
                if (selState != null && selState.SelectedKey != null)
                {
                    // SelectedKey must parse as an integer. Nothing in this method catches a parse
                    // failure.
                    int formulaIDKey = int.Parse(selState.SelectedKey.ToString());
                    // Keys of 1 or below are ignored. For example, a selected key of 42 writes
                    // both the display name and 42, while a key of 1 writes nothing.
                    if (sControlID != null && formulaIDKey > 1)
                    {
                        // The display name comes from the dispName cell of the first selected row.
                        SetControlValue(sControlID, selState.SelectedRows[0].Cells["dispName"].Value);
                        GridState grdReviewTypes = FindGridState("gridReviewTypes");
                        if (grdReviewTypes != null)
                        {
                            grdReviewTypes.SetCellValue("_EDITOR_RECORD_",
                                grdReviewTypes.Columns["gcConditionKey"],
                                formulaIDKey);
                        }
                    }
                }
            }
            return Result.Success;
        }

        /// <summary>
        /// Opens the formula popup applet with EventDelegate(ReviewConditionFormulaPopupClosed) as
        /// the callback, and returns the result of CallChildApplet.
        /// </summary>
        public Result OnReviewConditionRule()
        {
            Result oResult = Result.Success;
            // The raising control's ID has to be in session before the popup opens, because the
            // callback reads it to know which control to fill and then removes it.
            VContext.Session[SessionPopupSource] = VContext.SourceID;

            oResult = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseFeeSetupCalcIDPopupApplet", new EventDelegate(ReviewConditionFormulaPopupClosed),
                                       new object[] { true, AppletConstants.strComponentName,  // component name
                                                      "AddOnCondition", 
                                                      -1,  
                                                      "Formula Popup",
                                                      5043, 5044, 5045 });
            return oResult;
        }

        /// <summary>
        /// Remove Endorsement Type permit and remove associated AG
        /// </summary>
        public Result OnDeleteEndorsementType()
        {
            // Deletes the endorsement type for the first deleted grid key. It then deletes the
            // access group whose path is built from the license type name and the endorsement
            // code, and removes the key from the cached endorsement type collection. Unlike the
            // review type delete below, no transaction wraps these steps.
            Result oResult = Result.Success;
            try
            {
                // Get the updated rows in the Grid.
                GridState grdEndorTypes =
                    (GridState)GetControlValueContaining("gridEndorsementTypes");

                if (grdEndorTypes == null || grdEndorTypes.DeletedKeys.Count == 0)
                    return new Result(ErrorCode.UnknownProblem, ResultSeverity.Severe,
                        BusinessLicenseErr.ERR_ITEM_NOT_FOUND_IN_LIST,
                        AppletConstants.strEndorTypeGrid);

                // Only the first deleted key is handled. Any other deleted keys in the grid are
                // left alone.
                int EndorsementTypeKey = (int)grdEndorTypes.DeletedKeys[0];
                IEndorsementType oEndorType = (IEndorsementType)NewComponent(CDRBusinessLicenseComponentNames.ENDORSEMENTTYPE);

                if (oEndorType != null)
                {
                    oEndorType.EndorsementTypeKey = EndorsementTypeKey;
                    oResult = oEndorType.LoadByKey();
                    // The delete goes ahead only when the load succeeded and did not report
                    // NoDataFound. Otherwise the user is told the endorsement type was not found.
                    if (oResult.IsSuccess && oResult != Result.NoDataFound)
                    {
                        try
                        {
                            // Delete the associated AG first
                            string strLicenseTypeName = oEndorType.LicenseType.LicenseType;
                            string strEndorsementTypeCode = oEndorType.Code;
                            oResult = oEndorType.DeleteEndorsementType();
                            // Get the ID of associated Admin Group
                            if (oResult.IsSuccess)
                            {
                                // Example: license type "Retail" and code "E1" give "CDR/" + the
                                // product family name + "/Application
                                // Types/Retail/Endorsement/E1".
                                String strAGname
                                    = "CDR/" + AppletConstants.strBusinessLicenseProdFamilyName + "/Application Types/" + strLicenseTypeName + "/Endorsement/" + strEndorsementTypeCode;
                                // GetGroupId reports through the ref result. The group is deleted
                                // only when that lookup succeeded.
                                int agId = CurrentUser.GetGroupId(strAGname, ref oResult);
                                // Delete the AG from Db
                                if (oResult.IsSuccess)
                                {
                                    IAccessGroup oGroup = (IAccessGroup)NewComponent(CoreComponentNames.ACCESSGROUP);
                                    oResult = oGroup.DeleteAccessGrp(agId);
                                }
                                // Refersh Endorsement Type 
                                IEndorsementTypeCollection oEndorTypeRL
                                = (IEndorsementTypeCollection)CompList.GetByID(m_EndorTypeCollCompId);
                                // The collection removal runs whether or not the access group
                                // steps succeeded, and its result becomes the returned result.
                                if (oEndorTypeRL != null)
                                {
                                    //Remove from Collection
                                    oResult = oEndorTypeRL.RemoveByKey(EndorsementTypeKey);
                                }
                            }
                        }
                        catch (Exception oException)
                        {
                            // Shows the error and returns at once, with oResult as last set by the
                            // delete steps.
                            OpenErrorBox(oException);
                            return oResult;
                        }
                    }
                    else
                        OpenMessageBox(BusinessLicenseMsg.MSG_ENDORSE_TYPE_NOT_FOUND);
                }
            }
            catch (Exception oException)
            {
                // Catches errors from the grid lookup, component creation and load, and returns
                // oResult as last set.
                OpenErrorBox(oException);
            }
            return oResult;
        }

        /// <summary>
        /// Remove Review Type permit and remove associated AG
        /// </summary>
        public Result OnDeleteReviewType()
        {
            // Deletes the review type for the first deleted grid key, but only if
            // CheckCollectionConstraints returns no message. The record delete and any access
            // group delete share one transaction. The access group is deleted only when no other
            // review type under the same license type uses the same code. After a successful
            // commit, the key is removed from the cached review type collection.
            Result oResult = Result.Success;
            try
            {
                // Get the updated rows in the Grid.
                GridState grdReviewTypes =
                    (GridState)GetControlValueContaining("gridReviewTypes");

                if (grdReviewTypes == null || grdReviewTypes.DeletedKeys.Count == 0)
                    return new Result(ErrorCode.UnknownProblem, ResultSeverity.Severe,
                        BusinessLicenseErr.ERR_ITEM_NOT_FOUND_IN_LIST,
                        AppletConstants.strReviewTypeGrid);

                // Only the first deleted key is handled, as in the endorsement delete.
                int ReviewTypeKey = (int)grdReviewTypes.DeletedKeys[0];
                IReviewType oReviewType = (IReviewType)NewComponent(AppletConstants.strReviewTypeComponent);

                if (oReviewType != null)
                {
                    oReviewType.ReviewTypeKey = ReviewTypeKey;
                    oResult = oReviewType.LoadByKey();

                    if (oResult.IsSuccess && oResult != Result.NoDataFound)
                    {
                        // Check NoOfReview
                        string sConstraintMsg = oReviewType.CheckCollectionConstraints();
                        // A null, empty or single-space message means no constraint applies. Any
                        // other text blocks the delete, is shown to the user and refreshes the
                        // grid.
                        if (sConstraintMsg != null && sConstraintMsg.Length > 0 && sConstraintMsg != " ")
                        {
                            OpenMessageBox(sConstraintMsg);
                            // Refersh Review Type List
                            grdReviewTypes.Refresh(true);
                        }
                        else
                        {
                            oResult = oReviewType.BeginTransaction("OnDeleteReviewType");
                            if (oResult.IsSuccess)
                            {
                                try
                                {
                                    // Delete the associated AG.
                                    string strLicenseTypeName = oReviewType.LicenseType.LicenseType;
                                    string strReviewTypeCode = oReviewType.Code;

                                    // The license type name and the code are captured above,
                                    // before Delete, because the access group path is built from
                                    // them afterwards.
                                    oResult = oReviewType.Delete();

                                    if (oResult.IsSuccess)
                                    {
                                        // Check if the review type associated with other entity
                                        bool isClean = true;
                                        // Any review type under the same license type that has the
                                        // same code but a different key keeps the group. Example:
                                        // keys 5 and 8 both use code "PLAN", so deleting 5 finds 8
                                        // and the group stays.
                                        foreach (IReviewType oRvwTp in oReviewType.LicenseType.ReviewTypes)
                                        {
                                            if (oRvwTp.Code.CompareTo(strReviewTypeCode) == 0 && oRvwTp.ReviewTypeKey != ReviewTypeKey)
                                            {
                                                isClean = false;
                                            }
                                        }

                                        // no other reference found. Remove the AG
                                        if (isClean == true)
                                        {
                                            // Get the ID of associated Admin Group
                                            String strAGname
                                                = "CDR/" + AppletConstants.strBusinessLicenseProdFamilyName + "/Application Types/" + strLicenseTypeName + "/Review/" + strReviewTypeCode;
                                            // The group path mirrors the endorsement one, with
                                            // "/Review/" and the review code. The group is deleted
                                            // only when the ID lookup succeeded.
                                            int agId = CurrentUser.GetGroupId(strAGname, ref oResult);
                                            // Delete the AG from Db
                                            if (oResult.IsSuccess)
                                            {
                                                IAccessGroup oGroup = (IAccessGroup)NewComponent(CoreComponentNames.ACCESSGROUP);
                                                oResult = oGroup.DeleteAccessGrp(agId);
                                            }
                                        }
                                    }

                                    // If the review type is still shared, oResult keeps the Delete
                                    // result and the commit goes ahead without touching the group.
                                    // Any failure rolls back and shows the cannot-delete message.
                                    if (oResult.IsSuccess)
                                    {
                                        oResult = oReviewType.CommitTransaction("OnDeleteReviewType");

                                        // Refersh Review Type List
                                        IReviewTypeCollection oReviewTypeRL
                                            = (IReviewTypeCollection)CompList.GetByID(m_ReviewTypeCollCompId);

                                        // IsClean is set and the key removed from the cached
                                        // collection only after a successful commit.
                                        if (oResult.IsSuccess && oReviewTypeRL != null)
                                        {
                                            this.IsClean = true;
                                            oResult = oReviewTypeRL.RemoveByKey(ReviewTypeKey);
                                        }
                                    }
                                    else
                                    {
                                        oReviewType.RollBackTransaction("OnDeleteReviewType");
                                        OpenMessageBox(BusinessLicenseMsg.MSG_REVIEW_TYPE_CANT_DELETE);
                                    }
                                }
                                catch (Exception pEx)
                                {
                                    // An exception inside the transaction rolls it back and shows
                                    // the error; oResult keeps its last value.
                                    oReviewType.RollBackTransaction();
                                    OpenErrorBox(pEx);
                                }
                            }
                        }
                    }
                    else
                        OpenMessageBox(BusinessLicenseMsg.MSG_REVIEW_TYPE_NOT_FOUND);
                }
            }
            catch (Exception oException)
            {
                OpenErrorBox(oException);
            }
            // The result is whatever the last step set: the commit, the collection removal, the
            // rollback path or a failed load.
            return oResult;
        }

        #endregion
    }
}
