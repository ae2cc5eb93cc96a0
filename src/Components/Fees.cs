using System;
using System.Collections.Generic;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// A fee that licenses of a license type (or of one of its milestones) are charged: an entry of the CDR fee
	/// library, with its class, its formulas and the milestones it depends on.
	/// </summary>
	public interface IFeeType : IComponent
	{
		int FeeTypeKey { get; set; }
		ILicenseType LicenseType { get; set; }
		ILicenseProcessState AddOnProcessState { get; set; }
		ILicenseProcessState AdditionalDepositMilestone { get; set; }
		ILicenseProcessState PayFeeMilestone { get; set; }
		Welririx.CDR.IFeeType FeeLibraryType { get; set; }
		Welririx.CDR.IFeeType InitialDepositFeeLibraryType { get; set; }
		IFeeGroup FeeGroup { get; set; }
		IEventHandler AddOnConditionFormula { get; set; }
		IEventHandler QuantityFormula { get; set; }
		IEventHandler ValueFormula { get; set; }
		IEventHandler MinimumBalanceFormula { get; set; }
		string FeeCode { get; set; }
		string FeeDescription { get; set; }
		ApplicationFeeType FeeClass { get; set; }
		FeeTypeUsedFor UsedFor { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		IFeeInspectionTypeLinkCollection InspectionTypes { get; set; }
		IFeeReviewTypeLinkCollection ReviewTypes { get; set; }
	}

	/// <summary>
	/// FeeCode, FeeDescription and FeeClass are not held on the fee type; they read and write its
	/// fee-library entry.
	/// </summary>
	public class FeeType : Component, IFeeType
	{
		#region Public Properties
		public int FeeTypeKey { get; set; }
		public ILicenseType LicenseType { get; set; }
		public ILicenseProcessState AddOnProcessState { get; set; }
		public ILicenseProcessState AdditionalDepositMilestone { get; set; }
		public ILicenseProcessState PayFeeMilestone { get; set; }
		public Welririx.CDR.IFeeType FeeLibraryType { get; set; }
		public Welririx.CDR.IFeeType InitialDepositFeeLibraryType { get; set; }
		/// <summary>The fee group it is in, named by its code.</summary>
		public IFeeGroup FeeGroup { get; set; }
		public IEventHandler AddOnConditionFormula { get; set; }
		public IEventHandler QuantityFormula { get; set; }
		public IEventHandler ValueFormula { get; set; }
		public IEventHandler MinimumBalanceFormula { get; set; }
		/// <summary>The code of its fee-library entry.</summary>
		public string FeeCode
		{
			// Without a fee-library entry, reads give "" and writes are dropped.
			get { return FeeLibraryType == null ? "" : FeeLibraryType.FeeCode; }
			set { if (FeeLibraryType != null) FeeLibraryType.FeeCode = value; }
		}

		/// <summary>The description of its fee-library entry.</summary>
		public string FeeDescription
		{
			get { return FeeLibraryType == null ? "" : FeeLibraryType.FeeDescription; }
			set { if (FeeLibraryType != null) FeeLibraryType.FeeDescription = value; }
		}

		/// <summary>The class of its fee-library entry.</summary>
		public ApplicationFeeType FeeClass
		{
			// Without a fee-library entry the class reads as the enum's default value.
			get { return FeeLibraryType == null ? default(ApplicationFeeType) : FeeLibraryType.FeeClass; }
			set { if (FeeLibraryType != null) FeeLibraryType.FeeClass = value; }
		}

		public FeeTypeUsedFor UsedFor { get; set; }
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }
		public IFeeInspectionTypeLinkCollection InspectionTypes { get; set; }
		public IFeeReviewTypeLinkCollection ReviewTypes { get; set; }

		/// <summary>The quantity, value and minimum balance when they are decimals rather than formulas.</summary>
		public decimal Quantity { get; set; }
		public decimal Value { get; set; }
		public decimal MinimumBalance { get; set; }
		#endregion

		/// <summary>A fee type is known by its key; without one, by its license type, its milestone's code and its fee-library entry.</summary>
		public override Result LoadByID()
		{
			// Keys 0 and 1 both count as no key; only keys from 2 load directly.
			if (FeeTypeKey > 1)
				return LoadByKey();
			FeeTypeCollection fees = new FeeTypeCollection();
			// This lookup needs LicenseType, AddOnProcessState and FeeLibraryType set. The first
			// fee type of the license type matching both the milestone code and the library key
			// wins.
			fees.LicenseType = LicenseType.LicenseTypeKey;
			fees.Load();
			foreach (FeeType fee in fees)
			{
				if (fee.AddOnProcessState.Code == AddOnProcessState.Code && fee.FeeLibraryType.FeeTypeKey == FeeLibraryType.FeeTypeKey)
				{
					FeeTypeKey = fee.FeeTypeKey;
					return LoadByKey();
				}
			}
			return Result.NoDataFound;
		}

		public override Result Add()
		{
			// The group is resolved from its code before every save, so a FeeGroup set with only a
			// code is stored as the real group.
			FindGroup();
			return base.Add();
		}

		public override Result Update()
		{
			FindGroup();
			return base.Update();
		}

		/// <summary>Points at the stored fee group of the code picked (none when blank or unknown).</summary>
		private void FindGroup()
		{
			FeeGroup group = new FeeGroup();
			group.Code = FeeGroup == null ? "" : FeeGroup.Code;
			// FeeGroup is never null afterwards. A blank or unknown code leaves an empty group, so
			// the code given is lost.
			FeeGroup = group.LoadByID().IsNoDataFound ? new FeeGroup() : group;
		}
	}

	/// <summary>
	/// The fee types of a license type, or of one of its milestones (AddOnProcessState), or of a fee group (by its code).
	/// </summary>
	public interface IFeeTypeCollection : IComponentCollection
	{
		int LicenseType { get; set; }
		int AddOnProcessState { get; set; }
		string FeeGroupCode { get; set; }
	}

	public class FeeTypeCollection : ComponentCollection<FeeType>, IFeeTypeCollection
	{
		public int LicenseType { get; set; }
		public int AddOnProcessState { get; set; }
		public string FeeGroupCode { get; set; }

		#region Fee classes
		/// <summary>The standard fee types of the collection (what the standard grids show).</summary>
		public List<FeeType> StandardFees
		{
			get { return OfClass(ApplicationFeeType.Standard); }
		}

		public List<FeeType> InitialDepositFees
		{
			get { return OfClass(ApplicationFeeType.InitialDeposit); }
		}

		public List<FeeType> AtCostFees
		{
			get { return OfClass(ApplicationFeeType.AtCost); }
		}

		public List<FeeType> AdditionalDeposits
		{
			get { return OfClass(ApplicationFeeType.AdditionalDeposit); }
		}
		#endregion

		/// <summary>Empties the collection and forgets its license type and milestone.</summary>
		public override Result Clear()
		{
			// FeeGroupCode is cleared as well, so a later load falls back to the base acceptance.
			LicenseType = 0;
			AddOnProcessState = 0;
			FeeGroupCode = null;
			return base.Clear();
		}

		protected override bool Accepts(FeeType item)
		{
			// A filter left at 0 or empty is ignored. Each filter that is set must match.
			if (LicenseType == 0 && AddOnProcessState == 0 && string.IsNullOrEmpty(FeeGroupCode))
				return base.Accepts(item);
			return (LicenseType == 0 || item.LicenseType.LicenseTypeKey == LicenseType)
				&& (AddOnProcessState == 0 || item.AddOnProcessState.ProcessStateKey == AddOnProcessState)
				&& (string.IsNullOrEmpty(FeeGroupCode) || item.FeeGroup.Code == FeeGroupCode);
		}

		/// <summary>
		/// A new list is built on every read of the class properties, so changing it leaves the
		/// collection untouched.
		/// </summary>
		private List<FeeType> OfClass(ApplicationFeeType feeClass)
		{
			List<FeeType> fees = new List<FeeType>();
			foreach (FeeType fee in this)
			{
				// The class is read straight from the library entry, so every fee type here needs
				// one.
				if (fee.FeeLibraryType.FeeClass == feeClass)
					fees.Add(fee);
			}
			return fees;
		}
	}

	/// <summary>
	/// An inspection type whose inspections an at-cost fee charges for.
	/// </summary>
	public interface IFeeInspectionTypeLink : IComponent
	{
		int FeeInspectionTypeLinkKey { get; set; }
		IFeeType FeeType { get; set; }
		IInspectionType InspectionType { get; set; }
	}

	public class FeeInspectionTypeLink : Component, IFeeInspectionTypeLink
	{
		public int FeeInspectionTypeLinkKey { get; set; }
		public IFeeType FeeType { get; set; }
		public IInspectionType InspectionType { get; set; }
	}

	public interface IFeeInspectionTypeLinkCollection : IComponentCollection
	{
	}

	public class FeeInspectionTypeLinkCollection : ComponentCollection<FeeInspectionTypeLink>, IFeeInspectionTypeLinkCollection
	{
	}

	/// <summary>
	/// A review type whose reviews an at-cost fee charges for.
	/// </summary>
	public interface IFeeReviewTypeLink : IComponent
	{
		int FeeReviewTypeLinkKey { get; set; }
		IFeeType FeeType { get; set; }
		IReviewType ReviewType { get; set; }
	}

	public class FeeReviewTypeLink : Component, IFeeReviewTypeLink
	{
		public int FeeReviewTypeLinkKey { get; set; }
		public IFeeType FeeType { get; set; }
		public IReviewType ReviewType { get; set; }
	}

	public interface IFeeReviewTypeLinkCollection : IComponentCollection
	{
	}

	public class FeeReviewTypeLinkCollection : ComponentCollection<FeeReviewTypeLink>, IFeeReviewTypeLinkCollection
	{
	}

	/// <summary>
	/// A group of fee types.
	/// </summary>
	public interface IFeeGroup : IComponent
	{
		int FeeGroupKey { get; set; }
		string Code { get; set; }
		string Description { get; set; }
		Result GetFeeGroupsByApplicationType(ref DataSet feeGroups, string licenseTypeKey);
	}

	public class FeeGroup : Component, IFeeGroup
	{
		public int FeeGroupKey { get; set; }
		public string Code { get; set; }
		public string Description { get; set; }

		/// <summary>A fee group is known by its code.</summary>
		public override Result LoadByID()
		{
			FeeGroup wanted = new FeeGroup();
			wanted.Code = Code;
			// A blank code gives NoDataFound without a load. The search runs on a separate
			// instance, so this one keeps its fields until the key is known.
			Result result = string.IsNullOrEmpty(Code) ? Result.NoDataFound : wanted.Load();
			// The key is copied only for a row actually found, which is why both checks are made.
			if (result.IsSuccess && !result.IsNoDataFound)
			{
				FeeGroupKey = wanted.FeeGroupKey;
				result = LoadByKey();
			}
			return result;
		}

		/// <summary>
		/// The fee groups, one row each (key, code, description).
		/// </summary>
		public Result GetFeeGroupsByApplicationType(ref DataSet feeGroups, string licenseTypeKey)
		{
			feeGroups = new DataSet();
			DataTable table = feeGroups.Tables.Add();
			table.Columns.Add("FeeGroupKey", typeof(int));
			table.Columns.Add("Code", typeof(string));
			table.Columns.Add("Description", typeof(string));
			FeeGroupCollection groups = new FeeGroupCollection();
			groups.Load();
			foreach (FeeGroup group in groups)
				table.Rows.Add(group.FeeGroupKey, group.Code, group.Description);
			// NoDataFound still hands back the data set with its empty table.
			return table.Rows.Count == 0 ? Result.NoDataFound : Result.Success;
		}
	}

	public interface IFeeGroupCollection : IComponentCollection
	{
	}

	public class FeeGroupCollection : ComponentCollection<FeeGroup>, IFeeGroupCollection
	{
	}
}
