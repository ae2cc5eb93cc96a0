/*
 * Code-behind for the license and permits system setup form, declaring the server controls the
 * markup binds to: budget number edit boxes, the property option drop-down and its items, the
 * auto-confirm check box, group boxes and a navigation bar. It holds no logic of its own, since
 * its Load handler is empty; the applet opens this page and finds these controls by their IDs.
 */
using System;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.CDR;

namespace Welririx.CDR.BusinessLicense
{
    public class LicensePermitsSystemSetup : Welririx.UI.Web.Controls.Page
    {
        protected Welririx.UI.Web.Controls.GroupBox GroupBox2;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox3;
        protected Welririx.UI.Web.Controls.EditBox ebCashBudgetNo;
        protected Welririx.UI.Web.Controls.EditBox ebOverpaymentBudgetNo;
        protected Welririx.UI.Web.Controls.EditBox ebRevenueBudgetNo;
        protected Welririx.UI.Web.Controls.DropDownBox dbPropertyOption;
        protected Welririx.UI.Web.Controls.DropDownItem address;
        protected Welririx.UI.Web.Controls.DropDownItem parcel;
        protected Welririx.UI.Web.Controls.CheckBox ebAutoConfirm;
        protected Welririx.UI.Web.Controls.NavigationBar nbLicensePermitsSystemSetup;
        protected Welririx.UI.Web.Controls.DropDownItem property;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox1;

        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// InitializeComponent runs before base.OnInit, so the Load handler is attached during
        /// initialization, well before the Load phase fires.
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
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    
            this.Load += new System.EventHandler(this.Page_Load);
        }
    }
}
