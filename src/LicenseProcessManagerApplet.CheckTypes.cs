/*
 * Turns rows edited in the endorsement, inspection and review check-type grids into status-check
 * components under the parent check found in CompList, and validates condition and fee checks.
 * Each Add*CheckType method walks either the grid's added rows or its updated rows and builds a
 * new component per row. It copies the cell values onto that component by column binding and
 * validates it. It then either keeps the component in the parent's in-memory collection, when the
 * parent is not loaded, or writes it inside its own transaction. Problems are reported both
 * through the returned Result and through SetValidationMessage, keyed by "grid!column" field
 * names.
 */
using System;
using System.Collections;
using Welririx.CDR.CDRCommonApplet;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;


namespace Welririx.CDR.BusinessLicense {
  public partial class LicenseProcessManagerApplet : CDRProcessManagerAppletBase {
    #region Handlers

    /// <summary>
    /// Adds validation check records for the data in the Endorsement grid.
    /// </summary>
    /// <param name="bAdd">True if fields should be added</param>
    /// <returns>Success or an Error Result</returns>
    private Result AddEndorsementCheckType(bool bAdd) {
      // rRes carries the running outcome for all rows, and the loop below stops at the first row
      // whose steps fail.
      Result rRes = Result.Success;
      Result resultCheck = Result.Success;
      // The parent check is looked up by the id in m_LicenseProcessStateStatusCheck; if it or the
      // grid state is missing, the method returns Success without touching anything.
      IProcessStateStatusCheck oState = (IProcessStateStatusCheck)CompList.GetByID(m_LicenseProcessStateStatusCheck);
      GridState gridState = FindGridState("gCheckTypeEndorsement");
      if (oState != null && gridState != null && rRes.IsSuccess) {
        try {
          // One call handles only one row set, picked by bAdd, so saving both new and edited rows
          // takes one call with true and one with false.
          IEnumerator insEnum = bAdd ? gridState.AddedRows.GetEnumerator() : gridState.UpdatedRows.GetEnumerator();
          while (rRes.IsSuccess && insEnum.MoveNext()) {
            GridState.GridRow gridRow = (GridState.GridRow)insEnum.Current;
            // A fresh component is made for every row; on the update path it is then either loaded
            // from the database or swapped for the instance already held in the parent's
            // collection.
            IProcessStateEndorsementStatusCheck oEndCheck = (IProcessStateEndorsementStatusCheck)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ProcessStateEndorsementStatusCheck", null, CurrentUser);

            if (rRes.IsSuccess && oEndCheck != null) {
              if (!bAdd) //Load existing check
              {
                int nGridKey = 0;
                GridState.GridCell hiddenCell = gridRow.Cells["gcKey"];
                // The hidden gcKey cell holds the row's key; a value that is not an integer makes
                // int.Parse throw, which the catch below turns into error 30138.
                nGridKey = int.Parse(hiddenCell.Value.ToString());
                // Keys below 1 skip loading, so the row's cell values land on the blank component.
                if (nGridKey >= 1) {
                  // A loaded parent means the check exists in the database, so it is reloaded by
                  // key; otherwise the in-memory instance is looked up so edits change the object
                  // the collection already holds.
                  if (oState.IsLoaded) {
                    oEndCheck.ProcessStateEndorsementStatusCheckKey = nGridKey;
                    rRes = oEndCheck.LoadByKey();
                  }
                  else {
                    IComponent oComp = null;
                    rRes = gridState.FindSelectedComponent(nGridKey, oState.ProcessStateEndorsementStatusChecks, out oComp);
                    // If no match is found, the blank component stays in use, while rRes still
                    // takes the result of FindSelectedComponent.
                    if (oComp != null) //check found
                    {
                      oEndCheck = (IProcessStateEndorsementStatusCheck)oComp;
                    }
                  }
                }
              }
              // Each cell is written with SetProperty under its column's Bind name, stopping at
              // the first cell that fails.
              IEnumerator cells = gridRow.Cells.GetEnumerator();
              while (rRes.IsSuccess && cells.MoveNext()) {
                rRes = oEndCheck.SetProperty(((GridState.GridCell)cells.Current).Column.Bind, ((GridState.GridCell)cells.Current).Value);
              }

              // A row left with no endorsement status fails with critical error 4487004 and a
              // message on the status column, which also ends the row loop.
              if (rRes.IsSuccess && oEndCheck.EndorsementStatus == LicenseEndorsementStatus.None) {
                rRes += new Result(4487004, ResultSeverity.Critical, "Endorsement status is required");
                SetValidationMessage("gCheckTypeEndorsement!gcEndorsementStatus", "Endorsement status is required");
              }
              if (rRes.IsSuccess) {
                // The endorsement type takes its license type from the parent's process state
                // before validation, so the check is scoped to that license type.
                oEndCheck.EndorsementType.LicenseType = oState.ProcessState.LicenseType;
                if (bAdd) {
                  // Validation runs only for new rows; its result is kept apart from rRes, so a
                  // row that fails it or finds no data is simply not stored and its grid edits are
                  // not accepted.
                  resultCheck = ValidateEndorsements(oEndCheck, oState);
                  if (rRes.IsSuccess && resultCheck.IsSuccess && !resultCheck.IsNoDataFound) // valid new check
                  {
                    if (!oState.IsLoaded) //local mode
                    {
                      // In local mode the check gets a key from NextProcessStateStatusCheckKey;
                      // the update path later matches this key against gcKey through
                      // FindSelectedComponent.
                      oEndCheck.ProcessStateEndorsementStatusCheckKey = NextProcessStateStatusCheckKey;
                      rRes = oState.ProcessStateEndorsementStatusChecks.Add(oEndCheck);
                      gridState.AcceptEdits();
                      gridState.Refresh(true);
                    }
                    else {
                      // The new record is tied to the parent's key before Add so it is stored
                      // under that parent.
                      oEndCheck.ProcessStateStatusCheck.ProcessStateStatusCheckKey = oState.ProcessStateStatusCheckKey;
                      // Order is begin, add, commit, then append to the in-memory collection and
                      // accept the grid edits; the grid is only accepted once the commit has
                      // succeeded.
                      rRes = oEndCheck.BeginTransaction();
                      if (rRes.IsSuccess) {
                        rRes = oEndCheck.Add();
                        if (rRes.IsSuccess) {
                          rRes = oEndCheck.CommitTransaction();
                          if (rRes.IsSuccess) {
                            rRes = oState.ProcessStateEndorsementStatusChecks.Add(oEndCheck);
                            gridState.AcceptEdits();
                            gridState.Refresh(true);
                          }
                        }
                        else {
                          // The rollback's own result is discarded, so rRes keeps the failure from
                          // Add.
                          oEndCheck.RollBackTransaction();
                        }
                      }
                    }
                  }
                }
                else //update
                {
                  // On update, the sibling checks are scanned for another entry with the same
                  // endorsement type code and status.
                  bool bDupFound = false;
                  if (oState != null) {
                    // The sibling with the same key is the row itself, and it supplies the parent
                    // key for the working copy; any other sibling matching code and status is a
                    // duplicate. Example: siblings 5 (code A, status X) and 6 (code B, status Y);
                    // editing 6 to A/X matches 5 and fails with 4487003.
                    foreach (IProcessStateEndorsementStatusCheck oEndChk in oState.ProcessStateEndorsementStatusChecks) {
                      if (oEndChk.ProcessStateEndorsementStatusCheckKey == oEndCheck.ProcessStateEndorsementStatusCheckKey) {
                        oEndCheck.ProcessStateStatusCheck.ProcessStateStatusCheckKey = oEndChk.ProcessStateStatusCheck.ProcessStateStatusCheckKey;
                      }
                      else if (oEndChk.EndorsementType.Code == oEndCheck.EndorsementType.Code && oEndChk.EndorsementStatus == oEndCheck.EndorsementStatus) {
                        bDupFound = true;
                        SetValidationMessage("gCheckTypeEndorsement!gcEndorsementType", "Duplicate status check");
                        rRes += new Result(4487003, ResultSeverity.Critical, "Duplicate status check");
                        break;
                      }
                    }
                  }
                  else //no parent
                  {
                    bDupFound = true;
                  }

                  if (!bDupFound) {
                    // A parent key above 1 is treated as saved in the database; otherwise only the
                    // grid edits are accepted, since in local mode the edits were made on the
                    // collection's own instance.
                    if (oState.ProcessStateStatusCheckKey > 1) //saved in db
                    {
                      rRes = oEndCheck.BeginTransaction();
                      if (rRes.IsSuccess) { //no selection of endorsement type- no error-value for key assigned
                        // An endorsement type key of 1 or less is replaced with
                        // NullDefault.IntDefault before Update, so a row with no type chosen can
                        // still be saved.
                        if (oEndCheck.EndorsementType.EndorsementTypeKey <= 1) {
                          oEndCheck.EndorsementType.EndorsementTypeKey = NullDefault.IntDefault;
                        }
                        rRes = oEndCheck.Update();
                        if (rRes.IsSuccess) {
                          rRes = oEndCheck.CommitTransaction();
                          if (rRes.IsSuccess) {
                            // The parent is reloaded after the commit so its collections show the
                            // saved change.
                            rRes = oState.LoadByKey(); //update state
                            gridState.AcceptEdits();
                            gridState.Refresh(true);
                          }
                        }
                        else {
                          oEndCheck.RollBackTransaction();
                        }
                      }
                    }
                    else {
                      gridState.AcceptEdits();
                      gridState.Refresh(true);
                    }
                  }
                }
              }
            }
          }
        }
        catch (Exception exc) {
          // Any exception, including parse or cast failures, replaces rRes with error 30138
          // carrying the exception; rows handled before it stay stored and accepted.
          rRes = new Result(30138, ResultSeverity.Error, "Exception adding grid data", exc);
        }
      }
      return rRes;
    }

