/*
 * Drives the dialogs that add or edit one inspection detail type for a license inspection type.
 * InitView receives the parent collection, the item and an Add/Edit flag, stores them in CompList
 * and state, and opens the edit page. Popup openers save the calling control's id in session under
 * SessionPopupSource, and each close callback reads and removes it, then writes the selection into
 * that control or onto the item. Saving runs OnSaveDetailType, then GetDetailTypeAccessGroupName,
 * then OnSaveDetailAccessGroup, which creates the access group and adds or updates the item in a
 * transaction.
 */
using System;
using Welririx.CDR.BusinessLicense;
using Welririx.CDR.Search;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.BusinessWeb;
using Welririx.Core.SystemAdmin;
using Welririx.Core.SystemAdmin.Database;
using Welririx.Core.RelationshipsAndSecurability;
using Welririx.Core.Extension;
using Welririx.Core.User;
using Welririx.Core.AccessControl;

using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.CDR.Dashboard;
//Start CSR # 89089
using System.Collections.Generic;
using Welririx.Core.Utils;
//End 89089
using System.Collections;
using Welririx.Core.Common;
namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Summary description for child applet.
	/// </summary>
    public class LicenseInspectionDetailApplet : ChildVisualApplet
    {
        #region String Constants

        private const string m_PROCESSMANAGER_TREE_ID = "trProcessManagerTree";
        private const string m_CREATEPAGETITLE = "Create Inspection Detail Type Page";
        private const string m_EDITPAGETITLE = "Edit Inspection Detail Type Page";
        /// <summary>
        /// CompList ID under which SetDefaultValues stores the fresh endorsement type component.
        /// </summary>
        private const string m_LicDetail = "InspectionewDetail";
        private const string m_LicenseDetails = "InspectionDetails";
        private const string m_DEFAULTPATH = "CDR/LicenseApplication/";
        private const string DialogTitle = "Inspection Details";
        private const string FeeCalcPopupTitle = "Formula Popup";
        /// <summary>
        /// CompList ID for the parent collection passed to InitView; OnSaveDetailAccessGroup adds a
        /// new item to this collection.
        /// </summary>
        private const string m_INSPECTIONDETAILTYPECOLLECTION_ID = "InspectionDetailTypes";
        /// <summary>
        /// CompList ID for the inspection detail type being edited; almost every handler below
        /// fetches the item by this ID.
        /// </summary>
        private const string m_INSPECTIONDETAILTYPE_ID = "InspectionDetailType";

        /// <summary>
        /// State key for the Add/Edit flag saved by InitView. Other handlers cast it straight to
        /// bool, so they rely on InitView having saved it first.
        /// </summary>
        private const string m_IsNew = "IsNew";
        /// <summary>
        /// State key for the class name that the wizard callback returns when it reports a deleted
        /// page.
        /// </summary>
        private const string m_CLASSNAME = "ClassName";
        /// <summary>
        /// Page appended to PagePath when InitView opens the edit dialog.
        /// </summary>
        private const string InspectionDetailEditPage = "/LicenseInspectionDetailsAddOn.aspx";

        //Constants-Page Monikers
        private const string DetailPageWizardAppletMoniker = "Welririx.Core.AgencyUtils.CreateDetailPageWizard";
        private const string FeeCalcPopupAppletMoniker = "Welririx.CDR.BusinessLicense.LicenseFeeSetupCalcIDPopupApplet";
        private const string PageEditorAppletMoniker = "Welririx.Content.Editor.PageEditorApplet";
        private const string ProcessStatePopupAppletMoniker = "Welririx.CDR.BusinessLicense.LicenseProcessStatePopupApplet";
        private const string InspectionDetailPopupAppletMoniker = "Welririx.CDR.BusinessLicense.LicenseInspectionDetailsPopupApplet";
        private const string InspectionTypePopupAppletMoniker = "Welririx.CDR.BusinessLicense.LicenseInspectionTypePopupApplet";

        //Constants-Edit Box IDs
        private const string ConditionFormulaEditBoxID = "ebConditionFormula";
        /// <summary>
        /// Edit box whose text OnSaveDetailType reads as the detail page path after a successful
        /// update.
        /// </summary>
        private const string DetailPageEditBoxID = "DetailPageEditBox";
        private const string PagePathEditBoxID = "PagePathEditBox";
              
        //Constants-Component ID's	
        private const string LicenseApplicationMoniker = "Welririx.CDR.BusinessLicense.LicenseApplication";

        private const string InspectionTypeClassExtension = ".CDR.BusinessLicense.InspectionType";
        /// <summary>
        /// Moniker ProcessStatePopup uses to create a separate inspection type component for
        /// loading by key.
        /// </summary>
        private const string InspectionTypeMoniker = "Welririx.CDR.BusinessLicense.InspectionType";
        #endregion
            
        #region Public Methods

        #region Constructor
        public LicenseInspectionDetailApplet()
		{

		}
        #endregion

        #region Properties

        /// <summary>
        /// Session key for the control that opened the current popup. It is prefixed with the
        /// instance id so separate applet instances keep separate values; an instance id "A1" gives
        /// "A1_SOURCE".
        /// </summary>
        protected string SessionPopupSource
        {
            get
            {
                return VContext.InstanceId + "_SOURCE";
            }
        }

		#endregion
        #region State Setting Methods and overrides
        protected override Result RetrieveStateSettings()
        {
            Result result = base.RetrieveStateSettings();
            return result;
        }
        protected override void SaveStateSettings(bool final)
        {
            base.SaveStateSettings(final);
        }

        /// <summary>
        /// Clears every state value this applet sets and removes the popup source from session, so
        /// a later instance does not read stale flags or a stale target control.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            ClearStateValue("CurrentPage");
            ClearStateValue("IsPageDeleted");
            ClearStateValue(m_IsNew);
            ClearStateValue(m_CLASSNAME);
            //CSR 90437--
            VContext.Session.Remove(SessionPopupSource);
            //End 90437
        }

        /// <summary>
        /// Replaces whatever is in CompList with one new endorsement type component under
        /// m_LicDetail. Any exception goes to the error box, and the base result is still returned.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;
            try
            {
                result = base.SetDefaultValues();

                //get a reference to what have been loaded in the criteria
                if (CompList != null)
                    CompList.Clear();

                // A null component is simply not added, leaving CompList empty.
                IEndorsementType endtypCriteria = (IEndorsementType)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.EndorsementType",null,base.CurrentUser);
                if (endtypCriteria != null)
                {
                    CompList.Add(endtypCriteria, m_LicDetail);
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return result;
        }
        #endregion
        #region Custom Methods

		
		/// <summary>
		/// Depth-first search of the control tree. It returns the first NavigationBar found,
		/// checking a control before its children in order, or null if none exists.
		/// </summary>
		private NavigationBar findNavBar(System.Web.UI.Control cont)
		{
			if ( cont is NavigationBar)
				return cont as NavigationBar;

			if (cont.HasControls())
			{
				for (Int32 i =0; i < cont.Controls.Count; i++)
				{
					NavigationBar nb = findNavBar(cont.Controls[i]);
					if ( nb != null )
						return nb;
				}
			}
			return null;
		}
        
        /// <summary>
        /// Expects an ArrayList of exactly three items: the collection, the item, and a string.
        /// With any other count nothing is stored and no dialog opens, yet Success is returned. A
        /// bad cast is caught and shown in the error box.
        /// </summary>
        public Result InitView(object parameters)
        {
            Result result = Result.Success;

            // Resets the deleted-page flag so a previous wizard run cannot trigger page cleanup on
            // this save.
            SaveStateValue("IsPageDeleted", false);
            try
            {
                if (((ArrayList)parameters).Count == 3)
                {
                    //CSR 89372 Assigning the parameters
                    //The parameters are the InspectionDetailTypeCollection, InspectionDetailType, and whether this is an 'Add or Edit'
                    IInspectionDetailTypeCollection idtc = (IInspectionDetailTypeCollection)((ArrayList)parameters)[0];
                    IInspectionDetailType idt = (IInspectionDetailType)((ArrayList)parameters)[1];                                      
                    CompList.Add(idtc, m_INSPECTIONDETAILTYPECOLLECTION_ID);                    
                    CompList.Add(idt, m_INSPECTIONDETAILTYPE_ID);

                    //Determine if this is a new one created
                    if (((string)((ArrayList)parameters)[2]) == "Add")
                    {
                        // Only the exact, case-sensitive string "Add" marks a new item; any other
                        // string is treated as an edit.
                        SaveStateValue(m_IsNew, true);
                    }
                    else
                    {
                        SaveStateValue(m_IsNew, false);
                    }
                    
                    //Call the modal view for the wizard. This call is also the same as the original "InspectionDetailNew"
                    result = OpenModalWindow(PagePath + InspectionDetailEditPage, 740, 356, DialogTitle);
                }
            }           
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return result;
        }

        /// <summary>
        /// When the saved CurrentPage is the access group page, that page's load runs
        /// InitialLoadAccessGroup. CurrentPage is set by GetDetailTypeAccessGroupName just before
        /// it opens that page.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result status = Result.Success;
            status = base.InitialLoad();
            if (status.IsSuccess)
            {
                object savedPage = GetStateValue("CurrentPage");
                if (savedPage is string)
                {
                    string cPage = (string)GetStateValue("CurrentPage");
                    if (cPage.CompareTo("LicenseInspectionDetailAccessGroup.aspx") == 0)
                    {
                        status = InitialLoadAccessGroup();
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Only sets PerformToWindow for the access group page and always reports success.
        /// </summary>
        private Result InitialLoadAccessGroup()
		{
			Result rtn = Result.Success;

            PerformToWindow = true;
			return rtn;
        }

        public Result OnTest()
        {
            Result rtn = Result.Success;
            // Opens the inspection detail popup applet with no close callback, so nothing comes
            // back to this applet.
            rtn = CallChildApplet(InspectionDetailPopupAppletMoniker);
            return rtn;
        }

        //Start CSR #89089
        public void OnPage()
		{
            //Calls LicenseInspectionDetailWiz ->
            //a) Sets up Class Name
            //b) Sets status if Page is deleted.
            //c) Returns the ClassName and Status to InspectionDetailWizardClosed that updates the state value IsPageDeleted
            IInspectionDetailType idt = (IInspectionDetailType)CompList.GetByID(m_INSPECTIONDETAILTYPE_ID);
            // Hands the current item to the wizard and registers InspectionDetailWizardClosed as
            // its callback. The item may be null if InitView did not store it.
            CallChildApplet("Welririx.CDR.BusinessLicense.LicenseInspectionDetailWiz", new EventDelegate(InspectionDetailWizardClosed), new object[] { idt });
		}


        /// <summary>
        /// Acts only when exactly two values come back and the item is in CompList; three or more
        /// values are ignored. A Delete status is kept in state for OnSaveDetailType; any other
        /// status writes the class name onto the item.
        /// </summary>
        public Result InspectionDetailWizardClosed(params object[] val)
        {
            Result rtn = Result.Success;

            //Returned values:
            //1. ClassName - this is is string
            //2. ClassNameChanged - since the class name will always be a value for a file being created, this value will return with status
            //2.1. NewInspectionDetailTypePageCreated = 1
            //2.2. ExistingInspectionDetailTypePageAdded = 2
            //2.3. ExistingInspectionDetailTypePageCreated = 3
            //2.4. AnciliaryInspectionDetailTypePageDeleted = 4

            if (val != null && val.Length > 1)
            {
                IInspectionDetailType idt = (IInspectionDetailType)CompList.GetByID(m_INSPECTIONDETAILTYPE_ID);
                if ((idt != null) && (val.Length == 2))
                {                    
                    // The status must be a boxed int for this cast to work. For example,
                    // ("MyPage", Delete) sets IsPageDeleted to true and saves "MyPage" as the
                    // class name, while ("MyPage", 1) sets idt.ClassName to "MyPage".
                    if ((int)val[1] == (int)DialogResult.Delete)
                    {
                        SaveStateValue("IsPageDeleted", true);
                        SaveStateValue(m_CLASSNAME, (string)val[0]);
                    }
                    else
                    {
                        idt.ClassName = (string)val[0];
                    }                    
                }
            }            
            return rtn;
        }
        //End 89089

		public void OnRecordResultCancel()
		{
			// Drops the loaded components, so the next InitView starts from an empty list. The
			// close then matches how the view was opened: modal for a new item, plain view for an
			// edit.
			CompList.Clear();

            //CSR Ticket #90665
            //Check if we're supposed to add a new one or just view the stuff
            if ((bool)GetStateValue(m_IsNew))
            {
                CloseModalView();
            }
            else
            {
                CloseView();
            }
		}		
        
        //Start CSR Ticket #90625
        //New method created to call the process state popup
        public Result ProcessStatePopup()
        {
            Result rtn = Result.Success;
            // Stays 0 when no item is loaded, and the popup then receives 0 as the license type
            // key.
            Int32 ilcode = 0;
            IInspectionDetailType idt = (IInspectionDetailType)CompList.GetByID(m_INSPECTIONDETAILTYPE_ID);
            if (idt != null)
            {
                // Loads a separate inspection type by the item's inspection type key so that its
                // license type key is filled in. Load failures are added to rtn, but rtn is
                // overwritten by the popup call.
                IInspectionType inspectionType = (IInspectionType)base.NewComponent(InspectionTypeMoniker);
                inspectionType.PrimaryKey = idt.InspectionType.PrimaryKey;
                rtn += inspectionType.LoadByKey();
                ilcode = inspectionType.LicenseType.LicenseTypeKey;
            }

            // Records which control opened the popup; DetailsAddOnPopupClosed writes the selected
            // key back into it.
            VContext.Session[this.SessionPopupSource] = VContext.SourceID;
            rtn = CallChildApplet(ProcessStatePopupAppletMoniker, new EventDelegate(DetailsAddOnPopupClosed), new object[] {true, ilcode });
            return rtn;
        }
        //End CSR Ticket #90625

        public Result OnInspectionTypePopup()
        {
            //use agency group to find the license domain key
            Result rtn = Result.Success;

            IInspectionDetailType idt = (IInspectionDetailType)CompList.GetByID(m_INSPECTIONDETAILTYPE_ID);

            VContext.Session[this.SessionPopupSource] = VContext.SourceID;
            // Dereferences the item's inspection type without a check, so the item must already be
            // in CompList. The popup gets true, the license type key and the add-on process state
            // key.
            rtn = CallChildApplet(InspectionTypePopupAppletMoniker, new EventDelegate(OnInspectionTypePopupClosed), new object[] { true ,idt.InspectionType.LicenseType.PrimaryKey, idt.InspectionType.AddOnProcessState.ProcessStateKey });
            return rtn;
        }

        /// <summary>
        /// Returns Success and does nothing. OnSaveDetailType still calls it when the detail page
        /// was deleted and the page path is empty.
        /// </summary>
        [Obsolete("CSR #90437, This process is no longer required, it's now handled by the AgencyUtils Applet.")]
        private Result RemoveAgencyPageExtension(string PageClass)
        {
            return Result.Success;
        }

        /// <summary>
        /// Runs only when the first value is a GridState and a popup source is recorded. The source
        /// is removed before any work, so a repeated callback is ignored. Every cell of every
        /// selected row is checked by its bound field, and each Result is added into rtn.
        /// </summary>
        public Result OnInspectionTypePopupClosed(params object[] info)
        {
            Result rtn = Result.Success;

            //11-23-2016 - THIS METHOD HAS BEEN MODIFIED AND ADDED CODE TO HANDLE THE FILTERING OF ADDITIONAL FIELDS (INSPECTION TYPE KEY AND INSPECTION TYPE CODE)
            if (info != null && info.Length > 0 && info[0] is GridState && VContext.Session[this.SessionPopupSource] != null)
            {
                string ctlName = (string)VContext.Session[this.SessionPopupSource];

                VContext.Session.Remove(this.SessionPopupSource);

                GridState gState = info[0] as GridState;
                if (gState != null && gState.SelectedRows.Count > 0)
                {
                    foreach (GridState.GridRow row in gState.SelectedRows)
                    {
                        foreach (GridState.GridCell cell in row.Cells)
                        {
                            //Column ID will not be null
                            if (cell.Column.ID != null)
                            {
                                //00472 - CSRDev - Updated as it saves to the AddOn propcess state field -                                
                                if (cell.Column.Bind.CompareTo("InspectionType.Code") == 0)
                                {
                                    // The inspection type code is written into the control that
                                    // opened the popup.
                                    rtn += SetControlValue(ctlName, cell.Value.ToString());
                                }
                                else if (cell.Column.Bind.CompareTo("InspectionType.InspectionTypeKey") == 0)
                                {
                                    // int.Parse throws on text that is not a number, and nothing
                                    // here catches it.
                                    int InspTypeKeyVal = int.Parse(cell.Value.ToString());

                                    // Keys of 1 or less are skipped. For example, a key of 7 is
                                    // set on the item's inspection type and loaded, while a key of
                                    // 1 leaves the item unchanged.
                                    if (InspTypeKeyVal > 1)
                                    {                                        
                                        //11-23-2016 - The method also needs needs to populate the CompList with the InspectionType object
                                        IInspectionDetailType idt = (IInspectionDetailType)CompList.GetByID(m_INSPECTIONDETAILTYPE_ID);
                                        if (idt != null)
                                        {
                                            //Set the key
                                            idt.InspectionType.InspectionTypeKey = InspTypeKeyVal;

                                            //Load it, otherwise the field lookup doesn't work
                                            rtn += idt.InspectionType.LoadByKey();
                                        }
                                    }
                                }  
                                else if (cell.Column.Bind.CompareTo("LicenseApplication.ApplicationNumber") == 0)
                                {
                                    // An application number column, if present, also writes into
                                    // the same source control, so the last matching cell in row
                                    // order wins.
                                    rtn += SetControlValue(ctlName, cell.Value.ToString());
                                }
                            }
                        }
                    }                   
                }
            }

            return rtn;
        }
        //End CSR #90437
        public Result DetailsAddOnPopupClosed(params object[] info)
        {
            // Needs a GridState and a recorded source control. The source is removed before the
            // key is checked, so a grid with no selected key still clears the session entry.
            if (info != null && info.Length > 0 && info[0] is GridState && VContext.Session[this.SessionPopupSource] != null)
            {
                string ctlName = (string)VContext.Session[this.SessionPopupSource];

                VContext.Session.Remove(this.SessionPopupSource);

                GridState gState = info[0] as GridState;
                if (gState.SelectedKey != null)
                {
                    // Writes the selected key, converted to a string, into the control that opened
                    // the process state popup.
                    return SetControlValue(ctlName, Converter.CastToString(gState.SelectedKey));
                }
            }
            return Result.Success;
        }

        //Text Boxes
        //ebConditionFormula
       public Result DetailConditionFormulaPopupClosed(params object[] val)
        {
            // Starts empty, so without a recorded source the display name goes to a control with
            // an empty id.
            string ctlName = "";
            IInspectionDetailType idt = (IInspectionDetailType)CompList.GetByID(m_INSPECTIONDETAILTYPE_ID);
            if (VContext.Session[this.SessionPopupSource] != null)
            {
                ctlName = (string)VContext.Session[this.SessionPopupSource];

                VContext.Session.Remove(this.SessionPopupSource);
            }
            // The selected key is the formula handler key. Values above 1 are set on the item's
            // add-on condition formula; the display name comes from the first selected row's
            // "dispName" cell.
            if (val != null && val.Length > 0 && val[0] is GridState)
            {
                GridState gState = val[0] as GridState;
                if ((gState != null) && (gState.SelectedKey != null))
                {
                    // int.Parse throws if the selected key is not numeric; a key of 1 or less is
                    // shown in the control but not stored on the item.
                    int formulaKey = int.Parse(gState.SelectedKey.ToString());
                    if (formulaKey > 1 && idt != null)
                        idt.AddOnConditionFormula.HandlerKey = formulaKey;
                    
                    if (ctlName != null)
                    {
                        return SetControlValue(ctlName, gState.SelectedRows[0].Cells["dispName"].Value.ToString());
                    }
                }
            }
            return Result.Success;
        }

        public Result OnDetailConditionFormulaPopup()
        {
            Result rtn = Result.Success;
            VContext.Session[this.SessionPopupSource] = VContext.SourceID;

            // Opens the formula popup with true, the license application moniker, the
            // "AddOnCondition" category, -1, the popup title and three access string keys.
            // DetailConditionFormulaPopupClosed handles the result.
            rtn = CallChildApplet(FeeCalcPopupAppletMoniker, new EventDelegate(DetailConditionFormulaPopupClosed), new object[] { true, LicenseApplicationMoniker, "AddOnCondition", -1, FeeCalcPopupTitle, WebStringKeys.AccessInquiry, WebStringKeys.AccessExplore, WebStringKeys.AccessCancel });
            return rtn;
        }

        /// <summary>
        /// Nothing is saved unless page validation passes. A new item is not saved here: the dialog
        /// closes with GetDetailTypeAccessGroupName named as the next step, and the database add
        /// happens in OnSaveDetailAccessGroup. An existing item is updated directly.
        /// </summary>
        public Result OnSaveDetailType()
        {
            Result rtn = Result.Success;

            if (ValidatePageControls())
            {
                if ((bool)GetStateValue(m_IsNew))
                {
                    CloseModalView("GetDetailTypeAccessGroupName", false);
                }
                else
                {
                    IInspectionDetailType idt = (IInspectionDetailType)CompList.GetByID(m_INSPECTIONDETAILTYPE_ID);
                    if (idt != null)
                    {
                        try
                        {
                            // The formula edit box is the source of truth. Empty text clears the
                            // formula; otherwise the name is set and the formula is loaded by it.
                            // The load result replaces rtn.
                            string formulaName = (string)GetControlValue(ConditionFormulaEditBoxID);
                            idt.AddOnConditionFormula.HandlerDisplayName = formulaName;
                            if (formulaName.Length == 0)
                            {
                                idt.AddOnConditionFormula.Clear();
                            }
                            else
                            {
                                rtn = idt.AddOnConditionFormula.LoadByID();
                            }

                            // Begin and Update results are added together. A failure in either
                            // rolls back, and the post-commit page cleanup runs only after a
                            // successful update.
                            rtn += idt.BeginTransaction();
                            rtn += idt.Update();
                            if (rtn.IsSuccess)
                            {
                                rtn += idt.CommitTransaction();
                                //CSR 90437
                                string pagePath = (string)GetControlValue(DetailPageEditBoxID);
                                // Runs the page cleanup only when the wizard reported a deleted
                                // page and the page path box is now empty.
                                if (pagePath.Length == 0 && (bool)GetStateValue("IsPageDeleted"))
                                {
                                    RemoveAgencyPageExtension((string)GetStateValue(m_CLASSNAME));
                                }                                
                            }
                            else
                            {
                                rtn += idt.RollBackTransaction();
                            }

                            // An access id of 1 or less means the item has no access group yet, so
                            // the access group step runs; otherwise the dialog just closes. This
                            // check runs even after a rollback.
                            if (idt.AccessItem.AccessId <= 1)
                            {
                                rtn += CloseModalView("GetDetailTypeAccessGroupName", false);
                            }
                            else
                                rtn += CloseModalView();
                        }
                        catch (Exception ex)
                        {
                            OpenErrorBox(ex);
                        }
                    }
                }
            }
            return rtn;
        }
        /// <summary>
        /// Derives the access name from the description, cut to the access name column length, then
        /// opens the access group page. For example, with a column length of 50 and a 60-character
        /// description, the first 50 characters are used.
        /// </summary>
        public Result GetDetailTypeAccessGroupName()
        {
            Result rtn = Result.Success;
            IInspectionDetailType idt = (IInspectionDetailType)CompList.GetByID(m_INSPECTIONDETAILTYPE_ID);
            if (idt != null)
            {
                //CSR 89093 Description is the same as Access Name.
                //An access name cannot exceed the access name column length, so the description is truncated to it.

                if (idt.Description.Length > idt.AccessItem.AccessNameColumnLength)
                {
                    idt.AccessItem.AccessName = idt.Description.Substring(0, idt.AccessItem.AccessNameColumnLength);
                }
                else
                {
                    idt.AccessItem.AccessName = idt.Description;
                }

                // Saved before opening, so InitialLoad on the new page recognizes it and runs
                // InitialLoadAccessGroup.
                SaveStateValue("CurrentPage", "LicenseInspectionDetailAccessGroup.aspx");
                rtn = OpenModalWindow(PagePath + "/LicenseInspectionDetailAccessGroup.aspx", 470, 211, "Access Group Name");
            }
            return rtn;
        }

        public Result OnSaveDetailAccessGroup()
        {
            Result rtn = Result.Success;
            IInspectionDetailType idt = (IInspectionDetailType)CompList.GetByID(m_INSPECTIONDETAILTYPE_ID);
            if (idt != null)
            {
                int ChkAccessId = 0;
                Result rtnChk = Result.Success;
                // Builds the access path from the license type, inspection code and access name,
                // with the name repeated as the last two segments. Any id above 0 means the name
                // is already taken under this inspection type.
                ChkAccessId = CurrentUser.GetAccessId("CDR/Business License/Application Types/" + idt.InspectionType.LicenseType.LicenseType + "/Inspection/"
                                                        + idt.InspectionType.Code + "/Inspection Detail/" + idt.AccessItem.AccessName + "/" + idt.AccessItem.AccessName, ref rtnChk);

                if (ChkAccessId > 0)
                {
                    // On a duplicate, only a validation message is shown; nothing is saved and the
                    // dialog stays open.
                    SetValidationMessage("ebAccessGroupName", "The access group name already exists for another inspection detail type for this inspection type.");
                }
                else
                {
                    // Calls the private ref overload, which may set the item's AccessId to the new
                    // group's id before the item is saved.
                    rtn = CreateInspectionDetailTypeAccessGroup(ref idt);
                    if (rtn.IsSuccess)
                    {
                        if ((bool)GetStateValue(m_IsNew))
                        {
                            idt.BeginTransaction();
                            // A new item is added to the database and then to the parent
                            // collection inside one transaction. A failure at either step rolls
                            // back and keeps the dialog open.
                            rtn = idt.Add();
                            if (rtn.IsSuccess)
                            {
                                    IInspectionDetailTypeCollection idtc = (IInspectionDetailTypeCollection)CompList.GetByID(m_INSPECTIONDETAILTYPECOLLECTION_ID);
                                    if (idtc != null)
                                    {
                                        rtn = idtc.Add(idt);
                                        if (rtn.IsSuccess)
                                        {
                                            idt.CommitTransaction();
                                            CloseModalView();
                                        }
                                        else
                                            idt.RollBackTransaction();
                                    }
                                    else
                                        idt.RollBackTransaction();
                            }
                            else
                                idt.RollBackTransaction();
                        }
                        else
                        {
                            idt.BeginTransaction();
                            // An existing item is updated in its own transaction, and the dialog
                            // closes only after a commit.
                            rtn = idt.Update();
                            if (rtn.IsSuccess)
                            {
                                idt.CommitTransaction();
                                CloseModalView();
                            }
                            else
                                idt.RollBackTransaction();
                        }
                    }
                }
            }
            return rtn;
        }
        
        /// <summary>
        /// Public entry that forwards its own parameter by ref, so the caller's variable is never
        /// replaced. Changes to the object's properties still reach the caller.
        /// </summary>
        public Result CreateInspectionDetailTypeAccessGroup(IInspectionDetailType InspectionDetailType)
        {
            return CreateInspectionDetailTypeAccessGroup(ref InspectionDetailType);
        }

        /// <summary>
        /// This Method adds InspectionDetailType to a user selected AccessGroup location.
        /// The location is determined by the InspectionDetailType's inspection type and access name.
        /// After the method completes the InspectionDetailType object will have its AccessId property updated.
        /// </summary>
        /// <param name="InspectionDetailType">Expects the InspectionDetailType Object as in input parameter for generation.</param>
        /// <returns>Result.Success or Result.Failure -> message will be passed back from AccessItem method call.</returns>
        private Result CreateInspectionDetailTypeAccessGroup(ref IInspectionDetailType InspectionDetailType)
        {
            Result rtn = Result.Success;
            try
            {
                if (InspectionDetailType != null)
                {
                    Result rtnChk = Result.Success;
                    int ChkAccessId = 0;
                    // Loads the license type so its name is available for the access paths below.
                    InspectionDetailType.InspectionType.LicenseType.LoadByKey();
                    // Repeats the duplicate check. If a group already exists at this path, nothing
                    // is created and Success is returned with AccessId unchanged.
                    ChkAccessId = CurrentUser.GetAccessId("CDR/Business License/Application Types/" + InspectionDetailType.InspectionType.LicenseType.LicenseType + "/Inspection/" 
                                        + InspectionDetailType.InspectionType.Code + "/Inspection Detail/" + InspectionDetailType.AccessItem.AccessName + "/" + InspectionDetailType.AccessItem.AccessName, ref rtnChk);

                    //The method did not find an existing access group for the InspectionDetailType,
                    //so check if the "Inspection Detail" access group exists
                    if (ChkAccessId == 0)
                    {
                        //if the Inspection Grp exists
                        int IntGroup = CurrentUser.GetAccessId("CDR/Business License/Application Types/" + InspectionDetailType.InspectionType.LicenseType.LicenseType + "/Inspection/"
                                                            + InspectionDetailType.InspectionType.Code + "/Inspection Detail/Inspection Detail", ref rtnChk);
                        // The new group is created only under an existing "Inspection Detail"
                        // group for this inspection type. If there is none, the method returns
                        // Success without creating anything.
                        if ((rtnChk.IsSuccess) && (IntGroup > 0))
                        {
                            // Get a reference to the next access id.
                            IAccessItem accessItem = (IAccessItem)NewComponent("Welririx.Core.AccessControl.AccessItem");
                            if (accessItem != null)
                            {
                                int rtnAccessId = 0;

                                // Loads the parent access item and its group to get the group key
                                // that becomes the new group's parent.
                                accessItem.AccessId = IntGroup;
                                accessItem.LoadByKey();
                                accessItem.AccessGroup.LoadByKey();

                                //get and set the Parent Access Id              
                                InspectionDetailType.AccessItem.AccessGroup.AccessGroupParent.AccessGroupKey = accessItem.AccessGroup.AccessGroupKey;
                                rtn += InspectionDetailType.AccessItem.AccessGroup.AccessGroupParent.LoadByKey();
                                // The parent must load and return data; otherwise no group is
                                // added.
                                if (rtn.IsSuccess && !rtn.IsNoDataFound)
                                {
                                    InspectionDetailType.AccessItem.AccessGroup.AccessGroupName = InspectionDetailType.AccessItem.AccessName;
                                    // The same key 2255 is later the source in CopyGroups, so the
                                    // new group's source and copied contents match.
                                    InspectionDetailType.AccessItem.AccessGroup.SourceGroupKey = 2255;
                                    InspectionDetailType.AccessItem.AccessGroup.Display = true;
                                    // addAccessGrp returns the new access id through rtnAccessId,
                                    // and that id is stored on the item below.
                                    rtn += InspectionDetailType.AccessItem.AccessGroup.addAccessGrp(ref rtnAccessId);
                                    if (rtn.IsSuccess)
                                    {
                                        IAccessGroupCollection accGroupColl = (IAccessGroupCollection)NewComponent("Welririx.Core.AccessControl.AccessGroupCollection");
                                        if (accGroupColl != null)
                                        {
                                            int copiedCount = 0;
                                            // Copies groups from key 2255 into the new group and
                                            // adds the result into rtn; the copied count is not
                                            // used.
                                            rtn += accGroupColl.CopyGroups(2255, InspectionDetailType.AccessItem.AccessGroup.AccessGroupKey, ref copiedCount);
                                        }

                                        // The item receives the new access id and is reloaded
                                        // whether or not the copy succeeded.
                                        InspectionDetailType.AccessItem.AccessId = rtnAccessId;
                                        InspectionDetailType.AccessItem.LoadByKey();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes an error Result with code 30138 that wraps the exception,
                // and it is also shown in the error box.
                rtn = new Result(30138, ResultSeverity.Error, "Exception creating the access group", ex);
                OpenErrorBox(ex);
            }
            return rtn;
        }
        #endregion

        #endregion
    }
}
