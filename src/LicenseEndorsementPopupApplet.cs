/*
 * Runs the endorsement type search popup and narrows its results by license type, search fields,
 * effective dates and the user's create-endorsement access rights. The InitView overloads choose
 * the popup control and seed state. The license type key goes into the session under a
 * per-instance key, while flags and the status code go into applet state. PerformSearch builds the
 * where list from that state or from the popup's edit boxes and hands it to the base search.
 * LoadGridData then drops rows the user may not create, unless the status-check flag is set.
 * CleanUpStateSettings removes the session entry and every state value the overloads set.
 */
using System;
using System.Collections;
using System.Data;
using System.Web.UI;
using Welririx.CDR;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Data.Filters;
using Welririx.Core.Business;
using Welririx.Core.Security;
using Welririx.UI.Web.Vbscript;
using Welririx.Workflow;
using Welririx.Search;

namespace Welririx.CDR.BusinessLicense
{
    public class LicenseEndorsementPopupApplet : SearchApplet
    {
        public LicenseEndorsementPopupApplet()
        {
            DefaultTitle = "Endorsement Type Popup";
        }

        protected string SessionApplTypeKey
        {
            // The session key is prefixed with VContext.InstanceId, so instances with different
            // ids keep separate license type keys.
            get { return VContext.InstanceId + @"_APPLTYPEKEY"; }
        }

        //BR 265, Restrict results to active Business License Types of
        //current status class
        protected bool RestrictResults
        {
            // A missing state value reads as false.
            get
            {
                //retrieve status code from applet state
                return (GetStateValue("RestrictResults") != null && ((bool)GetStateValue("RestrictResults")));
            }
            set
            {
                //store status code in applet state
                SaveStateValue("RestrictResults", value);
            }
        }

        /// <summary>
        /// Set only by the InitView overload that takes a license type name. When true,
        /// PerformSearch takes its license and endorsement type filters from state or the edit
        /// boxes instead of the session key. A missing value reads as false.
        /// </summary>
        protected bool NoLicenseType
        {
            get
            {
                if (GetStateValue("NoLicenseType") == null)
                    return false;
                else
                    return (bool)GetStateValue("NoLicenseType");
            }
            set
            {
                SaveStateValue("NoLicenseType", value);
            }

        }

        #region Main Methods
        
        /// <summary>
        /// Ensures StatusCode is present in state, as an empty string when nothing was saved,
        /// before opening LicenseEndorsementTypePopup.ascx.
        /// </summary>
        public override Result InitView()
		{
            //Added for RMA-6151
            if (GetStateValue("StatusCode") == null)
                SaveStateValue("StatusCode", "");

			return base.InitView(true, this.PagePath + "/LicenseEndorsementTypePopup.ascx");
        }

        public Welririx.Core.Result InitView(bool modal)
        {            
            //Added for RMA-6151            
            if (GetStateValue("StatusCode") == null)                            
                SaveStateValue("StatusCode", "");

            return base.InitView(modal, true, this.PagePath + "/LicenseEndorsementTypePopup.ascx");
        }

        public Welririx.Core.Result InitView(bool modal, int nBusLicTypeKey)
        {
            Result result = InitView(modal);

            // The key is stored in the session after InitView(modal), where PerformSearch and
            // RemoveTypesWithoutAccess read it.
            VContext.Session[this.SessionApplTypeKey] = nBusLicTypeKey;

            return result;
        }

        public Welririx.Core.Result InitView(bool modal, int nBusLicTypeKey, bool restrictResults)
        {
            Result result = InitView(modal);

            //BR 265, Restrict results to active Business License Types of
            //current status class
            this.RestrictResults = restrictResults;

            VContext.Session[this.SessionApplTypeKey] = nBusLicTypeKey;

            return result;
        }

