/*
 * Shows a modal popup that lists endorsement types with a detail page name and returns the row the
 * user picks to the calling applet. SetDefaultValues registers an EndorsementType component in
 * CompList. InitView stores the requested key on that component and opens the window. InitialLoad
 * then queries the types, fills the grid and disables the Select button. OnRowSelected enables
 * Select once a row is chosen, and OnSelect closes the popup with the chosen page name split into
 * two parts plus the row key.
 */
using System;
using Welririx.Core;
using Welririx.Core.Security;
using Welririx.Core.Logging;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;


namespace Welririx.CDR.BusinessLicense
{
    /// <summary>
    /// The purpose of this applet is to allow easier selection when selecting Endoresment Type Pages.
    /// </summary>
    public class LicenseEndorsementDetailsPopupApplet : Welririx.UI.Web.ChildVisualApplet
    {

        const string m_PopupTitle = "Endorsement Type Pages";
        /// <summary>
        /// This one name is used both as the CompList ID of the component and as the table name in
        /// the query.
        /// </summary>
        const string m_EndorsementType = "EndorsementType";
        const string EndorsementTypeGridID = "EndorsementTypeGrid";
        const string NavigationBarSelectButtonID = "NavBarSelectButton";

        protected override string PageUrl
        {
            get { return base.PagePath + "/LicenseEndorsementTypeDetailPagePopup.aspx"; }
        }

        /// <summary>
        /// Get or Set to restrict results
        /// </summary>
        protected bool RestrictResults
        {
            get 
            {
                // Yields false when nothing has been saved, so an unset value never reaches the
                // bool cast.
                return (GetStateValue("RestrictResults") != null && ((bool)GetStateValue("RestrictResults"))); 
            }
            set { SaveStateValue("RestrictResults", value); }
        }

        /// <summary>
        /// Get or Set the Select button disabled
        /// </summary>
        protected bool SelectBtnDisabled
        {
            get { return GetStateValue("SelectBtnDisabled") == null ? false : ((bool)GetStateValue("SelectBtnDisabled")); } // Default false
            set { SaveStateValue("SelectBtnDisabled", value); }
        }

        protected override Result SetDefaultValues()
        {
            Result ret = base.SetDefaultValues();
            if (ret.IsSuccess)
                CompList.Add("Welririx.CDR.BusinessLicense.EndorsementType", m_EndorsementType);
            return ret;
        }

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            this.ClearStateValue("RestrictResults");
            this.ClearStateValue("SelectBtnDisabled");
        }

        public override Result InitView()
        {
            Result res = Result.Success;
            res = OpenModalWindow(PageUrl, 625, 296, m_PopupTitle);
            return res;

        }

        public override Result InitView(object key)
        {
            Result ret = Result.Success;
            // A missing component is taken to mean the session state is gone, so the user gets the
            // expiry message instead of an empty popup.
            IEndorsementType endorsementType = (IEndorsementType)CompList.GetByID(m_EndorsementType);
            if (endorsementType != null)
            {
                endorsementType.EndorsementTypeKey = Converter.CastToInt(key);
                ret = OpenModalWindow(this.PageUrl, 625, 296, m_PopupTitle);
            }
            else
            {
                ret = HandleSessionExpiration();
            }
            return ret;
        }

        public Result InitView(object key, bool restrictResults)
        {
            // The flag is saved to state before the window opens, so it outlives this request.
            RestrictResults = restrictResults;
            return InitView(key);
        }

        protected override Result InitialLoad()
        {
            Result ret = Result.Success;
            ret = base.InitialLoad();
            if (ret.IsSuccess)
            {
                IEndorsementType endorsementType = (IEndorsementType)CompList.GetByID(m_EndorsementType);
                if (endorsementType != null)
                {
                    ret = this.LoadRequestType(endorsementType);

                    if (ret.IsSuccess)
                    {
                        // The saved flag and the command sent to the page are kept in step, so
                        // Select stays disabled until OnRowSelected sees a selected row.
                        SelectBtnDisabled = true;
                        ret += this.Page.AddCommand(new CmdSetInternalButtonDisabled(NavigationBarSelectButtonID, true));
                    }
                }
                else
                {
                    ret = this.HandleSessionExpiration();
                }
            }
            return ret;
        }


        #region Event Handlers

