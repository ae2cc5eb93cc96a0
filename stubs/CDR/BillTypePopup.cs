// Stand-in for the Welririx platform: the billing product's bill-type popup. Lists the bill types; the user picks one.
using System.Data;
using Welririx.Billing;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR
{
	public class BillTypePopupApplet : VisualApplet
	{
		private const string m_Grid = "gdBillType";

		public Result InitView(bool modal)
		{
			Welririx.UI.Web.Controls.Page page = new Welririx.UI.Web.Controls.Page();
			Grid grid = new Grid();
			grid.ID = m_Grid;
			grid.KeyColumn = "gcKey";
			grid.Columns.Add(new GridColumn("gcKey", null, "BillType.BillTypeKey"));
			grid.Columns.Add(new GridColumn("gcName", null, "BillType.Name"));
			page.Controls.Add(grid);
			DataTable rows = new DataTable();
			rows.Columns.Add("gcKey");
			rows.Columns.Add("gcName");
			foreach (BillType billType in ComponentStore.All(typeof(BillType)))
				rows.Rows.Add(billType.BillTypeKey, billType.Name);
			grid.AddData(rows);
			return Runtime.OpenWindow(this, "Bill Types", page);
		}

		/// <summary>Closes the popup; the opener gets the grid with the bill type the user picked.</summary>
		public Result OnSelect()
		{
			return CloseModalView(GetControlValue(m_Grid));
		}
	}
}
