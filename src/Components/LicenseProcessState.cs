using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// A milestone of a license type's process: its status code, its next milestone and the checks that
	/// must pass before a license leaves it.
	/// </summary>
	public interface ILicenseProcessStateBase : IComponent
	{
		int ProcessStateKey { get; set; }
		string Code { get; set; }
		ILicenseType LicenseType { get; set; }
		bool IsUsedForEndorsement { get; set; }
		bool IsInitialProcessState { get; set; }
		bool IsCompletedProcessState { get; set; }
	}

	public interface ILicenseProcessState : ILicenseProcessStateBase
	{
		string Description { get; set; }
		int DisplayOrder { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		ILicenseProcessState DefaultNextState { get; set; }
		IEventHandler NextStateFormula { get; set; }
		IStatusCode BusinessLicenseStatus { get; set; }
		LicenseStatusDate LicenseStatusDateType { get; set; }
		bool SetStatusDateOnce { get; set; }
		bool IsLicenseExpirationDateCalculationRequired { get; set; }
		bool IsLicenseNextRenewalDateCalculationRequired { get; set; }
		LicenseEndorsementStatus EndorsementStatus { get; set; }
		LicenseEndorsementStatusDate EndorsementStatusDate { get; set; }
		bool AddsLicensedProfessionalLicense { get; set; }
		string AddedBy { get; set; }
		DateTime AddedDateTime { get; set; }
		IEndorsementProcessStateCollection Endorsements { get; set; }
		IProcessStateStatusCheckCollection ProcessStateStatusChecks { get; set; }
		IInspectionTypeCollection LicenseInspectionTypes { get; set; }
		IReviewTypeCollection ReviewTypes { get; set; }
		IConstraintCollection Constraints { get; set; }
		ILicenseProcessStateCollection LicenseTypeProcessStates { get; }
		Result AddConstraints();
		bool DoesEndorsementTypeExist(int endorsementTypeKey);
		Result AddProcessState();
		Result UpdateProcessState();
		Result DeleteProcessState();
	}

	public class LicenseProcessState : Component, ILicenseProcessState
	{
		#region Protected Properties
		/// <summary>
		/// The key property is ProcessStateKey rather than one named after the class, so the base
		/// is told its name.
		/// </summary>
		protected override string KeyName
		{
			get { return "ProcessStateKey"; }
		}
		#endregion

		#region Public Properties
		public int ProcessStateKey { get; set; }
		public string Code { get; set; }
		public string Description { get; set; }
		public ILicenseType LicenseType { get; set; }
		public int DisplayOrder { get; set; }
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }
		public ILicenseProcessState DefaultNextState { get; set; }
		public IEventHandler NextStateFormula { get; set; }
		public bool IsUsedForEndorsement { get; set; }
		public bool IsInitialProcessState { get; set; }
		public bool IsCompletedProcessState { get; set; }
		public IStatusCode BusinessLicenseStatus { get; set; }
		public LicenseStatusDate LicenseStatusDateType { get; set; }
		public bool SetStatusDateOnce { get; set; }
		public bool IsLicenseExpirationDateCalculationRequired { get; set; }
		public bool IsLicenseNextRenewalDateCalculationRequired { get; set; }
		public LicenseEndorsementStatus EndorsementStatus { get; set; }
		public LicenseEndorsementStatusDate EndorsementStatusDate { get; set; }
		public bool AddsLicensedProfessionalLicense { get; set; }
		public string AddedBy { get; set; }
		public DateTime AddedDateTime { get; set; }
		public IEndorsementProcessStateCollection Endorsements { get; set; }
		public IProcessStateStatusCheckCollection ProcessStateStatusChecks { get; set; }
		public IInspectionTypeCollection LicenseInspectionTypes { get; set; }
		public IReviewTypeCollection ReviewTypes { get; set; }
		public IConstraintCollection Constraints { get; set; }

		/// <summary>The milestones of this code as the store holds them, one a license type the milestone is linked to.</summary>
		public ILicenseProcessStateCollection LicenseTypeProcessStates
		{
			get
			{
				// The collection is loaded anew on every read, never cached.
				LicenseProcessStateCollection states = new LicenseProcessStateCollection();
				states.Code = Code;
				states.Load();
				return states;
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Refused (6012) while another milestone has this one as its default next milestone.
		/// </summary>
		public override Result Delete()
		{
			// Every milestone of every license type is loaded on each delete. The first one
			// pointing here is named in the message.
			LicenseProcessStateCollection states = new LicenseProcessStateCollection();
			states.Load();
			foreach (LicenseProcessState state in states)
			{
				if (state.DefaultNextState.ProcessStateKey == ProcessStateKey)
					return new Result(6012, ResultSeverity.Error, "Milestone is the default next milestone of " + state.Code + ".");
			}
			return base.Delete();
		}

		/// <summary>
		/// Gives the milestone its own setting of each of its license type's constraints; they are saved with it.
		/// </summary>
		public Result AddConstraints()
		{
			Result result = Result.Success;
			ConstraintCollection typeConstraints = new ConstraintCollection();
			typeConstraints.LicenseTypeKey = LicenseType.LicenseTypeKey;
			// Milestone 1 selects the license type's own constraints rather than those of a
			// milestone.
			typeConstraints.Milestone = (int)ProcessState.Unknown;
			typeConstraints.Load();
			foreach (Constraint constraint in typeConstraints)
			{
				Constraint own = new Constraint();
				own.ConstraintName = constraint.ConstraintName;
				own.ConstraintControlType = constraint.ConstraintControlType;
				own.Setting = constraint.Setting;
				// A milestone's constraints are kept under license type 1; their milestone names the license type.
				own.LicenseTypeKey.LicenseTypeKey = BusinessLicense.LicenseType.Unknown;
				result += Constraints.Add(own);
			}
			return result;
		}

		/// <summary>
		/// Finds the milestone by its code within its license type (NoDataFound when none); without a code, by its key.
		/// </summary>
		public override Result LoadByID()
		{
			// With an empty code the key is used. Otherwise the search covers only this
			// milestone's license type, so the same code elsewhere is not matched.
			if (Code.Length == 0)
				return LoadByKey();
			LicenseProcessStateCollection states = new LicenseProcessStateCollection();
			states.LicenseType = LicenseType.LicenseTypeKey;
			states.Load();
			foreach (LicenseProcessState state in states)
			{
				if (state.Code == Code)
				{
					ProcessStateKey = state.ProcessStateKey;
					return LoadByKey();
				}
			}
			return Result.NoDataFound;
		}

		/// <summary>
		/// Adds the new milestone.
		/// </summary>
		public Result AddProcessState()
		{
			return Add();
		}

		public Result UpdateProcessState()
		{
			return Update();
		}

		public Result DeleteProcessState()
		{
			return Delete();
		}

		/// <summary>
		/// Whether the endorsement type is linked to this milestone.
		/// </summary>
		public bool DoesEndorsementTypeExist(int endorsementTypeKey)
		{
			foreach (IEndorsementProcessState link in Endorsements)
			{
				// Links are matched by endorsement type key only.
				if (link.EndorsementType.EndorsementTypeKey == endorsementTypeKey)
					return true;
			}
			return false;
		}
		#endregion
	}

	/// <summary>
	/// The milestones of one license type, or of one code.
	/// </summary>
	public interface ILicenseProcessStateCollection : IComponentCollection
	{
		int LicenseType { get; set; }
	}

	public class LicenseProcessStateCollection : ComponentCollection<LicenseProcessState>, ILicenseProcessStateCollection
	{
		public int LicenseType { get; set; }
		public string Code { get; set; }

		protected override bool Accepts(LicenseProcessState item)
		{
			// A license type filter wins over Code when both are set. Code alone serves
			// LicenseTypeProcessStates.
			if (LicenseType != 0)
				return item.LicenseType.LicenseTypeKey == LicenseType;
			if (!string.IsNullOrEmpty(Code))
				return item.Code == Code;
			return base.Accepts(item);
		}
	}
}
