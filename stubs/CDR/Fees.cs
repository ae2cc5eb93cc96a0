// Stand-in for the Welririx platform: the CDR fee library, the fees charged, bill types and CDR-wide enumerations.
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR
{
	public enum ApplicationFeeType
	{
		Standard = 0,
		InitialDeposit = 1,
		AtCost = 2,
		AdditionalDeposit = 3
	}

	public enum CDRConstraintsEnum
	{
		AVAILABLE = 0,
		REQUIRED = 1,
		DISPLAYONLY = 2,
		NOTPRESENT = 3,
		DEFAULT = 4
	}

	public enum CDRConstraintControlEnum
	{
		ccHidden = 0,
		ccDateText = 1,
		ccGrid = 2,
		ccInspectionPopup = 3,
		ccInspectionListPopup = 4
	}

	public enum CDRAccountTypeConfiguration
	{
		ATC_NONE = 0,
		ATC_EXTERNAL_USER_OR_CONTACT = 1
	}

	/// <summary>Who is the account holder responsible for a license.</summary>
	public enum CDRRespAccountHolder
	{
		Applicant = 0,
		Owner = 1
	}

	/// <summary>How far a license type goes on the public portal.</summary>
	public enum DPLevel
	{
		None = 0,
		Register = 1
	}

	/// <summary>An entry of the CDR fee library.</summary>
	public interface IFeeType : IComponent
	{
		int FeeTypeKey { get; set; }
		CDRProductFamily CDRProductFamily { get; set; }
		string FeeCode { get; set; }
		string FeeDescription { get; set; }
		ApplicationFeeType FeeClass { get; set; }
		bool AutoLoad { get; set; }
	}

	public class FeeType : Component, IFeeType
	{
		public int FeeTypeKey { get; set; }
		public CDRProductFamily CDRProductFamily { get; set; }
		public string FeeCode { get; set; }
		public string FeeDescription { get; set; }
		public ApplicationFeeType FeeClass { get; set; }
		public bool AutoLoad { get; set; }

		/// <summary>An entry is known by its code in its product family, else by its description, else by its key.</summary>
		public override Result LoadByID()
		{
			if (FeeCode.Length == 0 && FeeDescription.Length == 0)
				return LoadByKey();
			FeeType wanted = new FeeType();
			wanted.CDRProductFamily = CDRProductFamily;
			wanted.FeeCode = FeeCode;
			if (FeeCode.Length == 0)
				wanted.FeeDescription = FeeDescription;
			Result result = wanted.Load();
			if (result.IsSuccess && !result.IsNoDataFound)
			{
				FeeTypeKey = wanted.FeeTypeKey;
				result = LoadByKey();
			}
			return result;
		}
	}

	/// <summary>A fee charged on a license.</summary>
	public class Fee : Component
	{
		public int FeeKey { get; set; }
		public int FeeTypeKey { get; set; }
		public int ProcessStateKey { get; set; }
	}

	public interface IFeeCollection : IComponentCollection
	{
		Result LoadByFeeType(int feeTypeKey, int processStateKey);
	}

	public class FeeCollection : ComponentCollection<Fee>, IFeeCollection
	{
		private int m_FeeTypeKey;

		/// <summary>The fees charged under the fee type.</summary>
		public Result LoadByFeeType(int feeTypeKey, int processStateKey)
		{
			m_FeeTypeKey = feeTypeKey;
			return Load();
		}

		protected override bool Accepts(Fee item)
		{
			return item.FeeTypeKey == m_FeeTypeKey;
		}
	}
}

namespace Welririx.Billing
{
	public interface IBillType : IComponent
	{
		int BillTypeKey { get; set; }
		string Name { get; set; }
		/// <summary>The bill type's name, as the queries name it.</summary>
		string BillType { get; set; }
		int BillingFamily { get; set; }
		System.DateTime ExpireDate { get; set; }
	}

	/// <summary>A kind of bill of the billing product.</summary>
	public class BillType : Component, IBillType
	{
		public int BillTypeKey { get; set; }
		public string Name { get; set; }
		public int BillingFamily { get; set; }
		public System.DateTime ExpireDate { get; set; }

		string IBillType.BillType
		{
			get { return Name; }
			set { Name = value; }
		}
	}
}
