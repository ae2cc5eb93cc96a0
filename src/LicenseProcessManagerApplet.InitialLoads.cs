using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Welririx.CDR.CDRCommonApplet;
using Welririx.Billing;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Configuration;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Core.Util;
using Welririx.Core.Util.Logging;
using Welririx.Logging.Client;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Data;
using Welririx.UI.Web.DataBuilder;
using Welririx.UI.Web.Util;
using Welririx.Core.Expressions;

namespace Welririx.CDR.BusinessLicense
{
    public partial class LicenseProcessManagerApplet : CDRProcessManagerAppletBase
    {
        #region Rules

        #region LicenseProcessState

        /// <summary>
        /// Chooses between the endorsement and license milestone views and saves the state values
        /// later rules read. Only in Update mode can the milestone count as an endorsement, because
        /// IsUsedForEndorsement is read only there. In Create mode the license branch always runs.
        /// </summary>
        private Result InitialLoadProcessState()
        {
            Result res = Result.Success;
            // Stays false unless the mode is "Update" and the process state component is found,
            // and that false value selects the license branch below.
            bool bInitialLoadEndorsement = false;

            try
            {
                // Check for Update mode
                string currentMode = (string)GetStateValue("CurrentMode");

                ILicenseProcessState lps = ((ILicenseProcessState)CompList.GetByID(m_LicenseProcessState));

                // Endorsement Initial Load - Disable Used for Endorsement CheckBox on License Milestones (Update)
                // License Initial Load     - Hide Endorsement Milestones (Create | Update)

                if (currentMode == "Update")
                {
                    // The command runs on the client side of the page and keeps the Used for
                    // Endorsement checkbox from being edited while an existing milestone is
                    // updated.
                    Page.AddCommand(new CmdSetControlAttribute("chkUsedForEndorsement", "enabled", false));

                    NavigationBar nb = FindControl("nbLicenseProcessManagerProcessState") as NavigationBar;
                    if (nb != null)
                    {
                        // Only the first navigation item is changed, so the bar must have at least
                        // one item.
                        nb.Items[0].ViewAccessId = 5010;
                    }

                    if (lps != null)
                    {
                        bInitialLoadEndorsement = lps.IsUsedForEndorsement;
                    }
                }

                // Stays "None" unless the endorsement branch finds a linked endorsement process
                // state, and it is saved as "InitialEndorsementType" at the end.
                string endorsementType = "None";

                // This must be set before Rule_swapMilestoneEndorsement runs, because that rule
                // reads it to take the full build path and then resets it to false. The license
                // branch leaves it true.
                SaveStateValue("InitialEndorsementLoad", true);

                // Endorsement
                IEndorsementType endorseType = (IEndorsementType)CompList.GetByID(m_EndorTypeCompId);

                // Endorsement
                if (bInitialLoadEndorsement)
                {
                    // Loads the endorsement process states linked to this milestone's process
                    // state key, which tell which endorsement type the milestone belongs to.
                    IEndorsementProcessStateCollection endorsementTypeProcColl = (IEndorsementProcessStateCollection)CompList.GetByID(m_EndorTypeProcessColl);
                    if ((endorseType != null) && (endorsementTypeProcColl != null) && (lps != null))
                    {
                        endorseType.Clear();
                        endorsementTypeProcColl.Clear();
                        endorsementTypeProcColl.ProcessState = lps.ProcessStateKey;
                        res += endorsementTypeProcColl.Load();

                        // Only the first row is used because of the break. For example, two linked
                        // rows give the code of the first row's endorsement type, and later rows
                        // are ignored.
                        if (res.IsSuccess && !res.IsNoDataFound)
                        {
                            foreach (IEndorsementProcessState endorPro in endorsementTypeProcColl)
                            {
                                endorseType.EndorsementTypeKey = endorPro.EndorsementType.EndorsementTypeKey;
                                res += endorseType.LoadByKey();
                                endorsementType = endorseType.Code;
                                break;
                            }
                        }
                    }
                    // Runs even when a component was missing or no row was found, so the
                    // endorsement view is shown in those cases as well.
                    res += Rule_swapMilestoneEndorsement();
                }
                else  // License
                {
                    if (endorseType != null)
                    {
                        endorseType.Clear();
                        // The cleared endorsement type is tied to the milestone's license type so
                        // later lookups stay within that license type.
                        endorseType.LicenseType = lps.LicenseType;
                    }

                    // These two flags record whether the milestone is the license's initial or
                    // completed process state, for use when the license view is handled later.
                    SaveStateValue("InitialLicenseMilestone", lps.IsInitialProcessState);
                    SaveStateValue("FinalLicenseMilestone", lps.IsCompletedProcessState);

                    res += Rule_swapMilestoneLicense();
                }

                // Both values are saved after either branch, so later code sees the branch taken
                // and the endorsement code, which may be "None".
                SaveStateValue("InitLoadEndorsement", bInitialLoadEndorsement);
                SaveStateValue("InitialEndorsementType", endorsementType);

            }
            catch (Exception exc)
            {
                // The error box reports the exception, and res still holds whatever the steps
                // before the throw added.
                OpenErrorBox(exc);
            }

            return res;
        }

