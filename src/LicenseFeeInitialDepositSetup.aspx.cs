/*
 * Declares the controls of the initial deposit fee setup page, bound by ASP.NET to markup controls
 * of the same ID. Beyond the common fee fields, it has a minimum-balance group with its own swap
 * container, boxes for an additional milestone and a pay-fee milestone, an account prefix, a
 * refundable checkbox and a payment-method group. It holds no logic: OnInit subscribes an empty
 * Page_Load to Load and then defers to the base page.
 */
using System;
using System.Web;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Data;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.RPC;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.BusinessLicense
{
    public class LicenseFeeInitialDepositSetup : Page
    {
        protected NavigationBar nbFeeSetup;
        protected EditBox ebFeeDescription;
        protected EditBox ebConditionFormula;
        protected EditBox ebFeeGroup;
        protected EditBox ebProcessState;
        protected DropDownBox ddbFeeValue;
        protected UserControlContainer uccValueSwap;
        protected GroupBox gbValue;
        protected DropDownBox ddbFeeQty;
        protected UserControlContainer uccQtySwap;
        protected GroupBox gbQty;
        protected DropDownBox ddMinBalance;
        protected UserControlContainer uccMinBal;
        protected GroupBox gbMinBal;
        protected EditBox ebDestBudgetNo;
        protected EditBox ebEffectiveDate;
        protected EditBox ebExpireDate;
        protected EditBox ebOrderNo;
        protected EditBox ebPayOrder;
        protected Label Label1;
        protected HTMLComments ebComments;
        protected EditBox ebDPDescription;
        protected EditBox ebConditionFormulaKey;

        /// <summary>
        /// The milestone boxes and account prefix appear only on this deposit page, not on the
        /// other fee setup pages.
        /// </summary>
        protected EditBox edAdditionalMilestone;
        protected EditBox ebPayFeeMilestone;
        protected GroupBox GroupBox1;
        protected CheckBox Checkbox2;
        protected CheckBox cbRefundable;
        protected EditBox ebAccountPrefix;
        protected CheckBox cbCashMethod;
        protected CheckBox cbCheckMethod;
        protected CheckBox cbEscrowMethod;
        protected CheckBox cbCreditMethod;
        protected CheckBox cbDebitMethod;
        protected Label lbPaymentMethodTxt;
    
        protected System.Web.UI.WebControls.AdRotator AdRotator1;

        private void Page_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Load is subscribed before the base initialisation, in the same order as the other fee
        /// setup pages.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new EventHandler(this.Page_Load);
        }
    }
}
