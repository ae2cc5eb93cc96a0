using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// A license type: its category, milestones, fees, and the inspection, review, condition, endorsement
	/// and detail types of its licenses.
	/// </summary>
	public interface ILicenseTypeBase : IComponent
	{
		int LicenseTypeKey { get; set; }
		string LicenseType { get; set; }
		string Description { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		ILicenseTypeCategory LicenseTypeCategory { get; set; }
		IFeeTypeCollection FeeTypes { get; set; }
	}

	public interface ILicenseType : ILicenseTypeBase
	{
		int BillTypeKey { get; set; }
		CDRAccountTypeConfiguration AccountTypeConfiguration { get; set; }
		CDRRespAccountHolder RespAccountHolder { get; set; }
		DPLevel DynamicPORTALDisplayLevel { get; set; }
		IEventHandler ExpirationDateFormula { get; set; }
		IEventHandler NextRenewalDateFormula { get; set; }
		IInspectionTypeCollection LicenseInspectionTypes { get; set; }
		IReviewTypeCollection ReviewTypes { get; set; }
		IConditionTypeCollection LicenseConditionTypes { get; set; }
		ILicenseDetailTypeCollection LicenseDetailTypes { get; set; }
		ILicenseProcessStateCollection LicenseProcessStates { get; set; }
		IEndorsementTypeCollection EndorsementTypes { get; set; }
		IPeriodicInspectionScheduleSetupCollection PeriodicInspectionScheduleSetups { get; set; }
		IConstraintCollection Constraints { get; set; }
		ILicTypeGroupLinkCollection FilterGroupLinks { get; set; }
		IStatusCodeLinkCollection StatusCodes { get; set; }
		Result AddStatusCodes();
		Result AddConstraints();
		Result CloneLicenseType(CloningRule rule, ref IComponent clone);
		bool CheckInitialState(ref string code);
		Result ValidateStatusCode(IStatusCode status);
		bool CheckProcessStateAddLicenseOption(ILicenseProcessState state);
	}

	public class LicenseType : Component, ILicenseType
	{
		/// <summary>Key 1 of the license types: none.</summary>
		public const int Unknown = 1;

		#region Public Properties
		public int LicenseTypeKey { get; set; }

		/// <summary>The license type's name (the property LicenseType of its interface).</summary>
		public string Name { get; set; }

		/// <summary>
		/// A member cannot share its class's name in C#, so the interface property maps to Name.
		/// </summary>
		string ILicenseTypeBase.LicenseType
		{
			get { return Name; }
			set { Name = value; }
		}

		public string Description { get; set; }
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }
		public ILicenseTypeCategory LicenseTypeCategory { get; set; }
		public int BillTypeKey { get; set; }
		public CDRAccountTypeConfiguration AccountTypeConfiguration { get; set; }
		public CDRRespAccountHolder RespAccountHolder { get; set; }
		public DPLevel DynamicPORTALDisplayLevel { get; set; }
		public IEventHandler ExpirationDateFormula { get; set; }
		public IEventHandler NextRenewalDateFormula { get; set; }
		public IFeeTypeCollection FeeTypes { get; set; }
		public IInspectionTypeCollection LicenseInspectionTypes { get; set; }
		public IReviewTypeCollection ReviewTypes { get; set; }
		public IConditionTypeCollection LicenseConditionTypes { get; set; }
		public ILicenseDetailTypeCollection LicenseDetailTypes { get; set; }
		public ILicenseProcessStateCollection LicenseProcessStates { get; set; }
		public IEndorsementTypeCollection EndorsementTypes { get; set; }
		public IPeriodicInspectionScheduleSetupCollection PeriodicInspectionScheduleSetups { get; set; }
		public IConstraintCollection Constraints { get; set; }
		public ILicTypeGroupLinkCollection FilterGroupLinks { get; set; }
		public IStatusCodeLinkCollection StatusCodes { get; set; }
		#endregion

		#region Public Methods
		/// <summary>
		/// Gives the license type every status code; they are saved with it.
		/// </summary>
		public Result AddStatusCodes()
		{
			Result result = Result.Success;
			StatusCodeCollection codes = new StatusCodeCollection();
			codes.Load();
			// Every stored status code is linked, whatever the license type already holds. Results
			// of the adds accumulate.
			foreach (IStatusCode code in codes)
			{
				StatusCodeLink link = new StatusCodeLink();
				link.StatusCode = code;
				result += StatusCodes.Add(link);
			}
			return result;
		}

		/// <summary>
		/// Gives the license type its own setting of every constraint, from the defaults (license type 1,
		/// milestone 1); they are saved with it.
		/// </summary>
		public Result AddConstraints()
		{
			Result result = Result.Success;
			ConstraintCollection defaults = new ConstraintCollection();
			// The defaults are the constraints kept under license type 1 and milestone 1.
			defaults.LicenseTypeKey = Unknown;
			defaults.Milestone = (int)ProcessState.Unknown;
			defaults.Load();
			foreach (Constraint constraint in defaults)
			{
				Constraint own = new Constraint();
				own.ConstraintName = constraint.ConstraintName;
				own.ConstraintControlType = constraint.ConstraintControlType;
				own.Setting = constraint.Setting;
				// Milestone 1 marks the copies as the license type's own.
				// LicenseProcessState.AddConstraints reads them back by this milestone.
				own.Milestone.ProcessStateKey = (int)ProcessState.Unknown;
				result += Constraints.Add(own);
			}
			return result;
		}

		/// <summary>
		/// Copies this license type with the child collections that the rule names.
		/// </summary>
		public Result CloneLicenseType(CloningRule rule, ref IComponent clone)
		{
			return CloneComponent(rule, ref clone);
		}

		/// <summary>
		/// The status code must be one of the license type's status codes.
		/// </summary>
		public Result ValidateStatusCode(IStatusCode status)
		{
			foreach (IStatusCodeLink link in StatusCodes)
			{
				// Codes are compared exactly, case included. With no status codes linked, every
				// code is refused.
				if (link.StatusCode.Code == status.Code)
					return Result.Success;
			}
			return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Status Code " + status.Code + " is not a status code of License Type " + Name + ".");
		}

		/// <summary>
		/// Whether the milestone may add a license for a licensed professional: no other milestone of the
		/// license type does.
		/// </summary>
		public bool CheckProcessStateAddLicenseOption(ILicenseProcessState state)
		{
			foreach (ILicenseProcessState other in LicenseProcessStates)
			{
				// The milestone itself is skipped by key, so re-saving the one that already adds a
				// license passes.
				if (other.AddsLicensedProfessionalLicense && other.ProcessStateKey != state.ProcessStateKey)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Whether the license type already has an initial milestone; its code is returned.
		/// </summary>
		public bool CheckInitialState(ref string code)
		{
			// The first initial milestone found is the one reported.
			foreach (ILicenseProcessState state in LicenseProcessStates)
			{
				if (state.IsInitialProcessState)
				{
					code = state.Code;
					return true;
				}
			}
			return false;
		}

		/// <summary>The license type's name is its ID; with no name, it loads by key.</summary>
		public override Result LoadByID()
		{
			// A null or empty name loads by key.
			if (Name == null || Name.Length == 0)
				return LoadByKey();
			Welririx.Core.Data.DBOperativeCollection byName = new Welririx.Core.Data.DBOperativeCollection();
			byName.Add(new Welririx.Core.Data.IDOperativeByCommonID("CDR.BusinessLicense", "LicenseType.Name", Welririx.Core.Data.ComparisonOperator.Equal, Name));
			return Load(byName);
		}
		#endregion
	}

	/// <summary>
	/// The license types of one category.
	/// </summary>
	public interface ILicenseTypeCollection : IComponentCollection
	{
		int LicenseTypeCategory { get; set; }
	}

	public class LicenseTypeCollection : ComponentCollection<LicenseType>, ILicenseTypeCollection
	{
		public int LicenseTypeCategory { get; set; }

		protected override bool Accepts(LicenseType item)
		{
			// There is no unfiltered case here. With LicenseTypeCategory left at 0, only types
			// whose category key is 0 are accepted.
			return item.LicenseTypeCategory.LicenseTypeCategoryKey == LicenseTypeCategory;
		}
	}
}
