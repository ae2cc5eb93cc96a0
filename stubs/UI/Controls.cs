// Stand-in for the Welririx platform: the web controls of a view. Each holds a value; none renders HTML.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;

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

		/// <summary>The component field the control shows: "ComponentId.Property.Path".</summary>
		public string Bind { get; set; }

		public string Moniker { get; set; }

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
		/// <summary>How a box or a grid column shows its value.</summary>
		public enum TextFormats
		{
			String,
			Integer,
			Date
		}

		/// <summary>Raised when the user changes the text.</summary>
		public event System.EventHandler TextChanged;

		public string Text
		{
			get { return Value.ToString(); }
			set { Value = value; }
		}

		public override object Value
		{
			get { return base.Value; }
			set
			{
				bool changed = !Equals(base.Value, value);
				base.Value = value;
				if (changed && TextChanged != null)
					TextChanged(this, EventArgs.Empty);
			}
		}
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

		/// <summary>A check box holds a flag, also when its field is shown as text.</summary>
		public override object Value
		{
			get { return base.Value; }
			set { base.Value = value is string ? (object)(string.Compare((string)value, "true", StringComparison.OrdinalIgnoreCase) == 0 || (string)value == "Y") : value; }
		}

		public bool Checked
		{
			get { return Convert.ToBoolean(Value); }
			set { Value = value; }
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

		public void AddItem(DropDownItem item)
		{
			m_Items.Add(item);
		}

		/// <summary>Selects the item with that text.</summary>
		public string SelectedText
		{
			get
			{
				DropDownItem item = m_Items.Find(delegate(DropDownItem candidate) { return candidate.Value == Value.ToString(); });
				return item == null ? "" : item.Text;
			}
			set
			{
				DropDownItem item = m_Items.Find(delegate(DropDownItem candidate) { return candidate.Text == value; });
				if (item != null)
					Value = item.Value;
			}
		}

		/// <summary>Selects the item at that place.</summary>
		public int SelectedIndex
		{
			get { return m_Items.FindIndex(delegate(DropDownItem item) { return item.Value == Value.ToString(); }); }
			set { Value = m_Items[value].Value; }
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

	/// <summary>Divides the page into panes.</summary>
	public class Splitter : System.Web.UI.Control
	{
	}

	/// <summary>Comments written into the page for the designer.</summary>
	public class HTMLComments : System.Web.UI.Control
	{
	}

	public class Button : System.Web.UI.Control
	{
		public enum PredefinedButtons
		{
			None,
			Save,
			Cancel,
			Close,
			Finish
		}

		public PredefinedButtons PredefinedType { get; set; }
		public int ViewAccessId { get; set; }

		/// <summary>The handler the button runs.</summary>
		public string Command { get; set; }

		/// <summary>The user cannot press it.</summary>
		public bool Disabled { get; set; }
	}

	public class NavigationBar : System.Web.UI.Control
	{
		/// <summary>The buttons of the bar.</summary>
		public List<Button> Items
		{
			get
			{
				List<Button> buttons = new List<Button>();
				foreach (System.Web.UI.Control control in Controls)
				{
					if (control is Button)
						buttons.Add((Button)control);
				}
				return buttons;
			}
		}
	}

	/// <summary>Holds the user control swapped into it.</summary>
	public class UserControlContainer : System.Web.UI.Control
	{
		public string Url { get; set; }
	}

	public class InfoViewerPage : Page
	{
	}

	/// <summary>The layout of a search view: the component class it searches.</summary>
	public class SearchGridLayout : System.Web.UI.Control
	{
		public string Moniker { get; set; }
	}

	/// <summary>A column of a grid: its id and the component field it shows, relative to the row's component.</summary>
	public class Column : System.Web.UI.Control
	{
		public string Bind { get; set; }
		public string Caption { get; set; }
		public EditBox.TextFormats Format { get; set; }
		public int MaxSize { get; set; }
		public bool HideAlways { get; set; }
	}

	public class GridColumn : Column
	{
		public GridColumn()
		{
		}

		/// <summary>A column made in code: its id, its caption and the field it shows.</summary>
		public GridColumn(string id, string caption, string bind)
		{
			ID = id;
			Caption = caption;
			Bind = bind;
		}
	}

	public class ColumnCollection : List<Column>
	{
		public Column this[string id]
		{
			get { return Find(delegate(Column column) { return column.ID == id; }); }
		}
	}

	/// <summary>Rows in a DataTable, one column per GridColumn; a bound grid shows the collection named by DataSource.</summary>
	public class Grid : BaseControl
	{
		private readonly GridState m_State;

		public Grid()
		{
			m_State = new GridState(this);
		}

		/// <summary>The grid's value is its state: what the user selected and edited.</summary>
		public override object Value
		{
			get { return m_State; }
			set { }
		}

		private readonly ColumnCollection m_Columns = new ColumnCollection();
		private DataTable m_Rows = new DataTable();
		private readonly Dictionary<string, object> m_Editor = new Dictionary<string, object>();

		public ColumnCollection Columns
		{
			get { return m_Columns; }
		}

		public string KeyColumn { get; set; }

		/// <summary>Columns are named by their ids (not their binds) in what the grid hands back.</summary>
		public bool UseBindForId { get; set; }

		/// <summary>The picked row goes back with the grid's state.</summary>
		public bool SendSelectedRow { get; set; }

		/// <summary>The handler a double click on a row runs.</summary>
		public string OnDoubleClickRuleId { get; set; }

		/// <summary>Handlers the platform runs when the user adds, changes or deletes rows (else the applet's grid methods run).</summary>
		public string OnAdd { get; set; }
		public string OnUpdate { get; set; }
		public string OnDelete { get; set; }

		public string SortColumn { get; set; }

		/// <summary>The access rights that let the user add, change or delete rows.</summary>
		public int AddAccessID { get; set; }
		public int EditAccessID { get; set; }
		public int DeleteAccessID { get; set; }

		/// <summary>Shows the rows of the table, by the grid's column ids.</summary>
		public void AddData(DataTable data)
		{
			ClearData();
			foreach (DataRow source in data.Rows)
			{
				DataRow row = m_Rows.NewRow();
				foreach (Column column in m_Columns)
				{
					if (data.Columns.Contains(column.ID))
						row[column.ID] = Binding.Format(source[column.ID]);
				}
				m_Rows.Rows.Add(row);
			}
		}

		public bool SortAscending { get; set; }

		public DataTable Rows
		{
			get { return m_Rows; }
		}

		/// <summary>The values of the row the user is editing, as the applet set them.</summary>
		public Dictionary<string, object> Editor
		{
			get { return m_Editor; }
		}

		/// <summary>Empties the rows that the applet filled itself.</summary>
		public void ClearData()
		{
			m_AddedRows.Clear();
			m_Rows = NewTable();
		}

		/// <summary>Adds an empty row; its key is its number.</summary>
		public string AddRow()
		{
			if (m_Rows.Columns.Count == 0)
				m_Rows = NewTable();
			string rowKey = (m_Rows.Rows.Count + 1).ToString();
			DataRow row = m_Rows.NewRow();
			row[string.IsNullOrEmpty(KeyColumn) ? m_Columns[0].ID : KeyColumn] = rowKey;
			m_Rows.Rows.Add(row);
			m_AddedRows[rowKey] = row;
			return rowKey;
		}

		/// <summary>The rows the applet added, by the key AddRow gave them (it stays theirs while their cells are set).</summary>
		private readonly Dictionary<string, DataRow> m_AddedRows = new Dictionary<string, DataRow>();

		public void SetCellData(string rowKey, string column, object value)
		{
			DataRow row = FindRow(rowKey);
			if (row != null)
				row[column] = Binding.Format(value);
		}

		/// <summary>Sets a cell that the user picks from a list of values.</summary>
		public void SetCellValueList(string rowKey, string column, object values, string value)
		{
			SetCellData(rowKey, column, value);
		}

		private DataTable NewTable()
		{
			DataTable table = new DataTable();
			foreach (Column column in m_Columns)
				table.Columns.Add(column.ID, typeof(string));
			return table;
		}

		public string KeyOf(DataRow row)
		{
			return row[string.IsNullOrEmpty(KeyColumn) ? m_Columns[0].ID : KeyColumn].ToString();
		}

		public DataRow FindRow(string key)
		{
			DataRow added;
			if (m_AddedRows.TryGetValue(key, out added) && added.Table == m_Rows && added.RowState != DataRowState.Detached)
				return added;
			foreach (DataRow row in m_Rows.Rows)
			{
				if (KeyOf(row) == key)
					return row;
			}
			return null;
		}

		/// <summary>The rows as the user left them when the applet accepted the edits: shown until the bound components hold them.</summary>
		internal readonly List<GridState.GridRow> Accepted = new List<GridState.GridRow>();

		/// <summary>Fills the rows from the components, one row each, then the accepted rows they do not hold yet.</summary>
		public void Fill(IEnumerable components)
		{
			DataTable table = NewTable();
			if (components != null)
			{
				foreach (object component in components)
				{
					DataRow row = table.NewRow();
					foreach (Column column in m_Columns)
						row[column.ID] = string.IsNullOrEmpty(column.Bind) ? "" : Binding.Format(Binding.Read(component, column.Bind));
					table.Rows.Add(row);
				}
			}
			m_Rows = table;
			foreach (GridState.GridRow accepted in new List<GridState.GridRow>(Accepted))
			{
				if (Holds(accepted))
				{
					Accepted.Remove(accepted);
					continue;
				}
				DataRow row = table.NewRow();
				foreach (Column column in m_Columns)
					row[column.ID] = Binding.Format(accepted.Cells[column.ID].Value);
				table.Rows.Add(row);
			}
		}

		/// <summary>Whether a row shows every value the accepted row has.</summary>
		private bool Holds(GridState.GridRow accepted)
		{
			foreach (DataRow row in m_Rows.Rows)
			{
				bool holds = true;
				foreach (Column column in m_Columns)
				{
					string value = Binding.Format(accepted.Cells[column.ID].Value);
					if (value.Trim().Length > 0 && string.Compare(value, row[column.ID].ToString(), StringComparison.OrdinalIgnoreCase) != 0)
						holds = false;
				}
				if (holds)
					return true;
			}
			return false;
		}
	}

	/// <summary>What the user did to a grid: the rows added or changed, the keys deleted.</summary>
	public class GridState
	{
		#region Nested Types
		public class GridCell
		{
			public object Value { get; set; }
			public Column Column { get; set; }
		}

		public class GridCellCollection : IEnumerable
		{
			private readonly Dictionary<string, GridCell> m_Cells = new Dictionary<string, GridCell>();
			private readonly List<GridCell> m_Order = new List<GridCell>();

			/// <summary>The cell of the column at that position.</summary>
			public GridCell this[int index]
			{
				get { return m_Order[index]; }
			}

			public GridCell this[string column]
			{
				get
				{
					GridCell cell;
					if (!m_Cells.TryGetValue(column, out cell))
					{
						cell = new GridCell();
						cell.Value = "";
						cell.Column = new Column();
						cell.Column.ID = column;
						m_Cells.Add(column, cell);
						m_Order.Add(cell);
					}
					return cell;
				}
			}

			public IEnumerator GetEnumerator()
			{
				return m_Order.GetEnumerator();
			}
		}

		public class GridRow
		{
			private readonly GridCellCollection m_Cells = new GridCellCollection();

			public GridCellCollection Cells
			{
				get { return m_Cells; }
			}

			public string Key { get; set; }
		}
		#endregion

		private readonly Grid m_Grid;
		private readonly List<GridRow> m_AddedRows = new List<GridRow>();
		private readonly List<GridRow> m_UpdatedRows = new List<GridRow>();
		private readonly ArrayList m_DeletedKeys = new ArrayList();
		private readonly List<GridRow> m_SelectedRows = new List<GridRow>();

		public GridState(Grid grid)
		{
			m_Grid = grid;
		}

		public Grid Grid
		{
			get { return m_Grid; }
		}

		public string ID
		{
			get { return m_Grid.ID; }
		}

		/// <summary>What the grid shows: the component path of its rows.</summary>
		public string Bind
		{
			get { return m_Grid.Bind; }
		}

		/// <summary>Starts a new request: no rows added, changed or deleted yet.</summary>
		internal void Reset()
		{
			m_AddedRows.Clear();
			m_UpdatedRows.Clear();
			m_DeletedKeys.Clear();
		}

		public ColumnCollection Columns
		{
			get { return m_Grid.Columns; }
		}

		/// <summary>The key of the row the user picked.</summary>
		public object SelectedKey { get; set; }

		public List<GridRow> SelectedRows
		{
			get { return m_SelectedRows; }
		}

		/// <summary>Sets a cell of a row; "_EDITOR_RECORD_" is the row the user is editing.</summary>
		public void SetCellValue(string rowKey, Column column, object value)
		{
			if (rowKey == "_EDITOR_RECORD_")
				m_Grid.Editor[column.ID] = value;
			else
				m_Grid.SetCellData(rowKey, column.ID, value);
		}

		public void SetCellData(string rowKey, string column, object value)
		{
			m_Grid.SetCellData(rowKey, column, value);
		}

		public void SetCellValueList(string rowKey, string column, object values, string value)
		{
			m_Grid.SetCellValueList(rowKey, column, values, value);
		}

		public string AddRow()
		{
			return m_Grid.AddRow();
		}

		public void ClearData()
		{
			m_Grid.ClearData();
		}

		public void AddData(DataTable data)
		{
			m_Grid.AddData(data);
		}

		/// <summary>Shows the rows of the table, after the grid's own rows or in their place.</summary>
		public void AddData(DataTable data, bool append)
		{
			if (!append)
				m_Grid.AddData(data);
			else
			{
				DataTable rows = m_Grid.Rows.Copy();
				m_Grid.AddData(data);
				foreach (DataRow row in rows.Rows)
					m_Grid.Rows.ImportRow(row);
			}
		}

		/// <summary>The edits are taken: the grid holds its rows as the user left them, changed and added ones included.</summary>
		public Result AcceptEdits()
		{
			m_Grid.Accepted.Clear();
			foreach (DataRow row in m_Grid.Rows.Rows)
			{
				GridRow shown = m_UpdatedRows.Find(delegate(GridRow updated) { return updated.Key == m_Grid.KeyOf(row); });
				if (shown == null)
				{
					shown = new GridRow();
					foreach (Column column in m_Grid.Columns)
						shown.Cells[column.ID].Value = row[column.ID];
				}
				m_Grid.Accepted.Add(shown);
			}
			m_Grid.Accepted.AddRange(m_AddedRows);
			m_Accepting = true;
			return Result.Success;
		}

		private bool m_Accepting;

		/// <summary>The component of the collection whose key is the selected row's key.</summary>
		public Result FindSelectedComponent(object key, IEnumerable components, out IComponent component)
		{
			component = null;
			foreach (object candidate in components)
			{
				Component item = candidate as Component;
				if (item != null && item.KeyValue.ToString() == Convert.ToString(key))
				{
					component = item;
					return Result.Success;
				}
			}
			return Result.NoDataFound;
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

		/// <summary>
		/// Shows the grid again from what it is bound to (a bound grid is bound again whenever its view is shown), with
		/// the rows whose edits were just accepted; a refresh without accepted edits shows only what it is bound to.
		/// </summary>
		public Result Refresh(bool reload)
		{
			if (!m_Accepting)
				m_Grid.Accepted.Clear();
			m_Accepting = false;
			return Result.Success;
		}
	}

	/// <summary>A change to the open page, sent through Page.AddCommand.</summary>
	public abstract class Command
	{
		public abstract Result Execute(Page page);
	}

	/// <summary>Fills a grid of the page with rows, after its own or in their place.</summary>
	public class CmdModifyGrid : Command
	{
		private readonly string m_GridId;
		private DataTable m_Rows;

		public CmdModifyGrid(string gridId)
		{
			m_GridId = gridId;
		}

		public bool UseCaption { get; set; }
		public bool ClearFirst { get; set; }

		public void AppendRows(DataTable rows)
		{
			m_Rows = rows;
		}

		public override Result Execute(Page page)
		{
			Grid grid = ControlTree.Find(page, m_GridId) as Grid;
			if (grid == null)
				return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Control " + m_GridId + " not found.");
			if (ClearFirst)
				grid.ClearData();
			if (m_Rows != null)
				((GridState)grid.Value).AddData(m_Rows, !ClearFirst);
			return Result.Success;
		}
	}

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
				return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Control " + m_ControlId + " not found.");
			box.Items.RemoveAll(delegate(DropDownItem item) { return item.Text == m_Selection; });
			return Result.Success;
		}
	}

	/// <summary>Loads a user control into a container of the page.</summary>
	public class CmdSwapView : Command
	{
		public CmdSwapView(string containerId, string url)
		{
			ContainerId = containerId;
			Url = url;
		}

		public string ContainerId { get; private set; }
		public string Url { get; private set; }

		public override Result Execute(Page page)
		{
			UserControlContainer container = ControlTree.Find(page, ContainerId) as UserControlContainer;
			if (container == null)
				return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Container " + ContainerId + " not found.");
			container.Controls.Clear();
			container.Url = Url;
			// No view: the container is left empty.
			if (Url == null)
				return Result.Success;
			System.Web.UI.Control view = ViewLoader.Load(Url);
			container.Controls.Add(view);
			return Result.Success;
		}
	}

	public class CmdShowMessageBox
	{
		public enum MessageBoxType
		{
			Ok,
			YesNo,
			YesNoCancel
		}

		public enum MessageBoxButton
		{
			Ok,
			Yes,
			No,
			Cancel
		}
	}

	/// <summary>Disables or enables a button of a navigation bar.</summary>
	public class CmdSetInternalButtonDisabled : Command
	{
		private readonly string m_ButtonId;
		private readonly bool m_Disabled;

		public CmdSetInternalButtonDisabled(string buttonId, bool disabled)
		{
			m_ButtonId = buttonId;
			m_Disabled = disabled;
		}

		public CmdSetInternalButtonDisabled(string navigationBarId, string buttonId, bool disabled) : this(buttonId, disabled)
		{
		}

		public override Result Execute(Page page)
		{
			Button button = ControlTree.Find(page, m_ButtonId) as Button;
			if (button == null)
				return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Button " + m_ButtonId + " not found.");
			button.Disabled = m_Disabled;
			return Result.Success;
		}
	}

	public class CmdSetControlAttribute : Command
	{
		private readonly string m_ControlId;
		private readonly string m_Attribute;
		private readonly object m_Value;

		public CmdSetControlAttribute(string controlId, string attribute, object value)
		{
			m_ControlId = controlId;
			m_Attribute = attribute;
			m_Value = value;
		}

		public override Result Execute(Page page)
		{
			System.Web.UI.Control control = ControlTree.Find(page, m_ControlId);
			if (control == null)
				return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Control " + m_ControlId + " not found.");
			if (m_Attribute == "enabled" && control is System.Web.UI.WebControls.WebControl)
				((System.Web.UI.WebControls.WebControl)control).Enabled = Convert.ToBoolean(m_Value);
			else if (m_Attribute == "visible")
				control.Visible = Convert.ToBoolean(m_Value);
			return Result.Success;
		}
	}

	/// <summary>How the user left a dialog.</summary>
	public enum DialogResult
	{
		Delete = 4
	}

	/// <summary>Puts the cursor in a control; nothing to show without a browser.</summary>
	public class CmdSetFocus : Command
	{
		public CmdSetFocus(string clientId)
		{
		}

		public override Result Execute(Page page)
		{
			return Result.Success;
		}
	}

	/// <summary>The scripts a page asks the browser to load.</summary>
	public class PageScripts
	{
		private readonly List<string> m_Includes = new List<string>();

		public List<string> Includes
		{
			get { return m_Includes; }
		}
	}

	public class Page : System.Web.UI.Page
	{
		private readonly PageScripts m_ScriptMgr = new PageScripts();

		public string HeaderTitle { get; set; }

		public PageScripts ScriptMgr
		{
			get { return m_ScriptMgr; }
		}

		public Result AddCommand(Command command)
		{
			return command.Execute(this);
		}
	}
}
