using System;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// The kinds of checks a milestone makes before a license leaves it.
	/// </summary>
	public enum LicenseProcessStateCheckType
	{
		None = 0,
		ConditionApproved = 1,
		ConditionUnapproved = 2,
		Fee = 3,
		CaseInfo = 4,
		Endorsement = 5,
		EndorsementFormula = 6,
		EndorseCount = 7,
		Inspection = 8,
		Review = 9,
		Formula = 10,
		Renewal = 11,
		ViolationValidated = 12
	}

	public enum LicenseEndorsementStatus
	{
		BlankValue = 0,
		None = 1,
		Submitted = 2,
		Processing = 3,
		Approved = 4,
		Valid = 5,
		Expired = 6,
		Revoked = 7
	}

	public enum LicenseEndorsementStatusDate
	{
		Blank = 0
	}

	public enum LicenseStatusDate
	{
		BlankValue = 0
	}

	/// <summary>
	/// The status that a fee must have for a fee status check.
	/// </summary>
	public enum FeeStatus
	{
		None = 0,
		Paid = 1
	}

	/// <summary>
	/// What an at-cost fee charges for.
	/// </summary>
	public enum FeeTypeUsedFor
	{
		None = 0,
		Inspection = 1,
		Review = 2
	}

	/// <summary>
	/// Access rights of the business-license module.
	/// </summary>
	public enum LicenseAccessRightInfo
	{
		ALLOW_MANAGE_CVGROUPS_VIOLATION = 5049,
		ALLOW_MANAGE_CVGROUPS_REVIEW = 5050
	}

	public static class ApplicationAccess
	{
		public const int ViewProcessManager = 5001;
		public const int ViewLicenseDetails = 5002;
		public const int ViewLicenseReviewDetails = 5003;
		public const int ViewLicenseInspectionDetails = 5004;
		public const int ManageConstraints = 5005;
		public const int ViewSettings = 5006;
	}

	public static class AppletConstants
	{
		public const string strBusinessLicenseProdFamilyName = "Business License";
		public const string strComponentName = "Welririx.CDR.BusinessLicense";
		public const string strEndorTypeGrid = "gridEndorsementTypes";
		public const string strReviewTypeGrid = "gridReviewTypes";
		public const string strReviewTypeComponent = "Welririx.CDR.BusinessLicense.ReviewType";
	}

	public static class BusinessLicenseErr
	{
		public const string ERR_ITEM_NOT_FOUND_IN_LIST = "The item is not in the list.";
	}

	public static class BusinessLicenseMsg
	{
		public const string MSG_REVIEW_TYPE_NOT_FOUND = "Review Type not found.";
		public const string MSG_REVIEW_TYPE_CANT_DELETE = "Review Type cannot be deleted.";
		public const string MSG_ENDORSE_TYPE_NOT_FOUND = "Endorsement Type not found.";
	}

	public static class CDRBusinessLicenseComponentNames
	{
		public const string ENDORSEMENTTYPE = "Welririx.CDR.BusinessLicense.EndorsementType";
	}

	/// <summary>Key 1 of the milestones: none.</summary>
	public enum ProcessState
	{
		Unknown = 1
	}
}
