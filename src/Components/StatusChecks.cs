/*
 * Holds the checks a milestone makes before a license leaves it. Each ProcessStateStatusCheck
 * carries a kind from LicenseProcessStateCheckType, two formula handlers and six collections of
 * rows, and each row points back to its parent check and names one thing to test: a condition type
 * with an approval code, a fee type with a fee status, a case status, an endorsement type with a
 * status, or an inspection or review type with a result. The parent sets
 * ProcessCollectionsRecursively when it is built. Only the condition and fee row collections
 * filter their items by a type key; the other four keep the base rules.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// What a milestone checks before a license leaves it: a kind of check, with its rows (conditions, fees,
	/// cases, endorsements, inspections, reviews) or its formula.
	/// </summary>
	public interface IProcessStateStatusCheck : IComponent
	{
		int ProcessStateStatusCheckKey { get; set; }
		ILicenseProcessState ProcessState { get; set; }
		/// <summary>
		/// The kind is stored beside every formula and collection; nothing in this class clears the
		/// members that do not match it.
		/// </summary>
		LicenseProcessStateCheckType CheckType { get; set; }
		IEventHandler CheckFormula { get; set; }
		IEventHandler CheckEndorsementFormula { get; set; }
		/// <summary>
		/// These are plain values: nothing here fills in who added the check or when.
		/// </summary>
		string AddedBy { get; set; }
		DateTime AddedDateTime { get; set; }
		IProcessStateConditionStatusCheckCollection ProcessStateConditionStatusChecks { get; set; }
		IProcessStateFeeStatusCheckCollection ProcessStateFeeStatusChecks { get; set; }
		IProcessStateCaseStatusCheckCollection ProcessStateCaseStatusChecks { get; set; }
		IProcessStateEndorsementStatusCheckCollection ProcessStateEndorsementStatusChecks { get; set; }
		IProcessStateInspectionStatusCheckCollection ProcessStateInspectionStatusChecks { get; set; }
		IProcessStateReviewStatusCheckCollection ProcessStateReviewStatusChecks { get; set; }
	}

	public class ProcessStateStatusCheck : Component, IProcessStateStatusCheck
	{
		/// <summary>
		/// A status check is saved and deleted with its check rows.
		/// </summary>
		public ProcessStateStatusCheck()
		{
			// Set in the constructor, so every instance has the flag before any Add, Update or
			// Delete on it runs, including instances that a collection creates while loading.
			ProcessCollectionsRecursively = true;
		}

		#region Public Properties
		public int ProcessStateStatusCheckKey { get; set; }
		public ILicenseProcessState ProcessState { get; set; }
		public LicenseProcessStateCheckType CheckType { get; set; }
		public IEventHandler CheckFormula { get; set; }
		public IEventHandler CheckEndorsementFormula { get; set; }
		public string AddedBy { get; set; }
		public DateTime AddedDateTime { get; set; }
		public IProcessStateConditionStatusCheckCollection ProcessStateConditionStatusChecks { get; set; }
		public IProcessStateFeeStatusCheckCollection ProcessStateFeeStatusChecks { get; set; }
		public IProcessStateCaseStatusCheckCollection ProcessStateCaseStatusChecks { get; set; }
		public IProcessStateEndorsementStatusCheckCollection ProcessStateEndorsementStatusChecks { get; set; }
		public IProcessStateInspectionStatusCheckCollection ProcessStateInspectionStatusChecks { get; set; }
		public IProcessStateReviewStatusCheckCollection ProcessStateReviewStatusChecks { get; set; }
		#endregion
	}

	public interface IProcessStateStatusCheckCollection : IComponentCollection
	{
	}

	public class ProcessStateStatusCheckCollection : ComponentCollection<ProcessStateStatusCheck>, IProcessStateStatusCheckCollection
	{
	}

	/// <summary>
	/// A condition type that must be approved (with an approval code) or unapproved.
	/// </summary>
	public interface IProcessStateConditionStatusCheck : IComponent
	{
		int ProcessStateConditionStatusCheckKey { get; set; }
		IProcessStateStatusCheck ProcessStateStatusCheck { get; set; }
		IConditionType ConditionType { get; set; }
		/// <summary>
		/// The approval code is held as a reference to an ApprovalCode component, not as its code
		/// text.
		/// </summary>
		IApprovalCode ApprovalCode { get; set; }
	}

	public class ProcessStateConditionStatusCheck : Component, IProcessStateConditionStatusCheck
	{
		public int ProcessStateConditionStatusCheckKey { get; set; }
		public IProcessStateStatusCheck ProcessStateStatusCheck { get; set; }
		public IConditionType ConditionType { get; set; }
		public IApprovalCode ApprovalCode { get; set; }
	}

	public interface IProcessStateConditionStatusCheckCollection : IComponentCollection
	{
		int ConditionType { get; set; }
	}

	public class ProcessStateConditionStatusCheckCollection : ComponentCollection<ProcessStateConditionStatusCheck>, IProcessStateConditionStatusCheckCollection
	{
		public int ConditionType { get; set; }

		/// <summary>
		/// A ConditionType of 0 means no filter and defers to the base rule. Any other value
		/// replaces the base rule with a key match: with ConditionType = 7, only rows whose
		/// condition type key is 7 are kept, and base.Accepts is not consulted. A nonzero filter
		/// reads item.ConditionType, so each row then needs a condition type set.
		/// </summary>
		protected override bool Accepts(ProcessStateConditionStatusCheck item)
		{
			if (ConditionType != 0)
				return item.ConditionType.ConditionTypeKey == ConditionType;
			return base.Accepts(item);
		}
	}

	/// <summary>
	/// A fee type whose fees must be in a fee status.
	/// </summary>
	public interface IProcessStateFeeStatusCheck : IComponent
	{
		int ProcessStateFeeStatusCheckKey { get; set; }
		IProcessStateStatusCheck ProcessStateStatusCheck { get; set; }
		IFeeType FeeType { get; set; }
		/// <summary>
		/// A new row starts at FeeStatus.None (0) until a status is assigned.
		/// </summary>
		FeeStatus FeeStatus { get; set; }
	}

	public class ProcessStateFeeStatusCheck : Component, IProcessStateFeeStatusCheck
	{
		public int ProcessStateFeeStatusCheckKey { get; set; }
		public IProcessStateStatusCheck ProcessStateStatusCheck { get; set; }
		public IFeeType FeeType { get; set; }
		public FeeStatus FeeStatus { get; set; }
	}

	public interface IProcessStateFeeStatusCheckCollection : IComponentCollection
	{
		int FeeType { get; set; }
	}

	public class ProcessStateFeeStatusCheckCollection : ComponentCollection<ProcessStateFeeStatusCheck>, IProcessStateFeeStatusCheckCollection
	{
		public int FeeType { get; set; }

		/// <summary>
		/// Same pattern as the condition rows. FeeType 0 defers to the base rule, and a nonzero key
		/// keeps only rows whose fee type has that key. For example, FeeType = 12 keeps a row with
		/// FeeTypeKey 12 and drops one with 13. The row's FeeType must be set whenever the filter
		/// is nonzero.
		/// </summary>
		protected override bool Accepts(ProcessStateFeeStatusCheck item)
		{
			if (FeeType != 0)
				return item.FeeType.FeeTypeKey == FeeType;
			return base.Accepts(item);
		}
	}

	/// <summary>
	/// A code-enforcement case status that the license's cases must not be in.
	/// </summary>
	public interface IProcessStateCaseStatusCheck : IComponent
	{
		int ProcessStateCaseStatusCheckKey { get; set; }
		/// <summary>
		/// Unlike the sibling rows, the parent check here sits under a name ending in Key, but it
		/// holds the check object, not an int.
		/// </summary>
		IProcessStateStatusCheck ProcessStateStatusCheckKey { get; set; }
		/// <summary>
		/// The case status is kept as text, not as a reference to a status component.
		/// </summary>
		string CaseInfoStatus { get; set; }
	}

	public class ProcessStateCaseStatusCheck : Component, IProcessStateCaseStatusCheck
	{
		public int ProcessStateCaseStatusCheckKey { get; set; }
		public IProcessStateStatusCheck ProcessStateStatusCheckKey { get; set; }
		public string CaseInfoStatus { get; set; }
	}

	public interface IProcessStateCaseStatusCheckCollection : IComponentCollection
	{
	}

	/// <summary>
	/// No Accepts override, so which case rows load is left entirely to the base collection.
	/// </summary>
	public class ProcessStateCaseStatusCheckCollection : ComponentCollection<ProcessStateCaseStatusCheck>, IProcessStateCaseStatusCheckCollection
	{
	}

	/// <summary>
	/// An endorsement type whose endorsements must be in a status.
	/// </summary>
	public interface IProcessStateEndorsementStatusCheck : IComponent
	{
		int ProcessStateEndorsementStatusCheckKey { get; set; }
		IProcessStateStatusCheck ProcessStateStatusCheck { get; set; }
		IEndorsementType EndorsementType { get; set; }
		/// <summary>
		/// A new row starts at LicenseEndorsementStatus.BlankValue (0), which is separate from the
		/// None value (1).
		/// </summary>
		LicenseEndorsementStatus EndorsementStatus { get; set; }
	}

	public class ProcessStateEndorsementStatusCheck : Component, IProcessStateEndorsementStatusCheck
	{
		public int ProcessStateEndorsementStatusCheckKey { get; set; }
		public IProcessStateStatusCheck ProcessStateStatusCheck { get; set; }
		public IEndorsementType EndorsementType { get; set; }
		public LicenseEndorsementStatus EndorsementStatus { get; set; }
	}

	public interface IProcessStateEndorsementStatusCheckCollection : IComponentCollection
	{
	}

	/// <summary>
	/// No Accepts override; endorsement rows are filtered only by the base collection.
	/// </summary>
	public class ProcessStateEndorsementStatusCheckCollection : ComponentCollection<ProcessStateEndorsementStatusCheck>, IProcessStateEndorsementStatusCheckCollection
	{
	}

	/// <summary>
	/// An inspection type whose inspections must have a result.
	/// </summary>
	public interface IProcessStateInspectionStatusCheck : IComponent
	{
		int ProcessStateInspectionStatusCheckKey { get; set; }
		IProcessStateStatusCheck ProcessStateStatusCheck { get; set; }
		IInspectionType InspectionType { get; set; }
		/// <summary>
		/// The result is a FilterCode-based InspectionResult, so the row names one result of the
		/// inspection type's results.
		/// </summary>
		IInspectionResult InspectionResult { get; set; }
	}

	public class ProcessStateInspectionStatusCheck : Component, IProcessStateInspectionStatusCheck
	{
		public int ProcessStateInspectionStatusCheckKey { get; set; }
		public IProcessStateStatusCheck ProcessStateStatusCheck { get; set; }
		public IInspectionType InspectionType { get; set; }
		public IInspectionResult InspectionResult { get; set; }
	}

	public interface IProcessStateInspectionStatusCheckCollection : IComponentCollection
	{
	}

	/// <summary>
	/// No Accepts override; inspection rows load by the base collection's rules alone.
	/// </summary>
	public class ProcessStateInspectionStatusCheckCollection : ComponentCollection<ProcessStateInspectionStatusCheck>, IProcessStateInspectionStatusCheckCollection
	{
	}

	/// <summary>
	/// A review type whose reviews must have a result.
	/// </summary>
	public interface IProcessStateReviewStatusCheck : IComponent
	{
		int ProcessStateReviewStatusCheckKey { get; set; }
		IProcessStateStatusCheck ProcessStateStatusCheck { get; set; }
		IReviewType ReviewType { get; set; }
		/// <summary>
		/// The required result is a ReviewResult, the review counterpart of the inspection row's
		/// result.
		/// </summary>
		IReviewResult ReviewResult { get; set; }
	}

	public class ProcessStateReviewStatusCheck : Component, IProcessStateReviewStatusCheck
	{
		public int ProcessStateReviewStatusCheckKey { get; set; }
		public IProcessStateStatusCheck ProcessStateStatusCheck { get; set; }
		public IReviewType ReviewType { get; set; }
		public IReviewResult ReviewResult { get; set; }
	}

	public interface IProcessStateReviewStatusCheckCollection : IComponentCollection
	{
	}

	/// <summary>
	/// No Accepts override; review rows load by the base collection's rules alone.
	/// </summary>
	public class ProcessStateReviewStatusCheckCollection : ComponentCollection<ProcessStateReviewStatusCheck>, IProcessStateReviewStatusCheckCollection
	{
	}
}