        public Welririx.Core.Result InitView(bool modal, int nBusLicTypeKey, bool restrictResults, bool statusChkSetup)
        {
            Result result = InitView(modal);

            this.RestrictResults = restrictResults;

            // StatChkPopup set to true makes LoadGridData skip the access-right filtering.
            this.SaveStateValue("StatChkPopup", statusChkSetup);

            VContext.Session[this.SessionApplTypeKey] = nBusLicTypeKey;

            return result;
        }

        //Added for RMA-6151
        public Welririx.Core.Result InitView(bool modal, int nBusLicTypeKey, bool restrictResults, string sStatusCode)
		{
            // The status code is saved before InitView(modal), which writes an empty StatusCode
            // only when none is present, so the value given here is kept. A null argument leaves
            // any earlier value in place.
            if (sStatusCode != null)
            {                
                this.SaveStateValue("StatusCode", sStatusCode);
            }

			Result result = InitView(modal);

			//BR 265, Restrict results to active Business License Types of
			//current status class
			this.RestrictResults = restrictResults;

			VContext.Session[this.SessionApplTypeKey] = nBusLicTypeKey;

			return result;
		}

        public Result InitView(bool modal, string strLicenseType)
        {
            Result result = Result.Success;
            string strSourceID = VContext.SourceID;
            // This mode searches by license type name, so no session key is stored and
            // RestrictResults is turned off.
            NoLicenseType = true;
            RestrictResults = false;

            if (strLicenseType == null)
            {
                // A null name is stored as empty, which PerformSearch treats as no license type
                // filter.
                strLicenseType = "";
            }

            SaveStateValue("InitLicenseType", strLicenseType);

            //Set type of prepopulated value
            if (strSourceID != null && strSourceID.Length > 0 && strSourceID != " ")
            {
                // Finds the control value whose key equals VContext.SourceID and saves it as the
                // initial endorsement type; an empty or single-space source id skips this.
                foreach (DictionaryEntry entry in VContext.ControlValues)
                {
                    if (entry.Key.ToString() == strSourceID)
                    {
                        SaveStateValue("InitEndorsementType", entry.Value.ToString());
                        break;
                    }
                }
            }

            // Uses the popup variant that carries the license type edit box.
            result = InitView(modal, true, PagePath + "/LicenseEndorsementTypeWLicensePopup.ascx");

            return result;
        }

		protected override Welririx.Core.Result PerformSearch(Welririx.Core.Data.DBOperativeCollection wheres, bool substitute)
		{
			Result result = Result.Success;
			int nAppTypeKey = 0;
            bool bNoLicenseType = NoLicenseType;
            string strLicenseType = "";
            string strEndorsementType = "";
			
			// The initial values are used once: they are copied into the edit boxes and removed
			// from state, so later searches read whatever ebApplType and ebEndorsementType hold.
			if (bNoLicenseType)
			{				
                if (GetStateValue("InitLicenseType") == null)
                {
                    strLicenseType = (GetControlValueContaining("ebApplType")).ToString();
                }
                else
                {
                    strLicenseType = GetStateValue("InitLicenseType").ToString();
                    this.SetControlValueContaining("ebApplType", strLicenseType);
                    ClearStateValue("InitLicenseType");
                }

                if (GetStateValue("InitEndorsementType") == null)
                {
                    strEndorsementType = (GetControlValueContaining("ebEndorsementType")).ToString();
                }
                else
                {
                    strEndorsementType = GetStateValue("InitEndorsementType").ToString();
                    this.SetControlValueContaining("ebEndorsementType", strEndorsementType);
                    ClearStateValue("InitEndorsementType");
                }
			}
			else
			{
				// Outside that mode, an InitView overload must already have put the key in the
				// session.
				nAppTypeKey = (int)VContext.Session[SessionApplTypeKey];
			}

			// A null list starts empty, a first condition with an empty value is dropped, and
			// otherwise the first condition is pointed at EndorsementType.Code.
			if (wheres == null)
			{
				wheres = new DBOperativeCollection();
			}
			else if (wheres.Count > 0 && wheres[0].Value != null && wheres[0].Value.ToString().Length == 0)
			{
				wheres.RemoveAt(0);
			}
			else if (wheres.Count > 0)
			{
				//Point the first condition at EndorsementType.Code
				IDOperativeByCommonID compo = wheres[0] as IDOperativeByCommonID;
                compo.QualifiedCommonID = "EndorsementType.Code";
            }
            // Extra conditions are appended. The license type key is added only when it is above
            // 1, so key 0 in name mode adds none. STARTS_WITH filters are then added for a
            // non-blank license type name and endorsement code.
            if (wheres != null)
            {
                //need a non-quickview search of current stat type for the app version being used
                if (nAppTypeKey > 1)
                    wheres.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "EndorsementType.LicenseType.LicenseTypeKey", ComparisonOperator.EQUAL_TO, nAppTypeKey));

