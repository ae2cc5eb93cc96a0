using System;
using Welririx.Core;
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
