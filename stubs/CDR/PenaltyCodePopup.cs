// Stand-in for the Welririx platform: the billing product's penalty codes and its penalty-code popup, which lists the
// codes that start as typed and gives back the grid with the one picked.
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
	/// <summary>A penalty the billing product assesses on overdue bills.</summary>
	public class PenaltyCode : Component
	{
		public int PenaltyCodeKey { get; set; }
		public string Code { get; set; }
		public string Description { get; set; }
	}

	public class ManagePenaltyCodePopupApplet : ChildVisualApplet
	{
		private const string m_Grid = "gdPenaltyCodes";

		public Result InitView(string code)
		{
			Grid grid = new Grid();
			grid.ID = m_Grid;
			grid.KeyColumn = "PenaltyCode.PenaltyCodeKey";
			grid.Columns.Add(new GridColumn("PenaltyCode.PenaltyCodeKey", null, "PenaltyCodeKey"));
			grid.Columns.Add(new GridColumn("PenaltyCode.Code", null, "Code"));
			grid.Columns.Add(new GridColumn("PenaltyCode.Description", null, "Description"));
			List<PenaltyCode> found = new List<PenaltyCode>();
			ComponentCollection<PenaltyCode> codes = new ComponentCollection<PenaltyCode>();
			codes.Load();
			foreach (PenaltyCode penalty in codes)
			{
				if (penalty.Code.StartsWith(code == null ? "" : code))
					found.Add(penalty);
			}
			grid.Fill(found);
			Welririx.UI.Web.Controls.Page page = new Welririx.UI.Web.Controls.Page();
			page.Controls.Add(grid);
			return Runtime.OpenWindow(this, "Penalty Codes", page);
		}

		/// <summary>Gives back the grid with the code picked.</summary>
		public Result OnSelect()
		{
			return CloseModalView(true, GetControlValue(m_Grid));
		}
	}
}
