namespace Welririx.CDR.BusinessLicense
{
	using Welririx.Core;
	using Welririx.Core.Data;
	using Welririx.Search;

	/// <summary>
	/// The inspection-result lookup of the filter-code manager: a search over the inspection results, starting
	/// with the code the user typed. The opener gets the results grid with the row picked.
	/// </summary>
	public class LicenseInspectionResultCodePopupApplet : SearchApplet
	{
		public LicenseInspectionResultCodePopupApplet()
		{
			DefaultTitle = "Inspection Results";
		}

		public Result InitView(IInspectionResult initial)
		{
			DBOperativeCollection wheres = new DBOperativeCollection();
			// A blank or missing code adds no filter, so the search opens over all inspection
			// results.
			if (initial != null && initial.Code != null && initial.Code.Trim().Length > 0)
			{
				wheres.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "InspectionResult.Code", ComparisonOperator.Like, initial.Code));
			}
			return base.InitView(true, true, PagePath + "/LicenseInspectionResultCodePopup.ascx", wheres);
		}
	}
}
