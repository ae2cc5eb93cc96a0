/*
 * Code-behind for a user control holding a fee types grid, gridFeeTypes, and its grid columns. The
 * class is abstract, so the class generated from the markup derives from it and fills in the
 * protected fields by matching control ids. OnInit runs InitializeComponent before the base Init;
 * that method subscribes Page_Load to the Load event, and Page_Load adds no logic of its own.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core.BusinessObjects.LicenseSetup;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx;
using Welririx.Core;
using Welririx.UI.Validation.Common;
using Welririx.UI.Web.Events;
using Welririx.Core.Business;
using Welririx.CDR.BusinessLicense.Helper;
using Welririx.Licensing;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	///		Summary description for LicenseFeeTypesGrid.
	/// </summary>
	public abstract class LicenseFeeTypesGrid : System.Web.UI.UserControl
	{
		#region Controls

		/// <summary>
		/// Each column field must match a column id in the control's markup, or the generated class
		/// leaves that field unset.
		/// </summary>
		protected Welririx.UI.Web.Controls.GridColumn gcIsDays;
		protected Welririx.UI.Web.Controls.GridColumn gcCondition;
		protected Welririx.UI.Web.Controls.GridColumn gcConditionKey;
		protected Welririx.UI.Web.Controls.GridColumn gridColumn1;
		protected Welririx.UI.Web.Controls.GridColumn gridColumn2;
		protected Welririx.UI.Web.Controls.Grid gridFeeTypes;
		protected Welririx.UI.Web.Controls.GridColumn gridColumn4;
		protected Welririx.UI.Web.Controls.GridColumn gridColumn5;
		protected Welririx.UI.Web.Controls.GridColumn gridColumn6;
		protected Welririx.UI.Web.Controls.GridColumn gridColumn7;
		protected Welririx.UI.Web.Controls.GridColumn gridColumn8;
		protected Welririx.UI.Web.Controls.GridColumn gridColumn9;
		protected Welririx.UI.Web.Controls.GridColumn gridColumn3;

		#endregion
	
		#region Web Form Designer generated code

		/// <summary>
		/// Subscribing to Load during Init makes sure the handler is attached before the control's
		/// Load is raised for the request.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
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

		#region Page_Load

		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		#endregion

	}
}
