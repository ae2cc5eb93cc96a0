/*
 * Holds fixed error numbers and message texts for status code handling, and a page class with the
 * license type entry controls. The page code only attaches an empty Load handler during OnInit.
 */
namespace Welririx.CDR.BusinessLicense
{
    using System;
    using System.ComponentModel;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;

    using Welririx.UI.Web.Controls;
    using Welririx.Core;
    using Welririx.Core.Business;
    using Welririx.UI;
    using Welririx.Core.Data;
    using Welririx.Core.Utility;
    using Welririx.Core.HttpHandlers;
    using Welririx.Query;
    using Welririx.UI.Web;

    /// <summary>
    /// Numeric codes for status code errors; NOGROUPKEY here has a same-named text in
    /// StatusCodeAppletErrorMsg.
    /// </summary>
    public struct StatusCodeAppletError
    {
        public const int NOGROUPKEY = 1;
        public const int CANNOTDELETE = 2;
    }

    public struct StatusCodeAppletErrorMsg
    {
        /// <summary>
        /// Message texts are constants, so callers get the same wording wherever they use them.
        /// </summary>
        public const string NOGROUPKEY = "No group key was found for the Duplicate Per Status Code node.";
        public const string STATUSCODELEN = "Status code length exceeds maximum length of 10.";
        public const string STATUSCODEDUP = "Status Code already exists";
    }

    /// <summary>
    /// The protected control fields are left for the page markup to bind by name; the class sets
    /// none of them itself.
    /// </summary>
    public class LicenseTypeData : Welririx.UI.Web.Controls.Page
	{
		protected Welririx.UI.Web.Controls.NavigationBar nbCreateLicenseApplType;
        protected Welririx.UI.Web.Controls.EditBox ebApplicationType;
        protected Welririx.UI.Web.Controls.EditBox ebCategory;
		protected Welririx.UI.Web.Controls.EditBox ebDescription;
        protected Welririx.UI.Web.Controls.EditBox ebAPNoPrefix;
        protected Welririx.UI.Web.Controls.EditBox ebEffectiveDate;
		protected Welririx.UI.Web.Controls.EditBox ebExpireDate;
        protected Welririx.UI.Web.Controls.DropDownBox ddbDPDisplayLevel;
        protected Welririx.UI.Web.Controls.HTMLComments htmlcStdOpProc;

        protected Welririx.UI.Web.Controls.GroupBox gbStdOpProc;
        protected Welririx.UI.Web.Controls.EditBox ebExpireDateFormula;
        protected Welririx.UI.Web.Controls.EditBox ebExpDateFormulaHidden;
        protected Welririx.UI.Web.Controls.EditBox ebNextRenewalDate;
        protected Welririx.UI.Web.Controls.DropDownBox ddlBillType;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox1;

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Put user code to initialize the page here
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // InitializeComponent runs first so the Load handler is attached before the base page
            // initialization continues.
            base.OnInit(e);
        }

        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

    }
}