        /// <summary>
        /// Replaces the uccMilestoneInfo container with the license milestone control found under
        /// PagePath.
        /// </summary>
        private Result Rule_swapMilestoneLicense()
        {
            Result res = Result.Success;
            res += SwapView("uccMilestoneInfo", PagePath + "/LicenseProcessManagerProcessStateLicense.ascx");
            return res;
        }

        /// <summary>
        /// Shows the endorsement milestone control, fills the default status dropdown and fills the
        /// endorsement type dropdown. The first call after InitialLoadProcessState builds the
        /// dropdown from the database. Later calls replay it from alEndorsementTypes and the saved
        /// "EndorsementMilestoneStates".
        /// </summary>
        private Result Rule_swapMilestoneEndorsement()
        {
            Result res = Result.Success;
            bool bInitLoad = false;


            ILicenseProcessState lps = ((ILicenseProcessState)CompList.GetByID(m_LicenseProcessState));

            // A missing state value leaves bInitLoad false, which sends control to the replay
            // path.
            if (GetStateValue("InitialEndorsementLoad") != null)
                bInitLoad = (bool)GetStateValue("InitialEndorsementLoad");

            res += SwapView("uccMilestoneInfo", PagePath + "/LicenseProcessManagerProcessStateEndorsement.ascx");

            // The dropdowns are filled only when the view swap succeeded, because the controls
            // they use belong to the swapped-in view.
            if (res.IsSuccess)
            {
                // Config
                DropDownBox configControl = FindControl("ddbDefaultStatus") as DropDownBox;
                if (configControl != null)
                {
                    // Three fixed status items are added in the order Processing, Valid, Expired,
                    // with IDs dbis0 to dbis2, and the enum name is used as both text and value.
                    DropDownItem dI = new DropDownItem();
                    DropDownItem dI2 = new DropDownItem();
                    DropDownItem dI3 = new DropDownItem();

                    if ((dI != null) && (dI2 != null) && (dI3 != null))
                    {
                        dI.ID = "dbis0";
                        dI.Text = LicenseEndorsementStatus.Processing.ToString();
                        dI.Value = LicenseEndorsementStatus.Processing.ToString();
                        configControl.AddItem(dI);

                        dI2.ID = "dbis1";
                        dI2.Text = LicenseEndorsementStatus.Valid.ToString();
                        dI2.Value = LicenseEndorsementStatus.Valid.ToString();
                        configControl.AddItem(dI2);

                        dI3.ID = "dbis2";
                        dI3.Text = LicenseEndorsementStatus.Expired.ToString();
                        dI3.Value = LicenseEndorsementStatus.Expired.ToString();
                        configControl.AddItem(dI3);
                    }

                    // Valid and Expired are shown as stored, and every other status shows
                    // Processing. For example, an Expired milestone selects "Expired", and any
                    // value outside those two selects "Processing".
                    if ((lps.EndorsementStatus.ToString() == LicenseEndorsementStatus.Valid.ToString()) ||
                        (lps.EndorsementStatus.ToString() == LicenseEndorsementStatus.Expired.ToString()))
                    {
                        configControl.SelectedText = lps.EndorsementStatus.ToString();
                    }
                    else
                    {
                        configControl.SelectedText = LicenseEndorsementStatus.Processing.ToString();
                    }
                }

                // Endorsement
                DropDownBox endorseControl = FindControl("ddbEndorsementType") as DropDownBox;
                if (endorseControl != null)
                {
                    if (bInitLoad)
                    {
                        // The all-false state is what gets saved when no endorsement type uses
                        // this milestone as its initial or final process state.
                        ENDORSE_STATES status = ENDORSE_STATES.IInitFalse_ICompFalse_CInitFalse_CCompFalse;

                        // The field keeps the dropdown item codes in display order so the replay
                        // path can rebuild the same items. Clearing it here stops codes from an
                        // earlier build from carrying over.
                        if (alEndorsementTypes == null)
                            alEndorsementTypes = new ArrayList();
                        else
                            alEndorsementTypes.Clear();

                        ILicenseType appTypeComp = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
                        IEndorsementTypeCollection endorsementColl = (IEndorsementTypeCollection)CompList.GetByID(m_EndorTypeCollCompId);

                        if ((endorsementColl != null) && (appTypeComp != null)
                            && (lps != null))
                        {
                            string defaultSelectedText = "None";
                            // If no endorsement type links to this milestone, this default of 1 is
                            // the key loaded into endorPS at the end.
                            int endorsementProcessStateKey = 1;
                            IEndorsementProcessState endorPS = (IEndorsementProcessState)CompList.GetByID(m_EndorTypeProcess);
                            IEndorsementProcessStateCollection endorsementTypeProcessColl = (IEndorsementProcessStateCollection)CompList.GetByID(m_EndorTypeProcessColl);
                            bool bInitStateWasSelected = false;
                            bool bCompStateWasSelected = false;

                            if (res.IsSuccess)
                            {
                                // "None" is always the first item, with ID dbi0 and an empty
                                // value, and it is also recorded in alEndorsementTypes so the
                                // replay path puts it first too.
                                DropDownItem dI = new DropDownItem();

                                if (dI != null)
                                {
                                    dI.ID = "dbi" + "0";
                                    dI.Text = "None";
                                    dI.Value = "";
                                    endorseControl.AddItem(dI);
                                    alEndorsementTypes.Add("None");
                                }
                            }

                            if (res.IsSuccess && (endorPS != null) && (endorsementTypeProcessColl != null))
                            {
                                // Numbering starts at 1 because dbi0 is already taken by the
                                // "None" item.
                                int dbIndex = 1;
                                endorsementColl.LicenseType = appTypeComp.LicenseTypeKey;
                                endorsementColl.Load();
                                foreach (IEndorsementType endorsementType in endorsementColl)
                                {
                                    endorsementTypeProcessColl.Clear();
                                    endorsementTypeProcessColl.EndorsementType = endorsementType.EndorsementTypeKey;
                                    // The assignment replaces res rather than adding to it, so
                                    // after the loop res holds the result of the last collection
                                    // load.
                                    res = endorsementTypeProcessColl.Load();
                                    foreach (IEndorsementProcessState endorsementTProcessState in endorsementTypeProcessColl)
                                    {
                                        // A linked process state that matches the milestone marks
                                        // the type. If the type's initial state matches, the
                                        // initial flags are set. If its final state also matches,
                                        // status is overwritten with the completed value while
                                        // both booleans stay true. The inner break stops only this
                                        // type's scan, so a later matching type replaces the
                                        // selected code and key.
                                        if (endorsementTProcessState.ProcessState.ProcessStateKey == lps.ProcessStateKey)
                                        {
                                            if (endorsementType.InitialProcessState.ProcessStateKey == lps.ProcessStateKey)
                                            {
                                                status = ENDORSE_STATES.IInitTrue_ICompFalse_CInitTrue_CCompFalse;
                                                bInitStateWasSelected = true;
                                            }

                                            if (endorsementType.FinalProcessState.ProcessStateKey == lps.ProcessStateKey)
                                            {
                                                status = ENDORSE_STATES.IInitFalse_ICompTrue_CInitFalse_CCompTrue;
                                                bCompStateWasSelected = true;
                                            }
                                            endorsementProcessStateKey = endorsementTProcessState.EndorsementProcessStateKey;
                                            defaultSelectedText = endorsementType.Code;
                                            break;
                                        }
                                    }

                                    // Every endorsement type of the license type gets an item
                                    // whether or not it matched, with the code as both text and
                                    // value.
                                    DropDownItem dI = new DropDownItem();

                                    if (dI != null)
                                    {
                                        dI.ID = "dbi" + dbIndex;
                                        dI.Text = endorsementType.Code;
                                        dI.Value = endorsementType.Code;
                                        endorseControl.AddItem(dI);
                                        dbIndex++;
                                        alEndorsementTypes.Add(endorsementType.Code);
                                    }
                                }
                            }
                            // The code of the last matching type is selected, or "None" when no
                            // type matched.
                            endorseControl.SelectedText = defaultSelectedText;


                            if (bInitStateWasSelected)
                            {
                                CheckBox cb = FindControl("cbInitialEndorseProcessState") as CheckBox;

                                if (cb != null)
                                {
                                    cb.Checked = true;
                                }
                            }

                            if (bCompStateWasSelected)
                            {
                                CheckBox cb = FindControl("cbCompletedEndorseProcessState") as CheckBox;

                                if (cb != null)
                                {
                                    cb.Checked = true;
                                }
                            }

                            // The replay path reads this value in its switch to restore the
                            // checkbox ticks.
                            SaveStateValue("EndorsementMilestoneStates", status);

                            if (endorPS != null)
                            {
                                // Loads the matched endorsement process state, or the one with the
                                // default key 1 when nothing matched.
                                endorPS.EndorsementProcessStateKey = endorsementProcessStateKey;
                                res += endorPS.LoadByKey();
                            }
                        }

                        // Resetting the flag makes every later call take the replay path until
                        // InitialLoadProcessState sets it again.
                        SaveStateValue("InitialEndorsementLoad", false);
                    }
                    else
                    {
                        // Rebuilds the items from the saved codes with IDs dbi0, dbi1 and so on.
                        // "None" gets an empty value, just as in the build path.
                        if ((alEndorsementTypes != null) && (alEndorsementTypes.Count > 0))
                        {
                            int dbIndex = 0;
                            foreach (Object item in alEndorsementTypes)
                            {
                                DropDownItem dI = new DropDownItem();

                                if (dI != null)
                                {
                                    dI.ID = "dbi" + dbIndex;
                                    dI.Text = item.ToString();
                                    if (dI.Text == "None") dI.Value = "";
                                    else dI.Value = dI.Text;

                                    endorseControl.AddItem(dI);
                                    dbIndex++;
                                }
                            }

                            // The selection comes from the shared endorsement type component
                            // rather than from the saved list.
                            IEndorsementType endorsementType = (IEndorsementType)CompList.GetByID(m_EndorTypeCompId);

                            if ((endorsementType != null) && (lps != null))
                            {
                                // A real code (not empty, a single space or "None") with a key of
                                // 1 or less is reloaded by ID within the milestone's license type
                                // before its code is selected.
                                if ((endorsementType.Code.Length > 0) && (endorsementType.Code != " ") &&
                                    (endorsementType.Code != "None") && endorsementType.EndorsementTypeKey <= 1)
                                {
                                    endorsementType.LicenseType = lps.LicenseType;
                                    endorsementType.LoadByID();
                                }
                                endorseControl.SelectedText = endorsementType.Code;
                            }

                            // The saved state is used when present and treated as all-false
                            // otherwise. Cases whose name ends in CInitTrue tick the initial
                            // checkbox, those ending in CCompTrue tick the completed one, and
                            // those with both tick both. Any value not listed, such as the
                            // all-false default, ticks none.
                            ENDORSE_STATES status = ENDORSE_STATES.IInitFalse_ICompFalse_CInitFalse_CCompFalse;
                            if (GetStateValue("EndorsementMilestoneStates") != null)
                            {
                                status = (ENDORSE_STATES)GetStateValue("EndorsementMilestoneStates");
                            }

                            switch (status)
                            {
                                case ENDORSE_STATES.IInitFalse_ICompFalse_CInitTrue_CCompFalse:
                                case ENDORSE_STATES.IInitFalse_ICompTrue_CInitTrue_CCompFalse:
                                case ENDORSE_STATES.IInitTrue_ICompFalse_CInitTrue_CCompFalse:
                                    {
                                        CheckBox cb = FindControl("cbInitialEndorseProcessState") as CheckBox;
                                        if (cb != null)
                                        {
                                            cb.Checked = true;

                                        }
                                        break;
                                    }
                                case ENDORSE_STATES.IInitFalse_ICompFalse_CInitFalse_CCompTrue:
                                case ENDORSE_STATES.IInitFalse_ICompTrue_CInitFalse_CCompTrue:
                                case ENDORSE_STATES.IInitTrue_ICompFalse_CInitFalse_CCompTrue:
                                    {
                                        CheckBox cb = FindControl("cbCompletedEndorseProcessState") as CheckBox;
                                        if (cb != null)
                                        {
                                            cb.Checked = true;
                                        }
                                        break;
                                    }
                                case ENDORSE_STATES.IInitFalse_ICompFalse_CInitTrue_CCompTrue:
                                case ENDORSE_STATES.IInitFalse_ICompTrue_CInitTrue_CCompTrue:
                                case ENDORSE_STATES.IInitTrue_ICompFalse_CInitTrue_CCompTrue:
                                    {
                                        CheckBox cbInit = FindControl("cbInitialEndorseProcessState") as CheckBox;
                                        CheckBox cbComplete = FindControl("cbCompletedEndorseProcessState") as CheckBox;

                                        if (cbInit != null)
                                        {
                                            cbInit.Checked = true;
                                        }

                                        if (cbComplete != null)
                                        {
                                            cbComplete.Checked = true;
                                        }
                                        break;
                                    }
                            }
                        }
                    }
                }
            }

            return res;
        }

