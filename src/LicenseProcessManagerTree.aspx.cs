using System;
using Welririx.Core;
using Welririx.Core.Security;
using Welririx.CDR.Common.Controls;
using Welririx.CDR.Common.Controls.UI;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Page that only sets its header title. The protected control fields are bound by ASP.NET from
	/// the markup by matching IDs.
	/// </summary>
	public class LicenseProcessManagerTree : Welririx.UI.Web.Controls.Page
	{
         protected NavigationBar nbLicenseProcessManager;
         protected Tree trProcessManagerTree;
         protected MenuCommand mcCreateFeeGroup;
         protected MenuCommand mcCreateFeeType;
         protected TreeNodeWeb treeNodePermitSetup;
         protected GroupBox GroupBox1;
         protected GroupBox GroupBox2;
         protected Splitter Splitter1;
         protected UserControlContainer uccTypes;

		private void Page_Load(object sender, EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so the title and the Load handler are in
		/// place before the base page's Init processing.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.HeaderTitle = "Process Manager";
			this.Load += new EventHandler(Page_Load);
		}
		#endregion
	}
}
