/*
 * Adds, updates and deletes the child status-check records (endorsement, inspection, review, open
 * case, condition and fee) of the process state status check component that CompList holds under
 * m_LicenseProcessStateStatusCheck. Every method branches on that parent's IsLoaded flag. When it
 * is loaded, the change is written to the database through a component created by
 * ServerApplication.NewComponent inside a BeginTransaction, CommitTransaction and
 * RollBackTransaction sequence, and the parent's in-memory collection is then brought in line.
 * When it is not loaded, only the in-memory collection and the grid change. The three Add methods
 * read the added or updated rows of a named grid state, copy each cell onto a component through
 * its column binding, validate, and then save, while each step in every method runs only if the
 * previous Result succeeded.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Resources;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Security;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Services;
using Welririx.CDR;
using Welririx.CDR.BusinessLicense.UI.Web.Controls;

namespace Welririx.CDR.BusinessLicense
{
    public partial class LicenseProcessManagerApplet : Welririx.CDR.CDRCommonApplet.CDRProcessManagerAppletBase
    {
        #region Status and Type methods
        /// <summary>
        /// DeleteEndorsementStatusCheck
        /// </summary>
        /// <param name="nDeletedKey"></param>
        /// <returns></returns>
        Result
        DeleteEndorsementStatusCheck(
            int     nDeletedKey)
        {
            // Starts as Success, so if CompList has no status check component the method returns
            // Success without deleting anything.
            Result rResult = Result.Success;
            IProcessStateStatusCheck stateStatusCheckCN
                        = (IProcessStateStatusCheck)CompList.GetByID(m_LicenseProcessStateStatusCheck);
            if (stateStatusCheckCN != null) 
            {
                // IsLoaded chooses where the delete happens: if the parent is loaded, the stored
                // record is deleted and then removed from the collection; if not, only the
                // in-memory entry is removed.
                if (stateStatusCheckCN.IsLoaded)
                {
                    // A fresh component is created by type name for the current user, and its key
                    // is set and loaded so that Delete acts on the stored record with that key.
                    IProcessStateEndorsementStatusCheck stateEndorsement
                        = (IProcessStateEndorsementStatusCheck)ServerApplication.NewComponent(
                                                "Welririx.CDR.BusinessLicense.ProcessStateEndorsementStatusCheck",
                                                null, CurrentUser);
                    if (stateEndorsement != null)
                    {
                        stateEndorsement.ProcessStateEndorsementStatusCheckKey = nDeletedKey;
                        // If loading fails, for example because no record has this key, no
                        // transaction is opened and the failing Result is returned unchanged.
                        rResult = stateEndorsement.LoadByKey();

                        if (rResult.IsSuccess)
                        {
                            rResult = stateEndorsement.BeginTransaction();

                            if (rResult.IsSuccess)
                            {
                                rResult = stateEndorsement.Delete();

                                if (rResult.IsSuccess)
                                {
                                    // The collection entry is removed while the transaction is
                                    // still open. If RemoveByKey fails, the check below rolls back
                                    // the database delete as well, so the store and the collection
                                    // stay in step.
                                    rResult = stateStatusCheckCN.ProcessStateEndorsementStatusChecks.RemoveByKey(nDeletedKey);
                                }
                            }

                            // This single check covers BeginTransaction, Delete and RemoveByKey.
                            // Any failure among them leads to the rollback branch.
                            if (rResult.IsSuccess)
                            {
                                // The commit's Result is what the method returns. The grid refresh
                                // is called after the commit call.
                                rResult = stateEndorsement.CommitTransaction();
                                OnLicenseProcessStateRefreshGrid();
                            }
                            else
                            {
                                // The rollback's own Result is discarded, so the caller sees the
                                // Result of the step that failed.
                                stateEndorsement.RollBackTransaction();
                            }
                        }
                    }
                }
                else 
                {
                    // An unloaded parent has nothing stored to delete, so only the in-memory entry
                    // is removed and no grid refresh is called here.
                    rResult = stateStatusCheckCN.ProcessStateEndorsementStatusChecks.RemoveByKey(nDeletedKey);
                }
            }

            return rResult;
        }


        /// <summary>
        /// DeleteInspectionStatusCheck
        /// </summary>
        /// <param name="nDeletedKey"></param>
        /// <returns></returns>
        Result 
        DeleteInspectionStatusCheck(
            int     nDeletedKey)
        {
            // Starts as Success, so a missing status check component yields Success with no work
            // done.
            Result rResult = Result.Success;
            IProcessStateStatusCheck stateStatusCheckCN 
                        = (IProcessStateStatusCheck)CompList.GetByID(m_LicenseProcessStateStatusCheck);
            if (stateStatusCheckCN != null) 
            {
                // Follows the same pattern as the endorsement delete, acting on
                // ProcessStateInspectionStatusChecks and the inspection status check component.
                if (stateStatusCheckCN.IsLoaded)
                {
                    IProcessStateInspectionStatusCheck inspection
                        = (IProcessStateInspectionStatusCheck)ServerApplication.NewComponent(
                                                "Welririx.CDR.BusinessLicense.ProcessStateInspectionStatusCheck",
                                                null, CurrentUser);

                    if (inspection != null)
                    {
                        inspection.ProcessStateInspectionStatusCheckKey = nDeletedKey;
                        // A failed load skips the transaction entirely and returns the load's
                        // Result.
                        rResult = inspection.LoadByKey();

                        if (rResult.IsSuccess)
                        {
                            rResult = inspection.BeginTransaction();

                            if (rResult.IsSuccess)
                            {
                                rResult = inspection.Delete();

                                if (rResult.IsSuccess)
                                {
                                    // Removal happens inside the open transaction, so a
                                    // RemoveByKey failure also rolls back the stored delete.
                                    rResult = stateStatusCheckCN.ProcessStateInspectionStatusChecks.RemoveByKey(nDeletedKey);
                                }
                            }

                            if (rResult.IsSuccess)
                            {
                                rResult = inspection.CommitTransaction();
                                OnLicenseProcessStateRefreshGrid();
                            }
                            else
                            {
                                // The rollback Result is dropped, which keeps the earlier failure
                                // as the returned value.
                                inspection.RollBackTransaction();
                            }
                        }
                    }
                }
                else
                {
                    // An unloaded parent means only the in-memory inspection entry is removed.
                    rResult = stateStatusCheckCN.ProcessStateInspectionStatusChecks.RemoveByKey(nDeletedKey);
                }
            }

            return rResult;
        }
		
		
        /// <summary>
        /// DeleteReviewStatusCheck
        /// </summary>
        /// <param name="nDeletedKey"></param>
        /// <returns></returns>
        Result 
        DeleteReviewStatusCheck(
            int     nDeletedKey)
        {
            // Starts as Success, so the method returns Success when CompList does not hold the
            // parent component.
            Result rResult = Result.Success;
            IProcessStateStatusCheck stateStatusCheckCN 
                        = (IProcessStateStatusCheck)CompList.GetByID(
                                        m_LicenseProcessStateStatusCheck);

            if (stateStatusCheckCN != null) 
            {
                // Follows the same load, delete, remove, then commit or roll back sequence as the
                // other two deletes, acting on ProcessStateReviewStatusChecks.
                if (stateStatusCheckCN.IsLoaded)
                {
                    IProcessStateReviewStatusCheck review
                        = (IProcessStateReviewStatusCheck)ServerApplication.NewComponent(
                                                "Welririx.CDR.BusinessLicense.ProcessStateReviewStatusCheck",
                                                null, CurrentUser);

                    if (review != null)
                    {
                        review.ProcessStateReviewStatusCheckKey = nDeletedKey;
                        rResult = review.LoadByKey();

                        if (rResult.IsSuccess)
                        {
                            rResult = review.BeginTransaction();

                            if (rResult.IsSuccess)
                            {
                                rResult = review.Delete();

                                if (rResult.IsSuccess)
                                {
                                    // Removing inside the transaction lets a collection failure
                                    // undo the database delete through the rollback below.
                                    rResult = stateStatusCheckCN.ProcessStateReviewStatusChecks.RemoveByKey(nDeletedKey);
                                }
                            }

                            if (rResult.IsSuccess)
                            {
                                rResult = review.CommitTransaction();
                                OnLicenseProcessStateRefreshGrid();
                            }
                            else 
                            {
                                // Rolling back keeps the stored review record, and the returned
                                // Result is the one from the failing step.
                                review.RollBackTransaction();
                            }
                        }
                    }
                }
                else
                {
                    // An unloaded parent changes only the in-memory review collection.
                    rResult = stateStatusCheckCN.ProcessStateReviewStatusChecks.RemoveByKey(nDeletedKey);
                }
            }

            return rResult;
        }

        /// <summary>
        /// AddOpenCaseCheckType
        /// </summary>
        /// <param name="bAdd"></param>
        /// <returns></returns>
        Result
        AddOpenCaseCheckType(
            bool    bAdd)
        {
            // rResult carries the step-by-step outcome, while rNoDataFound holds the validator's
            // answer. A NoDataFound answer therefore skips saving a row without turning rResult
            // into a failure.
            Result rResult = Result.Success;
            Result rNoDataFound = Result.Success;

            IProcessStateStatusCheck stateStatusCheckCN
                = (IProcessStateStatusCheck)CompList.GetByID(m_LicenseProcessStateStatusCheck);
            // The open-case rows come from the grid state registered as "gOpenCheckTypeStatus". If
            // no such grid state or parent is found, the method returns Success.
            GridState grvState = FindGridState("gOpenCheckTypeStatus");

            if (stateStatusCheckCN != null && grvState != null && rResult.IsSuccess)
            {
                try
                {
                    IEnumerator state;
                    // bAdd selects the row set: true walks AddedRows and inserts, false walks
                    // UpdatedRows and updates. One call handles only one of the two sets.
                    if (bAdd)
                        state = grvState.AddedRows.GetEnumerator();
                    else
                        state = grvState.UpdatedRows.GetEnumerator();

                    // The loop stops at the first row whose processing fails. Rows saved before
                    // that keep their own committed transactions.
                    while (rResult.IsSuccess && state.MoveNext())
                    {
                        GridState.GridRow grvRow = (GridState.GridRow)state.Current;
                        // A new component is created for every row. New rows use it directly, and
                        // updated rows may replace it with a loaded or found instance below.
                        IProcessStateCaseStatusCheck openCaseStatus 
                            = (IProcessStateCaseStatusCheck)ServerApplication.NewComponent(
                                        "Welririx.CDR.BusinessLicense.ProcessStateCaseStatusCheck",
                                        null, CurrentUser);

                        if (rResult.IsSuccess && openCaseStatus != null)
                        {
                            if (!bAdd)          /* Row to be Updated */
                            {
                                int nGridKey = 0;
                                // The "gcKey" cell carries the record key. A null or non-numeric
                                // value makes ToString or int.Parse throw, and that exception is
                                // turned into the critical Result in the catch below.
                                GridState.GridCell cell = grvRow.Cells["gcKey"];

                                nGridKey = int.Parse(cell.Value.ToString());
                                // Keys below 1 skip both lookups. For example, a key of 0 leaves
                                // the freshly created blank component in place, and the cell
                                // values are applied to it.
                                if (nGridKey >= 1)
                                {
                                    // If the parent is loaded, the record is fetched from the
                                    // database by key. If not, the matching object is looked up in
                                    // the parent's in-memory collection, so the edits change that
                                    // same instance.
                                    if (stateStatusCheckCN.IsLoaded)
                                    {
                                        openCaseStatus.ProcessStateCaseStatusCheckKey = nGridKey;
                                        rResult = openCaseStatus.LoadByKey();
                                    }
                                    else
                                    {
                                        IComponent findCN = null;

                                        rResult = grvState.FindSelectedComponent(
                                                            nGridKey, 
                                                            stateStatusCheckCN.ProcessStateCaseStatusChecks, 
                                                            out findCN);
                                        // When no object with the key is found, the blank
                                        // component created for this row is kept. The Result of
                                        // FindSelectedComponent still decides whether processing
                                        // continues.
                                        if (findCN != null)
                                        {
                                            openCaseStatus = (IProcessStateCaseStatusCheck)findCN;
                                        }
                                    }
                                }
                            }
                            else                /* New Grid Row */
                            {
                                // For new rows, CaseInfoStatus is read from the "gcStatus" cell of
                                // AddedRows[0] and cast to string. A non-string value throws and
                                // ends in the catch below.
                                openCaseStatus.CaseInfoStatus
                                        = (string)grvState.AddedRows[0].Cells["gcStatus"].Value;
                            }

                            // Every cell is copied onto the component by its column's Bind name,
                            // stopping at the first SetProperty failure. A cell bound to
                            // CaseInfoStatus would overwrite the value set above.
                            IEnumerator enumCell = grvRow.Cells.GetEnumerator();
                            while (rResult.IsSuccess && enumCell.MoveNext())
                            {
                                rResult = openCaseStatus.SetProperty(
                                                ((GridState.GridCell)enumCell.Current).Column.Bind,
                                                ((GridState.GridCell)enumCell.Current).Value);
                            }

                            if (rResult.IsSuccess)
                            {
                                // ValidateOpenCases gets the component, the parent and the mode.
                                // The row is saved only when its Result succeeds and is not
                                // NoDataFound. Otherwise the row is skipped, and because rResult
                                // is unchanged the loop moves on to the next row.
                                rNoDataFound = ValidateOpenCases(openCaseStatus, stateStatusCheckCN, bAdd);

                                if (rResult.IsSuccess && rNoDataFound.IsSuccess && !rNoDataFound.IsNoDataFound)
                                {
                                    // An unloaded parent keeps everything in memory: new rows are
                                    // added to the collection, and no transaction is used.
                                    if (!stateStatusCheckCN.IsLoaded)  
                                    {
                                        if (bAdd)		/* Was a new available */
                                        {
                                            // A key from NextProcessStateStatusCheckKey is
                                            // assigned before the object enters the collection, so
                                            // the in-memory entry carries a key like the stored
                                            // ones.
                                            openCaseStatus.ProcessStateCaseStatusCheckKey = NextProcessStateStatusCheckKey;
                                            rResult = stateStatusCheckCN.ProcessStateCaseStatusChecks.Add(openCaseStatus);
                                        }

                                        // Edits are accepted and the grid redrawn for both modes.
                                        // For an update of a found object, SetProperty has already
                                        // changed the instance held in the collection.
                                        grvState.AcceptEdits();
                                        grvState.Refresh( true );
                                    }
                                    else
                                    {
                                        // For the loaded case, the child is linked to the parent
                                        // by copying the parent's ProcessStateStatusCheckKey
                                        // before it is inserted or updated.
                                        openCaseStatus.ProcessStateStatusCheckKey.ProcessStateStatusCheckKey
                                                    = stateStatusCheckCN.ProcessStateStatusCheckKey;
                                        if (bAdd)
                                        {
                                            // Insert path: begin, Add, then commit. The object is
                                            // added to the in-memory collection only after the
                                            // commit succeeds, and only then is the grid updated.
                                            rResult = openCaseStatus.BeginTransaction();
                                            
                                            if (rResult.IsSuccess)
                                            {
                                                rResult = openCaseStatus.Add();
                                                
                                                if (rResult.IsSuccess)
                                                {
                                                    rResult = openCaseStatus.CommitTransaction();

                                                    if (rResult.IsSuccess)
                                                    {
                                                        rResult = stateStatusCheckCN.ProcessStateCaseStatusChecks.Add(openCaseStatus);
                                                        grvState.AcceptEdits();
                                                        grvState.Refresh( true );
                                                    }
                                                }
                                                else
                                                {
                                                    // A rollback happens only when Add fails. A failed
                                                    // BeginTransaction leaves nothing open and simply
                                                    // ends the row with that Result.
                                                    openCaseStatus.RollBackTransaction();
                                                }
                                            }
                                        }
                                        else
                                        {
                                            rResult = openCaseStatus.BeginTransaction();
                                            
                                            if (rResult.IsSuccess)
                                            {
                                                // Update path: the loaded or found component is
                                                // updated inside its own transaction.
                                                rResult = openCaseStatus.Update();
                                                
                                                if (rResult.IsSuccess)
                                                {
                                                    rResult = openCaseStatus.CommitTransaction();

                                                    if (rResult.IsSuccess)
                                                    {
                                                        // After a successful update commit, the parent is
                                                        // reloaded by key rather than its collection being
                                                        // edited, and the grid is then accepted and
                                                        // refreshed.
                                                        rResult = stateStatusCheckCN.LoadByKey();
                                                        grvState.AcceptEdits();
                                                        grvState.Refresh( true );
                                                    }
                                                }
                                                else
                                                {
                                                    // A failed Update is rolled back, and its Result
                                                    // stops the loop.
                                                    openCaseStatus.RollBackTransaction();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch ( Exception e )
                {
                    // Any exception from parsing, casting or the component calls becomes a
                    // critical Result with code 30138 that wraps the exception. Rows committed
                    // before the exception remain saved.
                    rResult = new Result( 30138L, ResultSeverity.Critical, "Exception adding grid data", e );
                }
            }

            return rResult;
        }


        /// <summary>
        /// AddConditionCheckType
        /// </summary>
        /// <param name="bAdd"></param>
        /// <returns></returns>
        Result
        AddConditionCheckType(
            bool bAdd )
        {
            // As in the open-case method, rResult tracks the steps and rNoDataFound holds the
            // validator's answer.
            Result rResult = Result.Success;
            Result rNoDataFound = Result.Success;

            IProcessStateStatusCheck stateStatusCheckCN
                = (IProcessStateStatusCheck)CompList.GetByID(m_LicenseProcessStateStatusCheck);
            // Condition rows come from the "gCheckTypeCond" grid state. A missing grid or parent
            // returns Success.
            GridState grvState = FindGridState("gCheckTypeCond");
            if (stateStatusCheckCN != null && grvState != null &&
                stateStatusCheckCN != null && rResult.IsSuccess)
            {
                try
                {
                    IEnumerator state;
                    // true processes AddedRows as inserts, and false processes UpdatedRows as
                    // updates.
                    if (bAdd)
                        state = grvState.AddedRows.GetEnumerator();
                    else
                        state = grvState.UpdatedRows.GetEnumerator();

                    // Processing stops at the first failing row. Each earlier row has already been
                    // committed or kept in memory.
                    while (rResult.IsSuccess && state.MoveNext())
                    {
                        GridState.GridRow grvRow = (GridState.GridRow)state.Current;
                        IProcessStateConditionStatusCheck conditionStatusCheck 
                            = (IProcessStateConditionStatusCheck)ServerApplication.NewComponent(
                                        "Welririx.CDR.BusinessLicense.ProcessStateConditionStatusCheck",
                                        null, CurrentUser);

                        if (rResult.IsSuccess && conditionStatusCheck != null)
                        {
                            if (!bAdd) /* Row to be Updated */
                            {
                                int nGridKey = 0;
                                GridState.GridCell cell = grvRow.Cells["gcKey"];

                                // A null or non-numeric "gcKey" throws, and the catch below
                                // reports it as a critical Result.
                                nGridKey = int.Parse(cell.Value.ToString());
                                if (nGridKey >= 1)
                                {
                                    // If the parent is loaded, the record is loaded by key. If
                                    // not, the in-memory object is found and edited directly. Keys
                                    // below 1 keep the new blank component.
                                    if (stateStatusCheckCN.IsLoaded)
                                    {
                                        conditionStatusCheck.ProcessStateConditionStatusCheckKey = nGridKey;
                                        rResult = conditionStatusCheck.LoadByKey();
                                    }
                                    else
                                    {
                                        IComponent findCN = null;

                                        rResult = grvState.FindSelectedComponent(
                                                            nGridKey,
                                                            stateStatusCheckCN.ProcessStateConditionStatusChecks,
                                                            out findCN);
                                        if (findCN != null)
                                        {
                                            conditionStatusCheck = (IProcessStateConditionStatusCheck)findCN;
                                        }
                                    }
                                }
                            }

                            // New condition rows get no preset values, so every property comes
                            // from the cells through their Bind names.
                            IEnumerator enumCell = grvRow.Cells.GetEnumerator();
                            while (rResult.IsSuccess && enumCell.MoveNext())
                            {
                                rResult = conditionStatusCheck.SetProperty(
                                                ((GridState.GridCell)enumCell.Current).Column.Bind,
                                                ((GridState.GridCell)enumCell.Current).Value);
                            }

                            if (rResult.IsSuccess)
                            {
                                // The condition type code decides the branch. For example, "ABC"
                                // keeps its data and is given the license type of the parent's
                                // process state, while "" or " " clears the condition type and
                                // sets its key to 1. A null Code throws and is caught below.
                                if (conditionStatusCheck.ConditionType.Code.Length > 0 &&
                                        conditionStatusCheck.ConditionType.Code.CompareTo(" ") != 0)
                                {
                                    conditionStatusCheck.ConditionType.LicenseType = stateStatusCheckCN.ProcessState.LicenseType;
                                }
                                else
                                {
                                    conditionStatusCheck.ConditionType.Clear();
                                    conditionStatusCheck.ConditionType.ConditionTypeKey = 1;
                                }

                                // ValidateConditions gates the save the same way: only a
                                // successful, non-NoDataFound Result lets the row be stored.
                                rNoDataFound = ValidateConditions(conditionStatusCheck, stateStatusCheckCN, bAdd);

                                if (rResult.IsSuccess && rNoDataFound.IsSuccess && !rNoDataFound.IsNoDataFound)
                                {
                                    if (!stateStatusCheckCN.IsLoaded)
                                    {
                                        if (bAdd)		/* Was a new available */
                                        {
                                            // In memory, a new condition gets the next key and is
                                            // added to the parent's collection, and the grid edits
                                            // are then accepted.
                                            conditionStatusCheck.ProcessStateConditionStatusCheckKey = NextProcessStateStatusCheckKey;
                                            rResult = stateStatusCheckCN.ProcessStateConditionStatusChecks.Add(conditionStatusCheck);
                                        }

                                        grvState.AcceptEdits();
                                        grvState.Refresh( true );
                                    }
                                    else
                                    {
                                        // Before any database write, the child's parent reference
                                        // takes the loaded parent's key.
                                        conditionStatusCheck.ProcessStateStatusCheck.ProcessStateStatusCheckKey
                                                    = stateStatusCheckCN.ProcessStateStatusCheckKey;
                                        if (bAdd)
                                        {
                                            rResult = conditionStatusCheck.BeginTransaction();

                                            if (rResult.IsSuccess)
                                            {
                                                // The condition is added to the collection only
                                                // after Add and CommitTransaction both succeed.
                                                rResult = conditionStatusCheck.Add();

                                                if (rResult.IsSuccess)
                                                {
                                                    rResult = conditionStatusCheck.CommitTransaction();

                                                    if (rResult.IsSuccess)
                                                    {
                                                        rResult =  stateStatusCheckCN.ProcessStateConditionStatusChecks.Add(conditionStatusCheck);
                                                        grvState.AcceptEdits();
                                                        grvState.Refresh( true );
                                                    }
                                                }
                                                else
                                                {
                                                    // Rollback is reached only when Add fails.
                                                    conditionStatusCheck.RollBackTransaction();
                                                }
                                            }
                                        }
                                        else
                                        {
                                            rResult = conditionStatusCheck.BeginTransaction();

                                            if (rResult.IsSuccess)
                                            {
                                                rResult = conditionStatusCheck.Update();

                                                if (rResult.IsSuccess)
                                                {
                                                    rResult = conditionStatusCheck.CommitTransaction();

                                                    if (rResult.IsSuccess)
                                                    {
                                                        // A successful update commit reloads the parent by
                                                        // key before the grid is accepted and refreshed.
                                                        rResult = stateStatusCheckCN.LoadByKey();
                                                        grvState.AcceptEdits();
                                                        grvState.Refresh( true );
                                                    }
                                                }
                                                else
                                                {
                                                    // A failed Update is rolled back, and the failing
                                                    // Result ends the loop.
                                                    conditionStatusCheck.RollBackTransaction();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch ( Exception e )
                {
                    // Exceptions from any row are reported as the critical 30138 Result. Rows
                    // committed before the exception stay committed.
                    rResult = new Result( 30138L, ResultSeverity.Critical, "Exception adding grid data", e );
                }
            }

            return rResult;
        }


        /// <summary>
        /// AddFeeCheckType
        /// </summary>
        /// <param name="bAdd"></param>
        /// <returns></returns>
        Result
        AddFeeCheckType(
            bool bAdd )
        {
            Result rResult = Result.Success;
            Result rNoDataFound = Result.Success;

            IProcessStateStatusCheck stateStatusCheckCN
                = (IProcessStateStatusCheck)CompList.GetByID(m_LicenseProcessStateStatusCheck);
            // Fee rows come from the "gCheckTypeFee" grid state. A missing grid or parent returns
            // Success.
            GridState grvState = FindGridState("gCheckTypeFee");
            if (stateStatusCheckCN != null && grvState != null && rResult.IsSuccess)
            {
                try
                {
                    IEnumerator state;
                    // bAdd chooses between inserting AddedRows and updating UpdatedRows, as in the
                    // other Add methods.
                    if (bAdd)
                        state = grvState.AddedRows.GetEnumerator();
                    else
                        state = grvState.UpdatedRows.GetEnumerator();

                    while (rResult.IsSuccess && state.MoveNext())
                    {
                        GridState.GridRow grvRow = (GridState.GridRow)state.Current;
                        IProcessStateFeeStatusCheck feeStatusCheck 
                            = (IProcessStateFeeStatusCheck)ServerApplication.NewComponent(
                                        "Welririx.CDR.BusinessLicense.ProcessStateFeeStatusCheck",
                                        null, CurrentUser);

                        if (rResult.IsSuccess && feeStatusCheck != null)
                        {
                            if (!bAdd)          /* Row to be Updated */
                            {
                                int nGridKey = 0;
                                GridState.GridCell cell = grvRow.Cells["gcKey"];

                                // The key cell is parsed as in the other methods. A bad value
                                // throws into the catch.
                                nGridKey = int.Parse(cell.Value.ToString());
                                if (nGridKey >= 1)
                                {
                                    // A loaded parent leads to a load by key, and an unloaded one
                                    // to the object found in the in-memory fee collection. Keys
                                    // below 1 leave the new component.
                                    if (stateStatusCheckCN.IsLoaded)
                                    {
                                        feeStatusCheck.ProcessStateFeeStatusCheckKey = nGridKey;
                                        rResult = feeStatusCheck.LoadByKey();
                                    }
                                    else
                                    {
                                        IComponent findCN = null;

                                        rResult = grvState.FindSelectedComponent(
                                                            nGridKey, 
                                                            stateStatusCheckCN.ProcessStateFeeStatusChecks, 
                                                            out findCN);
                                        if (findCN != null)
                                        {
                                            feeStatusCheck = (IProcessStateFeeStatusCheck)findCN;
                                        }
                                    }
                                }
                            }

                            // Cells are copied through their Bind names, stopping at the first
                            // SetProperty failure.
                            IEnumerator enumCell = grvRow.Cells.GetEnumerator();
                            while (rResult.IsSuccess && enumCell.MoveNext())
                            {
                                rResult = feeStatusCheck.SetProperty(
                                                ((GridState.GridCell)enumCell.Current).Column.Bind,
                                                ((GridState.GridCell)enumCell.Current).Value);
                            }

                            // The fee type and its library type are cleared and then rebuilt after
                            // the cell copy. Their values therefore come from the assignments
                            // below rather than from any bound cell.
                            feeStatusCheck.FeeType.FeeLibraryType.Clear();
                            feeStatusCheck.FeeType.Clear();

                            feeStatusCheck.FeeType.FeeLibraryType.CDRProductFamily = CDRProductFamily.CDRBusinessLicensing;
                            // The fee code and description come from the "gcFeeCode" and
                            // "gcFeeType" cells. A null Value throws on ToString and is caught
                            // below.
                            feeStatusCheck.FeeType.FeeLibraryType.FeeCode = grvRow.Cells["gcFeeCode"].Value.ToString();
                            feeStatusCheck.FeeType.FeeLibraryType.FeeDescription = grvRow.Cells["gcFeeType"].Value.ToString();

                            // The fee type is given the license type of the parent's process
                            // state, alongside the product family set above.
                            feeStatusCheck.FeeType.LicenseType = stateStatusCheckCN.ProcessState.LicenseType;

                            if (rResult.IsSuccess)
                            {
                                // ValidateFeeType receives only the component. Its Result gates
                                // the save below, and the key check that follows runs whatever it
                                // returned.
                                rNoDataFound = ValidateFeeType(feeStatusCheck);

                                // A FeeTypeKey of 1 or less, for example 0, clears the fee type
                                // and sets its key to 1, the same value the condition path uses
                                // for an empty code.
                                if (feeStatusCheck.FeeType.FeeTypeKey <= 1)
                                {
                                    feeStatusCheck.FeeType.Clear();
                                    feeStatusCheck.FeeType.FeeTypeKey = 1;
                                }

                                if (rResult.IsSuccess && rNoDataFound.IsSuccess && !rNoDataFound.IsNoDataFound)
                                {
                                    if (!stateStatusCheckCN.IsLoaded)
                                    {
                                        if (bAdd)
                                        {
                                            // A new fee row held in memory gets the next key
                                            // before being added to the parent's fee collection.
                                            feeStatusCheck.ProcessStateFeeStatusCheckKey = NextProcessStateStatusCheckKey;
                                            rResult = stateStatusCheckCN.ProcessStateFeeStatusChecks.Add(feeStatusCheck);
                                        }

                                        grvState.AcceptEdits();
                                        grvState.Refresh(true);
                                    }
                                    else
                                    {
                                        // The parent's key is copied onto the child's parent
                                        // reference before the database write.
                                        feeStatusCheck.ProcessStateStatusCheck.ProcessStateStatusCheckKey
                                                    = stateStatusCheckCN.ProcessStateStatusCheckKey;
                                        if (bAdd)
                                        {
                                            rResult = feeStatusCheck.BeginTransaction();
                                            
                                            if (rResult.IsSuccess)
                                            {
                                                // The fee is added to the collection only after both
                                                // Add and the commit succeed.
                                                rResult = feeStatusCheck.Add();

                                                if (rResult.IsSuccess)
                                                {
                                                    rResult = feeStatusCheck.CommitTransaction();

                                                    if (rResult.IsSuccess)
                                                    {
                                                        rResult = stateStatusCheckCN.ProcessStateFeeStatusChecks.Add(feeStatusCheck);
                                                        grvState.AcceptEdits();
                                                        grvState.Refresh(true);
                                                    }
                                                }
                                                else
                                                {
                                                    // Only a failed Add triggers the rollback, and its
                                                    // Result stops further rows.
                                                    feeStatusCheck.RollBackTransaction();
                                                }
                                            }
                                        }
                                        else
                                        {
                                            rResult = feeStatusCheck.BeginTransaction();
                                            
                                            if (rResult.IsSuccess)
                                            {
                                                rResult = feeStatusCheck.Update();

                                                if (rResult.IsSuccess)
                                                {
                                                    rResult = feeStatusCheck.CommitTransaction();

                                                    if (rResult.IsSuccess)
                                                    {
                                                        // A committed update reloads the parent by key, and
                                                        // the grid edits are then accepted and redrawn.
                                                        rResult = stateStatusCheckCN.LoadByKey();
                                                        grvState.AcceptEdits();
                                                        grvState.Refresh( true );
                                                    }
                                                }
                                                else
                                                {
                                                    feeStatusCheck.RollBackTransaction();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch ( Exception e )
                {
                    // Any exception while processing fee rows becomes the critical 30138 Result.
                    // Rows already committed stay saved.
                    rResult = new Result( 30138L, ResultSeverity.Critical, "Exception adding grid data", e );
                }
            }

            return rResult;
        }
        #endregion // Status and Type methods
    }
}
