/*
 * Runs a popup search over status codes that belong to one license type. InitView with a license
 * type key registers a license process state component and saves the key in state. InitialLoad
 * reads the key back to load that component, and PerformSearch uses it to filter every search.
 * CleanUpStateSettings removes the saved key, so the key must be saved again before the next
 * search is scoped.
 */
namespace Welririx.CDR.BusinessLicense
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;

    using Welririx.Core.Data;
    using Welririx.UI.Web.Controls;
    using Welririx.Search;
    using Welririx.UI;
    using Welririx.UI.Web;

    using Welririx.Core;
    using Welririx.Core.Cashiering;
    using Welririx.Core.Accounting;
    using Welririx.Core.Business;
    using Welririx.Core.ProcessIntegration;
    using Welririx.Core.Reporting;
    using Welririx.Core.HttpHandlers;
    using Welririx.Core.Utility;
    using Welririx.Query;

    public class LicenseStatusCodePopupApplet : SearchApplet
	{
		public LicenseStatusCodePopupApplet()
		{

        }

        protected string SessionApplTypeKey
        {
            // Prefixing the suffix with the instance id gives each applet instance its own state
            // key.
            get { return this.VContext.InstanceId + "_APPLTYPEKEY"; }
        }

        public override Result InitView()
        {
            return base.InitView(true, this.PagePath + "/" + "LicenseStatusCodePopup.ascx");
        }

        public Result InitView(bool modal)
        {
            // The component is created by name; if the result is null, nothing is registered and
            // InitialLoad skips the loading step.
            ILicenseProcessState obILicenseTypeProcessState = (ILicenseProcessState)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.LicenseProcessState", null, this.CurrentUser);

            if (obILicenseTypeProcessState != null)
                this.CompList.Add(obILicenseTypeProcessState, "LicTypeProcessStates");

            return base.InitView(modal, true, this.PagePath + "/" + "LicenseStatusCodePopup.ascx");
        }

        public Result InitView(bool modal, int nLicenseTypeKey)
        {
            Result res = this.InitView(modal);

            // The key is saved only after the base view has been set up, under the name that
            // InitialLoad and PerformSearch both read.
            this.SaveStateValue("LicenseTypeKey", nLicenseTypeKey);
            
            return res;
        }

        protected override Result InitialLoad()
        {
            Result res = Result.Success;
            // The base result is added onto Success, so the license type component is loaded only
            // when the base load succeeded.
            res += base.InitialLoad();

            if (res.IsSuccess)
            {
                res = Result.Success;

                int licenseTypeKey = Converter.CastToInt(this.GetStateValue("LicenseTypeKey"));
                ILicenseProcessState obILicenseProcessState = (ILicenseProcessState)this.CompList.GetByID("LicTypeProcessStates");

                if (obILicenseProcessState != null)
                {
                    // The key is set on the nested license type first because LoadByKey loads by
                    // that key.
                    obILicenseProcessState.LicenseType.LicenseTypeKey = licenseTypeKey;
                    obILicenseProcessState.LoadByKey();
                }
            }

            return res;
        }

        protected override Result PerformSearch(DBOperativeCollection wheres, bool substitute)
        {
            Result res = Result.Success;
            
            int licenseTypeKey = Converter.CastToInt(this.GetStateValue("LicenseTypeKey"));

            if (wheres == null)
            {
                wheres = new DBOperativeCollection();
            }
            else if (wheres.Count > 0)
            {
                // The first criterion is taken as the status code the user typed and is replaced
                // by a Like match on the status code; any other criteria are kept as they are.
                string statusCode = (string)wheres[0].Value;
                wheres.RemoveAt(0);
                wheres.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "StatusCodeLink.StatusCode.Code", ComparisonOperator.Like, statusCode));
            }

            if (wheres != null)
            {
                const string strBussLicenseApp = "CDR.BusinessLicense";
                const string strStatusCodeLink = "StatusCodeLink";
                // Every search, with or without criteria, is limited to links whose license type
                // key equals the saved key.
                wheres.Add(new IDOperativeByCommonID(strBussLicenseApp, strStatusCodeLink + ".LicenseTypeKey.LicenseTypeKey", ComparisonOperator.Equal, licenseTypeKey));
                string ctlEffectiveOnly = this.GetDecoratedName("cbEffectiveOnly");
                // If the checkbox name does not resolve, the date filters still apply; otherwise
                // they apply only while the box is checked.
                if (ctlEffectiveOnly == null || (bool)this.GetControlValue(ctlEffectiveOnly))
                {
                    DBOperativeCollection dbOpColEffective = new DBOperativeCollection();
                    dbOpColEffective.Add(new IDOperativeByCommonID(strBussLicenseApp, strStatusCodeLink + ".StatusCode.EffectiveDate", ComparisonOperator.IsNull, "null"));
                    dbOpColEffective.Add(new IDOperativeByCommonID(strBussLicenseApp, strStatusCodeLink + ".StatusCode.EffectiveDate", ComparisonOperator.LessThanEqual, ServerApplication.GetDateToday()));
                    // The nested pair matches a missing effective date or one on or before today,
                    // and the group is joined to the other criteria with And.
                    wheres.Add(new IDOpNestCollection(dbOpColEffective, Concatinator.Or, Concatinator.And));

                    DBOperativeCollection dbOpColExpire = new DBOperativeCollection();
                    dbOpColExpire.Add(new IDOperativeByCommonID(strBussLicenseApp, strStatusCodeLink + ".StatusCode.ExpireDate", ComparisonOperator.IsNull, "null"));
                    dbOpColExpire.Add(new IDOperativeByCommonID(strBussLicenseApp, strStatusCodeLink + ".StatusCode.ExpireDate", ComparisonOperator.GreaterThan, ServerApplication.GetDateToday()));
                    // GreaterThan excludes codes that expire today; an expire date equal to today
                    // fails the test, while tomorrow passes.
                    wheres.Add(new IDOpNestCollection(dbOpColExpire, Concatinator.Or, Concatinator.And));
                }
                res = base.PerformSearch(wheres, substitute);
            }

            return res;
        }

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            // Both values are cleared after the base cleanup, so a later InitialLoad or search no
            // longer sees the old license type key.
            this.ClearStateValue("LicenseTypeKey");
            this.ClearStateValue("InitLoad");
        }
    }
}
