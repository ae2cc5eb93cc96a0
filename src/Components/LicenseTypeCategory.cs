using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// A category of license types; categories nest under a parent category.
	/// </summary>
	public interface ILicenseTypeCategoryBase : IComponent
	{
		int LicenseTypeCategoryKey { get; set; }
		string CategoryName { get; set; }
		ILicenseTypeCategory ParentCategory { get; set; }
	}

	public interface ILicenseTypeCategory : ILicenseTypeCategoryBase
	{
	}

	public class LicenseTypeCategory : Component, ILicenseTypeCategory
	{
		#region Public Properties
		public int LicenseTypeCategoryKey { get; set; }
		public string CategoryName { get; set; }
		public ILicenseTypeCategory ParentCategory { get; set; }
		#endregion
	}

	/// <summary>
	/// The categories under one parent category (0: the top categories).
	/// </summary>
	public interface ILicenseTypeCategoryCollection : IComponentCollection
	{
		int ParentCategory { get; set; }
	}

	public class LicenseTypeCategoryCollection : ComponentCollection<LicenseTypeCategory>, ILicenseTypeCategoryCollection
	{
		public int ParentCategory { get; set; }

		protected override bool Accepts(LicenseTypeCategory item)
		{
			return item.ParentCategory.LicenseTypeCategoryKey == ParentCategory;
		}
	}
}
