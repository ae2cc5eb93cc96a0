/*
 * Runs the license-type setup screen's grid-driven create, edit and delete actions for condition
 * types and inspection types, the popups that pick formulas and fees for those grids, and the
 * upkeep of inspection-type access groups when a type code changes. Each handler reads the posted
 * grid through GetControlValueContaining and builds fresh business components through
 * NewComponent. Condition and inspection type collections are cached in CompList under
 * m_ConditionTypeCollCompId and m_InspTypeCollCompId, and the handlers update those cached
 * collections after a successful commit. Each popup opener stores VContext.SourceID in the session
 * under SessionPopupSource before calling the child applet, and its close callback reads that
 * entry and removes it, so the opener must run first. Most handlers catch exceptions, show them
 * through OpenErrorBox and still return a Result.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.DataAccess;
using Welririx.Core.Scripting;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.CDR.CDRCommonApplet;

namespace Welririx.CDR.BusinessLicense
{
    /// <summary>
    /// Summary description for LicenseProcessManagerApplet.
    /// </summary>
    public partial class LicenseProcessManagerApplet : CDRProcessManagerAppletBase
    {
        #region behaviors
        /// <summary>
        /// This method will create/update/delete the inspection type access groups
        /// </summary>
        /// <param name="InspectionType">inspection type component</param>
        private Result UpdateInspectionTypeAccessGroup(ref IInspectionType InspectionType)
        {
            // lresult collects the outcome of the access-group calls through +=, so one failure
            // marks the whole result. lresult2 only receives the status of the GetAccessId
            // lookups.
            Result lresult = Result.Success;
            Result lresult2 = Result.Success;
            try
            {
                if (InspectionType != null)
                {
                    int accessID;
                    int accessIDCheck;
                    int count = 0;
                    // A second component is loaded by the same key so it holds the values stored
                    // before the edit, while the InspectionType parameter holds the edited code
                    // and license type. Comparing the two shows whether the code changed.
                    IInspectionType origInspectionType = (IInspectionType)(NewComponent("Welririx.CDR.BusinessLicense.InspectionType"));
                    if (origInspectionType != null)
                    {
                        //Loading the component by key, as we need the property value of Original Code
                        origInspectionType.InspectionTypeKey = InspectionType.InspectionTypeKey;
                        origInspectionType.LoadByKey();

                        //Checking whether our new or original inspection type Code exist in Access Item or not.
                        //If found then don't create new one.
                        accessID = CurrentUser.GetAccessId("CDR/Business License/Application Types/" +
                        origInspectionType.LicenseType.LicenseType +
                        "/Inspection/" + origInspectionType.Code + "/" + origInspectionType.Code,
                        ref lresult2);
                        // accessID (above) is looked up from the stored code and accessIDCheck
                        // from the edited code. Both use the path pattern ".../Application
                        // Types/<license type>/Inspection/<code>/<code>". For example, code A
                        // under license type L gives "CDR/Business License/Application
                        // Types/L/Inspection/A/A". Both calls write into lresult2, so after this
                        // line it holds the status of the second lookup.
                        accessIDCheck = CurrentUser.GetAccessId("CDR/Business License/Application Types/" +
                        InspectionType.LicenseType.LicenseType +
                        "/Inspection/" + InspectionType.Code + "/" + InspectionType.Code,
                        ref lresult2);
                        //Checking whether the newly changed type code is already exist in the LicenseType Inpection type Collection.
                        //If count is more than one on save, then throw error that type code exists
                        foreach (IInspectionType inspectionType in origInspectionType.LicenseType.LicenseInspectionTypes)
                        {
                            // Counts the license type's inspection types whose code equals the
                            // stored code. A count of 1 means only this record uses that code, so
                            // its access group can be renamed or deleted without affecting another
                            // inspection type.
                            if (inspectionType.Code.CompareTo(origInspectionType.Code) == 0)
                            {
                                count++;
                            }
                        }

                        // Code changed. There are three cases. If a group already exists for the
                        // new code, the old group is deleted. If only the old code has a group, it
                        // is renamed. If neither has one, a new group is added. The first two
                        // cases act only when count is 1.
                        if (origInspectionType.Code.CompareTo(InspectionType.Code) != 0) //if inspection type code has been changed
                        {
                            // The edited code already has an access item, so the record can use
                            // that group. The group of the old code is then surplus, but only when
                            // no other inspection type still uses the old code.
                            if (accessIDCheck > 0)
                            {   //if access item exists for the newly changed code
                                if (count == 1)
                                {
                                    // Deletes the group found for the stored code. The group for
                                    // the new code is left as it is.
                                    lresult += DeleteTypeAccessGroup(accessID);
                                }
                            }
                            else
                            {
                                if (accessID > 0)
                                {   //if access item exists for the existing code
                                    if (count == 1)
                                    {
                                        // Renames the group of the old code to the new code, so
                                        // the existing permissions carry over.
                                        lresult += UpdateTypeAccessGroup(accessID, InspectionType.Code);
                                    }
                                }
                                else
                                {   //if access item not found, creatting new one.
                                    int sourceAccessId;
                                    // Neither code has an access item. The generic
                                    // ".../Inspection/Inspection" item for the license type gives
                                    // the access ID whose group is used as the source for the new
                                    // group.
                                    sourceAccessId = CurrentUser.GetAccessId("CDR/Business License/Application Types/" +
                                    InspectionType.LicenseType.LicenseType + "/Inspection/Inspection",
                                    ref lresult2);

                                    // Builds an access item component to load the access group
                                    // behind the generic inspection item.
                                    Core.AccessControl.IAccessItem accessItem = (Core.AccessControl.IAccessItem)(NewComponent("Welririx.Core.AccessControl.AccessItem"));
                                    if (accessItem != null)
                                    {
                                        // The item must be loaded by ID before its AccessGroup
                                        // reference can be loaded. The group key,
                                        // m_InspTypeSourceAccessGroupKey and the new code are then
                                        // passed to AddTypeAccessGroup.
                                        accessItem.AccessId = sourceAccessId;
                                        accessItem.LoadByKey();
                                        accessItem.AccessGroup.LoadByKey();
                                        lresult += AddTypeAccessGroup(accessItem.AccessGroup.AccessGroupKey, m_InspTypeSourceAccessGroupKey, InspectionType.Code);
                                    }
                                }
                            }
                        }
                        else if (lresult2.Code == 2934002 && accessID == 0)
                        {
                            //if inspection type is not found in access item, creatting new one.
                            int sourceAccessId;
                            // Code unchanged. A group is created only when lresult2 carries code
                            // 2934002 and accessID is 0. lresult2 holds the status of the
                            // edited-code lookup, which here uses the same path as the stored one
                            // unless the license type differs.
                            sourceAccessId = CurrentUser.GetAccessId("CDR/Business License/Application Types/" +
                            InspectionType.LicenseType.LicenseType + "/Inspection/Inspection",
                            ref lresult2);

                            // Same creation steps as in the changed-code branch: load the generic
                            // item, then its group, then add a group named by the code.
                            Core.AccessControl.IAccessItem accessItem = (Core.AccessControl.IAccessItem)(NewComponent("Welririx.Core.AccessControl.AccessItem"));
                            if (accessItem != null)
                            {
                                accessItem.AccessId = sourceAccessId;
                                accessItem.LoadByKey();
                                accessItem.AccessGroup.LoadByKey();
                                lresult += AddTypeAccessGroup(accessItem.AccessGroup.AccessGroupKey, m_InspTypeSourceAccessGroupKey, InspectionType.Code);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception is shown to the user. The method then returns whatever lresult had
                // gathered before the throw.
                OpenErrorBox(e);
            }

            return lresult;
        }

        #region Condition Type handling

        /// <summary>
        /// Removes the selected type from the list of condition types
        /// </summary>
        public Result OnDeleteConditionType()
        {
            // Only the first key in the grid's DeletedKeys is handled, even when several rows were
            // deleted.
            Result lresult = Result.Success;

            try
            {
                GridState grid = (GridState)GetControlValueContaining("gridConditionTypes");
                // Returns an error Result without a message box when the grid is missing or
                // nothing was deleted.
                if (grid == null || grid.DeletedKeys.Count == 0)
                {
                    return new Result(ErrorCode.UnknownProblem,
                        ResultSeverity.Error,
                        "Could not find grid or grids deleted keys in control list");
                }

                // The deleted key is unboxed directly, so it must already be a boxed int.
                int conditionTypeKey = (int)grid.DeletedKeys[0];

                // Load the Condition type
                IConditionType conditionType =
                    (IConditionType)Core.ServerApplication.NewComponent(
                    "Welririx.CDR.BusinessLicense.ConditionType", null, this.CurrentUser);

                // This collection is filtered by condition type below and checks whether any
                // condition still references the type.
                IConditionCollection conditionList = (IConditionCollection)Core.ServerApplication.NewComponent(
                    "Welririx.CDR.BusinessLicense.ConditionCollection", null, this.CurrentUser);

                // This second collection checks whether any process-state condition status check
                // references the type. It is consulted only when no conditions were found.
                IProcessStateConditionStatusCheckCollection psConditionStatusCheckList = (IProcessStateConditionStatusCheckCollection)Core.ServerApplication.NewComponent(
                    "Welririx.CDR.BusinessLicense.ProcessStateConditionStatusCheckCollection", null, this.CurrentUser);

                // Set when either collection loads at least one row. The delete is then refused.
                bool dependenciesFound = false;

                if (conditionType != null && conditionList != null && psConditionStatusCheckList != null)
                {
                    conditionType.ConditionTypeKey = conditionTypeKey;
                    // The type is loaded so its Code can appear in the in-use message and so
                    // Delete acts on a loaded record.
                    lresult = conditionType.LoadByKey();

                    // A failed load and a NoDataFound load both lead to the "Couldn't find"
                    // message below.
                    if (lresult.IsSuccess && lresult != Result.NoDataFound)
                    {
                        //Check if the condition type is in use. The serverside check for this has not been
                        //implemented so this is done from the client side. If the condition type is in use then
                        //it cannot be deleted.
                        conditionList.ConditionType = conditionType.ConditionTypeKey;
                        // Any rows returned by this load mean the condition type is in use.
                        lresult = conditionList.Load();

                        //A condition with this condition type has been found. Delete aborted
                        if (lresult.IsSuccess && !lresult.IsNoDataFound)
                        {
                            dependenciesFound = true;
                        }
                        else if (lresult.IsSuccess)
                        {
                            // Reached only when the condition lookup succeeded with no data. The
                            // result of this load then decides whether the delete can go ahead.
                            psConditionStatusCheckList.ConditionType = conditionType.ConditionTypeKey;
                            lresult = psConditionStatusCheckList.Load();

                            //A psconditionstatuscheck with this condition type has been found. Delete aborted

                            if (lresult.IsSuccess && !lresult.IsNoDataFound)
                            {
                                dependenciesFound = true;
                            }
                        }

                        // The else branch below runs when a dependency was found and also when the
                        // last dependency load did not succeed. In both cases the "In Use" message
                        // is shown.
                        if (!dependenciesFound && lresult.IsSuccess)
                        {
                            // Delete and commit happen inside one transaction on the component. If
                            // BeginTransaction fails, nothing further happens and its Result is
                            // returned.
                            lresult = conditionType.BeginTransaction();

                            if (lresult.IsSuccess)
                            {
                                try
                                {
                                    lresult = conditionType.Delete();
                                    if (lresult.IsSuccess)
                                    {
                                        // The cached collection in CompList is changed only after
                                        // a successful commit, so the grid's source never drops a
                                        // type that is still stored.
                                        lresult = conditionType.CommitTransaction();

                                        // Removed the condition type from the collectio in the CompList
                                        IConditionTypeCollection typesColl = (IConditionTypeCollection)CompList.GetByID(m_ConditionTypeCollCompId);
                                        if (lresult.IsSuccess && typesColl != null)
                                        {
                                            // Marks the applet as having no unsaved changes once
                                            // the delete is committed.
                                            this.IsClean = true;
                                            lresult = typesColl.RemoveByKey(conditionTypeKey);
                                        }
                                    }
                                    else
                                    {
                                        // A failed Delete rolls back, and the failed Result is
                                        // returned to the caller without a message.
                                        conditionType.RollBackTransaction();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Exceptions inside the transaction roll it back before they
                                    // are shown, so no transaction is left open.
                                    conditionType.RollBackTransaction();
                                    OpenErrorBox(ex);
                                }
                            }
                        }
                        else
                        {
                            OpenMessageBox(conditionType.Code + " is In Use.");
                            // The grid is refreshed after a refused delete.
                            grid.Refresh(true);
                        }
                    }
                    else
                    {
                        OpenMessageBox("Couldn't find the selected condition type in the system.");
                    }
                }
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }

            return lresult;
        }

        #region Condition formula popup

        /// <summary>
        /// Close callback for the condition formula popup opened by OnConditionFormulaRule. It
        /// reads the control ID stored by the opener and removes it from the session, so a later
        /// popup cannot pick up a stale source.
        /// </summary>
        public Result ConditionFormulaPopupClosed(params object[] val)
        {
            string controlClass = "";

            Result result = Result.Success;

            if (this.VContext.Session[SessionPopupSource] != null)
            {
                controlClass = (string)this.VContext.Session[SessionPopupSource];
                this.VContext.Session.Remove(SessionPopupSource);
            }

            // The popup passes its own grid state as the first argument. Any other argument shape
            // is ignored and Success is still returned.
            if (val != null && val.Length > 0 && val[0] is Welririx.UI.Web.Controls.GridState)
            {
                GridState callbackg = val[0] as GridState;
                if (callbackg != null && callbackg.SelectedKey != null)
                {
                    // The selected key is parsed from its string form, so it must be a whole
                    // number.
                    int key = int.Parse(callbackg.SelectedKey.ToString());

                    // Keys of 1 or less are ignored, and neither the control nor the grid is
                    // changed.
                    if (controlClass != null && key > 1)
                    {
                        // Writes the "dispName" cell of the first selected row into the control
                        // that opened the popup, identified by the stored source ID.
                        SetControlValue(controlClass, callbackg.SelectedRows[0].Cells["dispName"].Value);

                        GridState conditionTypesGrid = FindGridState("gridConditionTypes");

                        if (conditionTypesGrid != null)
                        {
                            // Stores the chosen key in the gcConditionKey column of the row being
                            // edited in the condition types grid ("_EDITOR_RECORD_").
                            conditionTypesGrid.SetCellValue("_EDITOR_RECORD_",
                                conditionTypesGrid.Columns["gcConditionKey"], key);
                        }
                    }
                }
            }

            // Always returns Success, whatever the popup returned.
            return Result.Success;
        }

        public Result OnConditionFormulaRule()
        {
            Result result = Result.Success;

            // Must run before CallChildApplet, because ConditionFormulaPopupClosed reads this
            // session entry to know which control to fill.
            this.VContext.Session[SessionPopupSource] = this.VContext.SourceID;

            // Opens the fee setup formula popup for the "AddOnCondition" handler with
            // ConditionFormulaPopupClosed as callback. The numeric arguments are passed as they
            // stand.
            result = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseFeeSetupCalcIDPopupApplet",
                new EventDelegate(ConditionFormulaPopupClosed), true,
                "Welririx.CDR.BusinessLicense.LicenseApplication",
                "AddOnCondition", -1, "Formula Popup", 4916, 4918, 4917
                );

            return result;
        }

        #endregion


        /// <summary>
        /// Edits the selected type to its current settings
        /// </summary>
        public Result OnEditConditionType()
        {
            // Only updated rows are handled here. New rows go through OnCreateConditionType and
            // deleted rows through OnDeleteConditionType.
            Result result = Result.Success;

            try
            {
                // We need the Licence type to assign to the new Condition type
                IConditionTypeCollection condTypColl = (IConditionTypeCollection)CompList.GetByID(m_ConditionTypeCollCompId);
                // Without the cached collection the license type key is unknown, so the method
                // stops with an error Result.
                if (condTypColl == null)
                {
                    return new Result(ErrorCode.UnknownProblem,
                        ResultSeverity.Error,
                        "Could not load Condition Type Collection from component list.");
                }
                // Every edited row is saved under this license type key.
                int licenseTypeKey = condTypColl.LicenseType;

                // Load the Condition type
                IConditionType conditionType =
                   (IConditionType)Core.ServerApplication.NewComponent(
                   "Welririx.CDR.BusinessLicense.ConditionType", null, this.CurrentUser);

                // This component only serves as a null check for component creation. A new one is
                // built for each row.
                if (conditionType != null)
                {
                    // Locate the grid, which contains our modified data
                    GridState grid = (GridState)GetControlValueContaining("gridConditionTypes");
                    // Returns an error Result when there is no grid or no updated row to save.
                    if (grid == null || grid.UpdatedRows.Count == 0)
                    {
                        return new Result(ErrorCode.UnknownProblem,
                            ResultSeverity.Error,
                            "Could not find grid or updated rows in control list");
                    }

                    try
                    {
                        //Need to identify if the Formula is being updated
                        bool formulaRemoved = false;

                        // Loop through all update rows
                        foreach (Welririx.UI.Web.Controls.GridState.GridRow updRow in grid.UpdatedRows)
                        {
                            // Reset for each row, so a blank formula on one row does not clear
                            // another row's formula.
                            formulaRemoved = false;
                            // Once a row fails, result stays failed and the remaining rows are
                            // skipped. A failed Update therefore stops the rest of the batch.
                            if (result.IsSuccess)
                            {
                                // Create new condition type
                                conditionType =
                                    (IConditionType)Core.ServerApplication.NewComponent(
                                    "Welririx.CDR.BusinessLicense.ConditionType", null, this.CurrentUser);

                                if (result.IsSuccess)
                                {
                                    // Loop through all modified cells
                                    int conditionTypeKey;

                                    // Key, code, process state and license type are set before
                                    // loading. The LoadByID result is then replaced by LoadByKey,
                                    // so only the load by key decides whether the row is saved.
                                    conditionTypeKey = int.Parse(updRow.Cells["gcKey"].Value.ToString());
                                    conditionType.Code = updRow.Cells["gcType"].Value.ToString();
                                    conditionType.AddOnProcessState.ProcessStateKey = int.Parse(updRow.Cells["gcProcessStateKey"].Value.ToString());
                                    conditionType.LicenseType.LicenseTypeKey = licenseTypeKey;
                                    conditionType.LicenseType.LoadByKey();
                                    result = conditionType.LoadByID();
                                    conditionType.ConditionTypeKey = conditionTypeKey;
                                    result = conditionType.LoadByKey();

                                    //Checks to see if the property has already been set. Add or update may be triggered
                                    if (result.IsSuccess)
                                    {
                                        // Description is assigned after the load so the edited
                                        // text replaces the stored one. The cell loop below
                                        // assigns the other columns by their binding.
                                        conditionType.Description = updRow.Cells["gcDescription"].Value.ToString();
                                        foreach (GridState.GridCell updCell in updRow.Cells)
                                        {
                                            // Each cell's column Bind names the component property
                                            // it maps to. The branches below single out the
                                            // formula reference and the process state, and every
                                            // other binding goes through SetProperty.
                                            string propName = updCell.Column.Bind;
                                            //Check for Polymorphic CompReference
                                            //If this is Polymorphic CompReference then Set 'Handler Display Name' to its property -> 'HandlerDisplayName'
                                            if (propName.EndsWith("HandlerDisplayName"))
                                            {
                                                // A blank display name does not clear the formula at
                                                // once. It only sets formulaRemoved, and the Clear
                                                // runs after the loop whatever order the cells
                                                // arrive in.
                                                if (updCell.Value.ToString().Trim() != "")
                                                {
                                                    conditionType.AddOnConditionFormula.HandlerDisplayName = (string)updCell.Value;
                                                }
                                                else
                                                {
                                                    formulaRemoved = true;
                                                }
                                            }
                                            else if (propName.EndsWith("HandlerKey"))
                                            {
                                                // An empty HandlerKey cell leaves the loaded handler
                                                // key unchanged.
                                                if (updCell.Value.ToString().Length > 0)
                                                    conditionType.AddOnConditionFormula.HandlerKey = int.Parse(updCell.Value.ToString());
                                            }
                                            //Binding fields for ProcessState.  If we clear the mWelririxGrid.Value
                                            //we execute the Clear on the reference property
                                            else if (propName == "AddOnProcessState.Code")
                                            {
                                                // A blank process state code sets the key to 1. The
                                                // ProcessStateKey branch below then leaves that key
                                                // alone.
                                                if (String.IsNullOrEmpty(updCell.Value.ToString().Trim()))
                                                {
                                                    conditionType.AddOnProcessState.ProcessStateKey = 1;
                                                }
                                                else
                                                {
                                                    conditionType.AddOnProcessState.Code = (string)updCell.Value;
                                                }
                                            }
                                            else if (propName.EndsWith("AddOnProcessState.ProcessStateKey"))
                                            {
                                                // The key cell is applied only when the current key
                                                // is not 1 and the cell is not empty. This stops a
                                                // cleared process state from being restored by its
                                                // key column.
                                                if (conditionType.AddOnProcessState.ProcessStateKey != 1 &&
                                                    updCell.Value.ToString().Length > 0)
                                                {
                                                    conditionType.AddOnProcessState.ProcessStateKey = int.Parse(updCell.Value.ToString());
                                                }
                                            }
                                            else
                                            {
                                                // Any other binding is set by property path. Its
                                                // Result is not checked here.
                                                conditionType.SetProperty(propName, updCell.Value);
                                            }
                                        }

                                        // Clears the formula reference after all cells are
                                        // applied, so a HandlerKey cell processed later in the
                                        // loop cannot bring it back.
                                        if (formulaRemoved)
                                        {
                                            conditionType.AddOnConditionFormula.Clear();
                                        }

                                        // A process state with a code is loaded within the same
                                        // license type. An empty code clears the reference
                                        // instead.
                                        if (conditionType.AddOnProcessState.Code.Length > 0)
                                        {
                                            conditionType.AddOnProcessState.LicenseType.LicenseTypeKey = licenseTypeKey;
                                            conditionType.AddOnProcessState.LicenseType.LoadByKey();
                                            conditionType.AddOnProcessState.Load();
                                        }
                                        else
                                        {
                                            conditionType.AddOnProcessState.Clear();
                                        }

                                        // The Result of BeginTransaction is replaced by that of
                                        // Update on the next line, so only Update and Commit
                                        // decide success.
                                        result = conditionType.BeginTransaction();

                                        // Commit the new condition type type
                                        result = conditionType.Update();
                                        if (result.IsSuccess)
                                        {
                                            // IsClean is set before the commit, and the commit's
                                            // Result becomes the row's result.
                                            this.IsClean = true;
                                            result = conditionType.CommitTransaction();
                                        }
                                        else
                                        {
                                            conditionType.RollBackTransaction();
                                            // Shows the update failure to the user. The failed
                                            // result also makes the loop skip the remaining rows.
                                            OpenMessageBox(result.Description);
                                        }
                                    }
                                }
                            }
                        }
                        // Refresh the list
                        condTypColl.Load();
                        // Runs after the cached collection is reloaded, so the grid is redrawn
                        // from stored data, including after a partial failure.
                        grid.Refresh(true);
                    }
                    catch (Exception e)
                    {
                        OpenErrorBox(e);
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
        /// Creates a new type from the newly added row
        /// </summary>
        public Result OnCreateConditionType()
        {
            // Handles only the grid's added rows, turning each into a new condition type record.
            Result result = Result.Success;

            try
            {
                // We need the Licence type to assign to the new Condition type
                IConditionTypeCollection condTypColl = (IConditionTypeCollection)CompList.GetByID(m_ConditionTypeCollCompId);
                // Without the cached collection there is no license type key to assign, so the
                // method stops with an error Result.
                if (condTypColl == null)
                {
                    return new Result(ErrorCode.UnknownProblem,
                        ResultSeverity.Error,
                        "Could not load Condition Type Collection from component list.");
                }
                int licenseTypeKey = condTypColl.LicenseType;

                // Load the Condition type
                IConditionType conditionType =
                   (IConditionType)Core.ServerApplication.NewComponent(
                   "Welririx.CDR.BusinessLicense.ConditionType", null, this.CurrentUser);

                // This component only serves as a null check for component creation. Each added
                // row gets its own new component.
                if (conditionType != null)
                {
                    // Locate the grid, which contains our modified data
                    GridState grid = (GridState)GetControlValueContaining("gridConditionTypes");
                    // Returns an error Result when there is no grid or no added row.
                    if (grid == null || grid.AddedRows.Count == 0)
                    {
                        return new Result(ErrorCode.UnknownProblem,
                            ResultSeverity.Error,
                            "Could not find grid or grids added rows in control list");
                    }

                    try
                    {
                        // Loop through all added rows
                        foreach (Welririx.UI.Web.Controls.GridState.GridRow addedRow in grid.AddedRows)
                        {
                            // Rows after a failed add or commit are skipped, because result stays
                            // failed.
                            if (result.IsSuccess)
                            {
                                // Create new condition type
                                conditionType =
                                    (IConditionType)Core.ServerApplication.NewComponent(
                                    "Welririx.CDR.BusinessLicense.ConditionType", null, this.CurrentUser);

                                if (result.IsSuccess)
                                {
                                    // Loop through all attributes in this row
                                    foreach (Welririx.UI.Web.Controls.GridState.GridCell cell in addedRow.Cells)
                                    {
                                        // Column bindings map cells to properties as in
                                        // OnEditConditionType. Here a blank display name is
                                        // assigned as is, since a new row has no formula to
                                        // remove.
                                        string propName = cell.Column.Bind;
                                        //Check for Polymorphic CompReference
                                        //If this is Polymorphic CompReference then Set 'Handler Display Name' to its property -> 'HandlerDisplayName'
                                        if (propName.EndsWith("HandlerDisplayName"))
                                        {
                                            conditionType.AddOnConditionFormula.HandlerDisplayName = (string)cell.Value;
                                        }
                                        else if (propName.EndsWith("HandlerKey"))
                                        {
                                            // An empty HandlerKey cell leaves the new component's
                                            // handler key at its default.
                                            if (cell.Value.ToString().Length > 0)
                                                conditionType.AddOnConditionFormula.HandlerKey = int.Parse(cell.Value.ToString());
                                        }
                                        //Binding fields for ProcessState.  If we clear the mWelririxGrid.Value
                                        //we execute the Clear on the reference property
                                        else if (propName == "AddOnProcessState.Code")
                                        {
                                            // The process state is set by code here and is
                                            // resolved to a record by the Load below.
                                            conditionType.AddOnProcessState.Code = (string)cell.Value;
                                        }
                                        else
                                        {
                                            // The SetProperty Result is replaced by LoadByID
                                            // further down, so it does not by itself stop the add.
                                            result = conditionType.SetProperty(propName, cell.Value);
                                        }
                                    }

                                    // When the cached collection carries a process state key above
                                    // 1, it is assigned after the cells, so it takes effect over
                                    // the key set from the row.
                                    if (condTypColl.AddOnProcessState > 1)
                                    {
                                        conditionType.AddOnProcessState.ProcessStateKey = condTypColl.AddOnProcessState;
                                    }

                                    // The license type must be loaded before LoadByID. Its Result
                                    // then becomes the current result, though the add goes ahead
                                    // regardless.
                                    conditionType.LicenseType.LicenseTypeKey = licenseTypeKey;
                                    conditionType.LicenseType.LoadByKey();
                                    result = conditionType.LoadByID();

                                    // With a code, the process state is loaded within this license
                                    // type. With an empty code, the reference is cleared so no
                                    // partial reference is saved.
                                    if (conditionType.AddOnProcessState.Code.Length > 0)
                                    {
                                        conditionType.AddOnProcessState.LicenseType.LicenseTypeKey = licenseTypeKey;
                                        conditionType.AddOnProcessState.LicenseType.LoadByKey();
                                        conditionType.AddOnProcessState.Load();
                                    }
                                    else
                                    {
                                        conditionType.AddOnProcessState.Clear();
                                    }

                                    // Create a transaction for adding the new condition type
                                    conditionType.BeginTransaction();

                                    // Add runs inside the transaction begun on the line above. The
                                    // Result of BeginTransaction itself is not checked.
                                    result = conditionType.Add();
                                    if (result.IsSuccess)
                                    {
                                        result = conditionType.CommitTransaction();

                                        if (result.IsSuccess)
                                        {
                                            this.IsClean = true;
                                            // The committed type is appended to the cached
                                            // collection, so the grid shows it on refresh without
                                            // reloading.
                                            condTypColl.Add(conditionType);
                                        }
                                    }
                                    else
                                    {
                                        // A failed Add is rolled back without a message. The
                                        // failed result makes the loop skip the remaining rows.
                                        conditionType.RollBackTransaction();
                                    }
                                }
                            }
                        }
                        // Refresh the list
                        grid.Refresh(true);
                    }
                    catch (Exception e)
                    {
                        OpenErrorBox(e);
                    }
                }
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }

            return result;
        }

        #endregion

        #region Inspection Type handling

        /// <summary>
        /// Removes the selected type from the list of Inspection types
        /// </summary>
        public Result OnDeleteInspectionType()
        {
            // Mirrors OnDeleteConditionType, but uses the type's collection-constraint check
            // instead of dependency queries, and also removes the code's access group when no
            // other inspection type shares the code.
            Result lresult = Result.Success;

            try
            {
                GridState grid = (GridState)GetControlValueContaining("gridInspectionTypes");
                if (grid == null || grid.DeletedKeys.Count == 0)
                {
                    return new Result(ErrorCode.UnknownProblem,
                        ResultSeverity.Error,
                        "Could not find grid or grids deleted keys in control list");
                }

                // As with condition types, only the first deleted key is handled, and it must be a
                // boxed int.
                int inspectionTypeKey = (int)grid.DeletedKeys[0];

                // Load the Inspection type
                IInspectionType inspectionType =
                    (IInspectionType)Core.ServerApplication.NewComponent(
                    "Welririx.CDR.BusinessLicense.InspectionType", null, this.CurrentUser);

                if (inspectionType != null)
                {
                    inspectionType.InspectionTypeKey = inspectionTypeKey;
                    // The load Result is kept, but the constraint check below runs before it is
                    // tested.
                    lresult = inspectionType.LoadByKey();

                    //If there are no references to this App Type in lkCollectionConstraints
                    // then we allow it to be deleted
                    string notDeletable = inspectionType.CheckCollectionConstraints();
                    // A non-empty message other than a single space means the type is still
                    // referenced. The message is shown, the grid refreshed, and the load Result
                    // returned without deleting.
                    if (notDeletable != null && notDeletable.Length > 0 && notDeletable != " " )
                    {
                        OpenMessageBox(notDeletable);
                        grid.Refresh(true);
                        return lresult;
                    }

                    if (lresult.IsSuccess && lresult != Result.NoDataFound)
                    {
                        // The named transaction "OnDeleteInspectionType" covers the delete and the
                        // access-group removal. Commit and every rollback use the same name.
                        lresult = inspectionType.BeginTransaction("OnDeleteInspectionType");

                        if (lresult.IsSuccess)
                        {
                            try
                            {
                                // License type code and inspection code are read before Delete,
                                // because the access path built afterwards needs them.
                                string licTypeCode = inspectionType.LicenseType.LicenseType;
                                string origInspCode = inspectionType.Code;
                                bool IsOnlyInspType;
                                lresult = inspectionType.Delete();
                                if (lresult.IsSuccess)
                                {
                                    IsOnlyInspType = true;
                                    // Looks for another inspection type under the same license
                                    // type with the same code but a different key. Only if none
                                    // exists is the code's access group deleted, since other types
                                    // may share it.
                                    foreach (IInspectionType inspType in inspectionType.LicenseType.LicenseInspectionTypes)
                                    {
                                        if (inspType.Code.CompareTo(origInspCode) == 0 && inspType.InspectionTypeKey != inspectionTypeKey)
                                            IsOnlyInspType = false;
                                    }
                                    if (IsOnlyInspType == true)
                                    {
                                        // Path ".../Application Types/<license
                                        // type>/Inspection/<code>". For example, code A under
                                        // license type L gives "CDR/Business License/Application
                                        // Types/L/Inspection/A".
                                        string accessItem = "CDR/Business License/Application Types/" +
                                            licTypeCode + "/Inspection/" + origInspCode;
                                        // GetGroupId writes its status into lresult. A failed
                                        // lookup therefore skips the group delete and leads to the
                                        // rollback below.
                                        int groupId = CurrentUser.GetGroupId(accessItem, ref lresult);
                                        if (lresult.IsSuccess)
                                        {
                                            Core.AccessControl.IAccessGroup accessGroup = (Core.AccessControl.IAccessGroup)(NewComponent("Welririx.Core.AccessControl.AccessGroup"));
                                            lresult = accessGroup.DeleteAccessGrp(groupId);
                                        }
                                    }
                                    // Commits only if the access-group step succeeded or was not
                                    // needed. Otherwise the inspection type delete is rolled back
                                    // too.
                                    if (lresult.IsSuccess)
                                    {
                                        lresult = inspectionType.CommitTransaction("OnDeleteInspectionType");

                                        // Locate the Inspection Type collecitoon for License Types from CompList
                                        // and remove the selected type
                                        IInspectionTypeCollection typesColl = (IInspectionTypeCollection)CompList.GetByID(m_InspTypeCollCompId);
                                        // The cached collection in CompList is updated only after
                                        // a successful commit.
                                        if (lresult.IsSuccess && typesColl != null)
                                        {
                                            this.IsClean = true;
                                            lresult = typesColl.RemoveByKey(inspectionTypeKey);
                                        }
                                    }
                                    else
                                    {
                                        inspectionType.RollBackTransaction("OnDeleteInspectionType");
                                        OpenMessageBox("Failed to delete the selected Inspection type.");
                                    }
                                }
                                else
                                {
                                    inspectionType.RollBackTransaction("OnDeleteInspectionType");
                                    OpenMessageBox("Failed to delete the selected Inspection type.");
                                }
                            }
                            catch (Exception ex)
                            {
                                inspectionType.RollBackTransaction("OnDeleteInspectionType");
                                OpenErrorBox(ex);
                            }
                        }

                    }
                    else
                    {
                        // Reached when loading the selected key failed or found no data.
                        OpenMessageBox("Couldn't find the selected inspection type in the system.");
                    }
                }
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }

            return lresult;
        }

        /// <summary>
        /// Close callback for the inspection condition formula popup opened by
        /// OnInspectionConditionRule. It works like ConditionFormulaPopupClosed but writes the key
        /// into the gcConditionKey column of the inspection types grid.
        /// </summary>
        public Result InspectionConditionFormulaPopupClosed(params object[] val)
        {
            string controlClass = "";

            Result result = Result.Success;

            if (this.VContext.Session[SessionPopupSource] != null)
            {
                controlClass = (string)this.VContext.Session[SessionPopupSource];
                this.VContext.Session.Remove(SessionPopupSource);
            }

            if (val != null && val.Length > 0 && val[0] is Welririx.UI.Web.Controls.GridState)
            {
                GridState callbackg = val[0] as GridState;
                if (callbackg != null && callbackg.SelectedKey != null)
                {
                    // Keys of 1 or less are ignored, as in the other formula callbacks.
                    int key = int.Parse(callbackg.SelectedKey.ToString());

                    if (controlClass != null && key > 1)
                    {
                        SetControlValue(controlClass, callbackg.SelectedRows[0].Cells["dispName"].Value);

                        GridState inspectionTypesGrid = FindGridState("gridInspectionTypes");

                        if (inspectionTypesGrid != null)
                        {
                            // The key goes into the row being edited in the inspection types grid.
                            inspectionTypesGrid.SetCellValue("_EDITOR_RECORD_",
                                inspectionTypesGrid.Columns["gcConditionKey"], key);
                        }
                    }
                }
            }

            return Result.Success;
        }

        public Result OnInspectionConditionRule()
        {
            Result result = Result.Success;

            // Must precede the popup call, because InspectionConditionFormulaPopupClosed reads
            // this session entry.
            this.VContext.Session[SessionPopupSource] = this.VContext.SourceID;

            // Opens the same formula popup for the "AddOnCondition" handler, with
            // InspectionConditionFormulaPopupClosed as callback. The numeric arguments are passed
            // as they stand.
            result = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseFeeSetupCalcIDPopupApplet",
                new EventDelegate(InspectionConditionFormulaPopupClosed), true,
                "Welririx.CDR.BusinessLicense.LicenseApplication",
                "AddOnCondition", -1, "Formula Popup", 4974, 4976, 4975
                );

            return result;
        }

        /// <summary>
        /// Close callback for the maximum-inspection formula popup opened by
        /// OnMaxInspConditionPopup. The chosen key goes into gcMaxInspFormulaKey instead of
        /// gcConditionKey.
        /// </summary>
        public Result MaxInspectionConditionFormulaPopupClosed(params object[] val)
        {
            string controlClass = "";

            Result result = Result.Success;

            if (this.VContext.Session[SessionPopupSource] != null)
            {
                controlClass = (string)this.VContext.Session[SessionPopupSource];
                this.VContext.Session.Remove(SessionPopupSource);
            }

            if (val != null && val.Length > 0 && val[0] is Welririx.UI.Web.Controls.GridState)
            {
                GridState callbackg = val[0] as GridState;
                if (callbackg != null && callbackg.SelectedKey != null)
                {
                    int key = int.Parse(callbackg.SelectedKey.ToString());

                    if (controlClass != null && key > 1)
                    {
                        SetControlValue(controlClass, callbackg.SelectedRows[0].Cells["dispName"].Value);

                        GridState inspectionTypesGrid = FindGridState("gridInspectionTypes");

                        if (inspectionTypesGrid != null)
                        {
                            // Only the max-inspection formula column of the editor row changes, so
                            // the condition formula of the same row stays as it was.
                            inspectionTypesGrid.SetCellValue("_EDITOR_RECORD_",
                                inspectionTypesGrid.Columns["gcMaxInspFormulaKey"], key);
                        }
                    }
                }
            }

            return Result.Success;
        }

        public Result OnMaxInspConditionPopup()
        {
            Result result = Result.Success;

            // Stores the opening control's ID for MaxInspectionConditionFormulaPopupClosed to read
            // and remove.
            this.VContext.Session[SessionPopupSource] = this.VContext.SourceID;

            // Opens the formula popup for the "MaxInspectionCondition" handler.
            // DeleteFeeTypeAccessID and the numeric values are passed as they stand.
            result = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseFeeSetupCalcIDPopupApplet",
                new EventDelegate(MaxInspectionConditionFormulaPopupClosed), true,
                "Welririx.CDR.BusinessLicense.LicenseApplication",
                "MaxInspectionCondition", -1, "Formula Popup", DeleteFeeTypeAccessID, 4982, 4981
                );

            return result;
        }

        public Result OnMaxInspFeePopup()
        {
            Result result = Result.Success;

            // The fee type component is passed to the fee popup and carries the license type the
            // popup works with.
            IFeeType feeType = (IFeeType)Core.ServerApplication.NewComponent(
                "Welririx.CDR.BusinessLicense.FeeType", null, this.CurrentUser);

            if (feeType != null)
            {
                // The license type key comes from the cached inspection type collection. If that
                // collection is missing, the fee type is passed without a license type key.
                IInspectionTypeCollection iTcoll = (IInspectionTypeCollection)CompList.GetByID(m_InspTypeCollCompId);
                if (iTcoll != null)
                {
                    feeType.LicenseType.LicenseTypeKey = iTcoll.LicenseType;
                }
                // Stores the opening control's ID before the popup opens, as the other popup
                // openers do.
                this.VContext.Session[SessionPopupSource] = this.VContext.SourceID;

                // Opens the fee description popup with MaxInspFeePopupClosed as callback and the
                // prepared fee type as argument.
                result = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseFeeDescPopupApplet",
                    new EventDelegate(MaxInspFeePopupClosed), feeType);
            }

            // When the fee type component cannot be created, no popup opens and Success is
            // returned.
            return result;
        }

        #endregion
        #endregion behaviors
    }
}