        #endregion

        #region FeeSetup / FeeGroup

        /// <summary>
        /// Only the milestone context is affected: there the process state edit box is disabled.
        /// The method always returns Success.
        /// </summary>
        private Result DisableAddOn()
        {
            Result res = Result.Success;

            if (IsMileStone)
            {
                EditBox ebPS = FindControl("ebProcessState") as EditBox;
                if (ebPS != null)
                {
                    ebPS.Enabled = false;
                }
            }

            return res;
        }

        /// <summary>
        /// The page must be a LicenseFeeStandard, or feeSetupPage is null and the first FindControl
        /// call on it throws into the catch below.
        /// </summary>
        private Result InitialLoadFeeSetup(bool bAddOn)
        {
            Result res = Result.Success;
            try
            {
                res += DisableAddOn();

                string currentMode = (string)GetStateValue("CurrentMode");

                LicenseFeeStandard feeSetupPage = this.Page as LicenseFeeStandard;

                // Check for Update mode
                if (currentMode == "Update")
                {
                    // Either value of bAddOn sets the first navigation item's view access id to
                    // 4952.
                    if (bAddOn)
                    {
                        NavigationBar nb = feeSetupPage.FindControl("nbFeeSetup") as NavigationBar;
                        if (nb != null)
                        {
                            nb.Items[0].ViewAccessId = 4952;
                        }
                    }
                    else
                    {
                        NavigationBar nb = feeSetupPage.FindControl("nbFeeSetup") as NavigationBar;
                        if (nb != null)
                        {
                            nb.Items[0].ViewAccessId = 4952;
                        }
                    }
                }

	            // The code edit box, named by m_CODEControl, and the delinquency exempt checkbox
	            // are shown only when the "CDR Billing" server license has been purchased.
	            // Otherwise they keep whatever visibility the page gives them.
	            if (CurrentUser.HasPurchasedServerLicense("CDR Billing"))
                {
                    EditBox eb = feeSetupPage.FindControl(m_CODEControl) as EditBox;
                    if (eb != null)
                    {
                        eb.Visible = true;
                    }

                    CheckBox cb = feeSetupPage.FindControl("cbDelinquencyExempt") as CheckBox;
                    if (cb != null)
                    {
                        cb.Visible = true;
                    }
                }
            }
            catch (Exception exc)
            {
                OpenErrorBox(exc);
            }
            return res;
        }

