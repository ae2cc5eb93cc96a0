using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// How a field of the license form shows at a license type or one of its milestones (1: the type itself).
	/// </summary>
	public interface IConstraint : IComponent
	{
		int ConstraintKey { get; set; }
		string ConstraintName { get; set; }
		ILicenseType LicenseTypeKey { get; set; }
		ILicenseProcessState Milestone { get; set; }
		CDRConstraintsEnum Setting { get; set; }
		CDRConstraintControlEnum ConstraintControlType { get; set; }
	}

	public class Constraint : Component, IConstraint
	{
		public int ConstraintKey { get; set; }
		public string ConstraintName { get; set; }
		public ILicenseType LicenseTypeKey { get; set; }
		public ILicenseProcessState Milestone { get; set; }
		public CDRConstraintsEnum Setting { get; set; }
		public CDRConstraintControlEnum ConstraintControlType { get; set; }
	}

	/// <summary>
	/// The constraints of one license type at one milestone.
	/// </summary>
	public interface IConstraintCollection : IComponentCollection
	{
		int LicenseTypeKey { get; set; }
		int Milestone { get; set; }
	}

	public class ConstraintCollection : ComponentCollection<Constraint>, IConstraintCollection
	{
		public int LicenseTypeKey { get; set; }
		public int Milestone { get; set; }

		protected override bool Accepts(Constraint item)
		{
			if (LicenseTypeKey == 0 && Milestone == 0)
				return base.Accepts(item);
			return (LicenseTypeKey == 0 || item.LicenseTypeKey.LicenseTypeKey == LicenseTypeKey)
				&& (Milestone == 0 || item.Milestone.ProcessStateKey == Milestone);
		}
	}
}
