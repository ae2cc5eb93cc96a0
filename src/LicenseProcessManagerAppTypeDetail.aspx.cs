namespace Welririx.CDR.BusinessLicense 
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;
	using Welririx.CDR;

	/// <summary>
	/// Code-behind for the license type milestone detail page. Each protected field is filled by
	/// ASP.NET from the markup control with the same id, so renaming a field means renaming that
	/// control too.
	/// </summary>
	public class LicenseProcessManagerApTypeDetail : Welririx.UI.Web.Controls.Page
	{
        #region Control Variables
		protected Welririx.UI.Web.Controls.EditBox ebEffectiveDate;
		protected Welririx.UI.Web.Controls.EditBox ebExpireDate;
		protected Welririx.UI.Web.Controls.CheckBox cbIsInitialState;
		protected Welririx.UI.Web.Controls.CheckBox cbIsCompleted;
        protected Welririx.UI.Web.Controls.NavigationBar nbLicenseProcessManagerApTypeDetail;
        protected Welririx.UI.Web.Controls.EditBox ebApplTypeDesc;
        protected Welririx.UI.Web.Controls.EditBox ebApType;

        #endregion Control Variables

		#region PageLoad

		private void Page_Load(object sender, System.EventArgs e)
		{

		}
        #endregion PageLoad

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit, so the title is set and the Load
			// handler is attached before the base page starts its own initialization.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
            this.HeaderTitle = "License Type Milestone";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
