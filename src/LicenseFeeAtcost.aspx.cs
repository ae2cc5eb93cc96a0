/*
 * Page class for the at-cost fee page. It declares the form, navigation bar, group box, and the
 * fee, condition, date and used-for edit boxes as protected fields, with an empty Page_Load.
 */
#region Namespaces

using System;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Data.Filters;
using Welririx.Core.Security;
using Welririx.UI.Web.Controls;
using Welririx.Workflow;
using Welririx.UI.Web;

#endregion

namespace Welririx.CDR.BusinessLicense
{
    public class LicenseFeeAtcost : Welririx.UI.Web.Controls.Page
    {
		#region Web Form Designer generated code
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected NavigationBar Navigationbar1;
		protected GroupBox Groupbox2;
		protected EditBox ebFeeCode;
		protected EditBox ebFeeDescription;
		protected EditBox ebFeeGroup;
		protected EditBox ebProcessState;
		protected EditBox ebConditionFormula;
		protected EditBox ebEffectiveDate;
		protected EditBox ebExpireDate;
		protected EditBox ebConditionFormulaKey;
		protected EditBox ebUsedFor;
		
		
		/// <summary>
		/// The only user control container among the fee pages here; the other fee page classes
		/// declare none.
		/// </summary>
		protected UserControlContainer uccSwapInspectionReview;
		#endregion

        protected void Page_Load(object sender, System.EventArgs e)
        {
         

        }
    }
}
