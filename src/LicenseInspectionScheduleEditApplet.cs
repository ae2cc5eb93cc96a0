using System;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Creates or edits a periodic inspection schedule of a license type (or of one of its milestones): which
	/// inspection type recurs, and every how many months.
	/// </summary>
	public class LicenseInspectionScheduleEditApplet : ChildVisualApplet
	{
		#region Constants
		private const string m_InspectionScheduleCompId = "InspectionSchedule";
		private const string m_InspectionTypeBox = "ebInspectionType";
		private const string m_MilestoneLabel = "lblMilestone";
		private const string m_IsMilestone = "IsMilestoneSchedule";
		#endregion

		protected override string PageUrl
		{
			get { return PagePath + "/LicenseInspectionScheduleEdit.aspx"; }
		}

		#region Overrides
		/// <summary>
		/// Opens the schedule; isMilestone tells a milestone's schedule from a license type's.
		/// </summary>
		public Result InitView(IPeriodicInspectionScheduleSetup schedule, bool isMilestone)
		{
			// The edit page reads the schedule back from the component list under this ID, so Save
			// works on the caller's object.
			CompList.Add(schedule, m_InspectionScheduleCompId);
			SaveStateValue(m_IsMilestone, isMilestone);
			return OpenModalWindow(PageUrl, 400, 300, "Periodic Inspection Schedule");
		}

		protected override Result InitialLoad()
		{
			Result result = base.InitialLoad();
			Label milestone = (Label)FindControl(m_MilestoneLabel);
			if (milestone != null)
				milestone.Visible = (bool)GetStateValue(m_IsMilestone);
			return result;
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue(m_IsMilestone);
		}
		#endregion

		#region Handlers
		/// <summary>
		/// Saves the schedule with the inspection type of the code typed, then closes.
		/// </summary>
		public Result OnSaveInspectionSchedule()
		{
			Result result = Result.Success;
			IPeriodicInspectionScheduleSetup schedule = (IPeriodicInspectionScheduleSetup)CompList.GetByID(m_InspectionScheduleCompId);
			// A missing schedule or failed page validation returns without saving and leaves the
			// window open.
			if (schedule == null || !ValidatePageControls())
				return result;

			// The typed code is checked against the schedule's own license type, and LoadByID
			// fills in the key that the schedule then keeps.
			IInspectionType inspectionType = (IInspectionType)NewComponent("Welririx.CDR.BusinessLicense.InspectionType");
			inspectionType.LicenseType.LicenseTypeKey = schedule.LicenseType.LicenseTypeKey;
			inspectionType.Code = schedule.InspectionType.Code;
			result = inspectionType.LoadByID();
			if (result.IsNoDataFound)
				return SetValidationMessage(m_InspectionTypeBox, "Inspection type " + inspectionType.Code + " is not an inspection type of License type " + schedule.LicenseType.LicenseType + ".");
			schedule.InspectionType = inspectionType;

			// Keys of 1 or less count as not yet saved, so 0 or 1 adds and 2 or more updates.
			result = schedule.PeriodicInspectionScheduleSetupKey > 1 ? schedule.Update() : schedule.Add();
			if (result.IsSuccess)
				result = CloseModalView();
			return result;
		}

		public Result OnCancelInspectionSchedule()
		{
			return CloseModalView();
		}
		#endregion
	}
}
