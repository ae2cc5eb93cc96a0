using System;
using Welririx.CDR;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR.BusinessLicense
{
	#region Filter codes
	/// <summary>
	/// A code that filter groups list: a license category, an inspection result or a review result. The callers
	/// hand its code as its key.
	/// </summary>
	public abstract class FilterCode : Component
	{
		#region Public Properties
		public string Code { get; set; }
		public string Description { get; set; }
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }
		#endregion

		#region Public Methods
		/// <summary>By its key, or, when only its code is set, by its code.</summary>
		public override Result LoadByKey()
		{
			// A set key wins. A blank or whitespace code gives NoDataFound without a query.
			if (KeyValue != 0)
				return base.LoadByKey();
			if (Code == null || Code.Trim().Length == 0)
				return Result.NoDataFound;
			return Load(ByCode(Code));
		}

		/// <summary>A code is stored once.</summary>
		public override Result Add()
		{
			// A fresh instance of the concrete type, so the duplicate check searches that type's
			// own codes.
			FilterCode stored = (FilterCode)Activator.CreateInstance(GetType());
			// Any result other than NoDataFound refuses the add with 6011, a failed load included.
			if (!stored.Load(ByCode(Code)).IsNoDataFound)
				return new Result(6011, ResultSeverity.Error, "Record already exists.");
			return base.Add();
		}
		#endregion

		private DBOperativeCollection ByCode(string code)
		{
			DBOperativeCollection byCode = new DBOperativeCollection();
			// The field is named after the runtime type, e.g. LicenseCategory gives
			// "LicenseCategory.Code". Renaming a subclass changes the field searched.
			byCode.Add(new IDOperativeByCommonID("CDR.BusinessLicense", GetType().Name + ".Code", ComparisonOperator.Equal, code));
			return byCode;
		}
	}

	/// <summary>Codes, found by their code.</summary>
	public class FilterCodeCollection<T> : ComponentCollection<T> where T : FilterCode, new()
	{
		public override Result FindByKey(object key, ref IComponent component)
		{
			foreach (T item in this)
			{
				// The key is compared as a string with case ignored, so key "abc" finds code
				// "ABC". The first match wins.
				if (string.Compare(item.Code, Convert.ToString(key), StringComparison.OrdinalIgnoreCase) == 0)
				{
					component = item;
					return Result.Success;
				}
			}
			return Result.NoDataFound;
		}
	}

	/// <summary>
	/// A category of licenses, as filter groups list it for the license types linked to them.
	/// </summary>
	public interface ILicenseCategory : IComponent
	{
		int LicenseCategoryKey { get; set; }
		string Code { get; set; }
		string Description { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
	}

	public class LicenseCategory : FilterCode, ILicenseCategory
	{
		public int LicenseCategoryKey { get; set; }
	}

	public class LicenseCategoryCollection : FilterCodeCollection<LicenseCategory>
	{
	}
	#endregion

	#region Filter groups
	/// <summary>
	/// A named group that limits the codes offered: license types to license categories, inspection types to
	/// inspection results, review types to review results (GroupType). ShowAllCode offers every code.
	/// </summary>
	public interface IFilterGroup : IComponent
	{
		int FilterGroupKey { get; set; }
		string Name { get; set; }
		CDRFilterCodeGroupType GroupType { get; set; }
		bool ShowAllCode { get; set; }
	}

	public class FilterGroup : Component, IFilterGroup
	{
		#region Public Properties
		public int FilterGroupKey { get; set; }
		public string Name { get; set; }
		public CDRFilterCodeGroupType GroupType { get; set; }
		public bool ShowAllCode { get; set; }
		public ILicTypeGroupLinkCollection LicenseTypeLinks { get; set; }
		public IInspectionTypeGroupLinkCollection InspectionTypeLinks { get; set; }
		public IReviewTypeGroupLinkCollection ReviewTypeLinks { get; set; }
		#endregion

		/// <summary>The group's name is its ID.</summary>
		public override Result LoadByID()
		{
			DBOperativeCollection byName = new DBOperativeCollection();
			byName.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "FilterGroup.Name", ComparisonOperator.Equal, Name));
			return Load(byName);
		}
	}

	public interface IFilterGroupCollection : IComponentCollection
	{
		Result Load(DBOperativeCollection fields, DBOperativeCollection where, DBOperativeCollection relations);
	}

	public class FilterGroupCollection : ComponentCollection<FilterGroup>, IFilterGroupCollection
	{
		/// <summary>The groups that meet the conditions; the store holds whole components, so fields and relations add nothing.</summary>
		public Result Load(DBOperativeCollection fields, DBOperativeCollection where, DBOperativeCollection relations)
		{
			// Only the conditions are used.
			return Load(where);
		}
	}
	#endregion

	#region Links of a filter group
	/// <summary>
	/// A code or type linked to a filter group. A link is known by its group and what it links: the linked
	/// component named by its ID alone (a license type's name, a code) is looked up before the link is read or saved.
	/// </summary>
	public abstract class GroupLink : Component
	{
		public IFilterGroup FilterGroup { get; set; }

		/// <summary>The code or type the link joins to the group.</summary>
		protected abstract IComponent Linked { get; }

		public override Result LoadByKey()
		{
			// The link's own key plays no part here. The linked component must resolve first, or
			// NoDataFound.
			if (!FindLinked())
				return Result.NoDataFound;
			return Load();
		}

		public override Result Add()
		{
			// A link whose linked component cannot be resolved is refused as NotFound and nothing
			// is stored.
			if (!FindLinked())
				return new Result((long)AppErrorCodes.NotFound, ResultSeverity.Error, "Record not found.");
			return base.Add();
		}

		private bool FindLinked()
		{
			// Linked must be a non-null Component. A linked component with a key is not reloaded.
			// The LoadByID result is ignored, and only the key decides.
			Component linked = (Component)Linked;
			if (linked.KeyValue == 0)
				linked.LoadByID();
			return linked.KeyValue != 0;
		}
	}

	/// <summary>The links of one group (FilterGroup, a key), or those that meet the conditions of a load.</summary>
	public class GroupLinkCollection<T> : ComponentCollection<T> where T : GroupLink, new()
	{
		public int FilterGroup { get; set; }

		/// <summary>Loaded by conditions, the collection no longer holds one group's links.</summary>
		public override Result Load(DBOperativeCollection operatives)
		{
			// A load with conditions drops the group filter, so Accepts keeps everything the
			// conditions matched. A null load keeps it.
			if (operatives != null)
				FilterGroup = 0;
			return base.Load(operatives);
		}

		protected override bool Accepts(T item)
		{
			if (FilterGroup == 0)
				return base.Accepts(item);
			// Only links whose group key equals FilterGroup are kept.
			return item.FilterGroup.FilterGroupKey == FilterGroup;
		}
	}

	public interface ILicenseCategoryGroupLink : IComponent
	{
		int LicenseCategoryGroupLinkKey { get; set; }
		IFilterGroup FilterGroup { get; set; }
		ILicenseCategory LicenseCategory { get; set; }
	}

	public class LicenseCategoryGroupLink : GroupLink, ILicenseCategoryGroupLink
	{
		public int LicenseCategoryGroupLinkKey { get; set; }
		public ILicenseCategory LicenseCategory { get; set; }

		protected override IComponent Linked
		{
			get { return LicenseCategory; }
		}
	}

	public interface ILicenseCategoryGroupLinkCollection : IComponentCollection
	{
		int FilterGroup { get; set; }
	}

	public class LicenseCategoryGroupLinkCollection : GroupLinkCollection<LicenseCategoryGroupLink>, ILicenseCategoryGroupLinkCollection
	{
	}

	public interface IInspectionTypeGroupLink : IComponent
	{
		int InspectionTypeGroupLinkKey { get; set; }
		IFilterGroup FilterGroup { get; set; }
		IInspectionType InspectionType { get; set; }
	}

	public class InspectionTypeGroupLink : GroupLink, IInspectionTypeGroupLink
	{
		public int InspectionTypeGroupLinkKey { get; set; }
		public IInspectionType InspectionType { get; set; }

		protected override IComponent Linked
		{
			get { return InspectionType; }
		}
	}

	public interface IInspectionTypeGroupLinkCollection : IComponentCollection
	{
		int FilterGroup { get; set; }
	}

	public class InspectionTypeGroupLinkCollection : GroupLinkCollection<InspectionTypeGroupLink>, IInspectionTypeGroupLinkCollection
	{
	}

	public interface IInspectionResultGroupLink : IComponent
	{
		int InspectionResultGroupLinkKey { get; set; }
		IFilterGroup FilterGroup { get; set; }
		IInspectionResult InspectionResult { get; set; }
	}

	public class InspectionResultGroupLink : GroupLink, IInspectionResultGroupLink
	{
		public int InspectionResultGroupLinkKey { get; set; }
		public IInspectionResult InspectionResult { get; set; }

		protected override IComponent Linked
		{
			get { return InspectionResult; }
		}
	}

	public interface IInspectionResultGroupLinkCollection : IComponentCollection
	{
		int FilterGroup { get; set; }
	}

	public class InspectionResultGroupLinkCollection : GroupLinkCollection<InspectionResultGroupLink>, IInspectionResultGroupLinkCollection
	{
	}

	public interface IReviewTypeGroupLink : IComponent
	{
		int ReviewTypeGroupLinkKey { get; set; }
		IFilterGroup FilterGroup { get; set; }
		IReviewType ReviewType { get; set; }
	}

	public class ReviewTypeGroupLink : GroupLink, IReviewTypeGroupLink
	{
		public int ReviewTypeGroupLinkKey { get; set; }
		public IReviewType ReviewType { get; set; }

		protected override IComponent Linked
		{
			get { return ReviewType; }
		}
	}

	public interface IReviewTypeGroupLinkCollection : IComponentCollection
	{
		int FilterGroup { get; set; }
	}

	public class ReviewTypeGroupLinkCollection : GroupLinkCollection<ReviewTypeGroupLink>, IReviewTypeGroupLinkCollection
	{
	}

	public interface IReviewResultGroupLink : IComponent
	{
		int ReviewResultGroupLinkKey { get; set; }
		IFilterGroup FilterGroup { get; set; }
		IReviewResult ReviewResult { get; set; }
	}

	public class ReviewResultGroupLink : GroupLink, IReviewResultGroupLink
	{
		public int ReviewResultGroupLinkKey { get; set; }
		public IReviewResult ReviewResult { get; set; }

		protected override IComponent Linked
		{
			get { return ReviewResult; }
		}
	}

	public interface IReviewResultGroupLinkCollection : IComponentCollection
	{
		int FilterGroup { get; set; }
	}

	public class ReviewResultGroupLinkCollection : GroupLinkCollection<ReviewResultGroupLink>, IReviewResultGroupLinkCollection
	{
	}
	#endregion
}
