// Stand-in for the Welririx platform: the tree control, its nodes and context menus, and the commands that change it.
using System.Collections.Generic;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
	/// <summary>A context-menu entry: its text and the applet handler it runs.</summary>
	public class MenuCommand : System.Web.UI.Control
	{
		public MenuCommand()
		{
		}

		public MenuCommand(string text, string handler)
		{
			Text = text;
			Handler = handler;
		}

		public string Text { get; set; }
		public string Handler { get; set; }
		public int ViewAccessId { get; set; }
	}

	public class MenuCommandCollection : List<MenuCommand>
	{
	}

	public class TreeNodeWeb : System.Web.UI.Control
	{
		private MenuCommandCollection m_ContextMenu = new MenuCommandCollection();

		public TreeNodeWeb()
		{
		}

		public TreeNodeWeb(string id, string text)
		{
			ID = id;
			Text = text;
		}

		public string Text { get; set; }
		public string IconUrl { get; set; }
		public bool IsInitiallyExpanded { get; set; }

		public string NodeId
		{
			get { return ID; }
		}

		public MenuCommandCollection ContextMenu
		{
			get { return m_ContextMenu; }
			set { m_ContextMenu = value; }
		}

		public bool IsSortedByText { get; set; }

		/// <summary>The node was expanded and has all its children.</summary>
		public bool Loaded { get; set; }
	}

	/// <summary>What the user did on a tree: the node acted on and the nodes selected.</summary>
	public class TreeSelectionState
	{
		private readonly List<string> m_SelectedNodeIds = new List<string>();

		public TreeSelectionState()
		{
			ActionNodeId = "";
		}

		public string ActionNodeId { get; set; }

		public List<string> SelectedNodeIds
		{
			get { return m_SelectedNodeIds; }
		}
	}

	/// <summary>A tree: its value is the TreeSelectionState of the last action.</summary>
	public class Tree : BaseControl
	{
		public Tree()
		{
			Value = new TreeSelectionState();
		}

		/// <summary>The handler the platform runs when the user expands a node.</summary>
		public string OnExpand { get; set; }

		/// <summary>The handler the platform runs when the user selects a node.</summary>
		public string OnSelect { get; set; }

		public TreeSelectionState State
		{
			get { return (TreeSelectionState)Value; }
		}

		public TreeNodeWeb FindNode(string id)
		{
			return ControlTree.Find(this, id) as TreeNodeWeb;
		}
	}

	public abstract class TreeCommand : Command
	{
		protected TreeCommand(string treeId, string nodeId)
		{
			TreeId = treeId;
			NodeId = nodeId;
		}

		public string TreeId { get; private set; }
		public string NodeId { get; private set; }

		public override Result Execute(Page page)
		{
			Tree tree = ControlTree.Find(page, TreeId) as Tree;
			if (tree == null)
				return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Tree " + TreeId + " not found.");
			TreeNodeWeb node = tree.FindNode(NodeId);
			if (node == null)
				return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Node " + NodeId + " not found.");
			Execute(tree, node);
			return Result.Success;
		}

		protected abstract void Execute(Tree tree, TreeNodeWeb node);
	}

	/// <summary>Adds a node under a parent node (replacing a node of the same id).</summary>
	public class CmdAddTreeNode : TreeCommand
	{
		private readonly TreeNodeWeb m_Node;

		public CmdAddTreeNode(string treeId, string parentId, TreeNodeWeb node)
			: this(treeId, parentId, node, false)
		{
		}

		public CmdAddTreeNode(string treeId, string parentId, TreeNodeWeb node, bool expand)
			: base(treeId, parentId)
		{
			m_Node = node;
		}

		protected override void Execute(Tree tree, TreeNodeWeb parent)
		{
			TreeNodeWeb existing = tree.FindNode(m_Node.ID);
			if (existing != null)
				existing.Parent.Controls.Remove(existing);
			parent.Controls.Add(m_Node);
		}
	}

	/// <summary>Adds a node at the top of the tree (replacing a node of the same id).</summary>
	public class CmdAddRootTreeNode : Command
	{
		private readonly string m_TreeId;
		private readonly TreeNodeWeb m_Node;

		public CmdAddRootTreeNode(string treeId, TreeNodeWeb node)
		{
			m_TreeId = treeId;
			m_Node = node;
		}

		public override Result Execute(Page page)
		{
			Tree tree = ControlTree.Find(page, m_TreeId) as Tree;
			if (tree == null)
				return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Tree " + m_TreeId + " not found.");
			TreeNodeWeb existing = tree.FindNode(m_Node.ID);
			if (existing != null)
				existing.Parent.Controls.Remove(existing);
			tree.Controls.Add(m_Node);
			return Result.Success;
		}
	}

	/// <summary>The node has all its children now.</summary>
	public class CmdNoMoreTreeNodes : TreeCommand
	{
		public CmdNoMoreTreeNodes(string treeId, string nodeId)
			: base(treeId, nodeId)
		{
		}

		protected override void Execute(Tree tree, TreeNodeWeb node)
		{
			node.Loaded = true;
		}
	}

	/// <summary>Drops the node's children; they load again on the next expand.</summary>
	public class CmdResetNode : TreeCommand
	{
		public CmdResetNode(string treeId, string nodeId)
			: base(treeId, nodeId)
		{
		}

		protected override void Execute(Tree tree, TreeNodeWeb node)
		{
			node.Controls.Clear();
			node.Loaded = false;
		}
	}

	public class CmdTreeReplaceNode : TreeCommand
	{
		private readonly TreeNodeWeb m_Node;

		public CmdTreeReplaceNode(string treeId, string nodeId, TreeNodeWeb node)
			: base(treeId, nodeId)
		{
			m_Node = node;
		}

		protected override void Execute(Tree tree, TreeNodeWeb node)
		{
			System.Web.UI.Control parent = node.Parent;
			int index = parent.Controls.IndexOf(node);
			parent.Controls.Remove(node);
			parent.Controls.AddAt(index, m_Node);
		}
	}

	public class CmdAddTreeContextMenuCommands : TreeCommand
	{
		private readonly MenuCommandCollection m_Commands;

		public CmdAddTreeContextMenuCommands(string treeId, string nodeId, bool replace, MenuCommandCollection commands)
			: base(treeId, nodeId)
		{
			m_Commands = commands;
		}

		protected override void Execute(Tree tree, TreeNodeWeb node)
		{
			node.ContextMenu.AddRange(m_Commands);
		}
	}

	public class CmdTreeDeleteNode : TreeCommand
	{
		public CmdTreeDeleteNode(string treeId, string nodeId)
			: base(treeId, nodeId)
		{
		}

		protected override void Execute(Tree tree, TreeNodeWeb node)
		{
			node.Parent.Controls.Remove(node);
		}
	}
}
