#region Namespaces

using System;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Data.Filters;
using Welririx.Core.Security;
using Welririx.UI.Web.Controls;
using Welririx.Workflow;
using Welririx.UI.Web;
using Welririx.UI.Web.Vbscript;

#endregion

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Summary description for LicenseEndorsementEdit.
	/// </summary>
    public class LicenseEndorsementEdit : InfoViewerPage
	{
		#region Web Form Designer generated code
		/// <summary>
		/// Field names must match the control ids in the markup. A renamed field without a matching
		/// id stays null.
		/// </summary>
		protected NavigationBar nbDetail;
		protected EditBox ebDescription;
		protected EditBox EndorsementTypeEditBox;
		protected EditBox ebConditionFormula;
		protected EditBox ebAddOnMilestone;
		protected EditBox ebExpireDate;
		protected EditBox ebEffectiveDate;
		protected DropDownBox ddbDefaultStatus;
		protected EditBox ebInitialProcessState;
		protected EditBox ebFinalMilestone;
		protected HTMLComments htmlcStdOpProc;
		protected GroupBox gbStdOpProc;
		protected Grid gdMilestone;
		protected GroupBox gbProcessState;
		protected EditBox DetailPageEditBox;
		protected GroupBox Groupbox2;
		#endregion

		/// <summary>
		/// Empty. It is kept because InitializeComponent attaches it to Load.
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
