/*
 * Drives the permits system setup applet through Screen and checks what its controls show and what
 * TemplateSetup stores for business licensing. With no licenses, Addresses is the only property
 * option and the first save creates the setup with auto-confirm. With the asset and billing
 * licenses, Assets can be chosen, and a second save updates the stored setup. Stored reloads the
 * setup on every call, so each check reads the store rather than the screen.
 */
using Welririx.CDR;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CDR.BusinessLicense.Tests
{
	public class PermitsSystemSetupTests
	{
		private static TemplateSetup Stored()
		{
			TemplateSetup setup = new TemplateSetup();
			setup.CDRProductFamily = CDRProductFamily.CDRBusinessLicensing;
			// The test fails here when no setup was saved for this product family.
			Assert.False(setup.LoadByKey().IsNoDataFound);
			return setup;
		}

		[Fact]
		public void WithoutLicencesAssetsAreOffAndTheFirstSaveAddsTheSetupWithItsAutoConfirm()
		{
			Screen screen = new Screen("LicensePermitsSystemSetupApplet");

			DropDownBox option = screen.Control<DropDownBox>("dbPropertyOption");
			Assert.Equal("Addresses", option.Value);
			Assert.Equal(new[] { "Addresses" }, option.Items.ConvertAll(delegate(DropDownItem item) { return item.Value; }));
			Assert.False(screen.Control<CheckBox>("cbEnableAsset").Visible);
			Assert.True(screen.Control<CheckBox>("ebAutoConfirm").Visible);

			screen.Runtime.SetControl("ebAutoConfirm", "true");
			screen.Runtime.Run("OnPermitsSetupSave");

			// The save closes the applet and leaves nothing on top, so the screen is reopened
			// before its controls are read again.
			Assert.Null(screen.Runtime.Top);
			Assert.Equal(ApplicationSiteOption.address, Stored().PropertyOption);
			Assert.True(Stored().AutoConfirm);
			screen.Runtime.Open("LicensePermitsSystemSetupApplet");
			Assert.Equal(true, screen.Control<CheckBox>("ebAutoConfirm").Value);
		}

		[Fact]
		public void WithLicencesAssetsCanBeChosenAndTheNextSaveUpdatesTheSetup()
		{
			// With both licenses the auto-confirm box is hidden. This first save only creates the
			// setup, so that the later save takes the update path.
			Screen screen = new Screen("LicensePermitsSystemSetupApplet", "Asset Management", "CDR Billing");
			Assert.False(screen.Control<CheckBox>("ebAutoConfirm").Visible);
			screen.Runtime.Run("OnPermitsSetupSave");

			screen.Runtime.Open("LicensePermitsSystemSetupApplet");
			screen.Runtime.SetControl("dbPropertyOption", "Assets");
			screen.Runtime.Run("OnPropertyOptionSelect");

			CheckBox enableAsset = screen.Control<CheckBox>("cbEnableAsset");
			Assert.Equal(true, enableAsset.Value);
			// Picking Assets switches the asset check box on and disables it, so the user cannot
			// turn it off.
			Assert.False(enableAsset.Enabled);
			screen.Runtime.Run("OnPermitsSetupSave");
			Assert.Null(screen.Runtime.Top);
			Assert.Equal(ApplicationSiteOption.asset, Stored().PropertyOption);

			screen.Runtime.Open("LicensePermitsSystemSetupApplet");
			Assert.Equal("Assets", screen.Control<DropDownBox>("dbPropertyOption").Value);
		}
	}
}
