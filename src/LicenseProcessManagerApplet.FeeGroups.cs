/*
 * Handles the fee and inspection actions of the license process manager: adding and saving fee
 * types, adding, updating and deleting fee groups, picking a fee from the fee library popup, and
 * linking inspection types to code violation groups. Handlers share components through CompList
 * under fixed IDs such as m_FeeType, m_FeeGroup, m_AppTypeCompId and m_InspTypeCVGroupId. They
 * also share page state through SaveStateValue keys such as "CurrentPage", "CurrentMode" and
 * "PROCESSSTATE". An On... handler usually prepares a component, records state and opens a modal
 * page. The matching Save or Update method later reads the same CompList component back and
 * persists it inside a transaction. Popup handlers call a child applet with a callback that
 * receives the selected GridState.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Security;
using Welririx.Core.PackageHelper;
using Welririx.Core.Business;
using Welririx.CDR;
using Welririx.UI.Web;
using Welririx.UI.Web.Validations;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.CDR;
using Welririx.Common.DataTransfer;
using System.Data.SqlClient;
using Welririx.Core.NotesService;
using Welririx.CDR.CDRCommonApplet;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	///   Provides the core functionality for the LicenseProcessManager.aspx
	///   page.
	/// </summary>
	/// <remarks>
	///   This class manages the navigation around the License Process Manager.  
	/// </remarks>
	public partial class LicenseProcessManagerApplet : CDRProcessManagerAppletBase
	{
        #region Fee Treeview
        public Result OnAddFeeType()
        {
            Result iResult = Result.Success;

            try
            {
                TreeSelectionState mytree = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                // With no tree selection there is nothing to act on, so the handler returns
                // Success without opening anything.
                if (mytree == null) { return iResult; }

                ILicenseType appType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
                // The license type component must be in CompList for the branches below and for
                // SaveFeeType. If it is absent, a new one is created and registered under
                // m_AppTypeCompId.
                if (appType == null)
                {//TFS 1294
                    appType = (ILicenseType)NewComponent(ApplicationTypeMoniker);
                    CompList.Add(appType, m_AppTypeCompId);
                }

                // The license type key is the text between the 3-character prefix and the first
                // "@". For example, "AF_12@@x" gives IndexOf("@") = 5, so Substring(3, 2) = "12"
                // and the key is 12.
                if (mytree.ActionNodeId.StartsWith("AF_"))//AF_@@Welririx.CDR.BusinessLicense.LicenseType
                {
                    // int.Parse throws if that text is not numeric. The exception is caught at the
                    // end of the method and shown in an error box.
                    appType.LicenseTypeKey = int.Parse(mytree.ActionNodeId.Substring(3, mytree.ActionNodeId.IndexOf("@") - 3));
                    IFeeType feeType = (IFeeType)NewComponent("Welririx.CDR.BusinessLicense.FeeType");
                    // Any earlier fee type is removed first, so m_FeeType refers only to the new
                    // component that the modal page will edit.
                    CompList.RemoveByID(m_FeeType);
                    CompList.Add(feeType, m_FeeType);
                    feeType.LicenseType.LicenseTypeKey = int.Parse(mytree.ActionNodeId.Substring(3, mytree.ActionNodeId.IndexOf("@") - 3));

                    SaveStateValue("PROCESSSTATE", "Fees");
                    // When IsMileStone is false, SaveFeeType reloads FeeTypes by license type
                    // only, without a process state filter.
                    IsMileStone = false;
                    SaveStateValue("CurrentPage", "LicenseFeeStandard.aspx");
                    SaveStateValue("CurrentMode", "Add");
                    iResult = OpenModalWindow(PagePath + "/LicenseFeeStandard.aspx", 590, 386, "Fee Type");
                }
                else if (mytree.ActionNodeId.EndsWith("@FS"))//fee group node: <code>@FS
                {
                    IFeeType feeType = (IFeeType)NewComponent("Welririx.CDR.BusinessLicense.FeeType");
                    CompList.RemoveByID(m_FeeType);
                    CompList.Add(feeType, m_FeeType);
                    feeType.FeeGroup.Code = mytree.ActionNodeId.Substring(0, mytree.ActionNodeId.LastIndexOf("@FS"));

                    SaveStateValue("PROCESSSTATE", "Fees");
                    IsMileStone = false;
                    SaveStateValue("CurrentPage", "LicenseFeeStandard.aspx");
                    SaveStateValue("CurrentMode", "Add");
                    iResult = OpenModalWindow(PagePath + "/LicenseFeeStandard.aspx", 590, 386, "Fee Type");
                }
                else
                {//AF_@@1@@9@@Welririx.CDR.BusinessLicense.ProcessState
                    // This branch expects a "*" between the process state key and the license type
                    // key, with the type key ending at the first "@". For example, "abc5*12@x"
                    // gives stateKey = Substring(3, 1) = 5, then iIndexOfApptype = 5, and typeKey
                    // = Substring(5, 2) = 12.
                    int stateKey = int.Parse(mytree.ActionNodeId.Substring(3, mytree.ActionNodeId.IndexOf("*") - 3));
                    int iIndexOfApptype = mytree.ActionNodeId.IndexOf("*") + 1;
                    int typeKey = int.Parse(mytree.ActionNodeId.Substring(iIndexOfApptype, mytree.ActionNodeId.IndexOf("@") - iIndexOfApptype));

                    appType.LicenseTypeKey = typeKey;
                    appType.FeeTypes.LicenseType = typeKey;
                    appType.FeeTypes.AddOnProcessState = stateKey;

                    // Loads the fee types of this license type at this process state. iResult is
                    // overwritten by the process state load below, so a failure here does not stop
                    // the flow.
                    iResult = appType.FeeTypes.Load();

                    IFeeType fee = (IFeeType)Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.FeeType", null, CurrentUser);
                    CompList.RemoveByID(m_FeeType);
                    CompList.Add(fee, m_FeeType);
                    // The new fee type is cleared before the keys are set, so only the values
                    // assigned below carry into the modal page.
                    fee.Clear();
                    fee.AddOnProcessState.ProcessStateKey = stateKey;
                    fee.LicenseType.LicenseTypeKey = typeKey;
                    fee.FeeTypeKey = 1;
                    fee.FeeLibraryType.CDRProductFamily = CDRProductFamily.CDRBusinessLicensing;
                    // The process state must load by key before the modal opens. If it fails, the
                    // failing result is returned and no window is shown.
                    iResult = fee.AddOnProcessState.LoadByKey();

                    if (iResult.IsSuccess)
                    {
                        // When IsMileStone is true, SaveFeeType filters its reload of FeeTypes by
                        // this fee type's process state.
                        IsMileStone = true;
                        SaveStateValue("PROCESSSTATE", "Fees");
                        SaveStateValue("CurrentPage", "LicenseFeeStandard.aspx");
                        SaveStateValue("CurrentMode", "Add");
                        iResult = OpenModalWindow(PagePath + "/LicenseFeeStandard.aspx", 590, 386, "Fee Type");
                    }
                }
            }
            catch (System.Exception iExc)
            {
                // Any exception, including a parse failure on a malformed node ID, is shown to the
                // user. The method then returns the last result it assigned.
                OpenErrorBox(iExc);
            }

            return iResult;
        }

        /// <summary>
        /// Persists the fee type that OnAddFeeType placed under m_FeeType, together with an access
        /// group, in one named transaction. The method does nothing and returns Success if either
        /// the license type or the fee type component is missing.
        /// </summary>
        public Result SaveFeeType()
        {
            Result iResult = Result.Success;
            try
            {
                // The licensetype key should have been set in the component
                ILicenseType appType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
                if (appType != null)
                {
                    IFeeType feeType = (IFeeType)CompList.GetByID(m_FeeType);
                    if (feeType != null)
                    {
                        //load keys since the key fields are empty
                        feeType.LicenseType.LicenseTypeKey = appType.LicenseTypeKey;
                        // An empty or single-space code means no process state was chosen, so the
                        // link is cleared. Otherwise the process state is loaded under the current
                        // license type, so its keys are filled before Add.
                        if (feeType.AddOnProcessState.Code.Length == 0 || feeType.AddOnProcessState.Code.CompareTo(" ") == 0)
                        {
                            feeType.AddOnProcessState.Clear();
                        }
                        else
                        {
                            feeType.AddOnProcessState.LicenseType.LicenseTypeKey = appType.LicenseTypeKey;
                            feeType.AddOnProcessState.LicenseType.LoadByKey();
                            feeType.AddOnProcessState.Load();
                        }
                        feeType.ProcessCollectionsRecursively = true;

                        //delete the conditions when user selected nothing since "Select One" is a place holder with space
                        if (feeType.AddOnConditionFormula.HandlerDisplayName.Length == 0 || feeType.AddOnConditionFormula.HandlerDisplayName.CompareTo(" ") == 0)
                        {
                            feeType.AddOnConditionFormula.Clear();
                        }

                        // The transaction name "SaveFeeType" must match in the commit and rollback
                        // calls below.
                        feeType.BeginTransaction("SaveFeeType");
                        iResult = feeType.Add();
                        if (iResult.IsSuccess)
                        {
                            // The access group is created inside the same transaction. If it
                            // fails, the fee type insert is rolled back with it. The += operator
                            // combines the two results.
                            iResult += CreateFeeTypeAccessGroup(ref feeType);
                            if (!iResult.IsSuccess)
                            {
                                // A failed access group leaves IsClean unchanged, so the window is
                                // not marked clean.
                                feeType.RollBackTransaction("SaveFeeType");
                            }
                            else
                            {
                                feeType.CommitTransaction("SaveFeeType");

                                // After the commit, the license type's FeeTypes collection is
                                // reloaded with the same filters used when the fee type was
                                // started. It is filtered by license type, and also by process
                                // state when IsMileStone is set.
                                appType.FeeTypes.Clear();
                                appType.FeeTypes.LicenseType = feeType.LicenseType.LicenseTypeKey;
                                if (IsMileStone)
                                {
                                    appType.FeeTypes.AddOnProcessState = feeType.AddOnProcessState.ProcessStateKey;
                                }

                                iResult += appType.FeeTypes.Load();

                                // The grid is found by a partial control ID and is only refreshed
                                // if it exists on the current page.
                                GridState gridFeeTypes = (GridState)GetControlValueContaining("gridFeeTypes");
                                if (gridFeeTypes != null)
                                {
                                    gridFeeTypes.Refresh(true);
                                }

                                // to close the window because you might want to add another activityfeetype
                                IsClean = true;
                            }
                        }
                        else
                        {
                            // The fee type Add failed, so the transaction is rolled back and the
                            // failing result is returned.
                            feeType.RollBackTransaction("SaveFeeType");
                        }
                    }
                }
            }
            catch (System.Exception iExc)
            {
                OpenErrorBox(iExc);
            }

            return iResult;
        }



        /// <summary>
        /// Replaces any fee group component in CompList with a new, empty one. It then opens
        /// LicenseFeeGroup.aspx in Add mode, and SaveFeeGroup later saves what the user enters.
        /// </summary>
        public Result OnAddFeeGroup()
        {
            Result iResult = Result.Success;

            try
            {
                IFeeGroup feeGroup = (IFeeGroup)CompList.GetByID(m_FeeGroup);
                if (feeGroup != null)
                {
                    // The old instance is removed so that m_FeeGroup refers only to the new
                    // component.
                    CompList.Remove(feeGroup, m_FeeGroup);
                }

                //new fee group instance
                feeGroup = (IFeeGroup)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.FeeGroup", null, CurrentUser); 
                // If component creation returns null, nothing is registered, but the modal window
                // still opens.
                if (feeGroup != null)
                {
                    CompList.Add(feeGroup, m_FeeGroup);
                }

                SaveStateValue("CurrentPage", "LicenseFeeGroup.aspx");
                SaveStateValue("CurrentMode", "Add");
                iResult = OpenModalWindow(PagePath + "/LicenseFeeGroup.aspx", 800, 636, "Fee Group");
            }
            catch (System.Exception iExc)
            {
                OpenErrorBox(iExc);
            }

            return iResult;
        }

        /// <summary>
        /// Inserts the fee group edited on LicenseFeeGroup.aspx inside a transaction. On success,
        /// it rebuilds the child nodes of the fee schedules node so the new group appears in the
        /// tree. A tree selection is still required, although its node is not used.
        /// </summary>
        public Result SaveFeeGroup()
        {
            Result iResult = Result.Success;
            try
            {
                TreeSelectionState mytree = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (mytree == null) { return iResult; }

                // The new group is shown by repopulating the fixed fee schedules node, not the
                // node the user clicked.
                string nodeId = m_FEESCHEDULES_ID;

                //get fee group component
                IFeeGroup feeGroup = (IFeeGroup)CompList.GetByID(m_FeeGroup);
                if (feeGroup != null)
                {
                    feeGroup.BeginTransaction();
                    iResult = feeGroup.Add();
                    if (iResult.IsSuccess)
                    {
                        feeGroup.CommitTransaction();
                        iResult = PopulateChildNodes(nodeId);
                        IsClean = true;
                    }
                    else
                    {
                        // On failure the insert is rolled back and IsClean stays unset. The
                        // failing result is also returned to the caller.
                        feeGroup.RollBackTransaction();
                        OpenMessageBox("Failed to add a new fee group.");
                    }
                }

                // CurrentPage is reset to the tree page whatever the outcome, including when no
                // fee group component exists.
                SaveStateValue("CurrentPage", "LicenseFeeScheduleTree.aspx");
            }
            catch (System.Exception iExc)
            {
                OpenErrorBox(iExc);
            }

            return iResult;
        }

        public Result OnDeleteFeeGroup()
        {
            Result iResult = Result.Success;

            try
            {
                TreeSelectionState mytree = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                // With no tree selection there is nothing to delete, so Success is returned.
                if (mytree == null) { return iResult; }

                //get the fee group key
                string feeGroupNodeId = mytree.ActionNodeId;

                //If there are any child nodes within the group then 
                //the user should remove those nodes first.
                if (this.CheckFeeNodes(feeGroupNodeId))
                {
                    OpenMessageBox("Remove the child nodes before deleting this fee group.");
                    return iResult;
                }

                //set the fee group key first
                IFeeGroup feeGroup = (IFeeGroup)NewComponent("Welririx.CDR.BusinessLicense.FeeGroup");

                // A group code is derived the same way as in OnAddFeeType. If the ID lacks "@FS",
                // LastIndexOf returns -1 and Substring throws. That exception is caught below.
                if (feeGroup != null)
                {
                    feeGroup.Code = feeGroupNodeId.Substring(0, feeGroupNodeId.LastIndexOf("@FS"));
                    iResult = feeGroup.LoadByID();
                    // NoDataFound counts as a success Result, so it is checked separately to make
                    // sure the group really exists before deleting it.
                    if (iResult.IsSuccess && iResult != Result.NoDataFound)
                    {
                        feeGroup.BeginTransaction();
                        iResult = feeGroup.Delete();
                        if (iResult.IsSuccess)
                        {
                            feeGroup.CommitTransaction();
                            // The tree node is removed on the page only after the delete is
                            // committed.
                            Page.AddCommand(new CmdTreeDeleteNode(m_PROCESSMANAGER_TREE_ID, feeGroupNodeId));
                        }
                        else
                        {
                            feeGroup.RollBackTransaction();
                            OpenMessageBox("Failed to delete the selected fee group.");
                        }
                    }
                    else
                    {
                        OpenMessageBox("Couldn't find the selected fee group in the system.");
                    }
                }
            }
            catch (System.Exception iExc)
            {
                OpenErrorBox(iExc);
            }

            return iResult;
        }

        /// <summary>
        /// Loads the clicked fee group into the m_FeeGroup component and opens LicenseFeeGroup.aspx
        /// in Update mode. UpdateFeeGroup saves the result. This uses the component already in
        /// CompList, so nothing happens if none has been registered. A group that still has fees is
        /// refused, as in OnDeleteFeeGroup.
        /// </summary>
        public Result OnUpdateFeeGroup()
        {
            Result iResult = Result.Success;

            try
            {
                TreeSelectionState mytree = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (mytree == null) { return iResult; }

                string feeGroupNodeId = mytree.ActionNodeId;

                //-- If there are any child nodes within the group then the user should remove
                //-- those nodes first.
                if (this.CheckFeeNodes(feeGroupNodeId))
                {
                    OpenMessageBox("The selected fee group has fee(s).");
                    return iResult;
                }


                //set the Fee Group code first
                IFeeGroup feeGroup = (IFeeGroup)CompList.GetByID(m_FeeGroup);
                if (feeGroup != null)
                {
                    // The code is taken from the text before the last "@FS". For example,
                    // "LIC01@FS" gives "LIC01".
                    feeGroup.Code = feeGroupNodeId.Substring(0, feeGroupNodeId.LastIndexOf("@FS"));
                    iResult = feeGroup.LoadByID();
                    // As in the delete handler, a success result with no data is treated as not
                    // found.
                    if (iResult.IsSuccess && iResult != Result.NoDataFound)
                    {
                        SaveStateValue("CurrentPage", "LicenseFeeGroup.aspx");
                        SaveStateValue("CurrentMode", "Update");
                       iResult= OpenModalWindow(PagePath + "/LicenseFeeGroup.aspx", 800, 636, "Fee Group");
                    }
                    else
                    {
                        OpenMessageBox("Failed to load the selected fee group");
                    }
                }

            }
            catch (System.Exception iExc)
            {
                OpenErrorBox(iExc);
            }

            return iResult;
        }


        /// <summary>
        /// Saves the edited fee group inside a transaction and refreshes its tree node. The node is
        /// deleted and then added again with the new label rather than edited in place. The node ID
        /// comes from the current tree selection, so that selection must still be the node opened
        /// in OnUpdateFeeGroup.
        /// </summary>
        public Result UpdateFeeGroup()
        {
            Result iResult = Result.Success;
            try
            {
                TreeSelectionState mytree = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (mytree == null) { return iResult; }

                string feeGroupNodeId = mytree.ActionNodeId;

                //get the fee group component
                IFeeGroup feeGroup = (IFeeGroup)CompList.GetByID(m_FeeGroup);
                if (feeGroup != null)
                {
                    feeGroup.BeginTransaction();
                    iResult = feeGroup.Update();
                    if (iResult.IsSuccess)
                    {
                        feeGroup.CommitTransaction();

                        //remove the tree node
                        Page.AddCommand(new CmdTreeDeleteNode(m_PROCESSMANAGER_TREE_ID, feeGroupNodeId));

                        //add the tree node with the latest data
                        String description = "";
                        // The node label is "Code - Description" when a description exists,
                        // otherwise just the code. For example, code "LIC01" with description
                        // "Retail" gives the label "LIC01 - Retail".
                        if (feeGroup.Description.Length > 0)
                        {
                            description = feeGroup.Code + " - " + feeGroup.Description;
                        }
                        else
                        {
                            description = feeGroup.Code;
                        }

                        // The node is re-added under the group code, so the tree shows the latest
                        // saved data.
                        AddFeeGroupTreeCommands(description, feeGroup.Code);
                        IsClean = true;
                    }
                    else
                    {
                        // If the update fails, it is rolled back and the old tree node stays in
                        // place.
                        feeGroup.RollBackTransaction();
                        OpenMessageBox("Failed to update the fee group");
                    }

                }

                SaveStateValue("CurrentPage", "LicenseFeeScheduleTree.aspx");
            }
            catch (System.Exception iExc)
            {
                OpenErrorBox(iExc);
            }

            return iResult;
        }

        /// <summary>
        /// Maps the page name stored in "CurrentPage" to a fee class. The fee library popup uses
        /// this class to filter its list. Any page name not listed returns
        /// default(ApplicationFeeType), the enum's zero value.
        /// </summary>
        private ApplicationFeeType GetFeeTypeClass()
        {
            ApplicationFeeType iFeeTypeClass = default(ApplicationFeeType);
            string strCurrentPage = (string)GetStateValue("CurrentPage");
            if (strCurrentPage.CompareTo("LicenseFeeStandard.aspx") == 0)
            {
                iFeeTypeClass = ApplicationFeeType.Standard;
            }
            else if (strCurrentPage.CompareTo("LicenseFeeAtCost.aspx") == 0)
            {
                iFeeTypeClass = ApplicationFeeType.AtCost;
            }
            else if (strCurrentPage.CompareTo("LicenseFeeInitialDeposit.aspx") == 0)
            {
                iFeeTypeClass = ApplicationFeeType.InitialDeposit;
            }
            else if (strCurrentPage.CompareTo("LicenseFeeAdditionalDeposit.aspx") == 0)
            {
                iFeeTypeClass = ApplicationFeeType.AdditionalDeposit;
            }
            return iFeeTypeClass;
        }

        /// <summary>
        /// Opens the fee library popup. It passes the product family, the current fee class, and
        /// the code and description typed so far, so the popup can start from them.
        /// OnFeeLibraryPopupClosed receives the selection.
        /// </summary>
        public Result OnFeeLibraryPopup()
        {
            Result iResult = Result.Success;

            string strCode = "";
            string strDescription = "";
            ApplicationFeeType iFeeTypeClass = GetFeeTypeClass();
            strCode = (string)GetControlValueContaining("ebFeeCode");
            strDescription = (string)GetControlValueContaining("ebFeeDescription");
            iResult = CallChildApplet("Welririx.CDR.FeeLibraryPopupApplet", new EventDelegate(OnFeeLibraryPopupClosed), new object[] { CDRProductFamily.CDRBusinessLicensing, iFeeTypeClass, strCode, strDescription });

            return iResult;
        }

        /// <summary>
        /// Receives the fee library popup's grid. The selected row's key is loaded into the library
        /// fee component under m_FeeTypeLib. That fee is then copied into the code and description
        /// boxes and assigned to the fee type being edited. If nothing was selected, the method
        /// returns Success and changes nothing.
        /// </summary>
        public Result OnFeeLibraryPopupClosed(params object[] val)
        {
            Result iResult = Result.Success;



            Welririx.CDR.IFeeType feeTypeLib = (Welririx.CDR.IFeeType)CompList.GetByID(m_FeeTypeLib);
            IFeeType feeType = (IFeeType)CompList.GetByID(m_FeeType);
            // The popup source entry is removed here so that it does not remain in the session for
            // a later popup callback.
            if (VContext.Session[SessionPopupSource] != null)
            {
                string sourceId = (string)VContext.Session[SessionPopupSource];
                VContext.Session.Remove(SessionPopupSource);
            }


            if (val != null && val.Length > 0 && val[0] is GridState)
            {
                GridState g = val[0] as GridState;

                if (g != null)
                {
                    if (g.SelectedKey != null)
                    {
                        // SelectedKey must be a numeric key; its string form is parsed into the
                        // library fee's key before loading.
                        feeTypeLib.FeeTypeKey = int.Parse(g.SelectedKey.ToString());
                        feeTypeLib.LoadByKey();
                        //need to overwrite the the Fee Code and Fee Description that user entered.
                        iResult += SetControlValue("ebFeeCode", feeTypeLib.FeeCode);
                        // The description box is only set if setting the code box succeeded, so a
                        // failed first call stops the second.
                        if (iResult.IsSuccess)
                            iResult += SetControlValue("ebFeeDescription", feeTypeLib.FeeDescription);
                        feeType.FeeLibraryType = feeTypeLib;

                        // At-cost fees need their entry fields swapped for combo fields once a
                        // library fee is chosen.
                        if (feeType.FeeClass == ApplicationFeeType.AtCost)
                        {
                            //swap out eb fields with cb fields
                            iResult += SwapAtCostSetup();
                        }

                    }
                }
            }
            return iResult;
        }

        #region CodeViolationAndInspsection Group
        /// <summary>
        /// Opens the inspection type popup for the current license type. The calling control's
        /// SourceID is stored in the session so that CVInspTypePopupClosed knows which control to
        /// fill. If no license type component is registered, a message is shown instead.
        /// </summary>
        public Result CVInspTypePopup()
        {
            Result iResult = Result.Success;
            ILicenseType licType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
            if(licType != null)
            {
                int licTypKey = licType.LicenseTypeKey;
                VContext.Session[SessionPopupSource] = VContext.SourceID;
                iResult = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseInspectionTypePopupApplet", new EventDelegate(CVInspTypePopupClosed), new object[] { true, licTypKey });
            }
            else
            {
                OpenMessageBox("Unable to load LicenseType component.");
            }
            return iResult;
        }

        /// <summary>
        /// Handles the inspection type popup's result. It only acts when a GridState arrives and
        /// the session still holds the caller's source ID, and it removes that session entry once
        /// read. For a multi-row selection, it fills the calling control and stores the chosen
        /// inspection type key on the shared m_InspTypeCVGroupId component. For a single selected
        /// key, it writes the key into the caller.
        /// </summary>
        public Result CVInspTypePopupClosed(params object[] info)
        {
            if (info != null && info.Length > 0 && info[0] is GridState && VContext.Session[SessionPopupSource] != null)
            {
                string sender = (string)VContext.Session[SessionPopupSource];
                VContext.Session.Remove(SessionPopupSource);
                GridState g = info[0] as GridState;

                if (g != null)
                {
                    if (g.SelectedRows.Count > 0)
                    {
                        // The same component is reused for every selected row, so when several
                        // rows are chosen the last TypeKey cell read wins.
                        IInspectionTypeCodeViolationGroup inspTypCVGrp = (IInspectionTypeCodeViolationGroup)CompList.GetByID(m_InspTypeCVGroupId);
                        if (inspTypCVGrp == null)
                        {
                            // A newly created component is only registered in CompList once a
                            // TypeKey column is found.
                            inspTypCVGrp = (IInspectionTypeCodeViolationGroup)NewComponent("Welririx.CDR.BusinessLicense.InspectionTypeCodeViolationGroup", CurrentUser);                            
                        }
                        if (inspTypCVGrp != null)
                        {
                            inspTypCVGrp.Clear();
                            foreach (GridState.GridRow row in g.SelectedRows)
                            {
                                foreach (GridState.GridCell cell in row.Cells)
                                {
                                    if (cell.Column.ID != null)
                                    {
                                        // The code is copied only when the caller is the
                                        // inspection type column control, identified by an ID
                                        // ending in "gcInspType".
                                        if (cell.Column.Bind.CompareTo("InspectionType.Code") == 0 && sender.EndsWith("gcInspType"))
                                        {//set the value into the eContent
                                            SetControlValue(sender, cell.Value.ToString());
                                        }
                                        else if (cell.Column.Bind.EndsWith("TypeKey"))
                                        {//load the props by key and add to component list.
                                            inspTypCVGrp.InspectionType.InspectionTypeKey = int.Parse(cell.Value.ToString());
                                            CompList.Add(inspTypCVGrp, m_InspTypeCVGroupId);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            OpenMessageBox("Could not load InspectionTypeCodeViolationGroup component.");
                        }
                    }
                    else if (g.SelectedKey != null)
                    {
                        // This is the only path that returns a result other than Success.
                        return SetControlValue(sender, Converter.CastToString(g.SelectedKey));
                    }
                }
            }

            return Result.Success;
        }
        /// <summary>
        /// Saves the single row the user added to the grid as a link between an inspection type and
        /// a code violation group. The row's inspection type and code violation group are both
        /// validated before saving. Both components in CompList, plus a new code violation group,
        /// are required; otherwise a message is shown. The shared component is cleared at the end
        /// so it can take the next row.
        /// </summary>
        public Result InspCVGrpAdd()
        {
            Result iResult = Result.Success;
            IInspectionTypeCodeViolationGroup inspTypCVGrp = (IInspectionTypeCodeViolationGroup)CompList.GetByID(m_InspTypeCVGroupId);
            if (inspTypCVGrp == null)
            {
                inspTypCVGrp = (IInspectionTypeCodeViolationGroup)NewComponent("Welririx.CDR.BusinessLicense.InspectionTypeCodeViolationGroup", CurrentUser);                
            }

            IInspectionTypeCodeViolationGroupCollection inspTypCVGrpColl = (IInspectionTypeCodeViolationGroupCollection)CompList.GetByID(m_InspTypeCVGroupCollId);
            ICodeViolationGroup codeViolationGrp = (ICodeViolationGroup)NewComponent("Welririx.CDR.BusinessLicense.CodeViolationGroup", CurrentUser);

            if (inspTypCVGrp != null && inspTypCVGrpColl != null && codeViolationGrp != null)//TFS 12942
            {
                int appTypeKey = (int)GetStateValue("AppTypeKey");
                int inspTypeKey = inspTypCVGrp.InspectionType.InspectionTypeKey;

                try
                {
                    GridState grInspTypeCVGrps = (GridState)GetControlValueContaining("grInspTypeCVGrps");
                    // Exactly one added row is required, and any other count shows a message and
                    // saves nothing.
                    if (grInspTypeCVGrps != null && grInspTypeCVGrps.AddedRows.Count == 1)
                    {//Bug 12900
                        inspTypCVGrp.BeginTransaction();
                        try
                        {
                            string bindPath;
                            foreach (GridState.GridRow selRow in grInspTypeCVGrps.AddedRows)
                            {
                                // The dates are set through each column's Bind path, so the grid's
                                // column bindings decide which properties receive them.
                                bindPath = selRow.Cells["gcEffDate"].Column.Bind;
                                iResult = inspTypCVGrp.SetProperty(bindPath, selRow.Cells["gcEffDate"].Value);
                                bindPath = selRow.Cells["gcExpDate"].Column.Bind;
                                iResult = inspTypCVGrp.SetProperty(bindPath, selRow.Cells["gcExpDate"].Value);

                                inspTypCVGrp.InspectionType.Code = (string)selRow.Cells["gcInspType"].Value;                                
                                inspTypCVGrp.InspectionType.LicenseType.LicenseTypeKey = appTypeKey;
                                // If creation succeeds, the variable is pointed at the group's own
                                // InspectionType before validation. ValidateInspectionType may
                                // then replace it through the ref parameter.
                                IInspectionType inspTyp = (IInspectionType)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.InspectionType", null, CurrentUser);
                                if (inspTyp != null)
                                {
                                    inspTyp = inspTypCVGrp.InspectionType;
                                }
                                iResult = ValidateInspectionType(ref inspTyp, inspTypCVGrp.InspectionType.LicenseType, false, "");
                                // NoDataFound means the code is unknown for this license type or
                                // the inspection type has expired. Otherwise the validated
                                // inspection type is put back on the component.
                                if (iResult.IsNoDataFound)
                                {
                                    OpenMessageBox("Unable to find " + selRow.Cells["gcInspType"].Value.ToString() + " Inspection type in this License type or Inspection type has expired.");
                                }
                                else
                                {//Validated so load the props on the component
                                    inspTypCVGrp.InspectionType = inspTyp;
                                }

                                // The code violation group is checked only after the inspection
                                // type validated with data.
                                if (iResult.IsSuccess && !iResult.IsNoDataFound)
                                {//Validate the codeviolationgroup now
                                    codeViolationGrp.Code = selRow.Cells["gcCVGrp"].Value.ToString();
                                    iResult = codeViolationGrp.Load();
                                    // An unknown code violation group code loads with success and
                                    // NoDataFound, so it is reported here.
                                    if (iResult.IsSuccess && iResult.IsNoDataFound)
                                    {
                                        OpenMessageBox("Unable to find Code Violation Group " + (string)selRow.Cells["gcCVGrp"].Value + ".");//TFS 12942
                                    }
                                    else if (iResult.IsSuccess)
                                    {//set in the codeviolationgroup
                                        inspTypCVGrp.CodeViolationGroup.Code = (string)selRow.Cells["gcCVGrp"].Value;                                        
                                        
                                        //TFS 18197
                                        int ctr = doesInspLinkExist(inspTypCVGrp.InspectionType.InspectionTypeKey, inspTypCVGrp.CodeViolationGroup.Code);
                                        // The link is inserted only if no link already exists for
                                        // this inspection type and group. For an existing link,
                                        // iResult still holds the load's success, so the
                                        // transaction commits with nothing added.
                                        if (ctr == 0)//TFS 18311 - write/save the data only if link does not exist
                                        {                                            
                                            iResult = inspTypCVGrp.Add();
                                        }
                                        else
                                        {
                                            OpenMessageBox("Unable to add Inspsection Type. The Inspection Type " + (string)selRow.Cells["gcInspType"].Value + " already exist in Code Violation Group " + (string)selRow.Cells["gcCVGrp"].Value + ".");
                                        }
                                    }                                 
                                }
                            }
                            // The transaction is committed only when the final result is a success
                            // with data; anything else rolls back.
                            if (iResult.IsSuccess && !iResult.IsNoDataFound)
                            {
                                inspTypCVGrp.CommitTransaction();
                            }
                            else
                            {
                                inspTypCVGrp.RollBackTransaction();
                            }
                            //clear the component (record) to get it ready for input for next new data
                            inspTypCVGrpColl.Clear();
                            // The collection is reloaded for the license type and the grid is
                            // refreshed. This shows the saved link and drops the pending added
                            // row.
                            inspTypCVGrpColl.LoadByAppType(appTypeKey);
                            grInspTypeCVGrps.Refresh(true);//to get the new added row
                        }
                        catch (Exception ex)
                        {
                            // An exception inside the transaction rolls it back before the error
                            // is shown.
                            inspTypCVGrp.RollBackTransaction();
                            OpenErrorBox(ex);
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
                //clear it for reuse
                inspTypCVGrp.Clear();
            }
            else
            {
                // This message covers a missing component of any of the three.
                OpenMessageBox("Unable to load all components.");
            }
            return iResult;
        }

        #endregion
        #endregion
    }
}
