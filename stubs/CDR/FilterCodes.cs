// Stand-in for the Welririx platform: the CDR enumerations of filter-code groups and of search-popup conditions.
namespace Welririx.CDR
{
	/// <summary>
	/// What a filter group holds. The manager names the kinds by their pair of lists, the filter-code popup by the
	/// code it picks: the two names of a kind are one value.
	/// </summary>
	public enum CDRFilterCodeGroupType
	{
		LicenseLicCate = 1,
		LicenseCategory = LicenseLicCate,
		InspType_InspRes = 2,
		InspectionResult = InspType_InspRes,
		RevType_RevRes = 3,
		ReviewResult = RevType_RevRes,
		OccupancyType = 4
	}

	/// <summary>Whether a search popup lets the user pick one row or several.</summary>
	public enum ReviewPromptSearchConditionType
	{
		Single = 0,
		Multiple = 1
	}
}
