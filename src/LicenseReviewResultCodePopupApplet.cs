namespace Welririx.CDR.BusinessLicense
{
	using Welririx.Core;
	using Welririx.Core.Data;
	using Welririx.Search;

	/// <summary>
	/// The review-result lookup of the filter-code manager: a search over the review results, starting
	/// with the code the user typed. The opener gets the results grid with the row picked.
	/// </summary>
	public class LicenseReviewResultCodePopupApplet : SearchApplet
	{
		public LicenseReviewResultCodePopupApplet()
		{
			DefaultTitle = "Review Results";
		}

		public Result InitView(IReviewResult initial)
		{
			DBOperativeCollection wheres = new DBOperativeCollection();
			// A null, empty or blank code adds no filter, so the search opens over every review
			// result.
			if (initial != null && initial.Code != null && initial.Code.Trim().Length > 0)
			{
				// The code goes in untrimmed, as typed, and is matched with Like.
				wheres.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "ReviewResult.Code", ComparisonOperator.Like, initial.Code));
			}
			return base.InitView(true, true, PagePath + "/LicenseReviewResultCodePopup.ascx", wheres);
		}
	}
}