        /// <summary>
        /// OnSelect
        /// </summary>
        /// <returns></returns>
        public Result OnSelect()
        {
            Result oResult = Result.Success;
            // These defaults are returned when no row is selected: both name parts stay empty, so
            // SelectDetailPageClosed in the wizard sees empty values and leaves its modal open.
            object[] retVal = { "", "", 1 };
            
            GridState gs = GetControlValue(EndorsementTypeGridID) as GridState;

            if (gs != null && gs.SelectedRows.Count > 0)
            {
                string sPageName = gs.SelectedRows[0].Cells["EndorsementType.DetailPageName"].Value.ToString();
                // Is The Page Name Set?
                if (sPageName.LastIndexOf(".") >= 0)
                {
                    retVal[0] = sPageName.Substring(0, sPageName.LastIndexOf("."));
                    retVal[1] = sPageName.Substring(sPageName.LastIndexOf(".") + 1);
                }
                retVal[2] = gs.SelectedKey;
            }
            
            oResult =CloseModalView(retVal);
            return oResult;
        }


        /// <summary>
        /// OnRowSelected - Allow or restrict use of Select button
        /// </summary>
        /// <returns></returns>
        public Result OnRowSelected()
        {
            Result oResult = Result.Success;

            bool disableSelect = false;

            GridState gs = (GridState)GetControlValueContaining(EndorsementTypeGridID);
            if (gs != null)
            {
                // If no grid state is found, disableSelect keeps its default of false and the
                // button is enabled.
                disableSelect = gs.SelectedRows.Count > 0 ? false : true;               
            }
            SelectBtnDisabled = disableSelect;
            oResult += this.Page.AddCommand(new CmdSetInternalButtonDisabled(NavigationBarSelectButtonID, disableSelect));

            return oResult;
        }

        #endregion

        #region Privates

        private Result LoadRequestType(IEndorsementType oEndorsementType)
        {
            Result oResult = Result.Success;
            string oLicenseComponent = "CDR.BusinessLicense";
            string oLicenseComponentTable = m_EndorsementType;


            SqlBuilder oBuilder = new SqlBuilder(oEndorsementType.UserInfo.UsersDefaultProvider);
            oBuilder.InitializeQuery();

            DBOperativeCollection whereOperativeCol = new DBOperativeCollection();

            //we are in edit mode but not browse mode so where using the key in the where clause.
            if (oEndorsementType.EndorsementTypeKey > 1)
            {
                whereOperativeCol.Add(new IDOperativeByCommonID(oLicenseComponent,oLicenseComponentTable + ".EndorsementTypeKey", ComparisonOperator.Equal, oEndorsementType.EndorsementTypeKey));
            }
            else
            {
                whereOperativeCol.Add(new IDOperativeByCommonID(oLicenseComponent,oLicenseComponentTable + ".DetailPageName", ComparisonOperator.NotEqual, "null"));               
            }
            
            if (whereOperativeCol.Count > 0)
                oBuilder.SetAllWhereOperatives(whereOperativeCol);

            oBuilder.AddTableToQuery(oLicenseComponent, oLicenseComponentTable);
            oBuilder.AddSelectColumn(oLicenseComponent, oLicenseComponentTable + ".EndorsementTypeKey");
            oBuilder.AddSelectColumn(oLicenseComponent, oLicenseComponentTable + ".Description");            
            oBuilder.AddSelectColumn(oLicenseComponent, oLicenseComponentTable + ".DetailPageName");
           
            // Rows are ordered by description so the grid lists them alphabetically by type name.
            oBuilder.AddOrderBy(oLicenseComponent, oLicenseComponentTable + ".Description");

            // Execute SQL 
            DataSetPager results = null;
            oResult = oBuilder.ExecuteSql(out results);

            // Load up the data
            if (oResult.IsSuccess)
            {
                // Data goes into the posted GridState when there is one, otherwise straight into
                // the Grid control; if neither is found, the loaded rows are silently dropped
                // while the result still reports success.
                GridState gs = GetControlValue(EndorsementTypeGridID) as GridState;

                if (results.Tables.Count > 0)
                {
                    DataTablePager pagerData = results.Tables[0];

                    // Add to result grid
                    if (gs != null)
                    {
                        gs.AddData(pagerData);
                    }
                    else if (gs == null)
                    {
                        Grid resultsGrid = FindControl(EndorsementTypeGridID) as Grid;

                        if (resultsGrid != null)
                        {
                            resultsGrid.AddData(pagerData);
                        }
                    }
                }
            }
            return oResult;
          
        }

        protected Result HandleSessionExpiration()
        {
            Result res = Result.Success;
            // The view is closed only after the message box opens successfully; if it fails, that
            // failure is returned and the view stays open.
            res = OpenMessageBox(("Your session has expired."));
            if (res.IsSuccess)
            {
                res = this.CloseView();
            }
            return res;
        }
       # endregion

    }
}