                //Added to allow passing license type so it can be defaulted. RMA-3649
                if (strLicenseType.Length > 0 && strLicenseType != " ")
                    wheres.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "EndorsementType.LicenseType.LicenseType", ComparisonOperator.STARTS_WITH, strLicenseType));

                //RMA-2400
                if (strEndorsementType.Length > 0 && strEndorsementType != " ")
                    wheres.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "EndorsementType.Code", ComparisonOperator.STARTS_WITH, strEndorsementType));

                //RMA-1521
                string sCheckBox = this.GetDecoratedName("ckEffectiveOnly");
                // The date filters apply when the ckEffectiveOnly name cannot be resolved or the
                // box is checked.
                if (sCheckBox == null || (bool)this.GetControlValue(sCheckBox))
                {
                    string comparenamespace = "CDR.BusinessLicense";
                    string comparetype = "EndorsementType";

                    //Columns in here are ANDed together.
                    //If EffectiveDate column is left blank it is considered effective
                    DBOperativeCollection EffectiveSearch = new DBOperativeCollection();
                    EffectiveSearch.Add(new IDOperativeByCommonID(comparenamespace, comparetype + ".EffectiveDate", ComparisonOperator.IS, "null"));
                    EffectiveSearch.Add(new IDOperativeByCommonID(comparenamespace, comparetype + ".EffectiveDate", ComparisonOperator.LESS_THAN_OR_EQUAL_TO, ServerApplication.GetDateToday()));
                    // Each nested group ORs its two tests and is ANDed with the rest. A row passes
                    // when its EffectiveDate is null or on or before today, and its ExpireDate is
                    // null or on or after today.
                    wheres.Add(new IDOpNestCollection(EffectiveSearch, Concatinator.OR, Concatinator.AND));

                    DBOperativeCollection ExpireSearch = new DBOperativeCollection();
                    ExpireSearch.Add(new IDOperativeByCommonID(comparenamespace, comparetype + ".ExpireDate", ComparisonOperator.IS, "null"));
                    ExpireSearch.Add(new IDOperativeByCommonID(comparenamespace, comparetype + ".ExpireDate", ComparisonOperator.GREATER_THAN_OR_EQUAL_TO, ServerApplication.GetDateToday()));
                    wheres.Add(new IDOpNestCollection(ExpireSearch, Concatinator.OR, Concatinator.AND));
                }

                //Get matching records from the schema
                result = base.PerformSearch(wheres, true);
            }

			return result;
		}

		/// <summary>
		/// Clean up the session context level flags
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			//remove the session object
			if (VContext.Session != null && VContext.Session[SessionApplTypeKey] != null)
			{
				// The session entry is removed before the base cleanup; each state value seeded by
				// the InitView overloads is then cleared.
				VContext.Session.Remove(SessionApplTypeKey);
			}
			base.CleanUpStateSettings();

			//BR 265 clean up restrict flag
			ClearStateValue("RestrictResults");
            //Added for RMA-6151
            ClearStateValue("StatusCode");
            ClearStateValue("StatChkPopup");
			ClearStateValue("NoLicenseType");
			ClearStateValue("InitLicenseType");
            ClearStateValue("InitEndorsementType");
		}

		//RMA-10847	
		//add this method for endorsement type updation, we don't want to filter subtype endorsement types, we need all the endorsement type
		//not just with their access.
		protected override Result LoadGridData(Welririx.Core.Data.Paging.DataTablePager table, Welririx.UI.Web.Controls.GridState gridState)
		{
			Result result = Result.Success;
            bool bStatChkPopup = false;
            // A missing StatChkPopup counts as false, so filtering runs by default.
            if (GetStateValue("StatChkPopup") != null)
                bStatChkPopup = (bool)GetStateValue("StatChkPopup");

            if (!(bStatChkPopup))
            {
                result += RemoveTypesWithoutAccess(ref table);
            }
			// The table is filtered before the base method loads it into the grid.
			result += base.LoadGridData(table, gridState);
			return result;
		}

        private Result RemoveTypesWithoutAccess(ref Welririx.Core.Data.Paging.DataTablePager table)
        {
            Result result = Result.Success;

            // Rows to drop are gathered first and removed after the loop, because removing from
            // table.Rows while enumerating it would break the enumeration.
            System.Collections.ArrayList listOfRowsToBeRemoved = new System.Collections.ArrayList();

            ILicenseType busLicType = (ILicenseType)this.NewComponent("Welririx.CDR.BusinessLicense.LicenseType");

            //Added for RMA-6151
            string sStatusCode = "";

            // If the LicenseType component can't be created or no session key exists, no rows are
            // removed.
            if (busLicType != null && VContext.Session[SessionApplTypeKey] != null)
            {
                int nTypeKey = (int)VContext.Session[SessionApplTypeKey];

                // Loads the license type by the session key to get its name, which is part of
                // every right path checked below.
                busLicType.LicenseTypeKey = nTypeKey;
                busLicType.LoadByKey();

                string strLicenseType = busLicType.LicenseType;

                foreach (DataRow row in table.Rows)
                {
                    // The row's ENDRTYPE column supplies the endorsement type code placed in the
                    // right path.
                    string strEndorsementTypeCode = (string)row["ENDRTYPE"];
                    bool hasAccess = false;

                    //Use enhanced access security
                    if (GetStateValue("StatusCode") == null)
                    {
                        sStatusCode = "";
                    }
                    else
                    {
                        sStatusCode = GetStateValue("StatusCode").ToString();
                    }
                    // A null or blank status code selects the single-right check; otherwise a
                    // second right path ending in the status code is passed as well.
                    sStatusCode = sStatusCode.Trim();

                    if (sStatusCode.Length == 0 || sStatusCode == " ")
                    {
                        // With license type RETAIL and code E1, the path is CDR/Business
                        // License/Application Types/RETAIL/Endorsement/E1/Create
                        // Endorsement/Create Endorsement.
                        hasAccess =
                            CurrentUser.HaveAccRight("CDR/Business License/Application Types/" + strLicenseType 
                            + "/Endorsement/" + strEndorsementTypeCode + "/Create Endorsement/Create Endorsement");
                    }
                    else
                    {
                        hasAccess =
                            CurrentUser.HaveAccRight("CDR/Business License/Application Types/" + strLicenseType 
                            + "/Endorsement/" + strEndorsementTypeCode + "/Create Endorsement/Create Endorsement",
                            "CDR/Business License/Status Codes/Endorsement/Create Endorsement/Create/Status/" + sStatusCode);
                    }
                    //Restricted access filter
                    if (!hasAccess)
                    {
                        listOfRowsToBeRemoved.Add(row);
                    }

                }

                foreach (DataRow row in listOfRowsToBeRemoved)
                {
                    table.Rows.Remove(row);
                }
            }

            return result;
        }

        #endregion
    }
}
