/*
 * Drives the business licensing template setup screen. InitView records which server licenses are
 * purchased, reuses or creates the TemplateSetup component, loads it for the business licensing
 * product family, records whether a stored record exists, caches the component in CompList and
 * opens the page. InitialLoad then adjusts controls from the license flags and the stored property
 * option. OnPropertyOptionSelect writes the user's choice back to the cached component, and
 * OnPermitsSetupSave persists it. The flags HasAsset, HasCDRBilling and SetupExists live in applet
 * state and are shared across these calls, so the save expects InitView to have stored SetupExists
 * first.
 */
using System;
using Welririx.Core.Business;
using Welririx.CDR;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core.Search;
using Welririx.Core;

namespace Welririx.CDR.BusinessLicense
{
    public class LicensePermitsSystemSetupApplet: VisualApplet
    {
        private const string m_TemplateSetup = "TemplateSetup" ;
        private const string m_CDRBilling = "CDR Billing" ;
        private const string m_Asset = "Asset Management";
        /// <summary>
        /// Backed by applet state rather than a field so the value survives between requests; the
        /// getter unboxes whatever InitView stored.
        /// </summary>
        protected bool HasCDRBilling
        {
            get
            {
                return (bool)GetStateValue("HasCDRBilling");
            }
            set
            {
                SaveStateValue("HasCDRBilling", value);
            }
        }
        protected bool HasAsset
        {
            get
            {
                return (bool)GetStateValue("HasAsset");
            }
            set
            {
                SaveStateValue("HasAsset", value);
            }
        }

        public LicensePermitsSystemSetupApplet() 
        {}

        /// <summary>
        /// Sets the license flags before loading the setup, because InitialLoad later reads them to
        /// hide or restrict controls.
        /// </summary>
        public override Welririx.Core.Result InitView()
        {
            Result result = Result.Success;
            try
            {
                //Check whether Asset is purchased or not
                if (CurrentUser.HasPurchasedServerLicense(m_Asset))
                {
                    HasAsset = true;
                }
                else
                {
                    HasAsset = false;
                }
                //Check whether CDR Billing is purchased or not
                HasCDRBilling = CurrentUser.HasPurchasedServerLicense(m_CDRBilling);

                // A cached component is cleared and reloaded rather than replaced, so one instance
                // stays under the TemplateSetup key.
                ITemplateSetup setup = (ITemplateSetup)CompList.GetByID(m_TemplateSetup);
                if (setup != null)
                {
                    setup.Clear();
                }
                else
                {
                    setup = (ITemplateSetup)ServerApplication.NewComponent("Welririx.CDR.TemplateSetup", null, CurrentUser);
                }

                if (setup != null)
                {
                    setup.CDRProductFamily = CDRProductFamily.CDRBusinessLicensing;
                    result = setup.LoadByKey();
                    // A missing record is remembered as SetupExists false, which later makes
                    // OnPermitsSetupSave call Add instead of Update.
                    if (result.IsNoDataFound)
                    {
                        SaveStateValue("SetupExists", false);
                    }
                    else
                    {
                        SaveStateValue("SetupExists", true);
                    }
                    CompList.Add(setup, m_TemplateSetup);
                }

                // The page opens only when the last result reports success; if no component could
                // be obtained, result is still Success and the page opens anyway.
                if (result.IsSuccess)
                {
                    result = SetViewPage(PagePath + "/LicensePermitsSystemSetup.aspx");
                }
            }
            catch(Exception e)
            {
                OpenErrorBox(e);
            }
            return result;
        }

        protected override Result InitialLoad()
        {
            Result result = Result.Success;

            try
            {
                result = base.InitialLoad();

                if (result.IsSuccess)
                {
                    result = this.InitialLoadBuildingPermitsSystemSetup();
                }
            }
            catch(Exception e)
            {
                OpenErrorBox(e);
            }
            return result;
        }

