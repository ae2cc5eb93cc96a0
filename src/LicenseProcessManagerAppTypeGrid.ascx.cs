namespace Welririx.CDR.BusinessLicense 
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;
	using Welririx.Core;
    using Welririx.CDR;

	/// <summary>
	/// Abstract because ASP.NET builds the concrete class from the .ascx markup that inherits it.
	/// gApplicationTypes is filled from the markup control with the same id.
	/// </summary>
	public abstract class LicenseProcessManagerAppTypeGrid : System.Web.UI.UserControl
	{
        #region Control Variables
        protected Grid gApplicationTypes;

        #endregion

		#region PageLoad
		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		#endregion

		#region OnInit
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// The Load handler is attached before base.OnInit so it is in place for the control's
			// Load phase.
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
