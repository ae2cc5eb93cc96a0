namespace Welririx.CDR.BusinessLicense
{
    using System;
    using Welririx.Core;
    using Welririx.UI;
    using Welririx.UI.Web;
    using Welririx.Search;

    public class LicenseStatusCodesGrid : System.Web.UI.UserControl
    {
        protected Welririx.UI.Web.Controls.GridColumn gcCode;
        protected Welririx.UI.Web.Controls.GridColumn gcDescription;
        /// <summary>
        /// These fields bind to the markup controls by matching ID, so a field renamed here alone
        /// stays null.
        /// </summary>
        protected Welririx.UI.Web.Controls.Grid gStatusCodes;
    
        private void Page_Load(object sender, System.EventArgs e)
        {
            // Put user code to initialize the page here
        }

        #region Web Form Designer generated code
        /// <summary>
        /// Page_Load is attached here, before base.OnInit raises Init.
        /// </summary>
        override protected void OnInit(EventArgs e)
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

    }
}
