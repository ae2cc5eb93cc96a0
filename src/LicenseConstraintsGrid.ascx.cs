using System;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.Core.Security;
using Welririx.UI.Web.Controls;
using Welririx.Workflow;
using System.Web;
using Welririx.UI.Web;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Abstract, so ASP.NET creates it only through the class generated from its markup.
	/// </summary>
	public abstract class LicenseConstraintsGrid : System.Web.UI.UserControl
	{
		/// <summary>
		/// These field names must match the control ids in the markup. ASP.NET binds them by name
		/// and leaves a mismatch null.
		/// </summary>
		protected Welririx.UI.Web.Controls.Grid gConstraintsGrid;
		protected Welririx.UI.Web.Controls.GridColumn gcConstraint;
		protected Welririx.UI.Web.Controls.GridColumn gcSetting;
		
		#region Methods

		private void Page_Load(object sender, System.EventArgs e)
		{


		}
		#endregion

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// This method is required for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	
	}
}
