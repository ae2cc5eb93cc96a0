namespace Welririx.CDR.Building
{
    public partial class LicenseApplicationDetailAccessGroup
    {
        protected Welririx.UI.Web.Controls.GroupBox Groupbox2;
        protected Welririx.UI.Web.Controls.EditBox ebAccessGroupName;
        protected Welririx.UI.Web.Controls.Label lblExplain;
        protected Welririx.UI.Web.Controls.NavigationBar nbDetail;
    }
}
