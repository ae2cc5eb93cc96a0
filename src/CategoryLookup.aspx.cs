/*
 * Page class for the page that CategoryLookupApplet opens as a modal window; its trCategoryTree
 * field is the tree the applet drives by that id, and Page_Load does nothing.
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
    public class CategoryLookup : Welririx.UI.Web.Controls.Page
    {
		#region Web Form Designer generated code
		protected System.Web.UI.HtmlControls.HtmlForm RequestTypeSearch;
		protected NavigationBar nbNavigationBar;
		protected GroupBox gbCategory;
		protected Tree trCategoryTree;
        #endregion

        protected void Page_Load(object sender, System.EventArgs e)
        {
         

        }
    }
}
