using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.AccessControl;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// A license status code, with the access item that grants its use.
	/// </summary>
	public interface IStatusCode : IComponent
	{
		int StatusCodeKey { get; set; }
		string Code { get; set; }
		string Description { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		IAccessItem AccessItem { get; set; }
	}

	public class StatusCode : Component, IStatusCode
	{
		#region Public Properties
		public int StatusCodeKey { get; set; }
		public string Code { get; set; }
		public string Description { get; set; }
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }
		public IAccessItem AccessItem { get; set; }
		#endregion

		#region Public Methods
		/// <summary>Loads the status code by its code, its ID (by its key when that is set).</summary>
		public override Result LoadByID()
		{
			return StatusCodeKey > 0 ? LoadByKey() : Load();
		}

		/// <summary>
		/// Refused (6012) while a license type's status codes name this one.
		/// </summary>
		public override Result Delete()
		{
			StatusCodeLinkCollection links = new StatusCodeLinkCollection();
			links.Load();
			foreach (StatusCodeLink link in links)
			{
				if (link.StatusCode != null && link.StatusCode.StatusCodeKey == StatusCodeKey)
					return new Result(6012, ResultSeverity.Error, "Status code " + Code + " is used by a license type.");
			}
			return base.Delete();
		}
		#endregion
	}

	/// <summary>
	/// Every status code.
	/// </summary>
	public interface IStatusCodeCollection : IComponentCollection
	{
	}

	public class StatusCodeCollection : ComponentCollection<StatusCode>, IStatusCodeCollection
	{
	}
}

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// A status code that licenses of a license type may have.
	/// </summary>
	public interface IStatusCodeLink : IComponent
	{
		int StatusCodeLinkKey { get; set; }
		ILicenseType LicenseTypeKey { get; set; }
		IStatusCode StatusCode { get; set; }
		Result AddStatusLink();
		Result DeleteStatusLink();
	}

	public class StatusCodeLink : Component, IStatusCodeLink
	{
		#region Public Properties
		public int StatusCodeLinkKey { get; set; }
		public ILicenseType LicenseTypeKey { get; set; }
		public IStatusCode StatusCode { get; set; }
		#endregion

		#region Public Methods
		public Result AddStatusLink()
		{
			return Add();
		}

		public Result DeleteStatusLink()
		{
			return Delete();
		}
		#endregion
	}

	/// <summary>
	/// The status codes of one license type.
	/// </summary>
	public interface IStatusCodeLinkCollection : IComponentCollection
	{
	}

	public class StatusCodeLinkCollection : ComponentCollection<StatusCodeLink>, IStatusCodeLinkCollection
	{
	}
}

namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// A case status of the Code Enforcement module, which open-case status checks name.
	/// </summary>
	public class StatusCode : Welririx.CDR.BusinessLicense.StatusCode
	{
	}
}
