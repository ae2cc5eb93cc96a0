using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// An endorsement that a license of a license type can carry, with the milestones it goes through.
	/// </summary>
	public interface IEndorsementTypeBase : IComponent
	{
		int EndorsementTypeKey { get; set; }
		string Code { get; set; }
		ILicenseType LicenseType { get; set; }
		ILicenseProcessState InitialProcessState { get; set; }
		ILicenseProcessState FinalProcessState { get; set; }
	}

	public interface IEndorsementType : IEndorsementTypeBase
	{
		string Description { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		string DetailPageName { get; set; }
		ILicenseProcessState AddOnProcessState { get; set; }
		IEventHandler AddOnConditionFormula { get; set; }
		IEndorsementProcessStateCollection ProcessStates { get; set; }
		Welririx.Core.Security.WelririxUser UserInfo { get; }
		Result ValidateEndorsementType();
		Result AddEndorsementType();
		Result UpdateEndorsementType();
		Result DeleteEndorsementType();
	}

	public class EndorsementType : Component, IEndorsementType
	{
		private ILicenseType m_LicenseType;

		#region Public Properties
		public int EndorsementTypeKey { get; set; }
		public string Code { get; set; }
		public string Description { get; set; }
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }
		public string DetailPageName { get; set; }

		/// <summary>The license type, read from the store when only its key is set.</summary>
		public ILicenseType LicenseType
		{
			get
			{
				if (m_LicenseType != null && !m_LicenseType.IsLoaded && m_LicenseType.LicenseTypeKey > 1)
					m_LicenseType.LoadByKey();
				return m_LicenseType;
			}
			set { m_LicenseType = value; }
		}

		public ILicenseProcessState InitialProcessState { get; set; }
		public ILicenseProcessState FinalProcessState { get; set; }
		public ILicenseProcessState AddOnProcessState { get; set; }
		public IEventHandler AddOnConditionFormula { get; set; }
		public IEndorsementProcessStateCollection ProcessStates { get; set; }
		#endregion

		#region Public Methods
		/// <summary>
		/// The endorsement type of that code exists for the license type (NoDataFound when not).
		/// </summary>
		public Result ValidateEndorsementType()
		{
			return Load();
		}

		/// <summary>
		/// Finds the endorsement type by its code within its license type (NoDataFound when none).
		/// </summary>
		public override Result LoadByID()
		{
			EndorsementTypeCollection types = new EndorsementTypeCollection();
			types.LicenseType = LicenseType.LicenseTypeKey;
			types.Load();
			foreach (EndorsementType type in types)
			{
				if (type.Code == Code)
				{
					EndorsementTypeKey = type.EndorsementTypeKey;
					return LoadByKey();
				}
			}
			return Result.NoDataFound;
		}

		/// <summary>
		/// Adds the new endorsement type.
		/// </summary>
		public Result AddEndorsementType()
		{
			return Add();
		}

		/// <summary>
		/// Saves the endorsement type: added when new, else updated.
		/// </summary>
		public Result UpdateEndorsementType()
		{
			return EndorsementTypeKey > 1 ? Update() : Add();
		}

		/// <summary>
		/// Deletes the endorsement type with its links to milestones.
		/// </summary>
		public Result DeleteEndorsementType()
		{
			Result result = Result.Success;
			foreach (IEndorsementProcessState link in ProcessStates)
				result += link.DeleteEndorsementProcessState();
			return result + Delete();
		}
		#endregion
	}

	/// <summary>
	/// The endorsement types of a license type, or of one of its milestones (AddOnProcessState).
	/// </summary>
	public interface IEndorsementTypeCollection : IComponentCollection
	{
		int LicenseType { get; set; }
		int AddOnProcessState { get; set; }
	}

	public class EndorsementTypeCollection : ComponentCollection<EndorsementType>, IEndorsementTypeCollection
	{
		public int LicenseType { get; set; }
		public int AddOnProcessState { get; set; }

		protected override bool Accepts(EndorsementType item)
		{
			if (LicenseType == 0 && AddOnProcessState == 0)
				return base.Accepts(item);
			return (LicenseType == 0 || item.LicenseType.LicenseTypeKey == LicenseType)
				&& (AddOnProcessState == 0 || item.AddOnProcessState.ProcessStateKey == AddOnProcessState);
		}
	}

	/// <summary>
	/// An endorsement type linked to a milestone.
	/// </summary>
	public interface IEndorsementProcessStateBase : IComponent
	{
		int EndorsementProcessStateKey { get; set; }
		IEndorsementType EndorsementType { get; set; }
		ILicenseProcessState ProcessState { get; set; }
	}

	public interface IEndorsementProcessState : IEndorsementProcessStateBase
	{
		Result AddEndorsementProcessState();
		Result UpdateEndorsementProcessState();
		Result DeleteEndorsementProcessState();
	}

	public class EndorsementProcessState : Component, IEndorsementProcessState
	{
		#region Public Properties
		public int EndorsementProcessStateKey { get; set; }
		public IEndorsementType EndorsementType { get; set; }
		public ILicenseProcessState ProcessState { get; set; }
		#endregion

		#region Public Methods
		/// <summary>
		/// Stores the link: added when new, else updated (a link made with a milestone is already stored).
		/// </summary>
		public Result AddEndorsementProcessState()
		{
			return EndorsementProcessStateKey > 1 ? Update() : Add();
		}

		/// <summary>
		/// Finds the link of the milestone and the endorsement type (NoDataFound when none).
		/// </summary>
		public override Result LoadByID()
		{
			EndorsementProcessStateCollection links = new EndorsementProcessStateCollection();
			links.Load();
			foreach (EndorsementProcessState link in links)
			{
				if (link.ProcessState.ProcessStateKey == ProcessState.ProcessStateKey && link.EndorsementType.EndorsementTypeKey == EndorsementType.EndorsementTypeKey)
				{
					EndorsementProcessStateKey = link.EndorsementProcessStateKey;
					return LoadByKey();
				}
			}
			return Result.NoDataFound;
		}

		public Result UpdateEndorsementProcessState()
		{
			return Update();
		}

		public Result DeleteEndorsementProcessState()
		{
			return Delete();
		}
		#endregion
	}

	/// <summary>
	/// The links of one milestone, or of one endorsement type.
	/// </summary>
	public interface IEndorsementProcessStateCollection : IComponentCollection
	{
		int ProcessState { get; set; }
		int EndorsementType { get; set; }
	}

	public class EndorsementProcessStateCollection : ComponentCollection<EndorsementProcessState>, IEndorsementProcessStateCollection
	{
		public int ProcessState { get; set; }
		public int EndorsementType { get; set; }

		protected override bool Accepts(EndorsementProcessState item)
		{
			if (ProcessState == 0 && EndorsementType == 0)
				return base.Accepts(item);
			return (ProcessState == 0 || item.ProcessState.ProcessStateKey == ProcessState)
				&& (EndorsementType == 0 || item.EndorsementType.EndorsementTypeKey == EndorsementType);
		}
	}
}
