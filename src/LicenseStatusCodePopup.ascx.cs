using System;
using Welririx.Core;
using Welririx.Core.SystemParameters;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core.ParameterEngine;

namespace Welririx.CDR.BusinessLicense
{
    /// <summary>
    /// Visual Studio .NET generated code.
    /// </summary>
    public abstract class LicenseStatusCodePopup : System.Web.UI.UserControl
    {
		#region Web Form Designer Generated Controls
		/// <summary>
		/// ASP.NET binds these protected fields to the .ascx controls by name, so each must match a
		/// control ID.
		/// </summary>
		protected Welririx.UI.Web.Controls.SearchGridLayout SearchGridLayout1;
		protected Welririx.UI.Web.Controls.EditBox ebDesc;
		protected Welririx.UI.Web.Controls.EditBox ebCode;
		protected Welririx.UI.Web.Controls.CheckBox cbEffectiveOnly;
		protected Welririx.UI.Web.Controls.Grid gdSearch;
		#endregion

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit so Page_Load is subscribed before the Load
		/// stage, which always follows Init.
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

		private void Page_Load(object sender, EventArgs e)
		{
			// Page initialization.
		}
   }
}