        /// <summary>
        /// This view uses its own mode key, "CurrentStatusCheckMode", rather than "CurrentMode".
        /// </summary>
        private Result InitialLoadProcessStateStatusCheck()
        {
            Result res = Result.Success;

            try
            {
                // Resets the shared next-status-check key to 0 on every initial load of this view.
                NextProcessStateStatusCheckKey = 0;

                string currentMode = (string)GetStateValue("CurrentStatusCheckMode");

                // Check for Update mode
                if (currentMode == "Update")
                {
                    NavigationBar nb = FindControl("nbLicenseProcessStateStatusCheck") as NavigationBar;
                    if (nb != null)
                    {
                        nb.Items[0].ViewAccessId = 5019;
                    }
                }

                var statusCheckComp = (IProcessStateStatusCheck)CompList.GetByID(m_LicenseProcessStateStatusCheck);

                if (statusCheckComp != null)
                {
                    // The view is switched to match the current check type, and this result
                    // replaces res.
                    res = CheckTypeSwap(statusCheckComp.CheckType);
                }

                // The enumeration utility supplies the display texts that the remove commands
                // match against the dropdown entries.
                EnumerationUtil eU = ServerApplication.EnumerationsConfig.GetEnumerationUtil(typeof(LicenseProcessStateCheckType));

                IProcessStateStatusCheck lpssc = (IProcessStateStatusCheck)CompList.GetByID(m_LicenseProcessStateStatusCheck);
                // Endorse-count checks are removed only when the component exists and its process
                // state is not used for endorsement. A missing component leaves the option in
                // place.
                if ((lpssc != null) && (lpssc.ProcessState.IsUsedForEndorsement == false))
                {


                    DropDownBox ddb = FindControl(GetDecoratedName("ddbStatusChecks")) as DropDownBox;

                    if (ddb != null)
                    {
                        Page.AddCommand(new CmdRemoveDropDownSelection("ddbStatusChecks", eU.GetDisplayText(LicenseProcessStateCheckType.EndorseCount)));
                    }
                }

                // The violation-validated option is offered only to users with the "CDR Code
                // Enforcement" license.
                if (!CurrentUser.HasLicense("CDR Code Enforcement"))
                {
                    Page.AddCommand(new CmdRemoveDropDownSelection("ddbStatusChecks", eU.GetDisplayText(LicenseProcessStateCheckType.ViolationValidated)));
                }

            }
            catch (Exception exc)
            {
                OpenErrorBox(exc);
            }

            return res;
        }

