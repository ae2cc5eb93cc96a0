using System;
using System.ComponentModel;

using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


using Welririx.Web.Security;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.CDR.BusinessLicense;

using Welririx.Core;


namespace Welririx.CDR.Building
{
	public partial class LicenseApplicationDetailAccessGroup : Welririx.UI.Web.Controls.Page
	{
		/// <summary>
		/// Does nothing yet. It is reached only through the Load subscription made in
		/// InitializeComponent.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
        }
         #region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// Runs the base page's Init work after the Load handler is attached. Dropping it would
			// skip that work.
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
		#endregion
	}
}
