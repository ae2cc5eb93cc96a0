namespace Welririx.CDR.BusinessLicense 
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;

    /// <summary>
    /// Code-behind for the check type popup page. The grid and navigation bar fields are filled
    /// from markup controls with the same ids.
    /// </summary>
    public class LicenseProcessManagerCheckTypePopup : Welririx.UI.Web.Controls.Page
    {
        #region Controls

        protected Welririx.UI.Web.Controls.Grid gCheckTypes;
        /// <summary>
        /// Read-only public access to the protected grid, for code outside this page's class
        /// hierarchy. It returns null until ASP.NET has built the control tree.
        /// </summary>
        public Welririx.UI.Web.Controls.Grid SelectionGrid
        {
            get
            {
                return gCheckTypes;
            }
        }    

        #endregion Controls
        
        protected Welririx.UI.Web.Controls.NavigationBar nbCheckType;

        #region PageLoad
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
            // The Load handler is attached before base.OnInit so it is in place for the page's
            // Load phase.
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