    /// <summary>
    /// Adds validation check records for the data in the Inspection grid.
    /// </summary>
    /// <param name="bAdd">True if fields should be added</param>
    /// <returns>Success or an Error Result</returns>
    private Result AddInspectionCheckType(bool bAdd) {
      Result rRes = Result.Success;
      Result resultCheck = Result.Success;
      // Same parent lookup as for endorsements; with no parent or grid state the method returns
      // Success and does nothing.
      IProcessStateStatusCheck oState = (IProcessStateStatusCheck)CompList.GetByID(m_LicenseProcessStateStatusCheck);
      GridState gridState = FindGridState("gCheckTypeInspection");
      if (oState != null && gridState != null && rRes.IsSuccess) {
        try {
          // bAdd picks added or updated rows, and each call processes only that one set.
          IEnumerator insEnum = bAdd ? gridState.AddedRows.GetEnumerator() : gridState.UpdatedRows.GetEnumerator();
          while (rRes.IsSuccess && insEnum.MoveNext()) {
            GridState.GridRow gridRow = (GridState.GridRow)insEnum.Current;
            IProcessStateInspectionStatusCheck oInspCheck = (IProcessStateInspectionStatusCheck)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ProcessStateInspectionStatusCheck", null, CurrentUser);

            if (rRes.IsSuccess && oInspCheck != null) {
              if (!bAdd) //Load existing check
              {
                int nGridKey = 0;
                GridState.GridCell hiddenCell = gridRow.Cells["gcKey"];
                // A gcKey value that is not an integer throws here and ends up as error 30138.
                nGridKey = int.Parse(hiddenCell.Value.ToString());
                if (nGridKey >= 1) {
                  // A loaded parent reloads the check from the database; otherwise the instance
                  // already in the parent's inspection collection is reused.
                  if (oState.IsLoaded) {
                    oInspCheck.ProcessStateInspectionStatusCheckKey = nGridKey;
                    rRes = oInspCheck.LoadByKey();
                  }
                  else {
                    IComponent oComp = null;
                    rRes = gridState.FindSelectedComponent(nGridKey, oState.ProcessStateInspectionStatusChecks, out oComp);
                    if (oComp != null) //check found
                    {
                      oInspCheck = (IProcessStateInspectionStatusCheck)oComp;
                    }
                  }
                }
              }
              IEnumerator cells = gridRow.Cells.GetEnumerator();
              // Cell values are bound by column Bind name until one fails.
              while (rRes.IsSuccess && cells.MoveNext()) {
                rRes = oInspCheck.SetProperty(((GridState.GridCell)cells.Current).Column.Bind, ((GridState.GridCell)cells.Current).Value);
              }
              if (rRes.IsSuccess) {
                // A code that is empty or exactly one space counts as none: the inspection type is
                // cleared and its key forced to 1; otherwise it takes the parent's license type.
                if (oInspCheck.InspectionType.Code.Length > 0 && oInspCheck.InspectionType.Code.CompareTo(" ") != 0) {
                  oInspCheck.InspectionType.LicenseType = oState.ProcessState.LicenseType;
                }
                else {
                  oInspCheck.InspectionType.Clear();
                  oInspCheck.InspectionType.InspectionTypeKey = 1;
                }

                // Unlike endorsements, validation runs for both new and edited rows, with bAdd
                // passed so ValidateInspections can tell them apart.
                resultCheck = ValidateInspections(oInspCheck, oState, bAdd);

                // A row that fails validation or finds no data is skipped without changing rRes,
                // so processing moves on to the next row.
                if (rRes.IsSuccess && resultCheck.IsSuccess && !resultCheck.IsNoDataFound) // valid new check
                {
                  // With the parent not loaded, only new rows are appended with a fresh key;
                  // edited rows already live in the collection, so accepting the grid edits is
                  // enough.
                  if (!oState.IsLoaded) {
                    if (bAdd) {
                      oInspCheck.ProcessStateInspectionStatusCheckKey = NextProcessStateStatusCheckKey;
                      rRes = oState.ProcessStateInspectionStatusChecks.Add(oInspCheck);
                    }
                    gridState.AcceptEdits();
                    gridState.Refresh(true);
                  }
                  else {

                      // The parent key is set for both adds and updates before anything is
                      // written.
                      oInspCheck.ProcessStateStatusCheck.ProcessStateStatusCheckKey = oState.ProcessStateStatusCheckKey;
                      if (bAdd) {
                        // Add path: begin, add, commit, then append to the collection and accept
                        // the grid; the rollback is only reached when Add fails.
                        rRes = oInspCheck.BeginTransaction();
                        if (rRes.IsSuccess) {
                          rRes = oInspCheck.Add();
                          if (rRes.IsSuccess) {
                            rRes = oInspCheck.CommitTransaction();
                            if (rRes.IsSuccess) {
                              rRes = oState.ProcessStateInspectionStatusChecks.Add(oInspCheck);
                              gridState.AcceptEdits();
                              gridState.Refresh(true);
                            }
                          }
                          else {
                            oInspCheck.RollBackTransaction();
                          }
                        }
                      }
                      else {
                        // Update path: the transaction is committed first, then the parent is
                        // reloaded so its collection matches the database.
                        rRes = oInspCheck.BeginTransaction();
                        if (rRes.IsSuccess) {
                          rRes = oInspCheck.Update();
                          if (rRes.IsSuccess) {
                            rRes = oInspCheck.CommitTransaction();
                            if (rRes.IsSuccess) {
                              rRes = oState.LoadByKey(); //update state
                              gridState.AcceptEdits();
                              gridState.Refresh(true);
                            }
                          }
                          else {
                            oInspCheck.RollBackTransaction();
                          }
                        }
                      }
                  }
                }
              }
            }
          }
        }
        catch (Exception exc) {
          // Exceptions become error 30138, and rows already handled stay applied.
          rRes = new Result(30138, ResultSeverity.Error, "Exception adding grid data", exc);
        }
      }
      return rRes;
    }
    /// <summary>
    /// Adds validation check records for the data in the Review grid.
    /// </summary>
    /// <param name="bAdd">True if fields should be added</param>
    /// <returns>Success or an Error Result</returns>
    private Result AddReviewCheckType(bool bAdd) {
      Result rRes = Result.Success;
      Result resultCheck = Result.Success;
      // Same parent lookup and early Success return as the other two grids.
      IProcessStateStatusCheck oState = (IProcessStateStatusCheck)CompList.GetByID(m_LicenseProcessStateStatusCheck);
      GridState gridState = FindGridState("gCheckTypeReview");
      if (oState != null && gridState != null && rRes.IsSuccess) {
        try {
          // Handles either added or updated rows, chosen by bAdd.
          IEnumerator insEnum = bAdd ? gridState.AddedRows.GetEnumerator() : gridState.UpdatedRows.GetEnumerator();
          while (rRes.IsSuccess && insEnum.MoveNext()) {
            GridState.GridRow gridRow = (GridState.GridRow)insEnum.Current;
            IProcessStateReviewStatusCheck oRevCheck = (IProcessStateReviewStatusCheck)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ProcessStateReviewStatusCheck", null, CurrentUser);

            if (rRes.IsSuccess && oRevCheck != null) {
              if (!bAdd) //Load existing check
              {
                int nGridKey = 0;
                GridState.GridCell hiddenCell = gridRow.Cells["gcKey"];
                // A non-numeric gcKey throws and is reported as error 30138.
                nGridKey = int.Parse(hiddenCell.Value.ToString());
                if (nGridKey >= 1) {
                  // A loaded parent reloads the review check by key; otherwise the instance in the
                  // review collection is reused.
                  if (oState.IsLoaded) {
                    oRevCheck.ProcessStateReviewStatusCheckKey = nGridKey;
                    rRes = oRevCheck.LoadByKey();
                  }
                  else {
                    IComponent oComp = null;
                    rRes = gridState.FindSelectedComponent(nGridKey, oState.ProcessStateReviewStatusChecks, out oComp);
                    if (oComp != null) //check found
                    {
                      oRevCheck = (IProcessStateReviewStatusCheck)oComp;
                    }
                  }
                }
              }
              IEnumerator cells = gridRow.Cells.GetEnumerator();
              while (rRes.IsSuccess && cells.MoveNext()) {
                rRes = oRevCheck.SetProperty(((GridState.GridCell)cells.Current).Column.Bind, ((GridState.GridCell)cells.Current).Value);
              }
              if (rRes.IsSuccess) {
                // An empty or single-space review code clears the review type and forces its key
                // to 1; any other code takes the parent's license type.
                if (oRevCheck.ReviewType.Code.Length > 0 && oRevCheck.ReviewType.Code.CompareTo(" ") != 0) {
                  oRevCheck.ReviewType.LicenseType = oState.ProcessState.LicenseType;
                }
                else {
                  oRevCheck.ReviewType.Clear();
                  oRevCheck.ReviewType.ReviewTypeKey = 1;
                }
                // Validation covers both new and edited rows; a failed or no-data result skips the
                // row without setting rRes.
                resultCheck = ValidateReviews(oRevCheck, oState, bAdd);
                if (rRes.IsSuccess && resultCheck.IsSuccess && !resultCheck.IsNoDataFound) // valid new check
                {
                  // In local mode only new rows get a fresh key and are appended; edited rows were
                  // already changed in place.
                  if (!oState.IsLoaded) {
                    if (bAdd) {
                      oRevCheck.ProcessStateReviewStatusCheckKey = NextProcessStateStatusCheckKey;
                      rRes = oState.ProcessStateReviewStatusChecks.Add(oRevCheck);
                    }
                    gridState.AcceptEdits();
                    gridState.Refresh(true);

                  }
                  else {
                    // The parent key is assigned before either the add or the update transaction.
                    oRevCheck.ProcessStateStatusCheck.ProcessStateStatusCheckKey = oState.ProcessStateStatusCheckKey;
                    if (bAdd) {
                      rRes = oRevCheck.BeginTransaction();
                      if (rRes.IsSuccess) {
                        rRes = oRevCheck.Add();
                        if (rRes.IsSuccess) {
                          rRes = oRevCheck.CommitTransaction();
                          if (rRes.IsSuccess) {
                            rRes = oState.ProcessStateReviewStatusChecks.Add(oRevCheck);
                            gridState.AcceptEdits();
                            gridState.Refresh(true);
                          }
                        }
                        else {
                          oRevCheck.RollBackTransaction();
                        }
                      }
                    }
                    else {
                      rRes = oRevCheck.BeginTransaction();
                      if (rRes.IsSuccess) {
                        rRes = oRevCheck.Update();
                        if (rRes.IsSuccess) {
                          rRes = oRevCheck.CommitTransaction();
                          if (rRes.IsSuccess) {
                            // After a committed update the parent is reloaded, then the grid edits
                            // are accepted.
                            rRes = oState.LoadByKey(); //update state
                            gridState.AcceptEdits();
                            gridState.Refresh(true);
                          }
                        }
                        else {
                          oRevCheck.RollBackTransaction();
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
        catch (Exception exc) {
          // Exceptions become error 30138.
          rRes = new Result(30138, ResultSeverity.Error, "Exception adding grid data", exc);
        }
      }
      return rRes;
    }
    #endregion
    #region Private Methods
    /// <summary>
    /// Validation of condition type and approval code
    /// </summary>
    /// <param name="oCond">The condition type</param>
    /// <param name="obj">The state</param>
    /// <param name="bAdd">If adding condition</param>
    /// <returns>The result</returns>
    private Result ValidateConditions(IProcessStateConditionStatusCheck oCond, IProcessStateStatusCheck obj, bool bAdd) {
      // The result is built in three stages: check the condition type, then the approval code,
      // then look for duplicates; each stage runs only while the result is still success with
      // data.
      Result rRes = Result.Success;

      // The condition type is only checked when it has a code; otherwise the method goes straight
      // to the approval and duplicate stages.
      if (oCond.ConditionType != null && oCond.ConditionType.Code.Length > 0) {
        IConditionType oCondType = (IConditionType)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ConditionType", null, CurrentUser);
        if (oCondType != null) {
          oCondType.Code = oCond.ConditionType.Code;
          oCondType.LicenseType = oCond.ConditionType.LicenseType;
          // oCondType is checked against the row's code and license type; failure or no data puts
          // a message on the gcConditionType column of the grid GetGridName resolves.
          rRes = oCondType.ValidateConditionType();
          if (rRes.HasFailed || rRes.IsNoDataFound) {
            string sGridName = GetGridName("gCheckTypeCond");
            string sFieldName = sGridName + "!gcConditionType";
            SetValidationMessage(sFieldName, "Invalid value for Condition Type");
          }
          else if (oCond.ConditionType.ConditionTypeKey > 1) {
            IConditionType oCondLoad = (IConditionType)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ConditionType", null, CurrentUser);
            if (oCondLoad != null) {
              oCondLoad.ConditionTypeKey = oCond.ConditionType.ConditionTypeKey;
              // The result of this load is not checked, so a missing record shows up only as a
              // code or description mismatch.
              oCondLoad.LoadByKey();
              if (oCond.ConditionType.Code.ToUpper().Equals(oCondLoad.Code.ToUpper()) && oCond.ConditionType.Description.ToUpper().Equals(oCondLoad.Description.ToUpper())) {
                oCond.ConditionType = oCondLoad;
              }
              else {
                oCondType.LoadByKey();
                oCond.ConditionType = oCondType;
              }
            }
          }
          else {
            oCondType.LoadByKey();
            oCond.ConditionType = oCondType;
          }
        }
      }
      // The approval code is looked up only when one is given and the earlier stages passed.
      if (rRes.IsSuccess && !rRes.IsNoDataFound && oCond.ApprovalCode.Code != null && oCond.ApprovalCode.Code.Length > 0) {
        rRes = oCond.ApprovalCode.CheckInDatabase();
        if (rRes.HasFailed || rRes.IsNoDataFound) {
          string sGridName = GetGridName("gCheckTypeCond");
          string sFieldName = sGridName + "!gcApproval";
          SetValidationMessage(sFieldName, "Invalid value for Approval Code");
        }
      }

      // On add every sibling is compared; on update the row's own entry is skipped by matching its
      // key.
      if (rRes.IsSuccess && !rRes.IsNoDataFound) {
        foreach (IProcessStateConditionStatusCheck oTemp in obj.ProcessStateConditionStatusChecks) {
          if ((!bAdd && oTemp.ProcessStateConditionStatusCheckKey != oCond.ProcessStateConditionStatusCheckKey) || bAdd) {
            if (oTemp.ConditionType.ConditionTypeKey == oCond.ConditionType.ConditionTypeKey) {
              // For ConditionUnapproved, a sibling with the same condition type is enough to
              // match; for ConditionApproved the approval code must also match, ignoring case, or
              // both be blank. For the sibling, blank also covers a single space.
              if (obj.CheckType == LicenseProcessStateCheckType.ConditionUnapproved) {
                // Code 21 with Info severity replaces the earlier result, and the scan stops at
                // the first match.
                rRes = new Result(21, ResultSeverity.Info, "Found existing Condition Type check");
                string sGridName = GetGridName("gCheckTypeCond");
                string sFieldName = sGridName + "!gcConditionType";
                SetValidationMessage(sFieldName, "Found existing Condition Type check");
                break;
              }
              else if (obj.CheckType == LicenseProcessStateCheckType.ConditionApproved &&
                ((oCond.ApprovalCode.Code.Length == 0 && (oTemp.ApprovalCode.Code.Length == 0 || oTemp.ApprovalCode.Code.CompareTo(" ") == 0)) ||
                (oCond.ApprovalCode.Code.Length > 0 && oTemp.ApprovalCode.Code.ToUpper() == oCond.ApprovalCode.Code.ToUpper()))
                ) {
                rRes = new Result(21, ResultSeverity.Info, "Found existing Condition Type and Approval Code check");
                string sGridName = GetGridName("gCheckTypeCond");
                string sFieldName = sGridName + "!gcConditionType";
                SetValidationMessage(sFieldName, "Found existing Condition Type and Approval Code check");
                break;
              }
            }
          }
        }
      }
      return rRes;
    }

    /// <summary>
    /// Validates the fee type
    /// </summary>
    /// <param name="oFeeCheck">The fee check</param>
    /// <returns>The result</returns>
    private Result ValidateFeeType(IProcessStateFeeStatusCheck oFeeCheck) {
      Result rRes = Result.Success;
      // A null fee code or description skips the fee-type block, and only the status check below
      // runs.
      if (rRes.IsSuccess && !rRes.IsNoDataFound && oFeeCheck.FeeType.FeeCode != null && oFeeCheck.FeeType.FeeDescription != null) {
        // Trimmed values are written back to the fee type, so later lookups and saves see them
        // without surrounding spaces.
        oFeeCheck.FeeType.FeeCode = oFeeCheck.FeeType.FeeCode.Trim();
        oFeeCheck.FeeType.FeeDescription = oFeeCheck.FeeType.FeeDescription.Trim();
        if (oFeeCheck.FeeType.FeeCode.Length > 0 && oFeeCheck.FeeType.FeeDescription.Length > 0) {
          // The library type is loaded first, and the fee type only if that load succeeded and
          // found data; results are accumulated with +=.
          rRes += oFeeCheck.FeeType.FeeLibraryType.LoadByID();
          if (rRes.IsSuccess && !rRes.IsNoDataFound) {
            rRes += oFeeCheck.FeeType.LoadByID();
          }
          // A failed or empty lookup flags both the code and the type columns.
          if (rRes.HasFailed || rRes.IsNoDataFound) {
            string sGridName = GetGridName("gCheckTypeFee");
            string sFldName = sGridName + "!gcFeeCode";
            SetValidationMessage(sFldName, "Invalid value for Fee Type");
            sFldName = sGridName + "!gcFeeType";
            SetValidationMessage(sFldName, "Invalid value for Fee Type");
          }
          else if (oFeeCheck.FeeType.FeeTypeKey <= 1) {
            string sGridName = GetGridName("gCheckTypeFee");
            string sFldName = sGridName + "!gcFeeCode";
            SetValidationMessage(sFldName, "Invalid value for Fee Type");
            sFldName = sGridName + "!gcFeeType";
            SetValidationMessage(sFldName, "Invalid value for Fee Type");
            rRes = new Result(3614004, ResultSeverity.Warning, "Invalid value for Fee Type");
          }
        }
        else if (oFeeCheck.FeeType.FeeCode.Length == 0 && oFeeCheck.FeeType.FeeDescription.Length > 0) {
          string sGridName = GetGridName("gCheckTypeFee");
          string sFldName = sGridName + "!gcFeeCode";
          SetValidationMessage(sFldName, "Invalid value for Fee Type");
          rRes += Result.NoDataFound;
        }
        else if (oFeeCheck.FeeType.FeeCode.Length > 0 && oFeeCheck.FeeType.FeeDescription.Length == 0) {
          string sGridName = GetGridName("gCheckTypeFee");
          string sFldName = sGridName + "!gcFeeType";
          SetValidationMessage(sFldName, "Invalid value for Fee Type");
          rRes += Result.NoDataFound;
        }
        else {
          // With both blank, no fee type is chosen and the key is forced to 1.
          oFeeCheck.FeeType.FeeTypeKey = 1;
        }
      }
      // The status is checked only if the fee type passed, and a status of None replaces the
      // result with warning 3614004.
      if (rRes.IsSuccess && oFeeCheck.FeeStatus == FeeStatus.None) {
        string sGridName = GetGridName("gCheckTypeFee");
        string sFldName = sGridName + "!gcFeeStatus";
        SetValidationMessage(sFldName, "Fee Status cannot be None");
        rRes = new Result(3614004, ResultSeverity.Warning, "Fee Status cannnot be None");
      }
      return rRes;
    }
    #endregion
  }
}
