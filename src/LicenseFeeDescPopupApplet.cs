using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Search;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Search popup over the fee types of the license type of the fee type the opener gives, by fee code and
	/// description; they are listed at once (those starting with the description set on that fee type, if any; when
	/// it is a fee of its own, with its fee-library entry picked, the pick is for its initial deposit: those starting
	/// with that one's description). The opener gets the results grid.
	/// </summary>
	public class LicenseFeeDescPopupApplet : SearchApplet
	{
		#region Private Declarations
		private const string m_LicenseTypeKey = "LicenseTypeKey";
		#endregion

		public LicenseFeeDescPopupApplet()
		{
			DefaultTitle = "Fee Type Popup";
		}

		#region Main Methods
		public Result InitView(IFeeType oFeeType)
		{
			SaveStateValue(m_LicenseTypeKey, oFeeType.LicenseType.LicenseTypeKey);
			DBOperativeCollection wheres = new DBOperativeCollection();
			// A fee-library key above 1 means the fee type is a fee of its own, so the search
			// starts from its initial-deposit entry's description instead of its own.
			string sDescription = oFeeType.FeeLibraryType.FeeTypeKey > 1 ? oFeeType.InitialDepositFeeLibraryType.FeeDescription : oFeeType.FeeDescription;
			if (sDescription != null && sDescription.Length > 0)
			{
				wheres.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "FeeType.FeeLibraryType.FeeDescription", ComparisonOperator.STARTS_WITH, sDescription));
			}
			return base.InitView(true, true, PagePath + "/LicenseFeeDescPopup.ascx", wheres);
		}

		/// <summary>From the status-check setup: the flag asks for every fee type of the license type.</summary>
		public Result InitView(IFeeType oFeeType, string sStatusCheck)
		{
			// bool.Parse accepts only "true" or "false" in any case and throws on other text;
			// false falls back to the description-filtered view.
			if (!bool.Parse(sStatusCheck))
				return InitView(oFeeType);
			SaveStateValue(m_LicenseTypeKey, oFeeType.LicenseType.LicenseTypeKey);
			return base.InitView(true, true, PagePath + "/LicenseFeeDescPopup.ascx", new DBOperativeCollection());
		}

		protected override Result PerformSearch(DBOperativeCollection wheres, bool substitute)
		{
			if (wheres == null)
				wheres = new DBOperativeCollection();
			// The cast needs the key saved by an InitView overload before any search.
			int nLicenseTypeKey = (int)GetStateValue(m_LicenseTypeKey);
			// A key of 1 or less adds no license-type condition, so fee types of every license
			// type are listed.
			if (nLicenseTypeKey > 1)
				wheres.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "FeeType.LicenseType.LicenseTypeKey", ComparisonOperator.EQUAL_TO, nLicenseTypeKey));
			return base.PerformSearch(wheres, substitute);
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue(m_LicenseTypeKey);
		}
		#endregion
	}
}
