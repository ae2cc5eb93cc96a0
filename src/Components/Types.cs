using System;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// An inspection that licenses of a license type (or of one of its milestones) go through.
	/// </summary>
	public interface IInspectionType : IComponent
	{
		int InspectionTypeKey { get; set; }
		string Code { get; set; }
		string Description { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		ILicenseType LicenseType { get; set; }
		ILicenseProcessState AddOnProcessState { get; set; }
		IEventHandler AddOnConditionFormula { get; set; }
		IEventHandler AssignmentGroupFormula { get; set; }
		IEventHandler ScheduleConditionFormula { get; set; }
		IEventHandler MaximumInspectionFormula { get; set; }
		IEventHandler ReInspectionFeeFormula { get; set; }
		IFeeType MaximumInspectionFee { get; set; }
		IFeeType ReInspectionFee { get; set; }
		IInspectionDetailTypeCollection InspectionDetailTypes { get; set; }
		Result ValidateInspectionType();
		Result GetDistinctInspectionTypes(ref DataSet list, string code, int processStateKey);
		string CheckCollectionConstraints();
	}

	public class InspectionType : Component, IInspectionType
	{
		private ILicenseProcessState m_AddOnProcessState;

		#region Public Properties
		public int InspectionTypeKey { get; set; }
		public string Code { get; set; }
		public string Description { get; set; }
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }
		public ILicenseType LicenseType { get; set; }
		/// <summary>The add-on milestone, read from the store when only its key is set.</summary>
		public ILicenseProcessState AddOnProcessState
		{
			get
			{
				if (m_AddOnProcessState != null && !m_AddOnProcessState.IsLoaded && m_AddOnProcessState.ProcessStateKey > 1)
					m_AddOnProcessState.LoadByKey();
				return m_AddOnProcessState;
			}
			set { m_AddOnProcessState = value; }
		}
		public IEventHandler AddOnConditionFormula { get; set; }
		public IEventHandler AssignmentGroupFormula { get; set; }
		public IEventHandler ScheduleConditionFormula { get; set; }
		public IEventHandler MaximumInspectionFormula { get; set; }
		public IEventHandler ReInspectionFeeFormula { get; set; }
		public IFeeType MaximumInspectionFee { get; set; }
		public IFeeType ReInspectionFee { get; set; }
		public IInspectionDetailTypeCollection InspectionDetailTypes { get; set; }
		#endregion

		#region Public Methods
		/// <summary>
		/// The inspection types whose code starts with the text, one row a code, of the milestone's license type.
		/// </summary>
		public Result GetDistinctInspectionTypes(ref DataSet list, string code, int processStateKey)
		{
			InspectionTypeCollection types = new InspectionTypeCollection();
			types.LicenseType = DistinctTypes.LicenseTypeOf(processStateKey);
			types.Load();
			DataTable table = DistinctTypes.NewTable(ref list);
			foreach (InspectionType type in types)
				DistinctTypes.Add(table, code, type.Code, type.EffectiveDate, type.ExpireDate, type.Description, type.InspectionTypeKey);
			return table.Rows.Count == 0 ? Result.NoDataFound : Result.Success;
		}

		/// <summary>
		/// Finds the inspection type by its code within its license type (NoDataFound when none).
		/// </summary>
		public override Result LoadByID()
		{
			InspectionTypeCollection types = new InspectionTypeCollection();
			types.LicenseType = LicenseType.LicenseTypeKey;
			types.Load();
			foreach (InspectionType type in types)
			{
				if (type.Code == Code)
				{
					InspectionTypeKey = type.InspectionTypeKey;
					return LoadByKey();
				}
			}
			return Result.NoDataFound;
		}

		/// <summary>
		/// The inspection type of that code exists for the license type (NoDataFound when not).
		/// </summary>
		public Result ValidateInspectionType()
		{
			return Load();
		}

		/// <summary>
		/// Why the inspection type cannot be deleted: a milestone checks its results.
		/// </summary>
		public string CheckCollectionConstraints()
		{
			ProcessStateInspectionStatusCheckCollection checks = new ProcessStateInspectionStatusCheckCollection();
			checks.Load();
			foreach (ProcessStateInspectionStatusCheck check in checks)
			{
				if (check.InspectionType.InspectionTypeKey == InspectionTypeKey)
					return "Inspection Type " + Code + " is used by a status check of milestone " + check.ProcessStateStatusCheck.ProcessState.Code + ".";
			}
			return "";
		}
		#endregion
	}

	/// <summary>
	/// The inspection types of a license type, or of one of its milestones (AddOnProcessState).
	/// </summary>
	public interface IInspectionTypeCollectionBase : IComponentCollection
	{
		int LicenseType { get; set; }
	}

	public interface IInspectionTypeCollection : IInspectionTypeCollectionBase
	{
		int AddOnProcessState { get; set; }
		int MaximumInspectionFee { get; set; }
	}

	public class InspectionTypeCollection : ComponentCollection<InspectionType>, IInspectionTypeCollection
	{
		public int LicenseType { get; set; }
		public int AddOnProcessState { get; set; }
		public int MaximumInspectionFee { get; set; }

		protected override bool Accepts(InspectionType item)
		{
			if (LicenseType == 0 && AddOnProcessState == 0 && MaximumInspectionFee == 0)
				return base.Accepts(item);
			return (LicenseType == 0 || item.LicenseType.LicenseTypeKey == LicenseType)
				&& (AddOnProcessState == 0 || item.AddOnProcessState.ProcessStateKey == AddOnProcessState)
				&& (MaximumInspectionFee == 0 || item.MaximumInspectionFee.FeeTypeKey == MaximumInspectionFee);
		}
	}

	/// <summary>
	/// A review that licenses of a license type (or of one of its milestones) go through.
	/// </summary>
	public interface IReviewType : IComponent
	{
		int ReviewTypeKey { get; set; }
		string Code { get; set; }
		string Description { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		ILicenseType LicenseType { get; set; }
		ILicenseProcessState AddOnProcessState { get; set; }
		IEventHandler AddOnConditionFormula { get; set; }
		IEventHandler AssignmentGroupFormula { get; set; }
		IReviewDetailTypeCollection ReviewDetailTypes { get; set; }
		Result ValidateReviewType();
		Result GetDistinctReviewTypes(ref DataSet list, string code, int processStateKey);
		string CheckCollectionConstraints();
	}

	public class ReviewType : Component, IReviewType
	{
		private ILicenseProcessState m_AddOnProcessState;

		#region Public Properties
		public int ReviewTypeKey { get; set; }
		public string Code { get; set; }
		public string Description { get; set; }
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }
		public ILicenseType LicenseType { get; set; }
		/// <summary>The add-on milestone, read from the store when only its key is set.</summary>
		public ILicenseProcessState AddOnProcessState
		{
			get
			{
				if (m_AddOnProcessState != null && !m_AddOnProcessState.IsLoaded && m_AddOnProcessState.ProcessStateKey > 1)
					m_AddOnProcessState.LoadByKey();
				return m_AddOnProcessState;
			}
			set { m_AddOnProcessState = value; }
		}
		public IEventHandler AddOnConditionFormula { get; set; }
		public IEventHandler AssignmentGroupFormula { get; set; }
		public IReviewDetailTypeCollection ReviewDetailTypes { get; set; }
		#endregion

		#region Public Methods
		/// <summary>
		/// The review types whose code starts with the text, one row a code, of the milestone's license type.
		/// </summary>
		public Result GetDistinctReviewTypes(ref DataSet list, string code, int processStateKey)
		{
			ReviewTypeCollection types = new ReviewTypeCollection();
			types.LicenseType = DistinctTypes.LicenseTypeOf(processStateKey);
			types.Load();
			DataTable table = DistinctTypes.NewTable(ref list);
			foreach (ReviewType type in types)
				DistinctTypes.Add(table, code, type.Code, type.EffectiveDate, type.ExpireDate, type.Description, type.ReviewTypeKey);
			return table.Rows.Count == 0 ? Result.NoDataFound : Result.Success;
		}

		/// <summary>
		/// Finds the review type by its code within its license type (NoDataFound when none).
		/// </summary>
		public override Result LoadByID()
		{
			ReviewTypeCollection types = new ReviewTypeCollection();
			types.LicenseType = LicenseType.LicenseTypeKey;
			types.Load();
			foreach (ReviewType type in types)
			{
				if (type.Code == Code)
				{
					ReviewTypeKey = type.ReviewTypeKey;
					return LoadByKey();
				}
			}
			return Result.NoDataFound;
		}

		/// <summary>
		/// The review type of that code exists for the license type (NoDataFound when not).
		/// </summary>
		public Result ValidateReviewType()
		{
			return Load();
		}

		/// <summary>
		/// Why the review type cannot be deleted: a milestone checks its results.
		/// </summary>
		public string CheckCollectionConstraints()
		{
			ProcessStateReviewStatusCheckCollection checks = new ProcessStateReviewStatusCheckCollection();
			checks.Load();
			foreach (ProcessStateReviewStatusCheck check in checks)
			{
				if (check.ReviewType.ReviewTypeKey == ReviewTypeKey)
					return "Review Type " + Code + " is used by a status check of milestone " + check.ProcessStateStatusCheck.ProcessState.Code + ".";
			}
			return "";
		}
		#endregion
	}

	/// <summary>
	/// The review types of a license type, or of one of its milestones (AddOnProcessState).
	/// </summary>
	public interface IReviewTypeCollectionBase : IComponentCollection
	{
		int LicenseType { get; set; }
	}

	public interface IReviewTypeCollection : IReviewTypeCollectionBase
	{
		int AddOnProcessState { get; set; }
	}

	public class ReviewTypeCollection : ComponentCollection<ReviewType>, IReviewTypeCollection
	{
		public int LicenseType { get; set; }
		public int AddOnProcessState { get; set; }

		protected override bool Accepts(ReviewType item)
		{
			if (LicenseType == 0 && AddOnProcessState == 0)
				return base.Accepts(item);
			return (LicenseType == 0 || item.LicenseType.LicenseTypeKey == LicenseType)
				&& (AddOnProcessState == 0 || item.AddOnProcessState.ProcessStateKey == AddOnProcessState);
		}
	}

	/// <summary>
	/// A condition that can be put on licenses of a license type (or of one of its milestones).
	/// </summary>
	public interface IConditionTypeBase : IComponent
	{
		int ConditionTypeKey { get; set; }
	}

	public interface IConditionType : IConditionTypeBase
	{
		string Code { get; set; }
		string Description { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		ILicenseType LicenseType { get; set; }
		ILicenseProcessState AddOnProcessState { get; set; }
		IEventHandler AddOnConditionFormula { get; set; }
		Result ValidateConditionType();
		Result GetDistinctConditionTypes(ref DataSet list, string code, int processStateKey);
	}

	public class ConditionType : Component, IConditionType
	{
		private ILicenseProcessState m_AddOnProcessState;

		#region Public Properties
		public int ConditionTypeKey { get; set; }
		public string Code { get; set; }
		public string Description { get; set; }
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }
		public ILicenseType LicenseType { get; set; }
		/// <summary>The add-on milestone, read from the store when only its key is set.</summary>
		public ILicenseProcessState AddOnProcessState
		{
			get
			{
				if (m_AddOnProcessState != null && !m_AddOnProcessState.IsLoaded && m_AddOnProcessState.ProcessStateKey > 1)
					m_AddOnProcessState.LoadByKey();
				return m_AddOnProcessState;
			}
			set { m_AddOnProcessState = value; }
		}
		public IEventHandler AddOnConditionFormula { get; set; }
		#endregion

		/// <summary>
		/// The condition types whose code starts with the text, one row a code, of the milestone's license type.
		/// </summary>
		public Result GetDistinctConditionTypes(ref DataSet list, string code, int processStateKey)
		{
			ConditionTypeCollection types = new ConditionTypeCollection();
			types.LicenseType = DistinctTypes.LicenseTypeOf(processStateKey);
			types.Load();
			DataTable table = DistinctTypes.NewTable(ref list);
			foreach (ConditionType type in types)
				DistinctTypes.Add(table, code, type.Code, type.EffectiveDate, type.ExpireDate, type.Description, type.ConditionTypeKey);
			return table.Rows.Count == 0 ? Result.NoDataFound : Result.Success;
		}

		/// <summary>
		/// Finds the condition type by its code within its license type (NoDataFound when none).
		/// </summary>
		public override Result LoadByID()
		{
			ConditionTypeCollection types = new ConditionTypeCollection();
			types.LicenseType = LicenseType.LicenseTypeKey;
			types.Load();
			foreach (ConditionType type in types)
			{
				if (type.Code == Code)
				{
					ConditionTypeKey = type.ConditionTypeKey;
					return LoadByKey();
				}
			}
			return Result.NoDataFound;
		}

		/// <summary>
		/// The condition type of that code exists for the license type (NoDataFound when not).
		/// </summary>
		public Result ValidateConditionType()
		{
			return Load();
		}
	}

	/// <summary>
	/// The condition types of a license type, or of one of its milestones (AddOnProcessState).
	/// </summary>
	public interface IConditionTypeCollectionBase : IComponentCollection
	{
		int LicenseType { get; set; }
	}

	public interface IConditionTypeCollection : IConditionTypeCollectionBase
	{
		int AddOnProcessState { get; set; }
	}

	public class ConditionTypeCollection : ComponentCollection<ConditionType>, IConditionTypeCollection
	{
		public int LicenseType { get; set; }
		public int AddOnProcessState { get; set; }

		protected override bool Accepts(ConditionType item)
		{
			if (LicenseType == 0 && AddOnProcessState == 0)
				return base.Accepts(item);
			return (LicenseType == 0 || item.LicenseType.LicenseTypeKey == LicenseType)
				&& (AddOnProcessState == 0 || item.AddOnProcessState.ProcessStateKey == AddOnProcessState);
		}
	}

	/// <summary>
	/// A condition put on a license.
	/// </summary>
	public interface ICondition : IComponent
	{
		int ConditionKey { get; set; }
		IConditionType ConditionType { get; set; }
	}

	public class Condition : Component, ICondition
	{
		public int ConditionKey { get; set; }
		public IConditionType ConditionType { get; set; }
	}

	/// <summary>
	/// The conditions of one condition type.
	/// </summary>
	public interface IConditionCollection : IComponentCollection
	{
		int ConditionType { get; set; }
	}

	public class ConditionCollection : ComponentCollection<Condition>, IConditionCollection
	{
		public int ConditionType { get; set; }

		protected override bool Accepts(Condition item)
		{
			return item.ConditionType.ConditionTypeKey == ConditionType;
		}
	}

	/// <summary>
	/// The code that approves a condition.
	/// </summary>
	public interface IApprovalCode : IComponent
	{
		int ApprovalCodeKey { get; set; }
		string Code { get; set; }
	}

	public class ApprovalCode : Component, IApprovalCode
	{
		public int ApprovalCodeKey { get; set; }
		public string Code { get; set; }
	}

	/// <summary>
	/// A result that an inspection can have.
	/// </summary>
	public interface IInspectionResult : IComponent
	{
		int InspectionResultKey { get; set; }
		string Code { get; set; }
		string Description { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
	}

	public class InspectionResult : FilterCode, IInspectionResult
	{
		public int InspectionResultKey { get; set; }
	}

	public class InspectionResultCollection : FilterCodeCollection<InspectionResult>
	{
	}

	/// <summary>
	/// A result that a review can have.
	/// </summary>
	public interface IReviewResult : IComponent
	{
		int ReviewResultKey { get; set; }
		string Code { get; set; }
		string Description { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
	}

	public class ReviewResult : FilterCode, IReviewResult
	{
		public int ReviewResultKey { get; set; }
	}

	public class ReviewResultCollection : FilterCodeCollection<ReviewResult>
	{
	}

	/// <summary>
	/// When a license type's licenses (or a milestone's) are inspected again and again.
	/// </summary>
	public interface IPeriodicInspectionScheduleSetup : IComponent
	{
		int PeriodicInspectionScheduleSetupKey { get; set; }
		ILicenseType LicenseType { get; set; }
		ILicenseProcessState AddOnProcessState { get; set; }
		IInspectionType InspectionType { get; set; }
		int FrequencyMonths { get; set; }
	}

	public class PeriodicInspectionScheduleSetup : Component, IPeriodicInspectionScheduleSetup
	{
		public int PeriodicInspectionScheduleSetupKey { get; set; }
		public ILicenseType LicenseType { get; set; }
		public ILicenseProcessState AddOnProcessState { get; set; }
		public IInspectionType InspectionType { get; set; }
		public int FrequencyMonths { get; set; }
	}

	public interface IPeriodicInspectionScheduleSetupCollection : IComponentCollection
	{
		int LicenseType { get; set; }
		int AddOnProcessState { get; set; }
	}

	public class PeriodicInspectionScheduleSetupCollection : ComponentCollection<PeriodicInspectionScheduleSetup>, IPeriodicInspectionScheduleSetupCollection
	{
		public int LicenseType { get; set; }
		public int AddOnProcessState { get; set; }

		protected override bool Accepts(PeriodicInspectionScheduleSetup item)
		{
			if (LicenseType == 0 && AddOnProcessState == 0)
				return base.Accepts(item);
			return (LicenseType == 0 || item.LicenseType.LicenseTypeKey == LicenseType)
				&& (AddOnProcessState == 0 || item.AddOnProcessState.ProcessStateKey == AddOnProcessState);
		}
	}

	/// <summary>
	/// A group of code violations that inspections and reviews can find.
	/// </summary>
	public interface ICodeViolationGroup : IComponent
	{
		int CodeViolationGroupKey { get; set; }
		string Code { get; set; }
	}

	public class CodeViolationGroup : Component, ICodeViolationGroup
	{
		public int CodeViolationGroupKey { get; set; }
		public string Code { get; set; }
	}

	/// <summary>
	/// A type linked to a code-violation group. The group is named by its code: the link points at the stored group
	/// of that code when it is saved.
	/// </summary>
	public abstract class CodeViolationGroupLink : Component
	{
		#region Public Properties
		public ICodeViolationGroup CodeViolationGroup { get; set; }
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }
		#endregion

		/// <summary>The key of the linked type.</summary>
		protected abstract int TypeKey { get; }

		/// <summary>A collection of the links of this class.</summary>
		protected abstract IComponentCollection Links();

		#region Public Methods
		public override Result Add()
		{
			FindGroup();
			return base.Add();
		}

		public override Result Update()
		{
			FindGroup();
			return base.Update();
		}

		/// <summary>
		/// Finds the link of the type to the group of that code (NoDataFound when none).
		/// </summary>
		public override Result LoadByID()
		{
			IComponentCollection links = Links();
			links.Load();
			foreach (CodeViolationGroupLink link in links)
			{
				if (link.TypeKey == TypeKey && link.CodeViolationGroup.Code == CodeViolationGroup.Code)
				{
					KeyValue = link.KeyValue;
					return LoadByKey();
				}
			}
			return Result.NoDataFound;
		}
		#endregion

		private void FindGroup()
		{
			CodeViolationGroup group = new CodeViolationGroup();
			group.Code = CodeViolationGroup.Code;
			if (!group.Load().IsNoDataFound)
				CodeViolationGroup = group;
		}
	}

	/// <summary>
	/// An inspection type linked to a code-violation group.
	/// </summary>
	public interface IInspectionTypeCodeViolationGroup : IComponent
	{
		int InspectionTypeCodeViolationGroupKey { get; set; }
		IInspectionType InspectionType { get; set; }
		ICodeViolationGroup CodeViolationGroup { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
	}

	public class InspectionTypeCodeViolationGroup : CodeViolationGroupLink, IInspectionTypeCodeViolationGroup
	{
		#region Public Properties
		public int InspectionTypeCodeViolationGroupKey { get; set; }
		public IInspectionType InspectionType { get; set; }
		#endregion

		protected override int TypeKey
		{
			get { return InspectionType.InspectionTypeKey; }
		}

		protected override IComponentCollection Links()
		{
			return new InspectionTypeCodeViolationGroupCollection();
		}
	}

	public interface IInspectionTypeCodeViolationGroupCollection : IComponentCollection
	{
		Result LoadByAppType(int licenseTypeKey);
	}

	public class InspectionTypeCodeViolationGroupCollection : ComponentCollection<InspectionTypeCodeViolationGroup>, IInspectionTypeCodeViolationGroupCollection
	{
		private int m_LicenseTypeKey;

		/// <summary>
		/// Loads the links of the inspection types of the license type.
		/// </summary>
		public Result LoadByAppType(int licenseTypeKey)
		{
			m_LicenseTypeKey = licenseTypeKey;
			return Load();
		}

		protected override bool Accepts(InspectionTypeCodeViolationGroup item)
		{
			return m_LicenseTypeKey == 0 || item.InspectionType.LicenseType.LicenseTypeKey == m_LicenseTypeKey;
		}
	}

	/// <summary>
	/// A review type linked to a code-violation group.
	/// </summary>
	public interface IReviewTypeCodeViolationGroup : IComponent
	{
		int ReviewTypeCodeViolationGroupKey { get; set; }
		IReviewType ReviewType { get; set; }
		ICodeViolationGroup CodeViolationGroup { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
	}

	public class ReviewTypeCodeViolationGroup : CodeViolationGroupLink, IReviewTypeCodeViolationGroup
	{
		#region Public Properties
		public int ReviewTypeCodeViolationGroupKey { get; set; }
		public IReviewType ReviewType { get; set; }
		#endregion

		protected override int TypeKey
		{
			get { return ReviewType.ReviewTypeKey; }
		}

		protected override IComponentCollection Links()
		{
			return new ReviewTypeCodeViolationGroupCollection();
		}
	}

	public interface IReviewTypeCodeViolationGroupCollection : IComponentCollection
	{
		Result LoadByAppType(int licenseTypeKey);
	}

	public class ReviewTypeCodeViolationGroupCollection : ComponentCollection<ReviewTypeCodeViolationGroup>, IReviewTypeCodeViolationGroupCollection
	{
		private int m_LicenseTypeKey;

		/// <summary>
		/// Loads the links of the review types of the license type.
		/// </summary>
		public Result LoadByAppType(int licenseTypeKey)
		{
			m_LicenseTypeKey = licenseTypeKey;
			return Load();
		}

		protected override bool Accepts(ReviewTypeCodeViolationGroup item)
		{
			return m_LicenseTypeKey == 0 || item.ReviewType.LicenseType.LicenseTypeKey == m_LicenseTypeKey;
		}
	}

	/// <summary>
	/// A license type linked to a filter group.
	/// </summary>
	public interface ILicTypeGroupLink : IComponent
	{
		int LicTypeGroupLinkKey { get; set; }
		IFilterGroup FilterGroup { get; set; }
		ILicenseType LicenseType { get; set; }
	}

	public class LicTypeGroupLink : GroupLink, ILicTypeGroupLink
	{
		public int LicTypeGroupLinkKey { get; set; }
		public ILicenseType LicenseType { get; set; }

		protected override IComponent Linked
		{
			get { return LicenseType; }
		}
	}

	public interface ILicTypeGroupLinkCollection : IComponentCollection
	{
		int FilterGroup { get; set; }
	}

	public class LicTypeGroupLinkCollection : GroupLinkCollection<LicTypeGroupLink>, ILicTypeGroupLinkCollection
	{
	}

	/// <summary>
	/// A license, applied for under a license type.
	/// </summary>
	public interface ILicenseApplication : IComponent
	{
		int LicenseApplicationKey { get; set; }
		ILicenseType LicenseType { get; set; }
	}

	public class LicenseApplication : Component, ILicenseApplication
	{
		public int LicenseApplicationKey { get; set; }
		public ILicenseType LicenseType { get; set; }
	}

	/// <summary>
	/// The licenses of one license type.
	/// </summary>
	public interface ILicenseApplicationCollectionBase : IComponentCollection
	{
		int LicenseType { get; set; }
	}

	public interface ILicenseApplicationCollection : ILicenseApplicationCollectionBase
	{
	}

	public class LicenseApplicationCollection : ComponentCollection<LicenseApplication>, ILicenseApplicationCollection
	{
		public int LicenseType { get; set; }

		protected override bool Accepts(LicenseApplication item)
		{
			return item.LicenseType.LicenseTypeKey == LicenseType;
		}
	}

	/// <summary>
	/// The lists of condition, inspection and review types that a status check picks from.
	/// </summary>
	internal static class DistinctTypes
	{
		/// <summary>The license type of the milestone; 0 (every license type) when there is none.</summary>
		internal static int LicenseTypeOf(int processStateKey)
		{
			LicenseProcessState milestone = new LicenseProcessState();
			milestone.ProcessStateKey = processStateKey;
			if (processStateKey <= 1 || milestone.LoadByKey().IsNoDataFound)
				return 0;
			return milestone.LicenseType.LicenseTypeKey;
		}

		/// <summary>A new table of rows Code, EffectiveDate, ExpireDate, Description, Key in a new list.</summary>
		internal static DataTable NewTable(ref DataSet list)
		{
			list = new DataSet();
			DataTable table = list.Tables.Add();
			table.Columns.Add("Code", typeof(string));
			table.Columns.Add("EffectiveDate", typeof(DateTime));
			table.Columns.Add("ExpireDate", typeof(DateTime));
			table.Columns.Add("Description", typeof(string));
			table.Columns.Add("Key", typeof(int));
			return table;
		}

		/// <summary>Adds the type when its code starts with the text and no row has its code yet.</summary>
		internal static void Add(DataTable table, string text, string code, DateTime effective, DateTime expire, string description, int key)
		{
			if (!code.StartsWith(text == null ? "" : text.Trim(), StringComparison.OrdinalIgnoreCase))
				return;
			foreach (DataRow row in table.Rows)
			{
				if ((string)row[0] == code)
					return;
			}
			table.Rows.Add(code, effective, expire, description, key);
		}
	}
}
