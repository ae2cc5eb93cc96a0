//using namespaces
using System;
using System.Collections ;
using System.Web;
using System.Web.SessionState;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.Core.AccessControl;

using System.Web.UI;
using System.Web.UI.HtmlControls;

using Welririx.Core.Business;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Applet behind the license detail type pages. It keeps the detail type and its collection in
	/// CompList and page flags in applet state. It opens the details add-on page and the access
	/// group page as modal windows, and saves the detail type inside its own transaction.
	/// </summary>
	public class LicenseApplicationDetailApplet : ChildVisualApplet
	{
		#region Private Member Constants
		/*The constants for XML scripting */
		private const string m_PROCESSMANAGER_TREE_ID = "trProcessManagerTree";
        private const string m_CREATEPAGETITLE = "Create License Type Detail Page";
        private const string m_EDITPAGETITLE = "Edit License Type Detail Page";
        /// <summary>
        /// Key under which SetDefaultValues registers the freshly created license detail component
        /// in CompList.
        /// </summary>
        private const string m_LicDetail = "Detail";
        private const string m_LicDetails = "Details";
        private const string m_DEFAULTPATH = "CDR/LicenseApplication/";
		#endregion

        #region Public Member Constants
        /*The constants for XML scripting */
        protected string SessionPopupSource
        {
            // Adding a fixed suffix to the instance id gives each applet instance its own session
            // slot. ProcessStatePopup and OnDetailConditionFormulaPopup store the id of the
            // control that opened a popup there. The popup close handlers read that id and then
            // remove the entry.
            get { return VContext.InstanceId + "_SOURCE"; }
        }
        #endregion

        #region Protected Member Constants
        /* The page's fields ID*/
        private const string DetailPageEditBoxID  = "ClassName";

        /// <summary>
        /// Milestone flag kept in applet state so it survives between requests. InitView sets it
        /// and DisableAddOn reads it.
        /// </summary>
        protected bool IsMileStone
        {
            // A missing state value reads as false. The null check comes first because unboxing
            // null to bool would throw.
            get { return (GetStateValue("IsMileStone") != null && (bool)GetStateValue("IsMileStone")); }
            set { SaveStateValue("IsMileStone", value); }
        }

        #endregion

        /// <summary>
        /// CompList IDs under which InitView registers the collection and the detail type. Every
        /// later handler fetches them back by these IDs, and gets null if InitView did not register
        /// them.
        /// </summary>
        private const string m_DETAILTYPECOLLECTION_ID = "LicenseDetailTypes";
        private const string m_DETAILTYPE_ID = "LicenseDetailType";

        /// <summary>
        /// State key that is true when InitView received "Add". It decides between add and update
        /// in OnSaveDetailAccessGroup, and which close call OnRecordResultCancel and
        /// OnSaveDetailType use.
        /// </summary>
        private const string m_IsNew = "IsNew";
        /// <summary>
        /// Used both as a state key and as a control ID. ApplicationDetailWizardClosed stores a
        /// class name in state under it, and OnSaveDetailType reads the ClassName control with it.
        /// </summary>
        private const string m_CLASSNAME = "ClassName";

		#region Page Stuff
        public LicenseApplicationDetailApplet()
        {
        }

        /// <summary>
        /// Defers entirely to the base class; no applet-specific settings are restored here.
        /// </summary>
        protected override Result RetrieveStateSettings()
        {
            Result rslt = base.RetrieveStateSettings();
            
            return rslt;
        }

        protected override void SaveStateSettings(bool final)
        {
            base.SaveStateSettings(final);
        }

        /// <summary>
        /// Clears the page flags this applet stores so that a later use does not see values from an
        /// earlier page.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            
            //Detail
            ClearStateValue("CurrentPage");
            //Detail pages created, updated or deleted
            ClearStateValue("IsPageDeleted");
            ClearStateValue(m_IsNew);
            ClearStateValue(m_CLASSNAME);

            // The popup source lives in the session rather than in applet state, so it has to be
            // removed separately.
            VContext.Session.Remove(SessionPopupSource);
        }

        /// <summary>
        /// Empties CompList and seeds it with a new LicenseDetail component. Any exception is shown
        /// in an error box, and the result from the base call is still returned.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result rslt = Welririx.Core.Result.Success;

            try
            {
                rslt = base.SetDefaultValues();

                if (CompList != null)
                {
                    CompList.Clear();
                }

                // The component is created by its type name for the current user. A null return
                // leaves CompList empty.
                ILicenseDetail pLicenseDetail = (ILicenseDetail)Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.LicenseDetail", null, CurrentUser);
                if (pLicenseDetail != null)
                {
                    CompList.Add(pLicenseDetail, m_LicDetail);
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
             
            return rslt;
        }

         /// <summary>
         /// Takes the page stored in state, finds the first HtmlForm among its top-level controls
         /// and searches that form for a NavigationBar. It then takes the first Save button on the
         /// bar and queues a command to set that button's disabled flag.
         /// </summary>
         private void DisableSaveButton(bool disable)
        {
            System.Web.UI.Page loPage  = (System.Web.UI.Page)GetStateValue("LicenseApplicationDetailsPage");
            if (loPage != null && loPage.Controls.Count > 0)
            {
                HtmlForm pfrmLookup = null;
                foreach (System.Web.UI.Control loCtrl in loPage.Controls)
                {
                    pfrmLookup = loCtrl as HtmlForm;
                    if (pfrmLookup != null) break;
                }
                if (pfrmLookup != null)
                {
                    NavigationBar nbar = findNavBar(pfrmLookup);
                    if (nbar != null)
                    {
                        Button savedBtn = null;
                        foreach (Button btn in nbar.Items)
                        {
                            if (btn.PredefinedType == Button.PredefinedButtons.Save)
                            {
                                savedBtn = btn;
                                break;
                            }
                        }

                        // The command names the nbDetail bar, the found button's ID and the
                        // requested flag, and is added to the current Page.
                        Page.AddCommand(new CmdSetInternalButtonDisabled("nbDetail", savedBtn.ID, disable));
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search that returns the first NavigationBar, checking cont itself before its
        /// children in order. It returns null when no NavigationBar exists anywhere below cont.
        /// </summary>
        private NavigationBar findNavBar(System.Web.UI.Control cont)
        {
            if (cont is NavigationBar)
                return cont as NavigationBar;

            if (cont.HasControls())
            {
                for (int idx = 0; idx < cont.Controls.Count; idx++)
                {
                    NavigationBar oFound = findNavBar(cont.Controls[idx]);
                    if (oFound != null)
                        return oFound;
                }
            }

            return null;
        }

        /// <summary>
        /// Expects vals to be an ArrayList of exactly three items: the detail type collection, the
        /// detail type, and a mode string. With any other count nothing is registered and no window
        /// opens. An invalid cast is caught and shown in an error box.
        /// </summary>
        public Result InitView(object vals, bool isMileStone)
        {
            Result rslt = Welririx.Core.Result.Success;
            // These flags are reset before the try block, so stale wizard results never carry
            // over, even when the window fails to open.
            SaveStateValue("IsPageDeleted", false);

            // InitialLoad checks CurrentPage to find out which page is loading.
            // GetDetailTypeAccessGroupName later replaces this value.
            SaveStateValue("CurrentPage", "LicenseApplicationDetailsAddOn.aspx");

            try
            {
                if (((ArrayList)vals).Count == 3)
                {
                    //Save Data
                    ILicenseDetailTypeCollection pLicenseDetailTypeCollection = (ILicenseDetailTypeCollection)((ArrayList)vals)[0];
                    ILicenseDetailType pLicenseDetailType = (ILicenseDetailType)((ArrayList)vals)[1];

                    CompList.Add(pLicenseDetailTypeCollection, m_DETAILTYPECOLLECTION_ID);
                    CompList.Add(pLicenseDetailType, m_DETAILTYPE_ID);

                    //Save state - is it new?
                    if (((string)((ArrayList)vals)[2]) == "Add")
                    {
                         // Only the exact string "Add" marks the record as new. Any other string,
                         // including a different letter case, is treated as an edit.
                         SaveStateValue(m_IsNew, true);
                    }
                    else
                    {
                        SaveStateValue(m_IsNew, false);
                    }

                    // The flag is stored before the window opens so that DisableAddOn can read it
                    // during the page's InitialLoad.
                    IsMileStone = isMileStone;

                    //Open the view
                    rslt += OpenModalWindow(PagePath + "/LicenseApplicationDetailsAddOn.aspx", 740, 396, "License Details");
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return rslt;
        }

		/// <summary>
		/// Runs the base load first. Only when that succeeds does it give the access group page its
		/// extra setup and then run DisableAddOn for whichever page is loading.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result pResult = Result.Success;
				
			pResult = base.InitialLoad();

			if(pResult.IsSuccess)
            {
                object pPageName = GetStateValue("CurrentPage");
                //AccessGroupsLookUp
                if (pPageName is string)
                {
                   string pPage = (string)GetStateValue("CurrentPage");
                   // An exact name match is needed. The add-on page name that InitView stores
                   // skips this branch.
                   if(pPage.CompareTo("LicenseApplicationDetailAccessGroup.aspx") == 0){
                       pResult = InitialLoadAccessGroup();
                   }
                }

                // The result of DisableAddOn is ignored, so it never changes pResult.
                DisableAddOn();
			}

			return pResult;

		}

        /// <summary>
        /// In milestone mode this disables the process state box. It always returns Success.
        /// </summary>
        private Result DisableAddOn()
        {

            Result rslt = Result.Success;
            //Not all application types have this control registered
            //so trap for null here and dont log an exception
            if (IsMileStone)
            {
                // FindControl returns null when the page has no such box, and casting null leaves
                // it null, so pages without the box are skipped.
                EditBox ebProcessState = (EditBox)this.FindControl("ebProcessState");
                if (ebProcessState != null)
                    ebProcessState.Enabled = false;
            }
            return rslt;
        }

		private Result InitialLoadAccessGroup()
		{
			Result pResult = Result.Success;
            // PerformToWindow is set only when CurrentPage names the access group page.
            PerformToWindow = true;

			return pResult;
		}

		/************************************************************************************
		 * ** / START / PAGE TO SHOW LICENSE APPLICATION DETAILS
		************************************************************************************/

        public Result OnTest()
        {
            Result rslt = Welririx.Core.Result.Success;

            // Opens the popup applet with no close callback and returns its result.
            rslt = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseApplicationDetailsPopupApplet");
            return rslt;
        }

        public void OnPage()
        {

            // Passes the current detail type as the wizard's only argument, which may be null if
            // InitView registered nothing. ApplicationDetailWizardClosed runs when the wizard
            // closes.
            ILicenseDetailType pLicenseDetailType = (ILicenseDetailType)CompList.GetByID(m_DETAILTYPE_ID);
            CallChildApplet("Welririx.CDR.BusinessLicense.LicenseApplicationDetailWiz", new EventDelegate(this.ApplicationDetailWizardClosed), new object[] { pLicenseDetailType });
        }

        /// <summary>
        /// Reads val[0] as the new class name and val[1] as the wizard button, and needs at least
        /// two items. On Finish it flags the page as deleted and keeps val[2] in state. For
        /// example, {"", Finish, "PageA"} sets IsPageDeleted to true, stores "PageA" under
        /// ClassName and clears the detail type's ClassName.
        /// </summary>
        public Result ApplicationDetailWizardClosed(params object[] val)
        {
            Result rslt = Welririx.Core.Result.Success;
            if (val != null && val.Length > 1)
            {
                ILicenseDetailType pLicenseDetailType = (ILicenseDetailType)CompList.GetByID(m_DETAILTYPE_ID);
                if (pLicenseDetailType != null)
                {
                    if ((int)val[1] == (int)WizardButton.Finish)
                    {
                        SaveStateValue("IsPageDeleted", true);
                        SaveStateValue(m_CLASSNAME, (string)val[2]);
                    }

                    // The class name is copied for every wizard button, not only Finish.
                    pLicenseDetailType.ClassName = (string)val[0];
                }
            }
            return rslt;
        }
		
		#endregion

		#region Page Stuff for Detail Family
		/************************************************************************************
		 * ** / START / CALL PAGE TO SHOW LICENSE APPLICATION DETAILS
		************************************************************************************/

		public void OnRecordResultCancel()
		{
			//Clear what's inside the CompList
			this.CompList.Clear();

            // CompList is already cleared at this point. The unboxing requires that InitView
            // stored m_IsNew. New records close the modal view, and existing records close the
            // normal view.
            if ((bool)GetStateValue(m_IsNew))
            {
                this.CloseModalView();
            }
            else
            {
                this.CloseView();
            }
		}

        /// <summary>
        /// Opens the process state popup with true as the first argument. The second argument is
        /// the collection's license type, or null when no collection is registered.
        /// </summary>
        public Result ProcessStatePopup()
        {
            Result rslt = Welririx.Core.Result.Success;
            object[] args = new object[2];
            args[0] = true;
            ILicenseDetailTypeCollection collection = (ILicenseDetailTypeCollection)CompList.GetByID(m_DETAILTYPECOLLECTION_ID);
            if (collection != null)
            {
                args[1] = collection.LicenseType;
            }

    		// Remembers which control opened the popup, so DetailsAddOnPopupClosed knows where to
    		// write the chosen key.
    		VContext.Session[SessionPopupSource] = VContext.SourceID;            
            rslt = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseProcessStatePopupApplet",new EventDelegate(DetailsAddOnPopupClosed), args);
            return rslt;
        }

        [Obsolete("CSR #90437, This process is no longer required, it's now handled by the AgencyUtils Applet.")]
        private Result RemoveAgencyPageExtension(string PageClass)
        {
            Result rslt = Welririx.Core.Result.Success;
            return rslt;
        }

        public Result DetailsAddOnPopupClosed(params object[] info)
        {

            // Acts only on a GridState result while a popup source is recorded. Any other result
            // leaves the session entry in place.
            if (info != null && info.Length > 0 && info[0] is GridState && this.VContext.Session[SessionPopupSource] != null)
            {
                string controlField = (string)VContext.Session[SessionPopupSource];
                // The entry is removed before the write, so it is also removed when no row was
                // selected.
                VContext.Session.Remove(SessionPopupSource);
                Welririx.UI.Web.Controls.GridState retInfo = info[0] as Welririx.UI.Web.Controls.GridState;
                if (retInfo.SelectedKey != null)
                {
                    // The selected key is converted to a string and written into the control that
                    // opened the popup.
                    return SetControlValue(controlField, Welririx.Core.Converter.CastToString(retInfo.SelectedKey));
                }
            }
            

            return Welririx.Core.Result.Success;
        }

		/************************************************************************************
		 * ** / END / ** PAGE TO SHOW LICENSE APPLICATION DETAILS
		************************************************************************************/

		#region Detail Condition

        public Result DetailConditionFormulaPopupClosed(params object[] val)
        {
            // Stays empty when no popup source was recorded.
            string strPath = "";
            ILicenseDetailType pLicDetailType = (ILicenseDetailType)CompList.GetByID(m_DETAILTYPE_ID);
            if (VContext.Session[SessionPopupSource] != null)
            {
                strPath = (string)VContext.Session[SessionPopupSource];
                // The source is removed whatever the popup returns, so a cancelled popup leaves no
                // stale entry.
                VContext.Session.Remove(SessionPopupSource);
            }
            if (val != null && val.Length > 0 && val[0] is GridState)
            {
                GridState lstate = val[0] as GridState;
                if (lstate != null && lstate.SelectedKey != null)
                {
                    // The key must parse as an integer. Only keys greater than 1 are copied: "5"
                    // sets HandlerKey to 5, while "1" leaves it unchanged.
                    int iHandlerKey = int.Parse(lstate.SelectedKey.ToString());

                    if (iHandlerKey > 1 && pLicDetailType != null)
                    {
                        pLicDetailType.AddOnConditionFormula.HandlerKey = iHandlerKey;
                    }
                    if (strPath != null)
                    {
                       // The control shows the dispName cell of the first selected row, not the
                       // key.
                       return SetControlValue(strPath, lstate.SelectedRows[0].Cells["dispName"].Value.ToString());
                    }
                }
            }
            return Result.Success;

        }

		public Result OnDetailConditionFormulaPopup()
		{
			Result pResult = Result.Success;
            // Records the source control before the popup opens so that
            // DetailConditionFormulaPopupClosed can fill it.
            VContext.Session[SessionPopupSource] = VContext.SourceID;
            // Passes the license application component name, "AddOnCondition" and -1, then the
            // title and three access string keys.
            pResult = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseFeeSetupCalcIDPopupApplet",
                new EventDelegate(DetailConditionFormulaPopupClosed), true,
				/*ID */ "Welririx.CDR.BusinessLicense.LicenseApplication","AddOnCondition", -1,
				/*Title*/ "Formula Popup", 	WebStringKeys.AccessInquiry, WebStringKeys.AccessExplore, WebStringKeys.AccessCancel);
             return pResult;
		}

        public Result OnSaveDetailType()
        {
            Result rslt = Welririx.Core.Result.Success;
            ILicenseDetailType pLicenseDetailType = (ILicenseDetailType)CompList.GetByID(m_DETAILTYPE_ID);
            if (pLicenseDetailType != null)
            {
                // A non-empty process state box ties the add-on process state to the detail type's
                // own license type. When the box is empty, a process state key greater than 1 is
                // reset, and both keys become Unknown.
                if (GetControlValue("ebProcessState").ToString().Length > 0)
                {
                    pLicenseDetailType.AddOnProcessState.LicenseType.LicenseTypeKey = pLicenseDetailType.LicenseType.LicenseTypeKey;
                }
                else
                {
                    if (pLicenseDetailType.AddOnProcessState.ProcessStateKey > 1)
                    {
                        pLicenseDetailType.AddOnProcessState.ProcessStateKey = (int)ProcessState.Unknown;
                        pLicenseDetailType.AddOnProcessState.LicenseType.LicenseTypeKey = (int)LicenseType.Unknown;
                    }
                }
            }

            // When validation fails, nothing is saved and the view stays open.
            if (ValidatePageControls())
            {
                // New records are not updated here. The modal view closes and passes the name of
                // GetDetailTypeAccessGroupName, and OnSaveDetailAccessGroup adds the record
                // afterwards.
                if ((bool)GetStateValue(m_IsNew))
                {
                    CloseModalView("GetDetailTypeAccessGroupName", false);
                }
                else
                {
                    if (pLicenseDetailType != null)
                    {
                        try
                        {
                            // An empty formula text clears the formula. Otherwise the formula is
                            // reloaded through LoadByID using the values already set on it.
                            string sConditionFormula = (string)GetControlValue("ebConditionFormula");
                            pLicenseDetailType.AddOnConditionFormula.HandlerDisplayName = sConditionFormula;

                            if (sConditionFormula.Length == 0)
                            {
                                pLicenseDetailType.AddOnConditionFormula.Clear();
                            }
                            else
                            {
                                rslt = pLicenseDetailType.AddOnConditionFormula.LoadByID();
                            }

                            // Same pattern for the process state: an empty code clears it and sets
                            // its key to Unknown, and a non-empty code reloads it.
                            string sProcessState = (string)GetControlValue("ebProcessState");
                            pLicenseDetailType.AddOnProcessState.Code = sProcessState;

                            if (sProcessState.Length == 0)
                            {
                                pLicenseDetailType.AddOnProcessState.Clear();
                                pLicenseDetailType.AddOnProcessState.PrimaryKey = (int)ProcessState.Unknown;
                            }
                            else
                            {
                                pLicenseDetailType.AddOnProcessState.LoadByID();
                            }

                            // The update runs in its own transaction, which is committed only on
                            // success and rolled back otherwise.
                            pLicenseDetailType.BeginTransaction();
                            rslt = pLicenseDetailType.Update();
                            if (rslt.IsSuccess)
                            {
                                pLicenseDetailType.CommitTransaction();
                                // An empty ClassName box combined with a wizard Finish
                                // (IsPageDeleted) leads to the call below, using the class name
                                // that the wizard stored.
                                string sName = (string)GetControlValue(m_CLASSNAME);
                                // Page Agency Extension has been set to empty string 
                                if (sName.Length == 0)
                                {
                                    if ((bool)GetStateValue("IsPageDeleted"))
                                    {
                                        RemoveAgencyPageExtension((string)GetStateValue(m_CLASSNAME));
                                    }
                                }
                            }
                            else
                            {
                                pLicenseDetailType.RollBackTransaction();
                            }

                            // This runs whether or not the update succeeded. An AccessId above 1
                            // just closes the view. Any other value closes toward
                            // GetDetailTypeAccessGroupName.
                            if (pLicenseDetailType.AccessItem.AccessId > 1)
                            {
                                rslt += CloseModalView();
                            }
                            else
                            {
                                rslt += CloseModalView("GetDetailTypeAccessGroupName", false);
                            }
                        }
                        catch (Exception e)
                        {
                            // Exceptions raised after BeginTransaction are shown in an error box
                            // here.
                            OpenErrorBox(e);
                        }
                    }
                }
            }
            return rslt;             
        }

        public Result GetDetailTypeAccessGroupName()
        {
            Result rslt = Welririx.Core.Result.Success;
            ILicenseDetailType pLicenseDetailType = (ILicenseDetailType)CompList.GetByID(m_DETAILTYPE_ID);
            if (pLicenseDetailType != null)
            {
                // The default access name is the description cut to the column length. For
                // example, with a length of 30, a 45-character description keeps its first 30
                // characters.
                if (pLicenseDetailType.Description.Length > pLicenseDetailType.AccessItem.AccessNameColumnLength)
                {
                    pLicenseDetailType.AccessItem.AccessName = pLicenseDetailType.Description.Substring(0,
                        pLicenseDetailType.AccessItem.AccessNameColumnLength);
                }
                else
                {
                    pLicenseDetailType.AccessItem.AccessName = pLicenseDetailType.Description;
                }

                //Saving the State.
                SaveStateValue("CurrentPage", "LicenseApplicationDetailAccessGroup.aspx");
                // CurrentPage is set first, so InitialLoad treats the page that opens here as the
                // access group page.
                rslt = OpenModalWindow(PagePath + "/LicenseApplicationDetailAccessGroup.aspx", 470, 211, "Access Group Name");
            }

            return rslt;
        }

        public Result OnSaveDetailAccessGroup()
        {
            Result rslt = Welririx.Core.Result.Success;
            ILicenseDetailType pLicenseDetailType = (ILicenseDetailType)CompList.GetByID(m_DETAILTYPE_ID);
            if (pLicenseDetailType != null)
            {
                int iAccessId = 0;
                Result result = Result.Success;
                // The license type is loaded first so that its name is available for the access
                // path.
                pLicenseDetailType.LicenseType.LoadByKey();
                // The path ends with the access name twice. For example, type "Retail" and name
                // "Signs" give ".../Retail/License Detail/Signs/Signs".
                iAccessId = CurrentUser.GetAccessId("CDR/Business License/Application Types/" +
                   pLicenseDetailType.LicenseType.LicenseType + "/License Detail/" +
                   pLicenseDetailType.AccessItem.AccessName + "/" +
                   pLicenseDetailType.AccessItem.AccessName, ref result);
                //Check if the name does not exists already for other access.
                if (iAccessId > 0)
                {
                    // A positive id means the name is already taken. A message is shown, nothing
                    // is saved and the window stays open.
                    this.SetValidationMessage("ebAccessGroupName", "The access group name already exists for another license detail type for this application type.");
                }
                else
                {
                    rslt = CreateApplicationDetailTypeAccessGroup(ref pLicenseDetailType);
                    if (rslt.IsSuccess)
                    {

                        // For a new record the Add and the collection insert share one
                        // transaction. The transaction is committed and the view closed only when
                        // both succeed; otherwise it is rolled back.
                        if ((bool)GetStateValue(m_IsNew)) /*Add new Detail*/
                        {
                            // Adding new license detail type to LicenseDetailTypeCollection 
                            pLicenseDetailType.BeginTransaction();
                            rslt = pLicenseDetailType.Add();
                            if (rslt.IsSuccess)
                            {
                                ILicenseDetailTypeCollection pLicenseDetailTypeCollection = (ILicenseDetailTypeCollection)CompList.GetByID(m_DETAILTYPECOLLECTION_ID);
                                if (pLicenseDetailTypeCollection != null)
                                {
                                    rslt = pLicenseDetailTypeCollection.Add(pLicenseDetailType);
                                    if (rslt.IsSuccess)
                                    {
                                        pLicenseDetailType.CommitTransaction();
                                        CloseModalView();

                                    }
                                    else
                                    {
                                        pLicenseDetailType.RollBackTransaction();
                                    }
                                }
                                else
                                {
                                    pLicenseDetailType.RollBackTransaction();
                                }
                            }
                            else
                            {
                                pLicenseDetailType.RollBackTransaction();
                            }
                        }
                        else /*Edit Existing Detail*/
                        {
                            // An existing record only needs an update. The view closes only after
                            // a successful commit.
                            pLicenseDetailType.BeginTransaction();
                            rslt = pLicenseDetailType.Update();
                            if (rslt.IsSuccess)
                            {
                                pLicenseDetailType.CommitTransaction();
                                CloseModalView();
                            }
                            else
                            {
                                pLicenseDetailType.RollBackTransaction();
                            }
                        }
                    }
                }
            }
            return rslt;
        }

        public Result CreateApplicationDetailTypeAccessGroup(ILicenseDetailType LicenseDetailType)
        {
            // Forwards to the ref overload. The same detail type instance is modified, so the
            // caller sees the changes.
            return CreateApplicationDetailTypeAccessGroup(ref LicenseDetailType);
        }

        /// <summary>
        /// Creates a group only when the detail's access path is not found. It attaches the new
        /// group under the group of the "License Detail/License Detail" access item, adds it,
        /// copies groups into it, and then points the detail's AccessItem at the new item.
        /// </summary>
        private Result CreateApplicationDetailTypeAccessGroup(ref ILicenseDetailType LicenseDetailType)
        {
            Result rslt = Welririx.Core.Result.Success;

            try
            {
                if (LicenseDetailType != null)
                {
                    Result AccessResult = Result.Success;
                    int iAccessId = 0;

                    LicenseDetailType.LicenseType.LoadByKey();
                    //Check if the name does not exists already for other access.
                    iAccessId = CurrentUser.GetAccessId("CDR/Business License/Application Types/" +
                    LicenseDetailType.LicenseType.LicenseType + "/License Detail/" +
                    LicenseDetailType.AccessItem.AccessName + "/" +
                    LicenseDetailType.AccessItem.AccessName, ref AccessResult);

                    // When an id already exists, nothing is changed and Success is returned.
                    if (iAccessId == 0)
                    {
                        //Get the parent access ID here so we can choose the one we want to receive in case
                        //we find mutliple groups by the same name.

                        int iParentAccessId = CurrentUser.GetAccessId(@"CDR/Business License/Application Types/" + LicenseDetailType.LicenseType.LicenseType +
                            @"/License Detail/License Detail",
                            ref AccessResult);

                        // A failed parent lookup or a parent id of 0 leaves rslt at Success
                        // without creating anything.
                        if (AccessResult.IsSuccess)
                        {
                            if (iParentAccessId > 0)
                            {
                                IAccessItem loAccessItem = (IAccessItem)NewComponent("Welririx.Core.AccessControl.AccessItem");
                                if (loAccessItem != null)
                                {
                                    int Id = 0;
                                    //load access item object so we will know what access group belongs to.
                                    loAccessItem.AccessId = iParentAccessId;
                                    // The access item is loaded to find its group key. That group
                                    // becomes the parent of the new group.
                                    loAccessItem.LoadByKey();
                                    //load the access group object that belongs to the selected  access item.
                                    loAccessItem.AccessGroup.LoadByKey();

                                    //set the access group key value to LicenseDetailType AccessItem's Parent Access group object
                                    LicenseDetailType.AccessItem.AccessGroup.AccessGroupParent.AccessGroupKey = loAccessItem.AccessGroup.AccessGroupKey;

                                    //Load the parent access group object since we need an access group id to add a new group.
                                    rslt += LicenseDetailType.AccessItem.AccessGroup.AccessGroupParent.LoadByKey();
                                    // A successful load that finds no parent group also stops
                                    // here.
                                    if (rslt.IsSuccess && !rslt.IsNoDataFound)
                                    {
                                        //Set up LicenseDetailType AccessItem Access group name and source group id
                                        LicenseDetailType.AccessItem.AccessGroup.AccessGroupName = LicenseDetailType.AccessItem.AccessName;

                                        // The same key is passed to CopyGroups below, so these two
                                        // values must stay in step.
                                        LicenseDetailType.AccessItem.AccessGroup.SourceGroupKey = 2253;
                                        LicenseDetailType.AccessItem.AccessGroup.Display = true;
                                        //Add Access Group to the data base and get a new Access Group Id.
                                        rslt += LicenseDetailType.AccessItem.AccessGroup.addAccessGrp(ref Id);
                                        if (rslt.IsSuccess)
                                        {
                                            IAccessGroupCollection pAccessGroupCollection = (IAccessGroupCollection)NewComponent("Welririx.Core.AccessControl.AccessGroupCollection");
                                            if (pAccessGroupCollection != null)
                                            {
                                                int iRowsAffected = 0;
                                                // The rows-affected count is not checked. Only the
                                                // result is accumulated into rslt.
                                                rslt += pAccessGroupCollection.CopyGroups(2253, LicenseDetailType.AccessItem.AccessGroup.AccessGroupKey, ref iRowsAffected);
                                            }
                                            //Loads up the Access Item for the new group item.
                                            LicenseDetailType.AccessItem.AccessId = Id;
                                            // The AccessItem is reloaded by the id that
                                            // addAccessGrp returned. The caller's later Add or
                                            // Update then uses the new item.
                                            LicenseDetailType.AccessItem.LoadByKey();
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
                // Exceptions are shown in an error box, and whatever rslt had accumulated is still
                // returned.
                OpenErrorBox(e);
            }

            return rslt;
        }
		#endregion

		#endregion

    }
}
