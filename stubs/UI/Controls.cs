// Stand-in for the Welririx platform: the web controls of a view. Each holds a value; none renders HTML.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
	/// <summary>A control that holds a value, optionally bound to a component field ("ComponentId.Property").</summary>
	public abstract class BaseControl : System.Web.UI.WebControls.WebControl
	{
		private object m_Value = "";

		public virtual object Value
		{
			get { return m_Value; }
			set { m_Value = value == null ? "" : value; }
		}

		public string DataField { get; set; }

		public bool Required { get; set; }

		public bool IsVisible
		{
			get { return Visible; }
			set { Visible = value; }
		}

		/// <summary>Turns typed text into this control's value.</summary>
		public virtual object Parse(string text)
		{
			return text;
		}
	}

	public class EditBox : BaseControl
	{
	}

	public class Label : BaseControl
	{
	}

	public class CheckBox : BaseControl
	{
		public CheckBox()
		{
			Value = false;
		}

		public override object Parse(string text)
		{
			return bool.Parse(text);
		}
	}

	public class DropDownItem : System.Web.UI.Control
	{
		public string Text { get; set; }
		public string Value { get; set; }
	}

	public class DropDownBox : BaseControl
	{
		private readonly List<DropDownItem> m_Items = new List<DropDownItem>();

		public List<DropDownItem> Items
		{
			get { return m_Items; }
		}

		public string DefaultValue
		{
			get { return Value.ToString(); }
			set { Value = value; }
		}

		/// <summary>The user can pick only one of the items.</summary>
		public override object Parse(string text)
		{
			if (!m_Items.Exists(delegate(DropDownItem item) { return item.Value == text; }))
				throw new ArgumentException(text + " is not an item of " + ID);
			return text;
		}
	}

	public class GroupBox : System.Web.UI.Control
	{
	}

	public class NavigationBar : System.Web.UI.Control
	{
	}

	public class SearchGridLayout : System.Web.UI.Control
	{
	}

	public class GridColumn : System.Web.UI.Control
	{
		public string DataField { get; set; }
	}

	/// <summary>Rows in a DataTable, one column per GridColumn; a bound grid shows the collection named by DataSource.</summary>
	public class Grid : BaseControl
	{
		private readonly List<GridColumn> m_Columns = new List<GridColumn>();
		private DataTable m_Rows = new DataTable();

		public List<GridColumn> Columns
		{
			get { return m_Columns; }
		}

		/// <summary>Id in the applet's component list of the collection that the grid shows.</summary>
		public string DataSource { get; set; }

		public string KeyColumn { get; set; }

		public DataTable Rows
		{
			get { return m_Rows; }
		}

		public string KeyOf(DataRow row)
		{
			return row[string.IsNullOrEmpty(KeyColumn) ? m_Columns[0].ID : KeyColumn].ToString();
		}

		public DataRow FindRow(string key)
		{
			foreach (DataRow row in m_Rows.Rows)
			{
				if (KeyOf(row) == key)
					return row;
			}
			return null;
		}

		/// <summary>Fills the rows from the components, one row each.</summary>
		public void Bind(IEnumerable components)
		{
			DataTable table = new DataTable();
			foreach (GridColumn column in m_Columns)
				table.Columns.Add(column.ID, typeof(string));
			if (components != null)
			{
				foreach (object component in components)
				{
					DataRow row = table.NewRow();
					foreach (GridColumn column in m_Columns)
						row[column.ID] = Binding.Format(Binding.Read(component, column.DataField));
					table.Rows.Add(row);
				}
			}
			m_Rows = table;
		}
	}

	/// <summary>What the user did to a grid: the rows added or changed, the keys deleted.</summary>
	public class GridState
	{
		#region Nested Types
		public class GridCell
		{
			public object Value { get; set; }
		}

		public class GridCellCollection
		{
			private readonly Dictionary<string, GridCell> m_Cells = new Dictionary<string, GridCell>();

			public GridCell this[string column]
			{
				get
				{
					GridCell cell;
					if (!m_Cells.TryGetValue(column, out cell))
					{
						cell = new GridCell();
						cell.Value = "";
						m_Cells.Add(column, cell);
					}
					return cell;
				}
			}
		}

		public class GridRow
		{
			private readonly GridCellCollection m_Cells = new GridCellCollection();

			public GridCellCollection Cells
			{
				get { return m_Cells; }
			}
		}
		#endregion

		private readonly Grid m_Grid;
		private readonly List<GridRow> m_AddedRows = new List<GridRow>();
		private readonly List<GridRow> m_UpdatedRows = new List<GridRow>();
		private readonly ArrayList m_DeletedKeys = new ArrayList();

		public GridState(Grid grid)
		{
			m_Grid = grid;
		}

		public Grid Grid
		{
			get { return m_Grid; }
		}

		public List<GridRow> AddedRows
		{
			get { return m_AddedRows; }
		}

		public List<GridRow> UpdatedRows
		{
			get { return m_UpdatedRows; }
		}

		public ArrayList DeletedKeys
		{
			get { return m_DeletedKeys; }
		}

		/// <summary>Shows the grid again from what it is bound to: a bound grid is bound again whenever its view is shown.</summary>
		public void Refresh(bool reload)
		{
		}
	}

	/// <summary>A change to the open page, sent through Page.AddCommand.</summary>
	public abstract class Command
	{
		public abstract Result Execute(Page page);
	}

	/// <summary>Removes the items of a drop-down whose text is the selection.</summary>
	public class CmdRemoveDropDownSelection : Command
	{
		private readonly string m_ControlId;
		private readonly string m_Selection;

		public CmdRemoveDropDownSelection(string controlId, string selection)
		{
			m_ControlId = controlId;
			m_Selection = selection;
		}

		public override Result Execute(Page page)
		{
			DropDownBox box = ControlTree.Find(page, m_ControlId) as DropDownBox;
			if (box == null)
				return new Result(100, ResultSeverity.Error, "Control " + m_ControlId + " not found.");
			box.Items.RemoveAll(delegate(DropDownItem item) { return item.Text == m_Selection; });
			return Result.Success;
		}
	}

	public class Page : System.Web.UI.Page
	{
		public Result AddCommand(Command command)
		{
			return command.Execute(this);
		}
	}
}
