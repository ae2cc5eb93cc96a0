using System;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.EventHandlers;
using Welririx.Core.Security;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// A page of details that licenses of a license type (or of one of its milestones) carry, with the access
	/// item that grants it.
	/// </summary>
	public interface ILicenseDetailType : IComponent
	{
		int LicenseDetailTypeKey { get; set; }
		string Description { get; set; }
		string ClassName { get; set; }
		string PagePath { get; set; }
		int DisplayOrder { get; set; }
		bool IsShownInStartApplication { get; set; }
		ILicenseType LicenseType { get; set; }
		ILicenseProcessState AddOnProcessState { get; set; }
		IEventHandler AddOnConditionFormula { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		IAccessItem AccessItem { get; set; }
		WelririxUser UserInfo { get; }
	}

	public class LicenseDetailType : Component, ILicenseDetailType
	{
		private string m_ClassName = "";

		public int LicenseDetailTypeKey { get; set; }
		public string Description { get; set; }

		/// <summary>The class of the detail page ("" when the type has none).</summary>
		public string ClassName
		{
			get { return m_ClassName; }
			set { m_ClassName = value; }
		}

		public string PagePath { get; set; }
		public int DisplayOrder { get; set; }
		public bool IsShownInStartApplication { get; set; }
		public ILicenseType LicenseType { get; set; }
		public ILicenseProcessState AddOnProcessState { get; set; }
		public IEventHandler AddOnConditionFormula { get; set; }
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }
		public IAccessItem AccessItem { get; set; }

		/// <summary>Adds the detail type; an add-on milestone given by its code is found within its license type.</summary>
		public override Result Add()
		{
			if (AddOnProcessState.ProcessStateKey == 0 && AddOnProcessState.Code.Length > 0)
				AddOnProcessState.LoadByID();
			return base.Add();
		}
	}

	/// <summary>
	/// The detail types of a license type, or of one of its milestones (AddOnProcessState).
	/// </summary>
	public interface ILicenseDetailTypeCollection : IComponentCollection
	{
		int LicenseType { get; set; }
		int AddOnProcessState { get; set; }
	}

	public class LicenseDetailTypeCollection : ComponentCollection<LicenseDetailType>, ILicenseDetailTypeCollection
	{
		public int LicenseType { get; set; }
		public int AddOnProcessState { get; set; }

		protected override bool Accepts(LicenseDetailType item)
		{
			if (LicenseType == 0 && AddOnProcessState == 0)
				return base.Accepts(item);
			return (LicenseType == 0 || item.LicenseType.LicenseTypeKey == LicenseType)
				&& (AddOnProcessState == 0 || item.AddOnProcessState.ProcessStateKey == AddOnProcessState);
		}
	}

	/// <summary>
	/// A page of details that reviews of a review type carry.
	/// </summary>
	public interface IReviewDetailType : IComponent
	{
		int ReviewDetailTypeKey { get; set; }
		string Description { get; set; }
		string ClassName { get; set; }
		IReviewType ReviewType { get; set; }
		IEventHandler AddOnConditionFormula { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		IAccessItem AccessItem { get; set; }
	}

	public class ReviewDetailType : Component, IReviewDetailType
	{
		public int ReviewDetailTypeKey { get; set; }
		public string Description { get; set; }
		public string ClassName { get; set; }
		public IReviewType ReviewType { get; set; }
		public IEventHandler AddOnConditionFormula { get; set; }
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }
		public IAccessItem AccessItem { get; set; }
	}

	public interface IReviewDetailTypeCollection : IComponentCollection
	{
	}

	public class ReviewDetailTypeCollection : ComponentCollection<ReviewDetailType>, IReviewDetailTypeCollection
	{
	}

	/// <summary>
	/// A page of details that inspections of an inspection type carry.
	/// </summary>
	public interface IInspectionDetailType : IComponent
	{
		int InspectionDetailTypeKey { get; set; }
		string Description { get; set; }
		string ClassName { get; set; }
		IInspectionType InspectionType { get; set; }
		IEventHandler AddOnConditionFormula { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		IAccessItem AccessItem { get; set; }
	}

	public class InspectionDetailType : Component, IInspectionDetailType
	{
		public int InspectionDetailTypeKey { get; set; }
		public string Description { get; set; }
		public string ClassName { get; set; }
		public IInspectionType InspectionType { get; set; }
		public IEventHandler AddOnConditionFormula { get; set; }
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }
		public IAccessItem AccessItem { get; set; }
	}

	public interface IInspectionDetailTypeCollection : IComponentCollection
	{
	}

	public class InspectionDetailTypeCollection : ComponentCollection<InspectionDetailType>, IInspectionDetailTypeCollection
	{
	}

	/// <summary>
	/// The details a license carries on the pages of its detail types.
	/// </summary>
	public interface ILicenseDetail : IComponent
	{
		int LicenseDetailKey { get; set; }
	}

	public class LicenseDetail : Component, ILicenseDetail
	{
		public int LicenseDetailKey { get; set; }
	}
}
