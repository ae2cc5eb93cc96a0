// Stand-in for the Welririx platform: the generic search popup over the components of a class.
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
	/// <summary>Lists the stored components of a class by one field; the user picks a row and selects it.</summary>
	public class SystemSearchApplet : VisualApplet
	{
		private const string m_Results = "Results";
		private const string m_Grid = "gdSearch";

		public Result InitView(string moniker, string field)
		{
			Type type = ServerApplication.FindType(moniker);
			if (type == null)
				return new Result(100, ResultSeverity.Error, "No component " + moniker);
			CompList.Add(ComponentStore.All(type), m_Results);
			Welririx.UI.Web.Controls.Page page = new Welririx.UI.Web.Controls.Page();
			Grid grid = new Grid();
			grid.ID = m_Grid;
			grid.Bind = m_Results;
			GridColumn column = new GridColumn();
			column.ID = "gcKey";
			column.Bind = field.Substring(field.IndexOf('.') + 1);
			grid.Columns.Add(column);
			page.Controls.Add(grid);
			return Runtime.OpenWindow(this, "Search " + moniker, page);
		}

		/// <summary>Closes the popup; the opener gets the grid with the row the user picked.</summary>
		public Result OnSelect()
		{
			return CloseModalView(GetControlValue(m_Grid));
		}
	}
}
