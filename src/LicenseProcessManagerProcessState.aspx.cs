/*
 * Code-behind for the process state page. It declares the navigation bar, edit boxes, check boxes
 * and drop-down boxes that the page markup binds to, and has no page logic of its own. OnInit
 * attaches the empty Page_Load handler through InitializeComponent before running the base
 * initialisation.
 */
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
	///		Summary description for LicenseProcessManagerProcessState.
	/// </summary>
	public class LicenseProcessManagerProcessState : Welririx.UI.Web.Controls.Page
    {
        /// <summary>
        /// ASP.NET assigns these protected fields from markup controls with matching IDs, so
        /// renaming a field requires renaming its control too.
        /// </summary>
        protected Welririx.UI.Web.Controls.NavigationBar nbLicenseProcessManagerProcessState;
        protected Welririx.UI.Web.Controls.EditBox ebProcessState;
        protected Welririx.UI.Web.Controls.EditBox ebNextStateFormula;
        protected Welririx.UI.Web.Controls.EditBox ebDefaultNextState;
        protected Welririx.UI.Web.Controls.EditBox ebEffectiveDate;
        protected Welririx.UI.Web.Controls.EditBox ebNextStateFormulaHidden;
        protected Welririx.UI.Web.Controls.DropDownItem ddiStatusNone;
        protected Welririx.UI.Web.Controls.DropDownBox ddbApplicationStatusDate;
        protected Welririx.UI.Web.Controls.CheckBox cbSetStatusDate;
        protected Welririx.UI.Web.Controls.HTMLComments hcComments;
        protected Welririx.UI.Web.Controls.CheckBox cbCalcExpireDate;
        protected Welririx.UI.Web.Controls.CheckBox cbInitialProcessState;
        protected Welririx.UI.Web.Controls.CheckBox cbCompletedProcessState;
        protected Welririx.UI.Web.Controls.EditBox ebDisplayOrder;
        protected Welririx.UI.Web.Controls.EditBox ebLicensedProfessional;
        protected Welririx.UI.Web.Controls.CheckBox cbLicensedPro;
        protected Welririx.UI.Web.Controls.CheckBox cbCalcNextRenewalDate;
        protected Welririx.UI.Web.Controls.CheckBox chkUsedForEndorsement;
        protected Welririx.UI.Web.Controls.DropDownBox ddbDefaultStatus;

        //New field for endorsement
        protected Welririx.UI.Web.Controls.DropDownBox ddlEndorsementDate;
        /// <summary>
        /// Declared with the short EditBox name through the Welririx.UI.Web.Controls using
        /// directive. It is the same type as the fully qualified fields above.
        /// </summary>
        protected EditBox ebApplicationStatus;
        protected EditBox ebExpireDate;
	
        //--------------------------------------------------------------------
        /// <summary>
        /// Page_Load
        ///
        /// Executes at every post back.
        /// </summary>
        //--------------------------------------------------------------------
        private void Page_Load(object sender, System.EventArgs e)
        {
        }


        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent runs before base.OnInit, so the Load handler is attached before the
        /// base page initialisation proceeds.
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
		
		/// <summary>
		/// The constructor does no work; the control fields are assigned by the page framework.
		/// </summary>
		public LicenseProcessManagerProcessState()
		{
		}
	}
}