        /// <summary>
        /// In Update mode the fee group name box is disabled and the first navigation item gets
        /// RenameFeeGroupAccessID. The page must be a LicenseFeeGroup for the lookups to work.
        /// </summary>
        private Result InitialLoadFeeGroup()
        {
            Result res = Result.Success;

            try
            {
                string currentMode = (string)GetStateValue("CurrentMode");

                // Check for Update mode
                if (currentMode == "Update")
                {
                    LicenseFeeGroup feeGroupPage = this.Page as LicenseFeeGroup;
                    EditBox ebFeeGroup = (EditBox)feeGroupPage.FindControl("ebFeeGroup");
                    if (ebFeeGroup != null)
                    {
                        ebFeeGroup.Enabled = false;
                    }

                    NavigationBar nb = feeGroupPage.FindControl("nbFeeGroup") as NavigationBar;
                    if (nb != null)
                    {
                        nb.Items[0].ViewAccessId = RenameFeeGroupAccessID;
                    }
                }
            }
            catch (Exception exc)
            {
                OpenErrorBox(exc);
            }

            return res;
        }
        #endregion

        #region ApplicationType
        /// <summary>
        /// Here "CurrentMode" is unboxed as a LicensePageMode rather than a string. A state value
        /// of another type makes the cast throw into the catch below.
        /// </summary>
        private Result InitialLoadApplicationTypeData()
        {
            Result res = Result.Success;
            string strAction = string.Empty;

            try
            {
                LicensePageMode currentMode = (LicensePageMode)GetStateValue("CurrentMode");

                // Check for Update mode
                if (currentMode == LicensePageMode.Update)
                {
                    NavigationBar nb = FindControl("nbCreateLicenseApplType") as NavigationBar;
                    if (nb != null)
                    {
                        nb.Items[0].ViewAccessId = 4893;
                    }

                    if (GetStateValue("Action") != null)
                    {
                        // The category box is shown only for the exact, case-sensitive action
                        // "Clone" in Update mode.
                        strAction = Converter.CastToString(GetStateValue("Action"));

                        if (strAction.Equals("Clone"))
                        {
                            EditBox cboxCategory = FindControl("ebCategory") as EditBox;

                            if (cboxCategory != null)
                            {
                                cboxCategory.Visible = true;
                            }
                        }
                    }
                }

	            // Under the billing license the bill type box becomes visible and required. In
	            // Update mode it stays editable only while an application is being cloned.
	            if (CurrentUser.HasPurchasedServerLicense("CDR Billing"))
                {
                    ILicenseType lTypeComp = ((ILicenseType)CompList.GetByID(m_AppTypeCompId));
                    IBillType billTypeComp = (IBillType)CompList.GetByID(m_BillTypeCompId);

                    EditBox ebBillType = FindControl("ebBillType") as EditBox;
                    if (ebBillType != null)
                    {
                        ebBillType.Visible = true;
                        ebBillType.Required = true;

                        if (currentMode == LicensePageMode.Update)
                        {
                            ebBillType.Enabled = IsCloningApplication;
                        }

                        // The bill type component is loaded only for a key above 1, so the box can
                        // show the bill type already stored on the license type.
                        if ((lTypeComp != null) && (lTypeComp.BillTypeKey > 1))
                        {
                            billTypeComp.BillTypeKey = lTypeComp.BillTypeKey;
                            billTypeComp.LoadByKey();
                        }

                        // The account type dropdown is shown only when the bill type box was
                        // found.
                        DropDownBox ddbAccountType = FindControl("ddbAccountType") as DropDownBox;
                        if (ddbAccountType != null)
                        {
                            ddbAccountType.Visible = true;
                        }
                    }

                    // The responsible account holder dropdown is configured whenever the billing
                    // license is present, whether or not the bill type box exists.
                    res += SetRespAccountHolderDropDownProperties(RespAccountHolderDDBCtrlId);
                }
            }
            catch (Exception exc)
            {
                OpenErrorBox(exc);
            }

            return res;
        }


