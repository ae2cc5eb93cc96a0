/*
 * Opens a code search over one kind of license setup type, narrowed to the types of a license type
 * and process state when the opener gives their keys. The InitView overloads save those keys in
 * applet state before the page opens, PerformSearch reads them back as conditions, and
 * CleanUpStateSettings clears them; each subclass sets only the title and TypeName.
 */
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Search;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Search popup over the condition, inspection or review types: by code, limited to the types of one license type
	/// (and of one of its milestones) when the opener gives them. The opener gets the results grid.
	/// </summary>
	public abstract class LicenseTypeCodePopupApplet : SearchApplet
	{
		#region Private Declarations
		private const string m_LicenseTypeKey = "LicenseTypeKey";
		private const string m_ProcessStateKey = "ProcessStateKey";
		#endregion

		/// <summary>The class searched, e.g. "ConditionType".</summary>
		protected abstract string TypeName { get; }

		#region Main Methods
		public override Result InitView()
		{
			return InitView(true);
		}

		public Result InitView(bool modal)
		{
			// TypeName picks the page: "ReviewType" gives PagePath +
			// "/LicenseReviewTypePopup.ascx".
			return base.InitView(modal, true, PagePath + "/License" + TypeName + "Popup.ascx");
		}

		public Result InitView(bool modal, int nLicenseTypeKey)
		{
			// Saved before the view opens, so that PerformSearch finds it when the search runs.
			SaveStateValue(m_LicenseTypeKey, nLicenseTypeKey);
			return InitView(modal);
		}

		/// <summary>From the status-check setup: the flag asks for every type of the license type.</summary>
		public Result InitView(bool modal, int nLicenseTypeKey, string sStatusCheck)
		{
			return InitView(modal, nLicenseTypeKey);
		}

		public Result InitView(bool modal, int nLicenseTypeKey, int nProcessStateKey)
		{
			SaveStateValue(m_ProcessStateKey, nProcessStateKey);
			return InitView(modal, nLicenseTypeKey);
		}

		protected override Result PerformSearch(DBOperativeCollection wheres, bool substitute)
		{
			// A null set of conditions becomes an empty one, so the keys can still be added to it.
			if (wheres == null)
				wheres = new DBOperativeCollection();
			object licenseType = GetStateValue(m_LicenseTypeKey);
			// Only a key above 1 filters; for key 7 and TypeName "ConditionType" the condition is
			// ConditionType.LicenseType.LicenseTypeKey = 7. The cast holds as the overloads save
			// the key as int.
			if (licenseType != null && (int)licenseType > 1)
				wheres.Add(new IDOperativeByCommonID("CDR.BusinessLicense", TypeName + ".LicenseType.LicenseTypeKey", ComparisonOperator.EQUAL_TO, licenseType));
			object processState = GetStateValue(m_ProcessStateKey);
			if (processState != null && (int)processState > 1)
				wheres.Add(new IDOperativeByCommonID("CDR.BusinessLicense", TypeName + ".AddOnProcessState.ProcessStateKey", ComparisonOperator.EQUAL_TO, processState));
			return base.PerformSearch(wheres, substitute);
		}

		/// <summary>
		/// Both keys go with the base settings, so keys saved for one opening do not narrow a later
		/// one.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue(m_LicenseTypeKey);
			ClearStateValue(m_ProcessStateKey);
		}
		#endregion
	}

	public class LicenseConditionTypePopupApplet : LicenseTypeCodePopupApplet
	{
		public LicenseConditionTypePopupApplet()
		{
			DefaultTitle = "Condition Type Popup";
		}

		protected override string TypeName
		{
			get { return "ConditionType"; }
		}
	}

	public class LicenseInspectionTypePopupApplet : LicenseTypeCodePopupApplet
	{
		public LicenseInspectionTypePopupApplet()
		{
			DefaultTitle = "Inspection Type Popup";
		}

		protected override string TypeName
		{
			get { return "InspectionType"; }
		}
	}

	public class LicenseReviewTypePopupApplet : LicenseTypeCodePopupApplet
	{
		public LicenseReviewTypePopupApplet()
		{
			DefaultTitle = "Review Type Popup";
		}

		protected override string TypeName
		{
			get { return "ReviewType"; }
		}
	}
}
