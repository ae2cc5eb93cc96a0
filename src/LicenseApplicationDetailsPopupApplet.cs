/*
 * Opens a modal popup that lists license detail types in a grid and sends the chosen one back to
 * the caller through CloseModalView as namespace, class name and key. The InitView overloads first
 * save the restriction and status-code settings in state, then open the window. InitialLoad
 * fetches the detail type component that SetDefaultValues registered and fills the grid through
 * LoadDetailType. LoadDetailType builds a query filtered by license type and by effective and
 * expire dates. When results are restricted, it runs the query a second time, leaving out rows the
 * current user may not add. The Select button starts disabled, and OnRowSelected toggles it as
 * grid rows are selected or cleared.
 */
using System;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core;
using Welririx.Core.Business;
using System.Web.UI.WebControls;
using Welririx.Core.Data;
using Welririx.Util;
using Welririx.Core.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using Welririx.Core.Data.Paging;
using System.Data;
using Welririx.Core.Reporting;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Applet LicenseApplicationDetailsPopupApplet
	/// </summary>
	public class LicenseApplicationDetailsPopupApplet : Welririx.UI.Web.ChildVisualApplet
	{
		/// <summary>
		/// Window title shared by both InitView overloads that open the popup.
		/// </summary>
		private const string POPUPTITLE = "License Detail Types";

		// Components
		private const string m_DETAIL = "LicenseDetailType";
		/// <summary>
		/// Used both to read the grid's state and, in LoadDetailType, to find the grid control
		/// itself when no state exists yet.
		/// </summary>
		private const string DetailTypeGridID = "DetailTypeGrid";
		private const string NavigationBarSelectButtonID = "NavBarSelectButton";
		/// <summary>
		/// Applet Constructor
		/// </summary>
		public LicenseApplicationDetailsPopupApplet() : base()
		{
		}

		/// <summary>
		/// ASPX page for popup
		/// </summary>
		protected override String PageUrl
		{
			get {return PagePath + "/LicenseApplicationDetailsPopup.aspx";}
		}

		/// <summary>
		/// Access to the restrict results state data
		/// </summary>
		protected bool RestrictResults
		{
			get 
			{
				// A value that was never saved reads as false; the null check is needed because
				// unboxing null to bool would throw.
				return GetStateValue("RestrictResults") != null && (bool)GetStateValue("RestrictResults");
			}
			set 
			{
				SaveStateValue("RestrictResults", value);
			}
		}

		/// <summary>
		/// Access to the status code state data
		/// </summary>
		protected bool StatusCodeAccess
		{
			get 
			{
				// Only the three-argument InitView sets this to true, and that switches
				// LoadDetailType to the status-code access check.
				return GetStateValue("StatusCodeAccess") != null && (bool)GetStateValue("StatusCodeAccess");
			}
			set 
			{
				SaveStateValue("StatusCodeAccess", value);
			}
		}

		/// <summary>
		/// Access to the select button disable state data
		/// </summary>
		protected bool SelectBtnDisabled
		{
			get 
			{
				// Defaults to false when no value has been saved yet.
				if (GetStateValue("SelectBtnDisabled") == null)
				{
					return false;
				}
				return (bool)GetStateValue("SelectBtnDisabled");
			}
			set 
			{
				SaveStateValue("SelectBtnDisabled", value);
			}
		}

		protected override Result SetDefaultValues()
		{
			Result result = base.SetDefaultValues();
			// The component is registered only when the base defaults succeed; InitView(object)
			// and InitialLoad look it up by m_DETAIL and skip their work when it is absent.
			if(result.IsSuccess)
			{
				CompList.Add("Welririx.CDR.BusinessLicense.LicenseDetailType", m_DETAIL);
			}
			return result;
		}
		
		///<summary>
		/// InitView
		/// Display signature of Applet for use when opened from the command line.
		/// The command to open this applet from the command line is as follows:
		///	
		///	<CLASSSPEC>start Welririx.CDR.BusinessLicense.LicenseApplicationDetailsPopupApplet</CLASSSPEC>
		///	
		/// </summary>
		/// <returns>Results that indicate the success or failure of the operation.</returns>
		public override Result InitView()
		{
			//Initialize the result
			Result result = Result.Success;

			// A thrown exception is shown in an error box instead of being returned, so result
			// stays Success in that case.
			try
			{	
				//Open the modal window
				result = OpenModalWindow(PageUrl, 625, 296, POPUPTITLE);
			}
			catch(Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}
		
		/// <summary>
		/// InitView
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>Results that indicate the success or failure of the operation.</returns>
		public override Result InitView(object key)
		{
			//Initialize the result
			Result result = Result.Success;
			
			try
			{
				// The key is stored on the component's license type so LoadDetailType can filter
				// by it later; a key that is not a boxed int throws here and is caught below.
				ILicenseDetailType dtlType = (ILicenseDetailType)CompList.GetByID(m_DETAIL);
				if(dtlType != null)
				{
					dtlType.LicenseType.LicenseTypeKey = (int)key;
				}

				//Open the modal window
				result = OpenModalWindow(PageUrl, 625, 296, POPUPTITLE);
			}
			catch(Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}

		/// <summary>
		/// InitView
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="restrictResults">if set to <c>true</c> [restrict results].</param>
		/// <returns></returns>
		public Result InitView(object key, bool restrictResults)
		{
			// Saved before delegating, so the flag is already in state when InitialLoad runs
			// LoadDetailType.
			RestrictResults = restrictResults;
			return InitView(key);
		}

		/// <summary>
		/// InitView
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="statusCode">The status code.</param>
		/// <param name="restrictResults">if set to <c>true</c> [restrict results].</param>
		/// <returns></returns>
		public Result InitView(object key, string statusCode, bool restrictResults)
		{
			// Both the flag and the code are saved; without a code in state, LoadDetailType denies
			// every row that has a real access id.
			StatusCodeAccess = true;
			SaveStateValue("LicStatusCode", statusCode);

			return InitView(key, restrictResults);
		}

		/// <summary>
		/// Loads the initial data
		/// </summary>
		/// <returns>Results that indicate the success or failure of the operation.</returns>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;

			// Results are combined with += so any failure along the way is kept in the value
			// returned.
			result += base.InitialLoad();

			ILicenseDetailType dtlType = (ILicenseDetailType)CompList.GetByID(m_DETAIL);
			if(dtlType != null)
			{
				// The grid is filled only when the component was registered in SetDefaultValues.
				result += LoadDetailType(dtlType);
			}

			if(result.IsSuccess)
			{
				// Select starts disabled because no row is selected on first load; OnRowSelected
				// enables it later.
				SelectBtnDisabled = true;
				result += Page.AddCommand(new CmdSetInternalButtonDisabled(NavigationBarSelectButtonID, true));
			}
			return result;
		}

		/// <summary>
		/// Clears the state values from the saved properties
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings ();
			// Clearing these keys keeps the next opening of the popup from inheriting restriction
			// or status-code settings.
			ClearStateValue("RestrictResults");
			ClearStateValue("StatusCodeAccess");
			ClearStateValue("LicStatusCode");
			ClearStateValue("SelectBtnDisabled");
		}


		/// <summary>
		/// OnSelect
		/// </summary>
		/// <returns>Results that indicate the success or failure of the operation.</returns>
		/// 
		public Result OnSelect()
		{
			// Default reply of empty namespace, empty class and 1 is what the caller gets when no
			// row is selected.
			object[] retVal = new object[3]{"","",1};

			GridState dtls = (GridState)GetControlValue(DetailTypeGridID);
			if(dtls.SelectedRows.Count > 0)
			{
				string className = dtls.SelectedRows[0].Cells["LicenseDetailType.ClassName"].Value.ToString();
				// Splits at the last dot, so "A.B.Page" gives namespace "A.B" and class "Page"; a
				// name with no dot leaves both empty but still returns the key.
				if(className.LastIndexOf(".") >= 0)
				{
					retVal[0] = className.Substring(0, className.LastIndexOf("."));
					retVal[1] = className.Substring(className.LastIndexOf(".") + 1);
				}
				retVal[2] = dtls.SelectedKey;
			}

			return CloseModalView(retVal);
		}

		/// <summary>
		/// Does the same as OnSelect, for a selection made directly in the grid.
		/// </summary>
		public Result OnGridSelect()
		{
			object[] retVal = new object[3]{"","",1};

			GridState dtls = (GridState)GetControlValue(DetailTypeGridID);
			if(dtls.SelectedRows.Count > 0)
			{
				string className = dtls.SelectedRows[0].Cells["LicenseDetailType.ClassName"].Value.ToString();
				if(className.LastIndexOf(".") >= 0)
				{
					retVal[0] = className.Substring(0, className.LastIndexOf("."));
					retVal[1] = className.Substring(className.LastIndexOf(".") + 1);
				}
				retVal[2] = dtls.SelectedKey;
			}

			return CloseModalView(retVal);
		}

		/// <summary>
		/// Builds and runs the grid query, filling the grid's state, or the grid control itself as
		/// a fallback.
		/// </summary>
		private Result LoadDetailType(ILicenseDetailType dtlType)
		{
			const string PROVIDER = "CDR.BusinessLicense";
			Result res = Result.Success;

			SqlBuilder builder = new SqlBuilder(dtlType.UserInfo.UsersDefaultProvider);
			builder.InitializeQuery();
			
			DBOperativeCollection criteria = new DBOperativeCollection();
			// Keys above 1 filter by license type; otherwise the query takes every detail type
			// whose class name is not null.
			if(dtlType.LicenseType.LicenseTypeKey > 1)
			{
				criteria.Add(new IDOperativeByCommonID(PROVIDER, "LicenseDetailType.LicenseType", ComparisonOperator.Equals, dtlType.LicenseType.LicenseTypeKey));
			}
			else
			{
				criteria.Add(new IDOperativeByCommonID(PROVIDER, "LicenseDetailType.ClassName", ComparisonOperator.IsNotNull, "null"));
			}

			// The two effective-date conditions, null or not after now, are nested as one group;
			// the expire-date group below is built the same way against today.
			DBOperativeCollection subCrit = new DBOperativeCollection();
			subCrit.Add(new IDOperativeByCommonID(PROVIDER, "LicenseDetailType.EffectiveDate", ComparisonOperator.IsNull, "null"));
			subCrit.Add(new IDOperativeByCommonID(PROVIDER, "LicenseDetailType.EffectiveDate", ComparisonOperator.LessThanEqualToNoNull, ServerApplication.GetDateNow()));
			criteria.Add(new IDOpNestCollection(subCrit, Concatinator.And));
			
			subCrit = new DBOperativeCollection();
			subCrit.Add(new IDOperativeByCommonID(PROVIDER, "LicenseDetailType.ExpireDate", ComparisonOperator.IsNull, "null"));
			subCrit.Add(new IDOperativeByCommonID(PROVIDER, "LicenseDetailType.ExpireDate", ComparisonOperator.GreaterThanEqualTo, ServerApplication.GetDateToday()));
			criteria.Add(new IDOpNestCollection(subCrit, Concatinator.And));

			if(criteria.Count > 0)
			{
				builder.SetAllWhereOperatives(criteria);
			}
			
			builder.AddTableToQuery(PROVIDER, m_DETAIL);
			builder.AddTableToQuery(PROVIDER, "LicenseDetailType.LicenseType");
			builder.AddTableToQuery(PROVIDER, "LicenseDetailType.AddOnConditionFormula");
			builder.AddTableToQuery(PROVIDER, "LicenseDetailType.AddOnProcessState");
			
			builder.AddSelectColumn(PROVIDER, "LicenseDetailType.LicenseDetailTypeKey");
			builder.AddSelectColumn(PROVIDER, "LicenseDetailType.Description");
			builder.AddSelectColumn(PROVIDER, "LicenseDetailType.AddOnConditionFormula.HandlerDisplayName");
			builder.AddSelectColumn(PROVIDER, "LicenseDetailType.AddOnProcessState.Code");
			builder.AddSelectColumn(PROVIDER, "LicenseDetailType.IsShownInStartApplication");
			builder.AddSelectColumn(PROVIDER, "LicenseDetailType.DisplayOrder");
			builder.AddSelectColumn(PROVIDER, "LicenseDetailType.PagePath");
			builder.AddSelectColumn(PROVIDER, "LicenseDetailType.ClassName");

			builder.AddSelectColumn(PROVIDER, "LicenseDetailType.AccessItem");

			builder.AddOrderBy(PROVIDER, "LicenseDetailType.Description");

			DataSetPager pagerSet;

			res = builder.ExecuteSql(out pagerSet);
			// Restriction pass, which runs only when RestrictResults was saved as true.
			if(res.IsSuccess && RestrictResults)
			{
				ArrayList removeIDs = new ArrayList();
				DataTablePager pager = pagerSet.Tables[0];
				DataRow row;
				int id;
				int accessId;
				IList<string> menuPath = null;
				Result r;
				
				int lastIndex; //CSR 87237
				bool hasAccess;

				for (int i = 0; i < pager.Rows.Count; i++)
				{
					row = pager.Rows[i];
					id = Converter.CastToInt(row["LICAPPLDETAILTYPEKEY"]);
					accessId = CurrentUser.GetProvider().GetInt(row["ACCESSID"]);
					// Rows whose access id is 0 or 1 are always dropped from restricted results.
					if (accessId != 0 && accessId != 1)
					{
						r = CurrentUser.GetAccessPath(accessId, ref menuPath);
						if (r.IsSuccess)
						{
							//we have to remove the last element from the path since it will always be edit
							//replace it with add
							lastIndex = menuPath.Count - 1; //CSR 87237
							menuPath.RemoveAt(lastIndex); //CSR 87237
							// For example, a path ending in "License Detail", "Edit" becomes one
							// ending in "License Detail", "Add".
							menuPath.Add("Add");

							hasAccess = true;
							if (StatusCodeAccess)
							{
								// In status-code mode, the user needs both the menu path and the
								// status-specific path.
								if (GetStateValue("LicStatusCode") != null)
								{
									string statusCode = GetStateValue("LicStatusCode").ToString();
									hasAccess = CurrentUser.HasAccess(menuPath) && CurrentUser.HasAccess(new string[] {"CDR", "Business License", "Status Codes", "License Detail", "Add", "Status", statusCode});
								}
								else
								{
									hasAccess = false;
								}
							}
							else
							{
								hasAccess = CurrentUser.HasAccess(menuPath);
							}

							if (!hasAccess)
							{
								removeIDs.Add(id);
							}
						}
						else
						{
							// A row whose access path cannot be resolved is also removed.
							removeIDs.Add(id);
						}
					}
					else
					{
						removeIDs.Add(id);
					}
				}
				if(res.IsSuccess)
				{
					if (removeIDs.Count > 0)
					{
						// Excluded rows are removed by running the query again with the same
						// criteria plus a NotInList condition, not by deleting rows from the
						// pager.
						criteria.Add(new IDOperativeByCommonID(PROVIDER, "LicenseDetailType.LicenseDetailTypeKey", ComparisonOperator.NotInList, removeIDs));
						builder.SetAllWhereOperatives(criteria);
						res = builder.ExecuteSql(out pagerSet);
					}
				}
			}
			if(res.IsSuccess)
			{
				// Grid state is used when it exists; otherwise the data goes straight to the grid
				// control found by ID.
				GridState gs = (GridState)GetControlValue(DetailTypeGridID);
				if(pagerSet.Tables.Count > 0)
				{ 
					DataTablePager ecPager = pagerSet.Tables[0];
					if(gs != null)
					{	
						gs.AddData(ecPager);
					}
					//CSR 87237
					else if(gs == null)
					{
						Welririx.UI.Web.Controls.Grid gr = (Welririx.UI.Web.Controls.Grid)FindControl(DetailTypeGridID); //CSR 87237
						if (gr != null)  //CSR 87237
						{ 
							gr.AddData(ecPager);
						}
					}
				}	
			}

			return res;
		}
		
		/// <summary>
		/// Process when the grid row is selected.
		/// </summary>
		/// <returns></returns>
		public Result OnRowSelected()
		{
			Result result = Result.Success;

			bool newState = false;

			GridState dtls = (GridState)GetControlValueContaining(DetailTypeGridID);
			if(dtls != null)
			{
				// The Select button is disabled when no row is selected; when no grid state is
				// found, it is enabled.
				newState = dtls.SelectedRows.Count <= 0 ? true : false;
			}
			SelectBtnDisabled = newState;

			result += Page.AddCommand(new CmdSetInternalButtonDisabled(NavigationBarSelectButtonID, newState));

			return result;
		}
	}
}