        /// <summary>
        /// Load billing billtype
        /// </summary>
        /// <returns></returns>
        private Result LoadCDRBillTypes()
        {
            Result res = Result.Success;

            // Fills ddlBillType from a query on Billing.BillType restricted to BillingFamily equal
            // to 1. Nothing happens if the dropdown is not on the page.
            DropDownBox ddBillType = FindControl("ddlBillType") as DropDownBox;
            if (ddBillType != null)
            {
                SqlBuilder sqlBuilder = new SqlBuilder(CurrentUser.UserInfo.UsersDefaultProvider);
                sqlBuilder.InitializeQuery();

                // Part of CDR
                DBOperativeCollection dboC = new DBOperativeCollection();
                dboC.Add(new IDOperativeByCommonID("Billing", "BillType.BillingFamily", ComparisonOperator.EqualTo, 1));
                if (dboC.Count > 0)
                {
                    sqlBuilder.SetAllWhereOperatives(dboC);
                }

                sqlBuilder.AddTableToQuery("Billing", "BillType");
                sqlBuilder.AddSelectColumn("Billing", "BillType.BillTypeKey");
                sqlBuilder.AddSelectColumn("Billing", "BillType.BillType");

                DataSetPager dsP;
                // The query result replaces res, and a null pager leaves the dropdown unchanged.
                res = sqlBuilder.ExecuteSql(out dsP);

                if (dsP != null)
                {
                    Welririx.Core.Data.Paging.DataTablePager dtPager = dsP.Tables[0];
                    foreach (DataRow row in dtPager.Rows)
                    {
                        DropDownItem dI = new DropDownItem();

                        if (dI != null)
                        {
                            // Column 0 is BillTypeKey and column 1 is the BillType name, matching
                            // the order of the select columns. The key serves as both item ID and
                            // value.
                            dI.ID = row[0].ToString();
                            dI.Text = row[1].ToString();
                            dI.Value = row[0].ToString();
                        }

                        ddBillType.AddItem(dI);
                    }
                }
            }

            return res;
        }
        #endregion

