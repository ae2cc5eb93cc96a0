/*
 * Drives a modal popup that lists condition, inspection or review types for a process state and
 * returns the one the user picks. InitView stores the search code, the type name and the process
 * state key in applet state and opens the page. InitialLoad reads those values back, builds the
 * grid columns for that type, fills the search box and loads the rows. LoadCheckTypeGrid asks the
 * matching business component for a dataset and copies its rows into a temporary table that
 * replaces the grid contents. Search and clear handlers work on the ebCode box, and selecting a
 * row closes the popup with that row.
 */
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.BusinessLicense
{
    /// <summary>
    /// This applet displays the Condition/Inspection/Review Type Popup
    /// </summary>
    public class LicenseProcessManagerCheckTypePopupApplet : ChildVisualApplet
    {
    
        public LicenseProcessManagerCheckTypePopupApplet()
            : base()
        {
        }

        /// <summary>
        /// Returns the address of the popup
        /// </summary>
        protected override string PageUrl
        {
            get
            {
                // Built on the base PagePath; InitView passes this address to OpenModalWindow to
                // open the popup.
                return base.PagePath + "/LicenseProcessManagerAllCheckTypesPopup.aspx";
            }
        }

        /// <summary>
        /// Runs when the popup page first loads and depends on InitView having saved CheckType,
        /// Type and ProcessStateKey. Results from the base load and from the grid load are combined
        /// with +=, so a failure in either shows in the returned result.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;

            //Call the base InitialLoad method
            result += base.InitialLoad();

            //Get CheckType and Type
            string CheckTypeCode = (string)GetStateValue("CheckType");
            // Type selects both the column set built here and the business component used in
            // LoadCheckTypeGrid. Any value other than Condition, Inspection or Review adds no
            // columns, though the search box is still filled and the grid load is still called.
            string checkType = (string)GetStateValue("Type");

            if (checkType == "Condition")
            {
                // Columns are only added when the page has a control named gAllCheckTypes. Without
                // it the column setup is skipped, but the search box and grid load still run.
                Grid CheckTypeGrid = (Grid)FindControl("gAllCheckTypes");
                if (CheckTypeGrid != null)
                {
                    // Rows are identified through the gcKey column rather than bound ids, and the
                    // selected row is sent back on postback. A double-click fires the
                    // OnCheckTypeSelect handler of this applet.
                    CheckTypeGrid.UseBindForId = false;
                    CheckTypeGrid.KeyColumn = "gcKey";
                    CheckTypeGrid.SendSelectedRow = true;
                    CheckTypeGrid.OnDoubleClickRuleId = "OnCheckTypeSelect";

                    // The column ids gcCode, gcDesc, gcEffDate, gcExpDate and gcKey are the same
                    // names SetupCheckTypeGridData gives the temporary table that supplies the
                    // grid rows.
                    GridColumn ConditionTypeIdCol = new GridColumn("gcCode", "Condition Type", null);
                    if (ConditionTypeIdCol != null)
                    {
                        ConditionTypeIdCol.Format = EditBox.TextFormats.String;
                        ConditionTypeIdCol.MaxSize = 10;
                        ConditionTypeIdCol.Bind = "ConditionType";
                    }

                    //Create Description column
                    GridColumn ConditionTypeDescriptionCol = new GridColumn("gcDesc", "Description", null);
                    if (ConditionTypeDescriptionCol != null)
                    {
                        ConditionTypeDescriptionCol.Format = EditBox.TextFormats.String;
                        ConditionTypeDescriptionCol.MaxSize = 300;
                        ConditionTypeDescriptionCol.Bind = "Description";
                    }

                    //Create Effective Date column
                    GridColumn EffectiveDateCol = new GridColumn("gcEffDate", "Effective", null);
                    if (EffectiveDateCol != null)
                    {
                        EffectiveDateCol.Format = EditBox.TextFormats.Date;
                        EffectiveDateCol.Bind = "EffectiveDate";
                    }

                    //Create ExpirationDate column
                    GridColumn ExpireDateCol = new GridColumn("gcExpDate", "Expire", null);
                    if (ExpireDateCol != null)
                    {
                        ExpireDateCol.Format = EditBox.TextFormats.Date;
                        ExpireDateCol.Bind = "ExpiredDate";
                    }

                    //Create Key column
                    GridColumn KeyCol = new GridColumn("gcKey", "Condition Type Key", null);
                    if (KeyCol != null)
                    {
                        KeyCol.Format = EditBox.TextFormats.Integer;
                        KeyCol.Bind = "ConditionTypeKey";
                        // Hidden from the user, but it still carries the type key that KeyColumn
                        // uses to identify rows.
                        KeyCol.HideAlways = true;
                    }

                    /* Add gridCheckTypes columns into the table
                     */
                    CheckTypeGrid.Columns.Add(ConditionTypeIdCol);
                    CheckTypeGrid.Columns.Add(ConditionTypeDescriptionCol);
                    CheckTypeGrid.Columns.Add(EffectiveDateCol);
                    CheckTypeGrid.Columns.Add(ExpireDateCol);
                    CheckTypeGrid.Columns.Add(KeyCol);
                }
            }
            else if (checkType == "Inspection")
            {
                // Grid settings match the Condition branch. The column headers name inspection
                // types and the key binds to InspectionTypeKey.
                Grid CheckTypeGrid = (Grid)FindControl("gAllCheckTypes");
                if (CheckTypeGrid != null)
                {
                    CheckTypeGrid.UseBindForId = false;
                    CheckTypeGrid.KeyColumn = "gcKey";
                    CheckTypeGrid.SendSelectedRow = true;
                    CheckTypeGrid.OnDoubleClickRuleId = "OnCheckTypeSelect";

                    GridColumn InspectionTypeCol = new GridColumn("gcCode", "Inspection Type", null);
                    if (InspectionTypeCol != null)
                    {
                        InspectionTypeCol.Format = EditBox.TextFormats.String;
                        InspectionTypeCol.MaxSize = 10;
                    }

                    //Create Description column
                    GridColumn InspectionTypeDescriptionCol = new GridColumn("gcDesc", "Description", null);
                    if (InspectionTypeDescriptionCol != null)
                    {
                        InspectionTypeDescriptionCol.Format = EditBox.TextFormats.String;
                        InspectionTypeDescriptionCol.MaxSize = 300;
                        InspectionTypeDescriptionCol.Bind = "Description";
                    }

                    //Create Effective Date column
                    GridColumn EffectiveDateCol = new GridColumn("gcEffDate", "Effective", null);
                    if (EffectiveDateCol != null)
                    {
                        EffectiveDateCol.Format = EditBox.TextFormats.Date;
                    }

                    //Create ExpirationDate column
                    GridColumn ExpireDateCol = new GridColumn("gcExpDate", "Expire", null);
                    if (ExpireDateCol != null)
                    {
                        ExpireDateCol.Format = EditBox.TextFormats.Date;
                    }

                    //Create Key column
                    GridColumn KeyCol = new GridColumn("gcKey", "Inspection Type Key", null);
                    if (KeyCol != null)
                    {
                        KeyCol.Format = EditBox.TextFormats.Integer;
                        KeyCol.Bind = "InspectionTypeKey";
                        KeyCol.HideAlways = true;
                    }

                    /* Add gridCheckTypes columns into the table
                     */
                    CheckTypeGrid.Columns.Add(InspectionTypeCol);
                    CheckTypeGrid.Columns.Add(InspectionTypeDescriptionCol);
                    CheckTypeGrid.Columns.Add(EffectiveDateCol);
                    CheckTypeGrid.Columns.Add(ExpireDateCol);
                    CheckTypeGrid.Columns.Add(KeyCol);
                }
            }
            else if (checkType == "Review")
            {
                // Grid settings match the Condition branch. The column headers name review types
                // and the key binds to ReviewTypeKey.
                Grid CheckTypeGrid = (Grid)FindControl("gAllCheckTypes");
                if (CheckTypeGrid != null)
                {
                    CheckTypeGrid.UseBindForId = false;
                    CheckTypeGrid.KeyColumn = "gcKey";
                    CheckTypeGrid.SendSelectedRow = true;
                    CheckTypeGrid.OnDoubleClickRuleId = "OnCheckTypeSelect";

                    GridColumn ReviewTypeCol = new GridColumn("gcCode", "Review Type", null);
                    if (ReviewTypeCol != null)
                    {
                        ReviewTypeCol.Format = EditBox.TextFormats.String;
                        ReviewTypeCol.MaxSize = 10;
                    }

                    //Create Description column
                    GridColumn ReviewTypeDescriptionCol = new GridColumn("gcDesc", "Description", null);
                    if (ReviewTypeDescriptionCol != null)
                    {
                        ReviewTypeDescriptionCol.Format = EditBox.TextFormats.String;
                        ReviewTypeDescriptionCol.MaxSize = 300;
                        ReviewTypeDescriptionCol.Bind = "Description";
                    }

                    //Create Effective Date column
                    GridColumn EffectiveDateCol = new GridColumn("gcEffDate", "Effective", null);
                    if (EffectiveDateCol != null)
                    {
                        EffectiveDateCol.Format = EditBox.TextFormats.Date;
                    }

                    //Create ExpirationDate column
                    GridColumn ExpireDateCol = new GridColumn("gcExpDate", "Expire", null);
                    if (ExpireDateCol != null)
                    {
                        ExpireDateCol.Format = EditBox.TextFormats.Date;
                    }

                    //Create Key column
                    GridColumn KeyCol = new GridColumn("gcKey", "Review Type Key", null);
                    if (KeyCol != null)
                    {
                        KeyCol.Format = EditBox.TextFormats.Integer;
                        KeyCol.Bind = "ReviewTypeKey";
                        KeyCol.HideAlways = true;
                    }

                    /* Add gridCheckTypes columns into the table
                     */
                    CheckTypeGrid.Columns.Add(ReviewTypeCol);
                    CheckTypeGrid.Columns.Add(ReviewTypeDescriptionCol);
                    CheckTypeGrid.Columns.Add(EffectiveDateCol);
                    CheckTypeGrid.Columns.Add(ExpireDateCol);
                    CheckTypeGrid.Columns.Add(KeyCol);
                }
            }

            //Fill the Check Type box with the input string
            SetControlValue("ebCode", CheckTypeCode);

            //Get Process State Key
            int psKey = (int)GetStateValue("ProcessStateKey");

            //Search for the list of condition types based off of the input string
            result += LoadCheckTypeGrid(CheckTypeCode, checkType, psKey);

            return result;
        }

        /// <summary>
        /// Called by the owning page before the popup opens. The code, type and process state key
        /// are written to state first so that InitialLoad on the new page can read them. The window
        /// then opens at 436 by 436 with the given title, and its result is returned.
        /// </summary>
        public Result InitView(string sCheckType, string sType, string sPopupTitle, int ProcessStateKey)
        {
            Result result = Result.Success;
            if (result.IsSuccess)
            {
                //Save the CheckType and show the popup
                SaveStateValue("CheckType", sCheckType);
                SaveStateValue("Type", sType);
                SaveStateValue("ProcessStateKey", ProcessStateKey);

                result = OpenModalWindow(PageUrl, 436, 436, sPopupTitle);
            }
            return result;
        }

        /// <summary>
        /// Clears the three values InitView stored, after the base cleanup, so a later opening of
        /// the popup starts without the previous search settings.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            ClearStateValue("CheckType");
            ClearStateValue("Type");
            ClearStateValue("ProcessStateKey");
        }

        /// <summary>
        /// Blanks every control whose key ends in ebCode. EndsWith is used so that keys with
        /// anything in front of ebCode also match.
        /// </summary>
        public Result OnClearSearchCriteria()
        {
            Result result = Result.Success;

            System.Collections.IDictionaryEnumerator enumerator = VContext.ControlValues.GetEnumerator();
            System.Collections.ArrayList keyArr = new System.Collections.ArrayList();

            // Matching keys are collected first and set in a second pass, so no control value is
            // written while the enumerator is still walking ControlValues.
            while (enumerator.MoveNext())
            {
                if (enumerator.Key.ToString().EndsWith("ebCode"))
                    keyArr.Add(enumerator.Key.ToString());
            }

            // Stops at the first SetControlValue that fails and returns that result. With no
            // matching keys the result stays Success.
            foreach (string key in keyArr)
            {
                if (key.Length > 0)
                    result = SetControlValue(key, "");
                if (!result.IsSuccess)
                    break;
            }

            return result;
        }

        /// <summary>
        /// Reloads the grid using the text of the first control whose key ends in ebCode. The Type
        /// and ProcessStateKey saved by InitView go with it.
        /// </summary>
        public Result OnCheckTypeSearch()
        {
            Result result = Result.Success;
            string CheckTypeCode = "";

            //Get Search String
            System.Collections.IDictionaryEnumerator enumerator = VContext.ControlValues.GetEnumerator();

            while (enumerator.MoveNext())
            {
                if (enumerator.Key.ToString().EndsWith("ebCode"))
                {
                    CheckTypeCode = (string)GetControlValue(enumerator.Key.ToString());
                    break;
                }
            }
           
            //Get CheckType
            string checkType = (string)GetStateValue("Type");

            // An empty box still searches with an empty code. A null control value skips the
            // reload and returns Success.
            if (CheckTypeCode != null)
            {
                //Get Process State Key
                int psKey = (int)GetStateValue("ProcessStateKey");
                
                result = LoadCheckTypeGrid(CheckTypeCode, checkType, psKey);
            }

            return result;
        }

        /// <summary>
        /// Handles the CheckTypeGrid Selection
        /// </summary>
        /// <returns></returns>
        public Result OnCheckTypeSelect()
        {
            // Passes the grid state and the gcCode column name to CloseModalView, which closes the
            // popup. If no row is selected, nothing is closed and Success is returned.
            Result result = Result.Success;
            string gridName = "gAllCheckTypes";
            if (gridName != null)
            {
                //Grab the selected items and close the applet.
                GridState gs = GetControlValue(gridName) as GridState;
                if ((gs != null) && (gs.SelectedRows.Count > 0))
                {
                    result = CloseModalView(gs, "gcCode");
                }
            }
            return result;
        }

        /// <summary>
        /// Closes the popup without handing any grid state back.
        /// </summary>
        public void OnCheckTypeClose()
        {
            CloseModalView();
        }

        /// <summary>
        /// Fetches the types for sType from its business component, filtered by the search code and
        /// process state key, then replaces the grid rows. Each branch creates its component
        /// through ServerApplication.NewComponent under the current user. If sType matches no
        /// branch or the component is null, the dataset stays null and result stays Success, so no
        /// grid command is sent and the grid keeps its rows.
        /// </summary>
        private Result LoadCheckTypeGrid(string sCheckType, string sType, int ProcessStateKey)
        {
            Result result = Result.Success;

            System.Data.DataSet CheckTypeListDS = null;
            if (sType == "Condition")
            {
                IConditionType CheckType = (IConditionType)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ConditionType", null, this.CurrentUser);
                if (CheckType != null)
                {
                    result = CheckType.GetDistinctConditionTypes(ref CheckTypeListDS, sCheckType, ProcessStateKey);
                }
            }
            else if (sType == "Inspection")
            {
                IInspectionType CheckType = (IInspectionType)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.InspectionType", null, this.CurrentUser);
                if (CheckType != null)
                {
                    result = CheckType.GetDistinctInspectionTypes(ref CheckTypeListDS, sCheckType, ProcessStateKey);
                }
            }
            else if (sType == "Review")
            {
                IReviewType CheckType = (IReviewType)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ReviewType", null, this.CurrentUser);
                if (CheckType != null)
                {
                    result = CheckType.GetDistinctReviewTypes(ref CheckTypeListDS, sCheckType, ProcessStateKey);
                }
            }

            // Grid rows are only replaced when the fetch succeeded; a failed result is returned as
            // it is.
            if (result.IsSuccess)
            {
                CmdModifyGrid ctGrid = new CmdModifyGrid("gAllCheckTypes");

                //Create temp table for grid data source
                System.Data.DataTable tempTable = new System.Data.DataTable();
                SetupCheckTypeGridData(tempTable);

                ctGrid.UseCaption = true;

                // Only the first table of the dataset is read. A null dataset, or one with no
                // tables, sends no command.
                if (CheckTypeListDS != null && CheckTypeListDS.Tables.Count > 0)
                {
                    //Strip out all the needed information from the SELECT query results
                    //put them into the temp table
                    System.Data.DataTable CheckTypedt = CheckTypeListDS.Tables[0];

                    string Code = "";
                    string Desc = "";
                    int Key = 0;
                    System.DateTime EffDate = System.DateTime.MinValue;
                    System.DateTime ExpDate = System.DateTime.MinValue;
                    // Columns are read by position: code, effective date, expiry date,
                    // description, key. The locals are reset for each row, so a DBNull field gives
                    // an empty string, DateTime.MinValue or 0 instead of the previous row's value.
                    // For example, a row whose expiry is DBNull enters the grid with
                    // DateTime.MinValue as its expiry.
                    foreach (System.Data.DataRow row in CheckTypedt.Rows)
                    {
                        Code = "";
                        Desc = "";
                        Key = 0;
                        EffDate = System.DateTime.MinValue;
                        ExpDate = System.DateTime.MinValue;

                        if (row[0] != System.DBNull.Value)
                            Code = (string)row[0];
                        if (row[1] != System.DBNull.Value)
                            EffDate = (System.DateTime)row[1];
                        if (row[2] != System.DBNull.Value)
                            ExpDate = (System.DateTime)row[2];
                        if (row[3] != System.DBNull.Value)
                            Desc = (string)row[3];
                        // The key goes through the current user's provider GetInt instead of the
                        // direct casts used for the other columns.
                        if (row[4] != System.DBNull.Value)
                            Key = this.CurrentUser.GetProvider().GetInt(row[4]);

                        //Fill the check type grid with data
                        FillCheckTypeGridData(Code, Desc, Key, EffDate, ExpDate, tempTable);
                    }

                    // ClearFirst makes the appended rows replace the grid's current contents, so
                    // each search shows only its own results. The command is added to the page's
                    // commands rather than applied to the grid directly.
                    ctGrid.ClearFirst = true;
                    ctGrid.AppendRows(tempTable);
                    VContext.Page.AddCommand(ctGrid);
                }
            }

            return result;
        }

        /// <summary>
        /// Create temp table to hold data to populate Check Type Grid
        /// </summary>
        /// <param name="TempTable"></param>
        private void SetupCheckTypeGridData(System.Data.DataTable TempTable)
        {
            // Column order here must match the value order in FillCheckTypeGridData, which adds
            // rows by position: code, description, effective date, expiry date, key.
            TempTable.Columns.Add("gcCode", typeof(string));
            TempTable.Columns.Add("gcDesc", typeof(string));
            TempTable.Columns.Add("gcEffDate", typeof(System.DateTime));
            TempTable.Columns.Add("gcExpDate", typeof(System.DateTime));
            TempTable.Columns.Add("gcKey", typeof(int));
        }

        private void FillCheckTypeGridData(string sCode, string sDesc, int nKey,
            System.DateTime dtEffDate, System.DateTime dtExpDate, System.Data.DataTable TempTable)
        {
            // Values go in by position in the order of SetupCheckTypeGridData's columns. This
            // differs from the dataset column order read in LoadCheckTypeGrid, so the caller
            // passes each value by name.
            TempTable.Rows.Add(new object[] { sCode, sDesc, dtEffDate, dtExpDate, nKey });
        }
    }
}
