using System.Collections.Generic;
using System.Data;
using Welririx.Core;
using Welririx.Core.Security;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.CDR.BusinessLicense.Tests
{
	/// <summary>Opens an applet on a fresh store, as the host example does, and reads what the user sees.</summary>
	public class Screen
	{
		public readonly AppletRuntime Runtime;

		public Screen(string applet, params string[] licenses)
		{
			// Every Screen resets the shared store, so a second Screen in one test starts empty,
			// and tests must not run in parallel.
			ComponentStore.Reset();
			WelririxUser user = new WelririxUser();
			// Licenses are bought before the runtime is built, so the applet opens with them in
			// force.
			foreach (string license in licenses)
				user.PurchaseServerLicense(license);
			Runtime = new AppletRuntime(user);
			Runtime.Open(applet);
		}

		/// <summary>Expands, selects or runs a context-menu command of a node of the screen's tree.</summary>
		public Screen Tree(string nodeId, string action)
		{
			Runtime.TreeAction(Runtime.TreeId(), nodeId, action);
			return this;
		}

		/// <summary>The ids of the children of a tree node.</summary>
		public List<string> Children(string nodeId)
		{
			List<string> children = new List<string>();
			Tree tree = Control<Tree>(Runtime.TreeId());
			// The tree's own id stands for the root.
			System.Web.UI.Control node = nodeId == tree.ID ? (System.Web.UI.Control)tree : tree.FindNode(nodeId);
			foreach (System.Web.UI.Control child in node.Controls)
				children.Add(child.ID + " " + ((TreeNodeWeb)child).Text);
			return children;
		}

		/// <summary>Types into a control, then runs a handler, as a dialog's button does.</summary>
		public Screen Submit(string control, string value, string handler)
		{
			Runtime.SetControl(control, value);
			Runtime.Run(handler);
			return this;
		}

		public T Control<T>(string id) where T : class
		{
			// Binding first makes controls show the runtime's latest state. This throws when no
			// applet is open, and gives null when the control is not a T.
			Runtime.Bind();
			return Runtime.FindControl(Runtime.Top.Applet, id) as T;
		}

		/// <summary>The grid's rows, each as "column=value" pairs.</summary>
		public List<Dictionary<string, string>> Rows(string grid)
		{
			List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
			foreach (DataRow row in Control<Grid>(grid).Rows.Rows)
			{
				Dictionary<string, string> cells = new Dictionary<string, string>();
				foreach (DataColumn column in row.Table.Columns)
					cells[column.ColumnName] = row[column].ToString();
				rows.Add(cells);
			}
			return rows;
		}

		/// <summary>The values of one column of the grid's rows.</summary>
		public List<string> Column(string grid, string column)
		{
			List<string> values = new List<string>();
			foreach (Dictionary<string, string> row in Rows(grid))
				values.Add(row[column]);
			return values;
		}

		/// <summary>The id of the access item at the path "Group/.../Item" (0 when there is none).</summary>
		public static int AccessId(string path)
		{
			// The outcome written back through result is not read.
			Result result = Result.Success;
			return new WelririxUser().GetAccessId(path, ref result);
		}

		public static Dictionary<string, string> Cells(params string[] pairs)
		{
			Dictionary<string, string> cells = new Dictionary<string, string>();
			// Names and values alternate, so Cells("a", "1", "b", "2") gives a=1 and b=2. An odd
			// count throws at the last name, and a repeated name keeps its last value.
			for (int i = 0; i < pairs.Length; i += 2)
				cells[pairs[i]] = pairs[i + 1];
			return cells;
		}
	}
}