        #region Data Ref : StatusCode

        /// <summary>
        /// The code in the grid's first added row is valid only if a status code with that code
        /// loads and no existing link already uses it. oStatus is always assigned, even when
        /// invalid. Example: a loadable code not among the links returns true; one already linked
        /// returns false with STATUSCODEEXISTS; one that does not load returns false with
        /// INVALIDSTATUSCODE, each shown at grid!gcCode.
        /// </summary>
        private bool ValidateStatusCode(GridState grid, out IStatusCode oStatus, IStatusCodeLinkCollection statusCodes)
        {
            Result res = Result.Success;
            bool validCode = false;
            string strControlBase = grid.ID + "!gcCode";

            oStatus = (IStatusCode)NewComponent("Welririx.CDR.BusinessLicense.StatusCode");
            if (oStatus != null)
            {
                oStatus.Code = (string)grid.AddedRows[0].Cells["gcCode"].Value;
                res = oStatus.Load();

                if (res.IsSuccess && !res.IsNoDataFound)
                {
                    validCode = true;
                    if (statusCodes != null && statusCodes.Count > 0)
                    {
                        foreach (IStatusCodeLink link in statusCodes)
                        {
                            if (link.StatusCode.Code == oStatus.Code)
                            {
                                validCode = false;
                                SetValidationMessage(strControlBase, STATUSCODEEXISTS);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    SetValidationMessage(strControlBase, INVALIDSTATUSCODE);
                }
            }
            return validCode;
        }

        /// <summary>
        /// Adds a status code link to the current license type. A failed validation leaves res as
        /// Success, and the user sees the validation message on the grid instead.
        /// </summary>
        public Result OnAddStatusCode()
        {
            Result res = Result.Success;

            ILicenseType licenseTypeComp = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
            IStatusCode statusCode = (IStatusCode)NewComponent("Welririx.CDR.BusinessLicense.StatusCode");

            GridState gStatusCodes = (GridState)GetControlValue(GetDecoratedName("gStatusCodes"));
            // The statusCode created above passes the null check, and ValidateStatusCode then
            // replaces it through its out parameter.
            if ((gStatusCodes != null) && (licenseTypeComp != null) && (statusCode != null) && ValidateStatusCode(gStatusCodes, out statusCode, licenseTypeComp.StatusCodes))
            {
                IStatusCodeLink statusLink = (IStatusCodeLink)NewComponent("Welririx.CDR.BusinessLicense.StatusCodeLink");
                if ((statusCode != null) && (statusLink != null))
                {
                    // The code is read again from the same added row that the validation checked.
                    statusCode.Code = (string)gStatusCodes.AddedRows[0].Cells["gcCode"].Value;

                    statusLink.LicenseTypeKey.LicenseTypeKey = licenseTypeComp.LicenseTypeKey;
                    statusLink.LicenseTypeKey.LoadByKey();

                    statusLink.StatusCode.Code = statusCode.Code;
                    statusLink.StatusCode.LoadByID();

                    // The link is persisted first and added to the in-memory collection only on
                    // success. The grid is refreshed only when both steps succeed.
                    res += statusLink.AddStatusLink();

                    if (res.IsSuccess)
                    {
                        res += licenseTypeComp.StatusCodes.Add(statusLink);

                        if (res.IsSuccess)
                        {
                            gStatusCodes.Refresh(true);
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Removes the link whose code equals the grid's first deleted key. The delete is persisted
        /// before the link is removed from the collection, and each step replaces res.
        /// </summary>
        public Result OnDeleteStatusCode()
        {
            Result res = Result.Success;

            ILicenseType licenseTypeComp = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
            GridState gStatusCodes = (GridState)GetControlValue(GetDecoratedName("gStatusCodes"));
            IStatusCodeLink statusLinkToDelete = null;

            if ((gStatusCodes != null) && (licenseTypeComp != null))
            {
                foreach (IStatusCodeLink statusLink in licenseTypeComp.StatusCodes)
                {
                    if (statusLink.StatusCode.Code == ((string)gStatusCodes.DeletedKeys[0]))
                    {
                        statusLinkToDelete = statusLink;
                        break;
                    }
                }

                if (statusLinkToDelete != null)
                {
                    res = statusLinkToDelete.DeleteStatusLink();

                    if (res.IsSuccess)
                    {
                        res = licenseTypeComp.StatusCodes.Remove(statusLinkToDelete);
                    }
                }
            }

            // The grid is refreshed whether or not a link was found or deleted.
            gStatusCodes.Refresh(true);

            return res;
        }

        /// <summary>
        /// When the popup returns a GridState and the session names a source control, the selected
        /// key is written into that control as text. A null selection leaves the control unchanged.
        /// </summary>
        public Result StatusCodePopupClosed(params object[] val)
        {
            Result res = Result.Success;
            if (val != null && VContext.Session[SessionPopupSource] != null && val.Length > 0 && val[0] is GridState)
            {
                GridState gd = val[0] as GridState;
                if (gd.SelectedKey != null)
                {
                    SetControlValue(VContext.Session[SessionPopupSource] as string, gd.SelectedKey.ToString());
                }
            }

            return res;
        }
        #endregion
        #endregion
    }
}
