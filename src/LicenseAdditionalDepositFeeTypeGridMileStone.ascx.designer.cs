namespace Welririx.CDR.BusinessLicense
{
    public partial class LicenseAdditionalDepositFeeTypeGridMileStone
    {
        protected Welririx.UI.Web.Controls.Grid gridFeeTypes;
    }
}
