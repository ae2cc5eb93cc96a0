// Stand-in for the Welririx platform: the fee-library popup. It lists the fee-library entries of a product family
// and fee class (those whose code and description start as typed), and gives back the grid with the one picked.
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR
{
	public class FeeLibraryPopupApplet : ChildVisualApplet
	{
		private const string m_Grid = "gdFeeLibrary";

		public Result InitView(CDRProductFamily family, ApplicationFeeType feeClass, string code, string description)
		{
			Grid grid = new Grid();
			grid.ID = m_Grid;
			grid.KeyColumn = "gcFeeTypeKey";
			grid.Columns.Add(new GridColumn("gcFeeTypeKey", null, "FeeTypeKey"));
			grid.Columns.Add(new GridColumn("gcFeeCode", null, "FeeCode"));
			grid.Columns.Add(new GridColumn("gcFeeDescription", null, "FeeDescription"));
			List<FeeType> entries = new List<FeeType>();
			ComponentCollection<FeeType> library = new ComponentCollection<FeeType>();
			library.Load();
			foreach (FeeType entry in library)
			{
				if (entry.CDRProductFamily == family && entry.FeeClass == feeClass
					&& entry.FeeCode.StartsWith(code == null ? "" : code) && entry.FeeDescription.StartsWith(description == null ? "" : description))
					entries.Add(entry);
			}
			grid.Fill(entries);
			Welririx.UI.Web.Controls.Page page = new Welririx.UI.Web.Controls.Page();
			page.Controls.Add(grid);
			return Runtime.OpenWindow(this, "Fee Library", page);
		}

		/// <summary>Gives back the grid with the entry picked.</summary>
		public Result OnSelect()
		{
			return CloseModalView(true, GetControlValue(m_Grid));
		}

		public Result OnCancel()
		{
			return CloseModalView();
		}
	}
}
