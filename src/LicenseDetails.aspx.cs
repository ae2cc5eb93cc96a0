using System;
using System.ComponentModel;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.UI.Web;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// The License Detail web page.
	///This web page is the implemetation of a license detail, which is displayed in the Business License Edit Page--License Details to specify the extension of a specific license detail type.
	/// </summary>
	public class LicenseDetails : Welririx.UI.Web.Controls.InfoViewerPage
	{
		/// <summary>
		/// Declares the same controls as LicenseDetailsAddOn in a different order; ASP.NET binds
		/// fields to controls by ID, so declaration order carries no meaning.
		/// </summary>
		protected Welririx.UI.Web.Controls.GroupBox Groupbox2;
		protected Welririx.UI.Web.Controls.EditBox ebDescription;
		protected Welririx.UI.Web.Controls.EditBox ebConditionFormula;
		protected Welririx.UI.Web.Controls.EditBox ClassName;
		protected Welririx.UI.Web.Controls.EditBox ebOrderNo;
		protected Welririx.UI.Web.Controls.EditBox ebProcessState;
		protected Welririx.UI.Web.Controls.EditBox ebConditionFormulaKey;
		protected Welririx.UI.Web.Controls.CheckBox cbStartup;
		protected Welririx.UI.Web.Controls.EditBox Path;
		protected Welririx.UI.Web.Controls.EditBox ebEffectiveDate;
		protected Welririx.UI.Web.Controls.EditBox ebExpireDate;
		protected Welririx.UI.Web.Controls.NavigationBar nbDetail;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}


		/// <summary>
		/// Without InitializeComponent here, Page_Load is never subscribed to the Load event.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// Base initialization runs after the handler wiring, keeping the designer's fixed
			// order.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
