/*
 * Declares a page with a navigation bar, a category group box and a name edit box. Its Page_Load
 * is empty, and the class has no initialization code of its own.
 */
namespace Welririx.CDR.BusinessLicense
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.Core.UserAccess;
    using Welririx.Core.Cashiering.Contacts;
    using Welririx.Core.Data;
    using Welririx.UI;
    using Welririx.UI.Web;
	
	/// <summary>
	///		Summary description for LicenseChangeLicenseTypeCategory.
	/// </summary>
	public class LicenseChangeLicenseTypeCategory : Welririx.UI.Web.Controls.Page
    {

        protected Welririx.UI.Web.Controls.NavigationBar nbNavigationBar;
        protected Welririx.UI.Web.Controls.GroupBox gbCategory;
        protected Welririx.UI.Web.Controls.EditBox ebCatName;

        protected void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
		}
	}
}
