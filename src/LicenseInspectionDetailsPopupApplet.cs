/*
 * Lists every inspection detail type whose ClassName is not null, ordered by description, in a
 * modal grid, and returns the picked row to the opener. InitView opens the window, InitialLoad
 * fills the grid once through SqlBuilder, and OnSelect closes with namespace, class name and the
 * grid's selected key.
 */
using System;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Lists the inspection detail types that have a page, to choose one; closes with the page's namespace, class
	/// and the detail type's key.
	/// </summary>
	public class LicenseInspectionDetailsPopupApplet : ChildVisualApplet
	{
		private const string PROVIDER = "CDR.BusinessLicense";
		private const string DetailTypeGridID = "DetailTypeGrid";

		protected override string PageUrl
		{
			get { return PagePath + "/LicenseInspectionDetailsPopup.aspx"; }
		}

		public override Result InitView()
		{
			return OpenModalWindow(PageUrl, 625, 296, "Inspection Detail Types");
		}

		protected override Result InitialLoad()
		{
			Result result = base.InitialLoad();
			SqlBuilder builder = new SqlBuilder(CurrentUser.UsersDefaultProvider);
			builder.InitializeQuery();
			DBOperativeCollection criteria = new DBOperativeCollection();
			criteria.Add(new IDOperativeByCommonID(PROVIDER, "InspectionDetailType.ClassName", ComparisonOperator.IsNotNull, "null"));
			builder.SetAllWhereOperatives(criteria);
			builder.AddTableToQuery(PROVIDER, "InspectionDetailType");
			builder.AddSelectColumn(PROVIDER, "InspectionDetailType.InspectionDetailTypeKey");
			builder.AddSelectColumn(PROVIDER, "InspectionDetailType.Description");
			builder.AddSelectColumn(PROVIDER, "InspectionDetailType.ClassName");
			builder.AddOrderBy(PROVIDER, "InspectionDetailType.Description");
			DataSetPager pagerSet;
			result += builder.ExecuteSql(out pagerSet);
			if (result.IsSuccess)
			{
				((GridState)GetControlValue(DetailTypeGridID)).AddData(pagerSet.Tables[0]);
			}
			return result;
		}

		public Result OnSelect()
		{
			// With no row selected, the window closes with an empty namespace and class and key 1,
			// which the detail wizard's SelectDetailPageClosed passes over without closing.
			object[] retVal = new object[3] { "", "", 1 };
			GridState dtls = (GridState)GetControlValue(DetailTypeGridID);
			if (dtls.SelectedRows.Count > 0)
			{
				string className = dtls.SelectedRows[0].Cells["InspectionDetailType.ClassName"].Value.ToString();
				// Splits at the last dot: "A.B.Page" gives "A.B" and "Page". With no dot, Math.Max
				// keeps the namespace empty and the next line returns the whole name as the class.
				retVal[0] = className.Substring(0, Math.Max(className.LastIndexOf("."), 0));
				retVal[1] = className.Substring(className.LastIndexOf(".") + 1);
				retVal[2] = dtls.SelectedKey;
			}
			return CloseModalView(retVal);
		}
	}
}