        private Result InitialLoadBuildingPermitsSystemSetup()
        {
            Result result = Result.Success;
            try
            {
                ITemplateSetup setup = (ITemplateSetup)CompList.GetByID(m_TemplateSetup);

                CheckBox autoConfirm = FindControl<CheckBox>("ebAutoConfirm");
                if (autoConfirm != null)
                {
                    // Auto-confirm is shown only when CDR Billing is not licensed.
                    autoConfirm.IsVisible = !HasCDRBilling;
                }

                DropDownBox dbPropertyOption = (DropDownBox)FindControl("dbPropertyOption");

                if (dbPropertyOption != null)
                {
                    // Without the Asset Management license the Asset choice is removed from the
                    // drop-down and the cbEnableAsset check box is hidden.
                    if (!HasAsset)
                    {
                        result += Page.AddCommand(new CmdRemoveDropDownSelection("dbPropertyOption", "Asset"));
                        CheckBox cbEnableAsset = FindControl<CheckBox>("cbEnableAsset");
                        if (cbEnableAsset != null)
                        {
                            cbEnableAsset.Visible = false;
                        }
                    }
                    if (setup.PropertyOption == ApplicationSiteOption.address)
                    {
                        dbPropertyOption.DefaultValue = "Addresses";
                    }
                    else if (HasAsset && setup.PropertyOption == ApplicationSiteOption.asset)
                    {
                        dbPropertyOption.DefaultValue = "Assets";
                        result = EnableControl("cbEnableAsset", false);
                    }
                    else
                    {
                        dbPropertyOption.DefaultValue = "Addresses";
                    }
                }
            }
            catch(Exception e)
            {
                OpenErrorBox(e);
            }
            return result;
        }

        /// <summary>
        /// After the base cleanup, this removes SetupExists and HasAsset from state; HasCDRBilling
        /// is not cleared here.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            ClearStateValue("SetupExists");
            ClearStateValue("HasAsset");
        }

        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;

            try
            {
                result = base.SetDefaultValues();

                // Ensures a TemplateSetup component is cached even when InitView did not add one,
                // so later handlers can fetch it by key.
                if (result.IsSuccess && CompList.GetByID(m_TemplateSetup) == null)
                {
                    ITemplateSetup setup = (ITemplateSetup)ServerApplication.NewComponent("Welririx.CDR.TemplateSetup", null, CurrentUser);

                    if (setup != null)
                        CompList.Add(setup, m_TemplateSetup);
                }
            }
            catch(Exception e)
            {
                OpenErrorBox(e);
            }
            return result;
        }

        public Result OnPermitsSetupSave()
        {
            Result result = Result.Success;

            result = ValidateChildApplets();

            // Saving needs child applets to validate with a result that is not a pending
            // confirmation, and page controls to validate. For example, a Confirm severity result
            // skips the save and is returned for the user to answer.
            if (result.IsSuccess && result.Severity != ResultSeverity.Confirm && ValidatePageControls())
            {
                ITemplateSetup setup = (ITemplateSetup)CompList.GetByID(m_TemplateSetup);

                // Uses the flag from InitView: an existing record is updated, otherwise a new one
                // is added; the view closes only on success.
                if ((bool)GetStateValue("SetupExists"))
                    result = setup.Update();
                else
                    result = setup.Add();
                if (result.IsSuccess)
                {
                    CloseView();
                }
            }

            return result;
        }

        public Result OnPropertyOptionSelect()
        {
            Result result = Result.Success;
            bool enable = true;

            ITemplateSetup setup = (ITemplateSetup)CompList.GetByID(m_TemplateSetup);

            // The value is read from the control that raised the event. Addresses sets address and
            // leaves cbEnableAsset enabled; Assets sets asset, checks cbEnableAsset and disables
            // it; any other value leaves the setup unchanged and enables the box.
            if (GetControlValue(VContext.SourceID).ToString() == "Addresses")
            {
                setup.PropertyOption = ApplicationSiteOption.address;
            }
            else if (GetControlValue(VContext.SourceID).ToString() == "Assets")
            {
                setup.PropertyOption = ApplicationSiteOption.asset;
                enable = false;
                result = SetControlValue("cbEnableAsset", true);
            }

            // The check box is enabled or disabled only when setting its value succeeded.
            if(result.IsSuccess)
            {
                result = EnableControl("cbEnableAsset", enable);
            }
            return result;
        }
    }
}
