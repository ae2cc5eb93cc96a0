using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.UI.Web.Controls;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	///		Summary description for LicenseProcessManagerStatusCheck.
	/// </summary>
	public class LicenseProcessManagerStatusCheck : Welririx.UI.Web.Controls.Page
	{
        /// <summary>
        /// These fields bind by ID to controls in the markup, so each name must match its control
        /// ID.
        /// </summary>
        protected EditBox ebLicenseCheckTitle;
        protected EditBox ebEffectiveDate;
        protected GroupBox GroupBox1;
        protected Welririx.UI.Web.Controls.NavigationBar nbLicenseProcessStateStatusCheck;
        protected Welririx.UI.Web.Controls.DropDownBox ddbStatusChecks;
        protected Welririx.UI.Web.Controls.UserControlContainer uccCheckTypeGridSwap;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox4;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox3;
        protected Welririx.UI.Web.Controls.HTMLComments HTMLComments1;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox2;
        protected EditBox ebExpireDate;

        //--------------------------------------------------------------------
		/// <summary>
        /// Page_Load
		/// </summary>
		//--------------------------------------------------------------------
        private void Page_Load(object sender, System.EventArgs e)
        {
        }

		#region Web Form Designer generated code
		/// <summary>
		/// Wiring handlers before base.OnInit lets them catch Init and every later page event,
		/// including Load.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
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
