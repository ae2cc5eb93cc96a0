// Stand-in for the Welririx platform: the CDR system setup of a product family.
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR
{
	public enum CDRProductFamily
	{
		CDRBusinessLicensing = 1
	}

	public enum ApplicationSiteOption
	{
		address = 0,
		asset = 1
	}

	public interface ITemplateSetup : IComponent
	{
		CDRProductFamily CDRProductFamily { get; set; }
		ApplicationSiteOption PropertyOption { get; set; }
		bool AutoConfirm { get; set; }
	}

	/// <summary>One setup per product family: the family is its key.</summary>
	public class TemplateSetup : Component, ITemplateSetup
	{
		protected override string KeyName
		{
			get { return "CDRProductFamily"; }
		}

		protected override bool KeyIsGenerated
		{
			get { return false; }
		}

		public CDRProductFamily CDRProductFamily { get; set; }
		public ApplicationSiteOption PropertyOption { get; set; }
		public bool AutoConfirm { get; set; }
	}
}
