/*
 * Saves review types entered in the review-type grid, keeps their access groups in step, drives
 * the formula picker popups, and opens or updates application types for a license process manager
 * applet. The create and edit handlers read the grid's added or updated rows and build a fresh
 * review type per row from the cell bindings. They reject codes that already exist under the same
 * license type, and write each row in its own transaction together with its access group change.
 * Popup launchers store the triggering control id in session, and the matching closed callbacks
 * read and remove it to know which control and grid column receive the picked formula. The
 * application type handlers share one license type component registered in the component list:
 * opening loads it and shows the modal page, and updating saves it and repopulates the tree.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.Core.Business;
using Welririx.Core.Logging;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.EventHandlers.ProcessorHandlerService;
using Welririx.Core.EventHandlers;
using Welririx.Core.EventHandlers.UMSConfiguration;
using System.Collections.Generic;
using Welririx.UI.Web;
using System.Web.Security;
using Search;
using Welririx.CDR.CDRCommonApplet;


namespace Welririx.CDR.BusinessLicense
{
    public partial class LicenseProcessManagerApplet : CDRProcessManagerAppletBase
    {
        #region Review Type Procedures
        /// <summary>
        /// Inserts one review type per added grid row, all under the license type held by the
        /// review type collection, and returns the last step's result. Each row goes through these
        /// steps in order: map cells to properties, default empty formulas, check for a duplicate
        /// code, load the process state, then begin, Add, create the access group and commit. The
        /// transaction is rolled back when Add or the access group step fails.
        /// </summary>
        public Result OnCreateReviewType()
        {
            Result res = Result.Success;
            try
            {
                // The collection component must already be registered under
                // m_ReviewTypeCollCompId; without it no row can be tied to a license type, so the
                // method stops with an error result.
                IReviewTypeCollection oCol = (IReviewTypeCollection)this.CompList.GetByID(m_ReviewTypeCollCompId);
                if (oCol == null)
                    return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Could not load Review Type Collection from component list.");

                int nLicenseTypeKey = oCol.LicenseType;

                // This first instance serves only as a guard: when the component factory returns
                // null nothing is processed and Success is returned; each row below gets its own
                // new instance.
                IReviewType oreviewType = (IReviewType)Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ReviewType", null, CurrentUser);
                if (oreviewType != null)
                {
                    // A missing grid state, or one with no added rows, ends the call with an error
                    // result and nothing is written.
                    GridState gridState = (GridState)GetControlValueContaining("gridReviewTypes");
                    if (gridState == null || gridState.AddedRows.Count == 0)
                    {
                        return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Could not find grid or grids added rows in control list");
                    }
                    try
                    {
                        // The loop does not break on failure; once res is no longer successful the
                        // remaining rows fall through untouched, and the grid is still refreshed
                        // afterwards.
                        foreach (GridState.GridRow row in gridState.AddedRows)
                        {
                            //If an error occurs in creating a insp, its not worth continuing. 
                            if (res.IsSuccess)
                            {
                                // A fresh component per row keeps values from the previous row's
                                // cells from carrying into this one.
                                oreviewType = (IReviewType)Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ReviewType", null, CurrentUser);
                                if (res.IsSuccess)
                                {
                                    foreach (GridState.GridCell cell in row.Cells)
                                    {
                                        // Cells are routed by their column binding path; formula
                                        // and process state bindings are assigned directly, and
                                        // every other binding goes through SetProperty with the
                                        // binding as the property path.
                                        string bind = cell.Column.Bind;
                                        if (bind.EndsWith("AddOnConditionFormula.HandlerDisplayName"))
                                        {
                                            oreviewType.AddOnConditionFormula.HandlerDisplayName = (string)cell.Value;
                                        }
                                        else if (bind.EndsWith("AddOnConditionFormula.HandlerKey"))
                                        {
                                            // An empty key cell leaves the handler key untouched;
                                            // a non-empty value that is not an integer makes
                                            // int.Parse throw, which lands in the inner catch and
                                            // stops all remaining rows.
                                            if (cell.Value.ToString().Length > 0)
                                                oreviewType.AddOnConditionFormula.HandlerKey = int.Parse(cell.Value.ToString());
                                        }
                                        else if (bind ==  "AddOnProcessState.Code")
                                        {
                                            oreviewType.AddOnProcessState.Code = (string)cell.Value;
                                        }
                                        else if (bind.EndsWith("AssignmentGroupFormula.HandlerDisplayName"))
                                        {
                                            oreviewType.AssignmentGroupFormula.HandlerDisplayName = (string)cell.Value;
                                        }
                                        else if (bind.EndsWith("AssignmentGroupFormula.HandlerKey"))
                                        {
                                            if (cell.Value.ToString().Length > 0)
                                                oreviewType.AssignmentGroupFormula.HandlerKey = int.Parse(cell.Value.ToString());
                                        }
                                        else
                                        {
                                            // Only the last SetProperty result survives in res,
                                            // and it is replaced again by LoadByID further down.
                                            res = oreviewType.SetProperty(bind, cell.Value);
                                        }
                                    }

                                    // A blank display name means no formula was picked, so the
                                    // handler key is set to 1, the same boundary the popup
                                    // callbacks use, since they only write keys above 1.
                                    if (oreviewType.AddOnConditionFormula.HandlerDisplayName.Trim() == "")
                                    {
                                        oreviewType.AddOnConditionFormula.HandlerKey = 1;
                                    }
                                    if (oreviewType.AssignmentGroupFormula.HandlerDisplayName.Trim() == "")
                                    {
                                        oreviewType.AssignmentGroupFormula.HandlerKey = 1;
                                    }
                                    // The collection's process state key is copied only when it is
                                    // above 1; at 1 or below, the row keeps whatever its cells
                                    // set.
                                    if (oCol.AddOnProcessState > 1)
                                    {
                                        oreviewType.AddOnProcessState.ProcessStateKey = oCol.AddOnProcessState;
                                    }
                                    // The license type is set and loaded before LoadByID so that
                                    // the lookup, which serves as the duplicate check, runs
                                    // against this license type.
                                    oreviewType.LicenseType.LicenseTypeKey = nLicenseTypeKey;
                                    oreviewType.LicenseType.LoadByKey();
                                    res = oreviewType.LoadByID();
                                    // Any outcome other than no-data-found is taken to mean a
                                    // review type with this code already exists, e.g. code "FIRE"
                                    // already stored for the same license type; the user is told
                                    // and the row is not inserted.
                                    if (!res.IsNoDataFound)
                                    {//No dupe codes per license type.
                                        OpenMessageBox("Review type " + oreviewType.Code + " with License type " + oreviewType.LicenseType.LicenseType + " already exists.");
                                    }
                                    else
                                    {
                                        // A process state code can only be resolved within a
                                        // license type, so the state's own license type is loaded
                                        // first and the state is then loaded by code; an empty
                                        // code clears the state instead.
                                        if (oreviewType.AddOnProcessState.Code.Length > 0)
                                        {//Load light LicenseType and then ProcessState
                                            oreviewType.AddOnProcessState.LicenseType.LicenseTypeKey = nLicenseTypeKey;
                                            oreviewType.AddOnProcessState.LicenseType.LoadByKey();
                                            oreviewType.AddOnProcessState.Load();
                                        }
                                        else
                                        {//oreviewType clear, fine. No Load.  
                                            oreviewType.AddOnProcessState.Clear();
                                        }
                                        // res still holds the LoadByID outcome here, so the insert
                                        // only goes ahead if that outcome counts as success.
                                        if (res.IsSuccess)
                                        {
                                            // Add and the access group creation share one
                                            // transaction, so a failed access group step also
                                            // undoes the inserted review type.
                                            res = oreviewType.BeginTransaction("OnCreateReviewType");
                                            if (res.IsSuccess)
                                            {
                                                res = oreviewType.Add();
                                            }
                                            if (res.IsSuccess)
                                            {
                                                // The Result + operator combines the Add result with
                                                // the access group result before the success check.
                                                res = res + CreateReviewTypeAccessGroup(ref oreviewType);
                                                if (res.IsSuccess)
                                                {
                                                    res = oreviewType.CommitTransaction("OnCreateReviewType");
                                                    if (res.IsSuccess)//commit
                                                    {
                                                        // In this method, the new review type joins the
                                                        // in-memory collection only after a successful
                                                        // commit, so rolled-back rows are not added to it.
                                                        this.IsClean = true;
                                                        oCol.Add(oreviewType);
                                                    }
                                                }
                                                else
                                                {
                                                    oreviewType.RollBackTransaction("OnCreateReviewType");
                                                }
                                            }
                                            else
                                            {
                                                oreviewType.RollBackTransaction("OnCreateReviewType");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Refresh(true) runs once after all rows, whether or not they were stored.
                        gridState.Refresh(true);
                    }
                    catch (Exception ex)
                    {
                        // An exception from any row ends processing of the remaining rows and
                        // skips the refresh; it is shown to the user, and res is returned as it
                        // stood.
                        OpenErrorBox(ex);
                    }

                }

            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return res;
        }
        // creates access group for review type
        private Result CreateReviewTypeAccessGroup(ref IReviewType ReviewType)
        {
            // Gives a newly added review type its own access group, copied from the license type's
            // Review template, unless one already exists. The group path is built from the license
            // type name and the code: license type "Food" and code "FIRE" give .../Application
            // Types/Food/Review/FIRE/FIRE. When GetAccessId returns 0 for that path, the template
            // path .../Food/Review/Review is looked up instead.
            Result res = Result.Success;
            try
            {
                if (ReviewType != null)
                {
                    Result res2 = Result.Success;
                    int nAccessId = 0;

                    // The license type is loaded here because its name forms part of both access
                    // paths.
                    ReviewType.LicenseType.LoadByKey();

                    nAccessId = this.CurrentUser.GetAccessId(
                        "CDR/Business License/Application Types/" + ReviewType.LicenseType.LicenseType + "/Review/" +
                        ReviewType.Code + "/" + ReviewType.Code, ref res2);

                    // A non-zero id means a group for this license type and code already exists,
                    // so nothing is created and Success is returned.
                    if (nAccessId == 0)
                    {
                        int nSourceAccessId = this.CurrentUser.GetAccessId("CDR/Business License/Application Types/" + ReviewType.LicenseType.LicenseType + "/Review/Review", ref res2);
                        // Both a successful lookup and a positive template id are required;
                        // otherwise no group is created and the method still returns Success.
                        if (res2.IsSuccess && nSourceAccessId > 0)
                        {
                            // The template's access item is loaded by id to reach the access group
                            // it belongs to. That group's key is passed to AddTypeAccessGroup
                            // along with m_ReviewTypeSourceAccessGroupKey and the new code.
                            IAccessItem accessItem = (IAccessItem)NewComponent("Welririx.Core.AccessControl.AccessItem");
                            if (accessItem != null)
                            {
                                accessItem.AccessId = nSourceAccessId;
                                accessItem.LoadByKey();
                                accessItem.AccessGroup.LoadByKey();
                               
                                res = AddTypeAccessGroup(accessItem.AccessGroup.AccessGroupKey, m_ReviewTypeSourceAccessGroupKey, ReviewType.Code);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are shown rather than rethrown, so the caller gets res as last
                // assigned and decides whether to commit from that.
                OpenErrorBox(ex);
            }
            return res;
        }
        // updates access group for review type
        private Result UpdateReviewTypeAccessGroup(ref IReviewType ReviewType)
        {
            // Keeps a review type's access group in line with an edited code by comparing the
            // stored record with the edited one. It must run before the review type's Update, as
            // OnEditReviewType does, because LoadByKey below has to read the old code from
            // storage.
            Result res = Result.Success;
            // res2 receives the status of each GetAccessId call in turn, so later checks see only
            // the most recent lookup.
            Result res2 = Result.Success;

            try
            {
                if (ReviewType != null)
                {
                    int nLastAccessId = 0;
                    int nCurrentAccessId = 0;
                    int nReviewTypeCount = 0;

                    IReviewType LastReviewType;
                    LastReviewType = (IReviewType)NewComponent("Welririx.CDR.BusinessLicense.ReviewType");
                    if (LastReviewType != null)
                    {
                        // Loading by the same key gives the version still in storage, which
                        // supplies the old code and license type.
                        LastReviewType.ReviewTypeKey = ReviewType.ReviewTypeKey;
                        LastReviewType.LoadByKey();

                        // With the same license type, the old and new group paths differ only in
                        // the code; e.g. renaming "A" to "B" compares .../Review/A/A with
                        // .../Review/B/B.
                        nLastAccessId = this.CurrentUser.GetAccessId(
                            "CDR/Business License/Application Types/" + LastReviewType.LicenseType.LicenseType + 
                            "/Review/" + LastReviewType.Code + "/" + LastReviewType.Code, ref res2);

                        nCurrentAccessId = this.CurrentUser.GetAccessId(
                            "CDR/Business License/Application Types/" + ReviewType.LicenseType.LicenseType + 
                            "/Review/" + ReviewType.Code + "/" + ReviewType.Code, ref res2);

                        // nReviewTypeCount counts the review types under the old license type that
                        // use the old code. A count of 1 means only this record uses it, so its
                        // group can be removed or renamed without affecting another type's access.
                        foreach (IReviewType objReviewType in LastReviewType.LicenseType.ReviewTypes)
                        {
                            if (objReviewType.Code.CompareTo(LastReviewType.Code) == 0)
                            {
                                nReviewTypeCount++;
                            }
                        }

                        // CompareTo uses culture-sensitive comparison, so codes that the current
                        // culture treats as equal count as unchanged.
                        if (LastReviewType.Code.CompareTo(ReviewType.Code) != 0)//name changed
                        {
                            // When a group for the new code already exists it is reused, and the
                            // old group is deleted only if no other review type shares the old
                            // code.
                            if (nCurrentAccessId > 0)//Name changed and new name exists
                            {
                                if (nReviewTypeCount == 1)//If the type name is being changed
                                {//but type name already exists, then dont delete the old access group.
                                    res = res + DeleteTypeAccessGroup(nLastAccessId);//else remove old one.
                                }
                            }

                            else if (nLastAccessId > 0 && nReviewTypeCount == 1)//Code is changed and group exists
                            {
                                // When there is no group for the new code, the sole owner's old
                                // group is renamed to the new code, e.g. the group for "A" becomes
                                // the group for "B".
                                res = res + UpdateTypeAccessGroup(nLastAccessId, ReviewType.Code);
                            }
                            else//new code!!!
                            {
                                // The remaining cases are no old group, or an old code shared by
                                // other types; in both, a new group is created from the license
                                // type's Review template.
                                int nSourceAccessId = this.CurrentUser.GetAccessId("CDR/Business License/Application Types/" + ReviewType.LicenseType.LicenseType + "/Review/Review", ref res2);

                                IAccessItem accessItem = (IAccessItem)NewComponent("Welririx.Core.AccessControl.AccessItem");
                                if (accessItem != null)
                                {
                                    accessItem.AccessId = nSourceAccessId;
                                    accessItem.LoadByKey();
                                    accessItem.AccessGroup.LoadByKey();
                                  
                                    res = res + AddTypeAccessGroup(accessItem.AccessGroup.AccessGroupKey, m_ReviewTypeSourceAccessGroupKey, ReviewType.Code);
                                }
                                
                            }
                        }
                        else if (res2.Code == 2934002 && nLastAccessId == 0) /* Access Group not found */
                        {
                            // With the code unchanged, a group is created from the template only
                            // when the last lookup returned that status and the old path gave no
                            // id; otherwise nothing changes.
                            int nSourceAccessId = this.CurrentUser.GetAccessId("CDR/Business License/Application Types/" + ReviewType.LicenseType.LicenseType + "/Review/Review", ref res2);

                            IAccessItem accessItem = (IAccessItem)NewComponent("Welririx.Core.AccessControl.AccessItem");
                            if (accessItem != null)
                            {
                                accessItem.AccessId = nSourceAccessId;
                                accessItem.LoadByKey();
                                accessItem.AccessGroup.LoadByKey();

                                res = res + AddTypeAccessGroup(accessItem.AccessGroup.AccessGroupKey, m_ReviewTypeSourceAccessGroupKey, ReviewType.Code);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // As in the create helper, exceptions are shown rather than rethrown, so
                // OnEditReviewType sees only the combined result collected so far.
                OpenErrorBox(ex);
            }
            return res;
        }

        public Result OnEditReviewType()
        {

            // Saves every updated grid row onto its stored review type, one transaction per row.
            // Each row is first checked for a code clash with another review type of the same
            // license type. It is then reloaded by key, overlaid with the row's cells, given its
            // process state, and written through the access group update followed by Update and
            // commit.
            Result res = Result.Success;
            try 
            {
                // As in OnCreateReviewType, the collection supplies the license type key for every
                // row, and a missing collection ends the call with an error.
                IReviewTypeCollection oCol = (IReviewTypeCollection)this.CompList.GetByID(m_ReviewTypeCollCompId);
                
                if (oCol == null)
                    return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Could not load Review Type Collection from component list.");

                int nLicenseTypeKey = oCol.LicenseType;

                // This instance only guards against the factory returning null; each row creates
                // its own instance.
                IReviewType oReviewType = (IReviewType)Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ReviewType", null, CurrentUser);
                if (oReviewType != null)
                {
                    GridState gridState = (GridState)GetControlValueContaining("gridReviewTypes");
                    if (gridState == null || gridState.UpdatedRows.Count == 0)
                    {
                        return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Could not find grid or updated rows in control list");
                    }
                    try
                    {
                        // The flags are reset per row; they defer clearing a formula until all
                        // cells are read, so a key cell that comes after a blank display name
                        // cannot bring the formula back.
                        bool bClearCondition = false;
                        bool bClearGroup = false;
                        bool bCommit = true;

                        foreach (GridState.GridRow row in gridState.UpdatedRows)
                        {
                            bClearCondition = false;
                            bClearGroup = false;
                            bCommit = true;
                            //If an error occurs in creating a insp, its not worth continuing. 
                            if (res.IsSuccess)
                            {
                                oReviewType = (IReviewType)Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ReviewType", null, CurrentUser);
                                if (res.IsSuccess)
                                {
                                    // The fixed cells gcKey, gcType, gcDescription and
                                    // gcProcessStateKey are read first so the duplicate check can
                                    // run before the stored record is loaded; an empty or
                                    // non-numeric gcKey or gcProcessStateKey makes int.Parse throw
                                    // and stops all remaining rows.
                                    int nReviewTypeKey = int.Parse(row.Cells["gcKey"].Value.ToString());
                                    oReviewType.Code = row.Cells["gcType"].Value.ToString(); ;
                                    oReviewType.Description = row.Cells["gcDescription"].Value.ToString();
                                    oReviewType.AddOnProcessState.ProcessStateKey = int.Parse(row.Cells["gcProcessStateKey"].Value.ToString());
                                    oReviewType.LicenseType.LicenseTypeKey = nLicenseTypeKey;
                                    oReviewType.LicenseType.LoadByKey();//To check owner to see if data existed.
                                    res = oReviewType.LoadByID();//To check owner to see if data existed.
                                    if (!res.IsNoDataFound)//If it is found, then make sure its the same inspection type we found. 
                                    {
                                        // A match under another key means the new code is already
                                        // taken: editing key 7 to code "FIRE" while key 9 holds
                                        // "FIRE" is refused. A match on the same key, or no match,
                                        // lets the row be saved.
                                        if (nReviewTypeKey != oReviewType.ReviewTypeKey)
                                        {
                                            OpenMessageBox("Review Type already exists");
                                            bCommit = false;
                                        }
                                    }
                                    if (bCommit)
                                    {
                                        // Loading by key replaces the values set for the check
                                        // with the stored record, and the cells are then applied
                                        // on top of it; if the load fails, the row is skipped
                                        // without a transaction.
                                        oReviewType.ReviewTypeKey = nReviewTypeKey;
                                        res = oReviewType.LoadByKey();
                                        if (res.IsSuccess)
                                        {
                                            foreach (GridState.GridCell cell in row.Cells)
                                            {
                                                string bind = cell.Column.Bind;
                                                if (bind.EndsWith("AddOnConditionFormula.HandlerDisplayName"))
                                                {
                                                    // A blank display name sets bClearCondition instead
                                                    // of writing the name, so the whole formula is
                                                    // cleared after the loop.
                                                    if (cell.Value.ToString().Trim() != "")
                                                        oReviewType.AddOnConditionFormula.HandlerDisplayName = (string)cell.Value;
                                                    else
                                                        bClearCondition = true;
                                                }
                                                else if (bind.EndsWith("AddOnConditionFormula.HandlerKey"))
                                                {
                                                    if (cell.Value.ToString().Length > 0)
                                                        oReviewType.AddOnConditionFormula.HandlerKey = int.Parse(cell.Value.ToString());
                                                }
                                                else if (bind ==  "AddOnProcessState.Code")
                                                {
                                                    // A blank process state code sets the key to 1, and
                                                    // the ProcessStateKey branch below ignores its cell
                                                    // while the key holds 1, so in either cell order the
                                                    // key ends at 1.
                                                    if ((string)cell.Value == "")
                                                        oReviewType.AddOnProcessState.ProcessStateKey = 1;
                                                    else
                                                        oReviewType.AddOnProcessState.Code = (string)cell.Value;
                                                }
                                                else if (bind.EndsWith("AssignmentGroupFormula.HandlerDisplayName"))
                                                {
                                                    if (cell.Value.ToString().Trim() != "")
                                                        oReviewType.AssignmentGroupFormula.HandlerDisplayName = (string)cell.Value;
                                                    else
                                                        bClearGroup = true;
                                                }
                                                else if (bind.EndsWith("AssignmentGroupFormula.HandlerKey"))
                                                {
                                                    if (cell.Value.ToString().Length > 0)
                                                        oReviewType.AssignmentGroupFormula.HandlerKey = int.Parse(cell.Value.ToString());
                                                }
                                                else if (bind.EndsWith("AddOnProcessState.ProcessStateKey"))
                                                {//skip process state key, use the code to load the full object.
                                                    if (oReviewType.AddOnProcessState.ProcessStateKey != 1 && cell.Value.ToString().Length > 0)
                                                        oReviewType.AddOnProcessState.ProcessStateKey = int.Parse(cell.Value.ToString());
                                                }
                                                else//set binded value.
                                                {
                                                    // Any remaining binding is applied by its path; its
                                                    // result does not feed into res.
                                                    oReviewType.SetProperty(bind, cell.Value);
                                                }
                                            }
                                            // Clearing after the loop wipes the whole formula,
                                            // including any handler key set from a later cell in
                                            // the row.
                                            if (bClearCondition)
                                            {
                                                oReviewType.AddOnConditionFormula.Clear();
                                            }
                                            if (bClearGroup)
                                            {
                                                oReviewType.AssignmentGroupFormula.Clear();
                                            }
                                            //We have to put the load here, because the process state code
                                            //update from the edit grid clears the entire object.
                                            if (oReviewType.AddOnProcessState.Code.Length > 0)
                                            {//Load light LicenseType and then ProcessState
                                                // The state's license type is loaded, then the state
                                                // by code, and an empty code clears the state; the
                                                // Load result is replaced by BeginTransaction below,
                                                // so it does not decide whether the row is saved.
                                                oReviewType.AddOnProcessState.LicenseType.LicenseTypeKey = nLicenseTypeKey;
                                                oReviewType.AddOnProcessState.LicenseType.LoadByKey();
                                                res = oReviewType.AddOnProcessState.Load();
                                            }
                                            else
                                            {//oReviewType clear, fine. No Load.  
                                                oReviewType.AddOnProcessState.Clear();
                                            }
                                            // Inside one transaction, the access group is updated
                                            // before Update so that UpdateReviewTypeAccessGroup
                                            // can still read the old code from storage; a failure
                                            // in either step rolls both back.
                                            res = oReviewType.BeginTransaction("OnEditReviewType");
                                            if (res.IsSuccess)
                                            {
                                                res = UpdateReviewTypeAccessGroup(ref oReviewType);
                                                if (res.IsSuccess)
                                                {
                                                    res = oReviewType.Update();
                                                    if (res.IsSuccess)
                                                    {
                                                        // IsClean is set once Update succeeds, before the
                                                        // commit result is known.
                                                        this.IsClean = true;
                                                        res = oReviewType.CommitTransaction("OnEditReviewType");
                                                    }
                                                    else//roll back
                                                    {
                                                        oReviewType.RollBackTransaction("OnEditReviewType");
                                                    }
                                                }
                                                else
                                                {
                                                    oReviewType.RollBackTransaction("OnEditReviewType");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Rows were saved on separate instances, not on the collection's members,
                        // so the collection is reloaded from storage before the grid refreshes.
                        oCol.Load();//not our concern to know if it is success.
                        gridState.Refresh(true);
                    }
                    catch (Exception ex)
                    {
                        // A thrown exception, such as from int.Parse on a row's cells, skips the
                        // remaining rows as well as the reload and refresh.
                        OpenErrorBox(ex);
                    }

                }

            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }

            return res;

        }
        #endregion

        #region Other Shared Methods
        //
        // AssignmentGroupFormula Picker Popup Returned method
        //
        // This method is called from popup applet with an Welririx.UI.Web.Controls.GridState object as parameter
        // Popup returns its currently selected row in the grid
        // And this method figures out the receiving grid and set the row data in that grid
        //
        // The variable in the Execution Context called "PopupSource" is used to determine
        // the source grid ID as set by the references that set off the popup dialog
        //
        public Result AssignmentGroupFormulaPopupClosed(params object[] val)
        {
            // Callback for the assignment group formula popup: it writes the picked formula's
            // display name into the control that opened the popup, and its key into the key column
            // of the grid. The source id is read from session and removed at once, so each stored
            // id serves one callback. Selected keys of 1 or less are ignored, and the method
            // returns Success in every case.
            Result res = Result.Success;
            string sPopupSource = "";
            string columnKey = "";
            string gridKey = "";

            if (VContext.Session[SessionPopupSource] != null)
            {
                sPopupSource = (string)VContext.Session[SessionPopupSource];
                VContext.Session.Remove(SessionPopupSource);
            }

            if (val != null && val.Length > 0 && val[0] is Welririx.UI.Web.Controls.GridState && sPopupSource != null && sPopupSource != "")
            {
                // Both grids use the same key column name, gcAssignGroupFormulaKey; a source
                // containing neither grid id leaves gridKey empty.
                if (sPopupSource.IndexOf("gridInspectionTypes") > -1)
                {
                    gridKey = "gridInspectionTypes";
                    columnKey = "gcAssignGroupFormulaKey";
                }
                else if (sPopupSource.IndexOf("gridReviewTypes") > -1)
                {
                    gridKey = "gridReviewTypes";
                    columnKey = "gcAssignGroupFormulaKey";
                }
                GridState oPickedGrid = val[0] as Welririx.UI.Web.Controls.GridState;

                if (oPickedGrid != null && oPickedGrid.SelectedKey != null)
                {
                    // The popup grid's SelectedKey is parsed as the formula key; a non-numeric key
                    // makes int.Parse throw, which this method does not catch.
                    int nSelectedRow = int.Parse(oPickedGrid.SelectedKey.ToString());
                    if (nSelectedRow > 1)
                    {
                        //for the CalcID name
                        SetControlValue(sPopupSource, oPickedGrid.SelectedRows[0].Cells["dispName"].Value);
                        //for Key
                        GridState refGridState = this.FindGridState(gridKey);
                        if (refGridState != null)
                        {
                            // The key is written to the key column of the row addressed as
                            // "_EDITOR_RECORD_"; e.g. picking key 14 stores 14 there, while the
                            // display name goes to the source control.
                            refGridState.SetCellValue("_EDITOR_RECORD_", (refGridState.Columns[columnKey]), nSelectedRow);
                        }
                    }
                }
            }

            // return result
            return Result.Success;
        }

        //
        // User defined method
        //
        // Initiates CalcID selection popup
        //
        public Result OnAssignmentGroupFormulaPopup()
        {
            // Opens the formula picker for an assignment group formula. The calling control's id
            // is saved in session first, because AssignmentGroupFormulaPopupClosed reads it to
            // know where the result goes. The formula type and the three access ids passed on
            // depend on which grid the control belongs to; a source from neither grid passes an
            // empty type and zeros.
            Result res = Result.Success;
            VContext.Session[SessionPopupSource] = VContext.SourceID; // try to store the "gridInspTypes" string in the session
            string CalcIdType = "";
            int nAddAccessId = 0;
            int nUpdAccessId = 0;
            int nDelAccessId = 0;

            if (VContext.SourceID.IndexOf("gridInspectionTypes") > -1)
            {
                CalcIdType = "InspectionAssignmentGroup";
                nAddAccessId = 3199;
                nUpdAccessId = 3201;
                nDelAccessId = 3203;
            }
            else if (VContext.SourceID.IndexOf("gridReviewTypes") > -1)
            {
                CalcIdType = "ReviewAssignmentGroup";
                nAddAccessId = 5046;
                nUpdAccessId = 5048;
                nDelAccessId = 5047;
            }

            // call popup containing CalcID retrieval concept
            // as parameters, supply code for formula type [agreed upon standard]
            // and name of grid column where key is to be populated [depends on context]

            res = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseFeeSetupCalcIDPopupApplet",
                                  new EventDelegate(AssignmentGroupFormulaPopupClosed),
                                  "Welririx.CDR.BusinessLicense.LicenseApplication", CalcIdType, "Formula Popup",
                                  nAddAccessId, nUpdAccessId, nDelAccessId);

            return res;
        }

        //
        // ScheduleConditionFormula Picker Popup Returned method
        //
        // This method is called from popup applet with an Welririx.UI.Web.Controls.GridState object as parameter
        // Popup returns its currently selected row in the grid
        // And this method figures out the receiving grid and set the row data in that grid
        //
        // The variable in the Execution Context called "PopupSource" is used to determine
        // the source grid ID as set by the references that set off the popup dialog
        //
        public Result ScheduleConditionFormulaPopupClosed(params object[] val)
        {
            // Callback for the schedule condition formula popup, with gridInspectionTypes as its
            // fixed target grid. It mirrors AssignmentGroupFormulaPopupClosed but finds the key
            // column by binding path rather than by id: the first column whose Bind contains
            // ScheduleConditionFormula.HandlerKey receives the selected key.
            Result res = Result.Success;
            string sPopupSource = "";
            string gridKey = "gridInspectionTypes";

            if (VContext.Session[SessionPopupSource] != null)
            {
                sPopupSource = (string)VContext.Session[SessionPopupSource];
                VContext.Session.Remove(SessionPopupSource);
            }

            if (val != null && val.Length > 0 && val[0] is Welririx.UI.Web.Controls.GridState && sPopupSource != null && sPopupSource != "")
            {
                GridState oPickedGrid = val[0] as Welririx.UI.Web.Controls.GridState;

                if (oPickedGrid != null && oPickedGrid.SelectedKey != null)
                {
                    int nSelectedRow = int.Parse(oPickedGrid.SelectedKey.ToString());
                    if (nSelectedRow > 1)
                    {
                        //for the CalcID name
                        SetControlValue(sPopupSource, oPickedGrid.SelectedRows[0].Cells["dispName"].Value);
                        //for Key
                        GridState refGridState = this.FindGridState(gridKey);
                        if (refGridState != null)
                        {
                            foreach (GridColumn column in refGridState.Columns)
                            {//foreach member in the grid, their datapath names are checked, not the stored
                                //value in the column. 
                                if (column.Bind.IndexOf("ScheduleConditionFormula.HandlerKey") != -1)
                                {
                                    // Only the first matching column is written; the break keeps
                                    // other columns with a similar binding from also receiving the
                                    // key.
                                    refGridState.SetCellValue("_EDITOR_RECORD_", (refGridState.Columns[column.ID]), nSelectedRow);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // return result
            return Result.Success;
        }

        //
        // User defined method
        //
        // Initiates CalcID selection popup
        //
        public Result OnScheduleConditionFormulaPopup()
        {
            // Saves the calling control's id in session for ScheduleConditionFormulaPopupClosed
            // and opens the picker for the InspectionScheduleCondition formula type with fixed
            // access ids. This call uses a different CallChildApplet argument list from the
            // assignment group launcher, with an extra true and -1.
            Result res = Result.Success;
            VContext.Session[SessionPopupSource] = VContext.SourceID; // try to store the "gridInspTypes" string in the session

            // call popup containing CalcID retrieval concept
            // as parameters, supply code for formula type [agreed upon standard]
            // and name of grid column where key is to be populated [depends on context]
            res = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseFeeSetupCalcIDPopupApplet",
                                  new EventDelegate(ScheduleConditionFormulaPopupClosed),
                                  true,
                                  "Welririx.CDR.BusinessLicense.LicenseApplication", "InspectionScheduleCondition", -1,
                                  "Formula Popup", 10027, 10028, 10029);

            return res;
        }
        #endregion

        #region Application Type Procedures
        //
        // User defined method
        //
        public Result UpdateApplicationType(params object[] obj)
        {
            // Saves the license type held in the component list under m_AppTypeCompId and
            // refreshes the application type tree. An optional first argument of type bool forces
            // the whole application types node to be repopulated. A null obj array throws, and the
            // exception is shown through the error box.
            Result res = Result.Success;
            bool bForceUpdatePage = false;

            try
            {
                if (obj.Length > 0 && obj[0] is bool)
                {
                    bForceUpdatePage = (bool)obj[0];
                }

                ILicenseType oLicense = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
                if (oLicense != null)
                {
                    // The access group update and Update share this transaction, with the group
                    // step first; a failure in either one rolls back and shows the same generic
                    // message.
                    res = res + oLicense.BeginTransaction("UpdateApplicationType");

                    if (res.IsSuccess)
                    {
                        res = UpdateApplicationTypeAccessGroup(ref oLicense);
                        if (res.IsSuccess)
                        {
                            res = res + oLicense.Update();
                            if (res.IsSuccess)
                            {
                                oLicense.CommitTransaction("UpdateApplicationType");

                                // get category of updated license 
                                int nLicenseTypeCategoryKey = oLicense.LicenseTypeCategory.LicenseTypeCategoryKey;

                                // A license type directly under the root category, or a forced
                                // refresh, repopulates from m_APPLICATIONTYPES_ID; otherwise only
                                // its category node is rebuilt. That node's id is the category key
                                // plus "@AT", e.g. key 12 gives "12@AT".
                                if (nLicenseTypeCategoryKey == m_RootKey ||
                                    bForceUpdatePage == true)
                                {
                                    res = PopulateApplicationTypesChildNodes(m_APPLICATIONTYPES_ID);
                                }
                                else
                                {
                                    res = PopulateApplicationTypesChildNodes(nLicenseTypeCategoryKey + "@" + "AT");
                                }
                                
                            }
                            else
                            {
                                oLicense.RollBackTransaction("UpdateApplicationType");
                                OpenMessageBox("Failed to update the specified application type.");
                            }
                        }
                        else
                        {
                            oLicense.RollBackTransaction("UpdateApplicationType");
                            OpenMessageBox("Failed to update the specified application type.");
                        }
                    }
                    else
                    {
                        OpenMessageBox("Failed to update the specified application type.");
                    }
                }

                // The current page is saved whether or not the update succeeded or a license type
                // was found, but not when an exception is thrown earlier.
                this.SaveStateValue("CurrentPage", LicenseCurrentPage.LicenseType);
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return res;
        }

        public Result OnOpenApplicationType()
        {
            // Loads the license type for the tree node the user acted on into the shared component
            // list slot and opens its data page in update mode. UpdateApplicationType later saves
            // the same component, read back from m_AppTypeCompId.
            Result res = Result.Success;

            try
            {
                TreeSelectionState trState = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (trState == null)
                {
                    // No tree selection state means there is nothing to open, so Success is
                    // returned without a message.
                    return res;
                }

                // determine node id
                string sTreeActionNodeId = trState.ActionNodeId;

                // The key sits between a five-character prefix and the last "@AT": for a node id
                // "ABCDE42@AT", LastIndexOf gives 7 and Substring(5, 2) yields "42". A node id
                // without "@AT" gives a negative length, and the resulting exception is shown
                // through the error box.
                int nLicenseTypeKey = int.Parse(
                    sTreeActionNodeId.Substring(5, sTreeActionNodeId.LastIndexOf("@" + "AT") - 5));

                ILicenseType oLicenseType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
                if (oLicenseType != null)
                {
                    // An existing component is cleared and reused, so it stays registered under
                    // the same id; otherwise a new one is created and added to the component list.
                    oLicenseType.Clear();
                }
                else
                {
                    oLicenseType = (ILicenseType)Welririx.Core.ServerApplication.NewComponent(ApplicationTypeMoniker, null, CurrentUser);
                    CompList.Add(oLicenseType, m_AppTypeCompId);
                }
                if (oLicenseType != null)
                {
                    oLicenseType.LicenseTypeKey = nLicenseTypeKey;
                    res = oLicenseType.Load();

                    // Both a success status and a result other than NoDataFound are required; when
                    // the license type is missing, only a message is shown and nothing opens.
                    if (res.IsSuccess && res != Result.NoDataFound)
                    {
                        // The current page, update mode and a null action are saved as state
                        // before the modal window opens.
                        this.SaveStateValue("CurrentPage", LicenseCurrentPage.LicenseType);
                        this.SaveStateValue("CurrentMode", LicensePageMode.Update);
                        this.SaveStateValue("Action", null);
                        res = OpenModalWindow(this.PagePath + "/" + "LicenseTypeData.aspx" + "?Mode=" + "Update",
                            635, 726, "License Type");
                    }
                    else
                    {
                        OpenMessageBox("Failed to open the selected license type.");
                    }

                }

            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }

            return res;
        }
        #endregion
    }

    
}
