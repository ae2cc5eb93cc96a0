/*
 * Saves grid edits that link inspection types and review types to code violation groups for one
 * license type, handles the review-type picker popup, and adds the code-violation and
 * application-details nodes to the process manager tree. Each grid handler takes a single added or
 * edited row and fills a link component, reusing the one cached in CompList when present. It
 * validates the type against the license type read from state "AppTypeKey", loads the code
 * violation group by its code and rejects duplicates through the matching doesXxxLinkExist helper.
 * It then commits or rolls back the component's transaction, reloads the collection and refreshes
 * the grid. The popup pair passes the requesting control id through the session, and the popup's
 * close callback can store a review type key on the cached review link component that the review
 * handlers then reuse.
 */
using Welririx.Core.Business;
using Welririx.Core;
using System;
using Welririx.Core.AppletSupport;
using Welririx.Core.Permissions;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using System.Web.UI;

namespace Welririx.CDR.BusinessLicense
{
    /// <summary>
    /// The Process Manager Applet.
    /// </summary>
    public partial class LicenseProcessManagerApplet : CDRCommonApplet.CDRProcessManagerAppletBase
    {
        #region Code/Review Link Functions

        /// <summary>
        /// Saves one edited row of grid grInspTypeCVGrps: it reloads the link by its gcKey and
        /// applies the dates, inspection type and group code, all inside one transaction on
        /// inspGrpRef. Problems are reported with message boxes rather than thrown. The returned
        /// Result is whichever step assigned it last, so a not-found outcome comes back as
        /// IsNoDataFound.
        /// </summary>
        public Result InspCVGrpUpdate()
        {
            Result result = Result.Success;
            // The cached component is used if present; a newly created one is not added to
            // CompList here.
            IInspectionTypeCodeViolationGroup inspGrpRef = (IInspectionTypeCodeViolationGroup)CompList.GetByID(m_InspTypeCVGroupId);
            if (inspGrpRef == null)
            {
                inspGrpRef = (IInspectionTypeCodeViolationGroup)NewComponent("Welririx.CDR.BusinessLicense.InspectionTypeCodeViolationGroup", CurrentUser);
            }
            // The collection is only looked up, never created, so without it the method shows
            // "Unable to load all components." and does nothing else.
            IInspectionTypeCodeViolationGroupCollection iinspGrpColl = (IInspectionTypeCodeViolationGroupCollection)CompList.GetByID(m_InspTypeCVGroupCollId);
            ICodeViolationGroup icvGrp = (ICodeViolationGroup)NewComponent("Welririx.CDR.BusinessLicense.CodeViolationGroup", CurrentUser);

            if ((inspGrpRef != null) && (iinspGrpColl != null) && (icvGrp != null))
            {
                // The cast sits outside both try blocks, so "AppTypeKey" must already be saved in
                // state as an int before this handler runs.
                int appTypeKey = (int)GetStateValue("AppTypeKey");

                try
                {
                    GridState grd = (GridState)GetControlValueContaining("grInspTypeCVGrps");
                    // Exactly one updated row is required, so the loop below runs once; zero or
                    // several edited rows are refused with the message in the else branch.
                    if ((grd != null) && (grd.UpdatedRows.Count == 1))
                    {
                        // From here every path ends in either CommitTransaction or
                        // RollBackTransaction; the inner catch rolls back on any exception.
                        inspGrpRef.BeginTransaction();
                        try
                        {
                            string strBind;
                            // process the updated rows and 
                            foreach (GridState.GridRow row in grd.UpdatedRows)
                            {
                                // Clearing first drops values left on the cached component, so
                                // Load is driven only by the key taken from the gcKey cell through
                                // its column's Bind path.
                                inspGrpRef.Clear();
                                strBind = row.Cells["gcKey"].Column.Bind;
                                result = inspGrpRef.SetProperty(strBind, row.Cells["gcKey"].Value);
                                result = inspGrpRef.Load();
                                // A key that loads no record shows "Record not found." and leaves
                                // result with IsNoDataFound set, which makes the check after the
                                // loop roll back.
                                if (result.IsSuccess && !result.IsNoDataFound)
                                {
                                    strBind = row.Cells["gcEffDate"].Column.Bind;
                                    result = inspGrpRef.SetProperty(strBind, row.Cells["gcEffDate"].Value);
                                    strBind = row.Cells["gcExpDate"].Column.Bind;
                                    result = inspGrpRef.SetProperty(strBind, row.Cells["gcExpDate"].Value);
                                    // Setting the code and license type key on the nested
                                    // inspection type supplies what ValidateInspectionType is
                                    // given to check against.
                                    inspGrpRef.InspectionType.Code = (string)row.Cells["gcInspType"].Value;
                                    inspGrpRef.InspectionType.LicenseType.LicenseTypeKey = appTypeKey;
                                    // When creation succeeds, the new component is replaced by a
                                    // reference to inspGrpRef.InspectionType, so validation runs
                                    // on the very object the link holds; only a null from
                                    // NewComponent passes null instead.
                                    IInspectionType insprType = (IInspectionType)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.InspectionType", null, CurrentUser);
                                    if (insprType != null)
                                    {
                                        insprType = inspGrpRef.InspectionType;
                                    }
                                    // Passed by ref, so the validator can hand back a different
                                    // instance; only when the result is not a not-found result is
                                    // it put back on the link.
                                    result = ValidateInspectionType(ref insprType, inspGrpRef.InspectionType.LicenseType, false, "");
                                    if (result.IsNoDataFound)
                                    {
                                        OpenMessageBox("Unable to find " + (string)row.Cells["gcInspType"].Value + " Inspection type in this License type. Or Inspection Type is expired.");
                                    }
                                    else { inspGrpRef.InspectionType = insprType; }
                                    // Both flags must hold, so a failed or not-found validation
                                    // skips the group lookup and its result carries through to the
                                    // rollback.
                                    if (result.IsSuccess && !result.IsNoDataFound)
                                    {
                                        icvGrp.Code = (string)row.Cells["gcCVGrp"].Value;
                                        result = icvGrp.Load();
                                        // A successful load with no data means the typed group
                                        // code does not exist; result keeps IsNoDataFound, so the
                                        // transaction is rolled back.
                                        if ((result.IsSuccess) && (result.IsNoDataFound))
                                        {
                                            OpenMessageBox("Unable to find Code Violation Group " + (string)row.Cells["gcCVGrp"].Value + ".");
                                        }
                                        else if (result.IsSuccess)
                                        {
                                            inspGrpRef.CodeViolationGroup.Code = (string)row.Cells["gcCVGrp"].Value;
                                            // The helper returns the key of the link already
                                            // pairing this type key with this group code, and the
                                            // code treats 0 as no such link. For example, when
                                            // editing row gcKey 42, a return of 42 is the row
                                            // itself and a return of 0 means no link, so Update
                                            // runs. A return of 17 means another row already holds
                                            // the pair, so the message is shown instead.
                                            int duplication = doesInspLinkExist(inspGrpRef.InspectionType.InspectionTypeKey, inspGrpRef.CodeViolationGroup.Code);
                                            // gcKey is parsed from its string form; a non-numeric
                                            // value throws inside the inner try and is rolled back
                                            // there.
                                            if ((duplication == int.Parse(row.Cells["gcKey"].Value.ToString())) || (duplication == 0))
                                            {
                                                result = inspGrpRef.Update();
                                            }
                                            else
                                            {
                                                // In this branch result still holds the successful
                                                // group load, so the commit below runs even though
                                                // nothing was updated.
                                                OpenMessageBox("Unable to update Inspsection Type. The Inspection Type " + (string)row.Cells["gcInspType"].Value + " already exist in Code Violation Group " + (string)row.Cells["gcCVGrp"].Value + ".");
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    OpenMessageBox("Record not found.");
                                }
                            }
                            // Commit happens only when the last assigned result is a success with
                            // data; any earlier not-found or failed step ends in a rollback.
                            if ((result.IsSuccess) && (result.IsNoDataFound == false))
                            {
                                result = inspGrpRef.CommitTransaction();
                            }
                            else
                            {
                                inspGrpRef.RollBackTransaction();
                            }

                            // The collection is reloaded for the license type and the grid
                            // refreshed after either commit or rollback, so the grid shows what is
                            // actually stored.
                            iinspGrpColl.Clear();
                            iinspGrpColl.LoadByAppType(appTypeKey);
                            grd.Refresh(true);
                        }
                        catch (Exception exc)
                        {
                            inspGrpRef.RollBackTransaction();
                            OpenErrorBox(exc);
                        }
                    }
                    else
                    {
                        OpenMessageBox("Unable to find grid, or row to add to grid.");
                    }
                }
                catch (Exception exc)
                {
                    OpenErrorBox(exc);
                }
                // Cleared on every path that reaches here, so the cached component does not carry
                // this row's values into the next handler.
                inspGrpRef.Clear();
            }
            else
            {
                OpenMessageBox("Unable to load all components.");
            }
            return result;
        }

        /// <summary>
        /// Builds a throwaway link component holding only the group code and inspection type key,
        /// calls LoadByID and returns the loaded link key. The load result is not checked, and
        /// callers read 0 as no matching link.
        /// </summary>
        public int doesInspLinkExist(int typeKey, string cvGroup)
        {
            IInspectionTypeCodeViolationGroup crGrp = (IInspectionTypeCodeViolationGroup)NewComponent("Welririx.CDR.BusinessLicense.InspectionTypeCodeViolationGroup", CurrentUser);
            crGrp.CodeViolationGroup.Code = cvGroup;
            // Assigns the nested object back to its own property after its Code is set, so the
            // property setter runs with the updated object; the same is done for the inspection
            // type below.
            crGrp.CodeViolationGroup = crGrp.CodeViolationGroup;
            crGrp.InspectionType.InspectionTypeKey = typeKey;
            crGrp.InspectionType = crGrp.InspectionType;
            crGrp.LoadByID();
            return (crGrp.InspectionTypeCodeViolationGroupKey);
        }

        /// <summary>
        /// Opens LicenseReviewTypePopupApplet for the license type held in the component under
        /// m_AppTypeCompId, passing that type key to the child. CVReviewTypePopupClosed is
        /// registered as the close callback.
        /// </summary>
        public Result CVReviewTypePopup()
        {
            Result result = Result.Success;
            ILicenseType type = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
            if (type != null)
            {
                int apptype = type.LicenseTypeKey;
                // The id of the control that raised the popup is parked in the session; the close
                // callback requires this entry and uses it as the control to fill.
                VContext.Session[this.SessionPopupSource] = VContext.SourceID;
                // full call to new page
                result = CallChildApplet(@"Welririx.CDR.BusinessLicense.LicenseReviewTypePopupApplet", new EventDelegate(CVReviewTypePopupClosed), true, apptype);
            }
            else
            {
                OpenMessageBox("Unable to load LicenseType component.");
            }
            return result;
        }

        /// <summary>
        /// Handles the popup's return, which must be a GridState in info[0]. With selected rows, it
        /// copies a ReviewType.Code cell into the source control when that control's id ends with
        /// "gcReviewType", and stores any cell whose Bind ends with "TypeKey" as the review type
        /// key on the cached review link. With no selected rows but a SelectedKey, it writes that
        /// key into the source control and returns that call's result. Every other path returns
        /// Success.
        /// </summary>
        public Result CVReviewTypePopupClosed(params object[] info)
        {
            if ((info != null) && (info.Length > 0) && (info[0] is GridState) && (VContext.Session[this.SessionPopupSource] != null))
            {
                string source = (string)VContext.Session[this.SessionPopupSource];
                // Removed as soon as it is read, so a later callback without a new popup fails the
                // session check and does nothing.
                VContext.Session.Remove(this.SessionPopupSource);
                GridState grd = info[0] as GridState;
                if (grd != null)
                {
                    if ((grd.SelectedRows.Count > 0))
                    {
                        IReviewTypeCodeViolationGroup revGrpRef = (IReviewTypeCodeViolationGroup)CompList.GetByID(m_ReviewTypeCVGroupId);
                        if (revGrpRef == null)
                        {
                            revGrpRef = (IReviewTypeCodeViolationGroup)NewComponent("Welririx.CDR.BusinessLicense.ReviewTypeCodeViolationGroup", CurrentUser);
                        }
                        if (revGrpRef != null)
                        {
                            // Cleared once before the loop, so with several selected rows each
                            // later TypeKey cell overwrites the earlier one. For example, rows
                            // with keys 5 and then 9 leave ReviewTypeKey at 9.
                            revGrpRef.Clear();
                            foreach (GridState.GridRow row in grd.SelectedRows)
                            {
                                foreach (GridState.GridCell cell in row.Cells)
                                {
                                    if (cell.Column.ID != null)
                                    {
                                        // When the source is not a gcReviewType control, a
                                        // ReviewType.Code cell falls to the next test, and since
                                        // "ReviewType.Code" does not end with "TypeKey" it is
                                        // ignored.
                                        if ((cell.Column.Bind.CompareTo("ReviewType.Code") == 0) && (source.EndsWith("gcReviewType")))
                                        {
                                            SetControlValue(source, cell.Value.ToString());
                                        }
                                        else
                                            if (cell.Column.Bind.EndsWith("TypeKey"))
                                            {
                                                revGrpRef.ReviewType.ReviewTypeKey = int.Parse(cell.Value.ToString());
                                                // Registers the component under
                                                // m_ReviewTypeCVGroupId each time a key cell is
                                                // seen, so ReviewCVGrpAdd and ReviewCVGrpUpdate find
                                                // it in CompList instead of creating a new one.
                                                CompList.Add(revGrpRef, m_ReviewTypeCVGroupId);
                                            }
                                    }
                                }
                            }
                        }
                        else
                        {
                            OpenMessageBox("Could not load ReviewTypeCodeViolationGroup component.");
                        }
                    }
                    else if (grd.SelectedKey != null)
                    {
                        return SetControlValue(source, Converter.CastToString(grd.SelectedKey));
                    }
                }
            }
            return Result.Success;
        }  

        /// <summary>
        /// Inserts the single added row of grid grReviewTypeCVGrps as a new review type to code
        /// violation group link, inside one transaction. Unlike the update handlers it neither
        /// clears nor loads the component first. Values already on the cached component, such as a
        /// review type key set by the popup callback, stay there until the row overwrites them.
        /// </summary>
        public Result ReviewCVGrpAdd()
        {
            Result result = Result.Success;
            IReviewTypeCodeViolationGroup revGrpRef = (IReviewTypeCodeViolationGroup)CompList.GetByID(m_ReviewTypeCVGroupId);
            if (revGrpRef == null)
            {
                revGrpRef = (IReviewTypeCodeViolationGroup)NewComponent("Welririx.CDR.BusinessLicense.ReviewTypeCodeViolationGroup", CurrentUser);
            }
            IReviewTypeCodeViolationGroupCollection iRevGrpColl = (IReviewTypeCodeViolationGroupCollection)CompList.GetByID(m_ReviewTypeCVGroupCollId);
            ICodeViolationGroup iCvGrp = (ICodeViolationGroup)NewComponent("Welririx.CDR.BusinessLicense.CodeViolationGroup", CurrentUser);

            if ((revGrpRef != null) && (iRevGrpColl != null) && (iCvGrp != null))
            {
                int appTypeKey = (int)GetStateValue("AppTypeKey");

                try
                {
                    GridState grd = (GridState)GetControlValueContaining("grReviewTypeCVGrps");
                    // Only a single added row is accepted; anything else is refused with the
                    // message in the else branch.
                    if ((grd != null) && (grd.AddedRows.Count == 1))
                    {
                        revGrpRef.BeginTransaction();
                        try
                        {
                            // process the updated rows and 
                            foreach (GridState.GridRow row in grd.AddedRows)
                            {
                                string strBind = row.Cells["gcEffDate"].Column.Bind;
                                result = revGrpRef.SetProperty(strBind, row.Cells["gcEffDate"].Value);
                                strBind = row.Cells["gcExpDate"].Column.Bind;
                                result = revGrpRef.SetProperty(strBind, row.Cells["gcExpDate"].Value);
                                revGrpRef.ReviewType.Code = (string)row.Cells["gcReviewType"].Value;
                                revGrpRef.ReviewType.LicenseType.LicenseTypeKey = appTypeKey;
                                IReviewType rType = (IReviewType)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ReviewType", null, CurrentUser);
                                if (rType != null)
                                {
                                    rType = revGrpRef.ReviewType;
                                }
                                result = ValidateReviewType(ref rType, revGrpRef.ReviewType.LicenseType, false, "");
                                // A not-found result is still a success here, so rType is assigned
                                // back and then the not-found message below is shown. In that case
                                // the group lookup is skipped and the transaction is rolled back.
                                if (result.IsSuccess)
                                {
                                    revGrpRef.ReviewType = rType;
                                }

                                if (result.IsNoDataFound)
                                {
                                    OpenMessageBox("Unable to find " + (string)row.Cells["gcReviewType"].Value + " Review type in this License type. Or Review Type is expired.");
                                }
                                if (result.IsSuccess && !result.IsNoDataFound)
                                {
                                    // Unlike the other handlers, the group code is read with
                                    // ToString, so an empty cell throws inside the inner try and
                                    // is rolled back.
                                    iCvGrp.Code = row.Cells["gcCVGrp"].Value.ToString();
                                    result = iCvGrp.Load();
                                    if ((result.IsSuccess) && (result.IsNoDataFound))
                                    {
                                        OpenMessageBox("Unable to find Code Violation Group " + (string)row.Cells["gcCVGrp"].Value + ".");
                                    }
                                    else if (result.IsSuccess)
                                    {
                                        revGrpRef.CodeViolationGroup.Code = (string)row.Cells["gcCVGrp"].Value;

                                        int duplication = doesReviewLinkExist(revGrpRef.ReviewType.ReviewTypeKey, revGrpRef.CodeViolationGroup.Code);
                                        // A new row has no key of its own, so any non-zero return
                                        // blocks the insert. For example, if review type 12 is
                                        // already linked to the group, the helper returns that
                                        // link's key and Add is never called.
                                        if (duplication == 0)
                                        {
                                            result = revGrpRef.Add();
                                        }
                                        else
                                        {
                                            OpenMessageBox("Unable to add Review Type. The Review Type " + (string)row.Cells["gcReviewType"].Value + " already exist in Code Violation Group " + (string)row.Cells["gcCVGrp"].Value + ".");

                                        }
                                    }
                                }
                            }
                            // Commit only on a final success with data; a duplicate leaves result
                            // as the successful group load, so the commit runs with nothing added.
                            if ((result.IsSuccess) && (result.IsNoDataFound == false))
                            {
                                result = revGrpRef.CommitTransaction();
                            }
                            else
                            {
                                revGrpRef.RollBackTransaction();
                            }

                            // Reloaded and refreshed whether the transaction was committed or
                            // rolled back.
                            iRevGrpColl.Clear();
                            iRevGrpColl.LoadByAppType(appTypeKey);
                            grd.Refresh(true);
                        }
                        catch (Exception exc)
                        {
                            // Any exception during the row processing rolls back the open
                            // transaction before the error box is shown.
                            revGrpRef.RollBackTransaction();

                            OpenErrorBox(exc);
                        }
                    }
                    else
                    {
                        OpenMessageBox("Unable to find grid or rows to add to grid.");
                    }
                }
                catch (Exception exc)
                {
                    OpenErrorBox(exc);
                }
                // Clears the cached component after each call, including the review type key the
                // popup callback may have stored.
                revGrpRef.Clear();
            }
            else
            {
                OpenMessageBox("Unable to load all components.");
            }

            return result;
        }

        /// <summary>
        /// Saves the single edited row of grid grReviewTypeCVGrps. It follows the same steps as
        /// InspCVGrpUpdate: reload by gcKey, apply dates and review type, validate, look up the
        /// group, check for duplicates, then commit or roll back.
        /// </summary>
        public Result ReviewCVGrpUpdate()
        {
            Result result = Result.Success;
            IReviewTypeCodeViolationGroup revGrpRef = (IReviewTypeCodeViolationGroup)CompList.GetByID(m_ReviewTypeCVGroupId);
            if (revGrpRef == null)
            {
                revGrpRef = (IReviewTypeCodeViolationGroup)NewComponent("Welririx.CDR.BusinessLicense.ReviewTypeCodeViolationGroup", CurrentUser);
            }
            IReviewTypeCodeViolationGroupCollection iRevGrpColl = (IReviewTypeCodeViolationGroupCollection)CompList.GetByID(m_ReviewTypeCVGroupCollId);
            ICodeViolationGroup iCvGrp = (ICodeViolationGroup)NewComponent("Welririx.CDR.BusinessLicense.CodeViolationGroup", CurrentUser);

            if ((revGrpRef != null) && (iRevGrpColl != null) && (iCvGrp != null))
            {
                int appTypeKey = (int)GetStateValue("AppTypeKey");

                try
                {
                    GridState grd = (GridState)GetControlValueContaining("grReviewTypeCVGrps");
                    if ((grd != null) && (grd.UpdatedRows.Count == 1))
                    {
                        revGrpRef.BeginTransaction();
                        try
                        {
                            string strBind;
                            // process the updated rows and 
                            foreach (GridState.GridRow row in grd.UpdatedRows)
                            {
                                // Clearing before the keyed Load discards any review type key the
                                // popup callback placed on the cached component; the type is
                                // re-resolved from the row's code instead.
                                revGrpRef.Clear();
                                strBind = row.Cells["gcKey"].Column.Bind;
                                result = revGrpRef.SetProperty(strBind, row.Cells["gcKey"].Value);
                                result = revGrpRef.Load();
                                if (result.IsSuccess && !result.IsNoDataFound)
                                {
                                    strBind = row.Cells["gcEffDate"].Column.Bind;
                                    result = revGrpRef.SetProperty(strBind, row.Cells["gcEffDate"].Value);
                                    strBind = row.Cells["gcExpDate"].Column.Bind;
                                    result = revGrpRef.SetProperty(strBind, row.Cells["gcExpDate"].Value);
                                    revGrpRef.ReviewType.Code = (string)row.Cells["gcReviewType"].Value;
                                    revGrpRef.ReviewType.LicenseType.LicenseTypeKey = appTypeKey;
                                    IReviewType rType = (IReviewType)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ReviewType", null, CurrentUser);
                                    if (rType != null)
                                    {
                                        rType = revGrpRef.ReviewType;
                                    }

                                    result = ValidateReviewType(ref rType, revGrpRef.ReviewType.LicenseType, false, "");
                                    // As in the add handler, a success-with-no-data result still
                                    // assigns rType back before the not-found message is shown.
                                    if (result.IsSuccess)
                                    {
                                        revGrpRef.ReviewType = rType;
                                    }
                                    if (result.IsNoDataFound)
                                    {
                                        OpenMessageBox("Unable to find " + (string)row.Cells["gcReviewType"].Value + " Review type in this License type. Or Review Type is expired.");
                                    }
                                    if (result.IsSuccess && !result.IsNoDataFound)
                                    {
                                        iCvGrp.Code = (string)row.Cells["gcCVGrp"].Value;
                                        result = iCvGrp.Load();
                                        if ((result.IsSuccess) && (result.IsNoDataFound))
                                        {
                                            OpenMessageBox("Unable to find Code Violation Group " + (string)row.Cells["gcCVGrp"].Value + ".");
                                        }
                                        else if (result.IsSuccess)
                                        {
                                            revGrpRef.CodeViolationGroup.Code = (string)row.Cells["gcCVGrp"].Value;

                                            int duplication = doesReviewLinkExist(revGrpRef.ReviewType.ReviewTypeKey, revGrpRef.CodeViolationGroup.Code);
                                            // The row's own key counts as no conflict, so an
                                            // unchanged pairing can be saved. Any other non-zero
                                            // key means a different link already joins this review
                                            // type and group.
                                            if ((duplication == int.Parse(row.Cells["gcKey"].Value.ToString())) || (duplication == 0))
                                            {
                                                result = revGrpRef.Update();
                                            }
                                            else
                                            {
                                                OpenMessageBox("Unable to update Review Type. The Review Type " + (string)row.Cells["gcReviewType"].Value + " already exist in Code Violation Group " + (string)row.Cells["gcCVGrp"].Value + ".");
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    OpenMessageBox("Record not found.");
                                }
                                
                            }
                            // The last assigned result decides commit or rollback, as in the other
                            // handlers.
                            if ((result.IsSuccess) && (result.IsNoDataFound == false))
                            {
                                result = revGrpRef.CommitTransaction();
                            }
                            else
                            {
                                revGrpRef.RollBackTransaction();
                            }

                            iRevGrpColl.Clear();
                            iRevGrpColl.LoadByAppType(appTypeKey);
                            grd.Refresh(true);
                        }
                        catch (Exception exc)
                        {
                            revGrpRef.RollBackTransaction();

                            OpenErrorBox(exc);
                        }
                    }
                    else
                    {
                        OpenMessageBox("Unable to find grid or rows to add to grid.");
                    }
                }
                catch (Exception exc)
                {
                    OpenErrorBox(exc);
                }
                revGrpRef.Clear();
            }
            else
            {
                OpenMessageBox("Unable to load all components.");
            }
            return result;
        }
        /// <summary>
        /// Review-type twin of doesInspLinkExist: it fills a throwaway link with the group code and
        /// review type key, calls LoadByID without checking the result and returns the loaded link
        /// key, which callers read as 0 for none.
        /// </summary>
        public int doesReviewLinkExist(int typeKey, string cvGroup)
        {
            IReviewTypeCodeViolationGroup crGrp = (IReviewTypeCodeViolationGroup)NewComponent("Welririx.CDR.BusinessLicense.ReviewTypeCodeViolationGroup", CurrentUser);
            crGrp.CodeViolationGroup.Code = cvGroup;
            crGrp.CodeViolationGroup = crGrp.CodeViolationGroup;
            crGrp.ReviewType.ReviewTypeKey = typeKey;
            crGrp.ReviewType = crGrp.ReviewType;
            crGrp.LoadByID();
            return (crGrp.ReviewTypeCodeViolationGroupKey);
        }

        #endregion

        /// <summary>
        /// Adds a "Code Violation Groups" child under nodeID when the user holds either the
        /// violation or the review code-violation-group right; without either it does nothing.
        /// Exceptions are shown in an error box, and the method always returns Success.
        /// </summary>
        private Result AddCodeViolationNode(int dApTypeKey, int dProcStateKey, string nodeID)
        {
            Result res = Result.Success;
            try
            {
                if (CurrentUser.HasAccess((int)LicenseAccessRightInfo.ALLOW_MANAGE_CVGROUPS_VIOLATION)
                    || CurrentUser.HasAccess((int)LicenseAccessRightInfo.ALLOW_MANAGE_CVGROUPS_REVIEW))
                {
                    // Process state key 1 gets an id built from nodeID; every other state gets an
                    // id encoding both keys and is marked as having no further children.
                    if (dProcStateKey == 1)
                    {
                        // Substring(4) drops the first four characters of nodeID, so "ABCD17"
                        // becomes "GRP_17"; an id shorter than four characters throws and is
                        // caught below.
                        TreeNodeWeb node3 = new TreeNodeWeb("GRP_" + nodeID.Substring(4), "Code Violation Groups");
                        node3.IconUrl = "none";
                        base.Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, node3, true));
                    }
                    else
                    {
                        // For example, type key 3 with process state 2 gives "PSI_3@PS2".
                        string strNodeKey = "PSI_" + dApTypeKey.ToString() + "@PS" + dProcStateKey.ToString();

                        TreeNodeWeb node1 = new TreeNodeWeb(strNodeKey, "Code Violation Groups");
                        node1.IconUrl = "none";
                        base.Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, node1, true));
                        base.Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, strNodeKey));
                    }
                }
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }

            return res;
        }

