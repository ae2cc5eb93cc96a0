// Stand-in for the Welririx platform: the generic search popup over the components of a class.
using System;
using System.Data;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
	/// <summary>Lists the stored components of a class by one field; the user picks a row and selects it.</summary>
	public class SystemSearchApplet : VisualApplet
	{
		private const string m_Grid = "gdSearch";

		public Result InitView(string moniker, string field)
		{
			Type type = ServerApplication.FindType(moniker);
			if (type == null)
				return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "No component " + moniker);
			Welririx.UI.Web.Controls.Page page = new Welririx.UI.Web.Controls.Page();
			Grid grid = new Grid();
			grid.ID = m_Grid;
			grid.KeyColumn = "gcKey";
			grid.Columns.Add(new GridColumn("gcKey", null, field));
			page.Controls.Add(grid);
			DataTable rows = new DataTable();
			rows.Columns.Add("gcKey");
			foreach (Component component in ComponentStore.All(type))
				rows.Rows.Add(Binding.Format(IDOperativeByCommonID.Read(component, field)));
			grid.AddData(rows);
			return Runtime.OpenWindow(this, "Search " + moniker, page);
		}

		/// <summary>Closes the popup; the opener gets the grid with the row the user picked.</summary>
		public Result OnSelect()
		{
			return CloseModalView(GetControlValue(m_Grid));
		}
	}
}

namespace Welririx.Search
{
	using System.Collections.Generic;
	using System.Data;
	using System.Web.UI;
	using Welririx.Core.Data;
	using Welririx.Core.Data.Paging;
	using Welririx.UI.Web;

	/// <summary>
	/// A search popup. Its view holds a SearchGridLayout naming the component class searched, criteria boxes bound
	/// to "Class.Field" paths, and the results grid, one column per field. The user types criteria and searches
	/// (OnSearch), picks a row and selects it (OnSelect), or cancels (OnCancel); the opener gets the results grid.
	/// </summary>
	public class SearchApplet : ChildVisualApplet
	{
		/// <summary>The title of the search window.</summary>
		protected string DefaultTitle { get; set; }
		public Result InitView(bool modal, string url)
		{
			return InitView(modal, true, url, null);
		}

		public Result InitView(bool modal, bool showCriteria, string url)
		{
			return InitView(modal, showCriteria, url, null);
		}

		private DBOperativeCollection m_FirstSearch;

		/// <summary>Opens the search view; criteria given here are searched with when the view loads.</summary>
		public Result InitView(bool modal, bool showCriteria, string url, DBOperativeCollection wheres)
		{
			m_FirstSearch = wheres;
			return OpenModalWindow(url, 600, 400, DefaultTitle);
		}

		internal override Result Load()
		{
			Result result = base.Load();
			DBOperativeCollection wheres = m_FirstSearch;
			m_FirstSearch = null;
			if (result.IsSuccess && wheres != null)
				result = PerformSearch(wheres, false);
			return result;
		}

		/// <summary>Searches with the criteria the user typed, first to last.</summary>
		public Result OnSearch()
		{
			DBOperativeCollection wheres = new DBOperativeCollection();
			foreach (KeyValuePair<string, Control> control in Runtime.ControlsOf(this))
			{
				BaseControl criterion = control.Value as BaseControl;
				if (criterion is EditBox && !string.IsNullOrEmpty(criterion.Bind))
					wheres.Add(new IDOperativeByCommonID(Moniker.GetFamilyName(Layout.Moniker), criterion.Bind, ComparisonOperator.Like, criterion.Value));
			}
			return PerformSearch(wheres, false);
		}

		/// <summary>Runs the search on the stored components and shows what meets the criteria.</summary>
		protected virtual Result PerformSearch(DBOperativeCollection wheres, bool substitute)
		{
			Grid grid = Results;
			DataTablePager table = new DataTablePager();
			foreach (Column column in grid.Columns)
				table.Columns.Add(column.ID, typeof(string));
			Type type = ServerApplication.FindType(Layout.Moniker);
			foreach (Component component in ComponentStore.All(type))
			{
				if (wheres != null && !wheres.Matches(component))
					continue;
				DataRow row = table.NewRow();
				foreach (Column column in grid.Columns)
					row[column.ID] = string.IsNullOrEmpty(column.Bind) ? "" : Binding.Format(IDOperativeByCommonID.Read(component, column.Bind));
				table.Rows.Add(row);
			}
			return LoadGridData(table, (GridState)grid.Value);
		}

		/// <summary>Shows the rows in the results grid.</summary>
		protected virtual Result LoadGridData(DataTablePager table, GridState gridState)
		{
			Grid grid = gridState.Grid;
			grid.ClearData();
			foreach (DataRow found in table.Rows)
			{
				DataRow row = grid.Rows.NewRow();
				foreach (Column column in grid.Columns)
					row[column.ID] = found[column.ID];
				grid.Rows.Rows.Add(row);
			}
			return table.Rows.Count == 0 ? Result.NoDataFound : Result.Success;
		}

		/// <summary>Closes the popup with the row the user picked.</summary>
		public Result OnSelect()
		{
			return CloseModalView(Results.Value);
		}

		public Result OnCancel()
		{
			return CloseModalView();
		}

		private SearchGridLayout Layout
		{
			get { return Find<SearchGridLayout>(); }
		}

		private Grid Results
		{
			get { return Find<Grid>(); }
		}

		private T Find<T>() where T : Control
		{
			foreach (KeyValuePair<string, Control> control in Runtime.ControlsOf(this))
			{
				if (control.Value is T)
					return (T)control.Value;
			}
			throw new InvalidOperationException("The search view has no " + typeof(T).Name);
		}
	}
}