        /// <summary>
        /// Adds an "Inspections" child only for users with the violation right. Its id is "VCAT_"
        /// plus nodeID without its first four characters, and it is then marked as having no
        /// further children.
        /// </summary>
        private Result AddInspCodeViolationCategoryNode(string nodeID)
        {
            Result res = Result.Success;
            try
            {
                if (CurrentUser.HasAccess((int)LicenseAccessRightInfo.ALLOW_MANAGE_CVGROUPS_VIOLATION))
                {
                    TreeNodeWeb node1 = new TreeNodeWeb("VCAT_" + nodeID.Substring(4), "Inspections");
                    node1.IconUrl = "none";
                    base.Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, node1, true));
                    base.Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, "VCAT_" + nodeID.Substring(4)));
                }
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
            return res;
        }

        /// <summary>
        /// Adds a "Reviews" child only for users with the review right. Its id is "RCAT_" plus
        /// nodeID without its first four characters, and it is marked as having no further
        /// children.
        /// </summary>
        private Result AddReviewCodeViolationCategoryNode(string nodeID)
        {
            Result res = Result.Success;
            try
            {
                if (CurrentUser.HasAccess((int)LicenseAccessRightInfo.ALLOW_MANAGE_CVGROUPS_REVIEW))
                {
                    TreeNodeWeb node1 = new TreeNodeWeb("RCAT_" + nodeID.Substring(4), "Reviews");
                    node1.IconUrl = "none";
                    base.Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, node1, true));
                    base.Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, "RCAT_" + nodeID.Substring(4)));
                }
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
            return res;
        }

        #region Application Details

        /// <summary>
        /// Handles a tree view node being clicked.
        /// </summary>
        /// <param name="nodeID">The selected tree node id.</param>
        /// <param name="bHandled">Determines whether the selected tree node has been handled and requires no further processing.</param>
        private void LoadApplicationDetailsGrid(string nodeID, out bool bHandled)
        {
            // Set before the try and never changed, so the node is reported as handled even when
            // its id matches neither suffix or an exception is caught.
            bHandled = true;

            try
            {
                ILicenseDetailTypeCollection applDetailTypeColl = null;

                // The license type key sits between the details prefix and the application type
                // suffix. For example, with a 4-character prefix and a 3-character suffix, a
                // 10-character id gives Substring(4, 3); a non-numeric middle throws
                // FormatException, caught below.
                if (nodeID.EndsWith(m_ApplicationTypeNodeSuffix))
                {
                    // The collection is reused from CompList, or created and registered there so
                    // later clicks find the same instance.
                    applDetailTypeColl = (ILicenseDetailTypeCollection)CompList.GetByID(m_APPLICATIONDETAILTYPECOLLECTION_ID);
                    if (applDetailTypeColl == null)
                    {
                        applDetailTypeColl = (ILicenseDetailTypeCollection)NewComponent(ApplDetailTypeCollectionMoniker);
                        if (applDetailTypeColl != null)
                        {
                            CompList.Add(applDetailTypeColl, m_APPLICATIONDETAILTYPECOLLECTION_ID);
                        }
                    }
                    applDetailTypeColl.Clear();
                    // Filters the collection by license type; the process state branch below
                    // filters by AddOnProcessState instead.
                    applDetailTypeColl.LicenseType = int.Parse(nodeID.Substring(m_ApplicationDetailsNodePrefix.Length,
                        nodeID.Length - m_ApplicationDetailsNodePrefix.Length - m_ApplicationTypeNodeSuffix.Length));
                    applDetailTypeColl.Load();

                    CmdSwapView cmdSwapView;
                    // The view is swapped only after the collection has been loaded for the chosen
                    // license type.
                    this.SwapView("uccTypes", PagePath + ApplicationDetailsATPage, out cmdSwapView);
                }
                else if (nodeID.EndsWith(m_ProcessStateNodeSuffix))
                {
                    // The details group display text is saved under state key "PROCESSSTATE"
                    // before the process-state view is loaded.
                    this.SaveStateValue("PROCESSSTATE", m_DetailsGroupNodeDisplayText);

                    applDetailTypeColl = (ILicenseDetailTypeCollection)CompList.GetByID(m_APPLICATIONDETAILTYPECOLLECTION_ID);
                    if (applDetailTypeColl == null)
                    {
                        applDetailTypeColl = (ILicenseDetailTypeCollection)NewComponent(ApplDetailTypeCollectionMoniker);
                        if (applDetailTypeColl != null)
                        {
                            CompList.Add(applDetailTypeColl, m_APPLICATIONDETAILTYPECOLLECTION_ID);
                        }
                    }
                    applDetailTypeColl.Clear();
                    // Same slicing as above, but it subtracts the process state suffix length, so
                    // the middle part is read as a process state key.
                    applDetailTypeColl.AddOnProcessState = int.Parse(nodeID.Substring(m_ApplicationDetailsNodePrefix.Length,
                        nodeID.Length - m_ApplicationDetailsNodePrefix.Length - m_ProcessStateNodeSuffix.Length));
                    applDetailTypeColl.Load();

                    CmdSwapView cmdSwapView;
                    this.SwapView("uccTypes", PagePath + ApplicationDetailsPSPage, out cmdSwapView);
                }
            }
            catch (Exception exception)
            {
                OpenErrorBox(exception);
            }
        }
        #endregion
    }
}
