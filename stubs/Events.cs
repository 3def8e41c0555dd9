// Stand-in for the Welririx client events and commands: the commands an applet sends to the page,
// applied by the stand-in host to what it shows. The real framework is not to be had.
using System.Linq;
using System.Web.UI;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web.Events
{
	/// <summary>A rule or callback: receives the values handed back.</summary>
	public delegate Result EventDelegate(params object[] parameters);

	/// <summary>A command sent to the page.</summary>
	public abstract class Command
	{
		protected readonly string m_ControlId;
		protected Command(string controlId) { m_ControlId = controlId; }

		/// <summary>Changes what the page shows, where the command does.</summary>
		internal virtual void Apply(Control root) { }

		internal virtual Result Run(AppletWindow window) { Apply(window.Root); return Result.Success; }

		protected T Find<T>(Control root) where T : class { return VisualApplet.FindIn(root, m_ControlId) as T; }

		public override string ToString() { return GetType().Name + " " + m_ControlId; }
	}

	public class CmdSetFocus : Command
	{
		public CmdSetFocus(string controlId) : base(controlId) { }
	}

	public class CmdSetValidationMsg : Command
	{
		private readonly string m_Message;
		public CmdSetValidationMsg(string controlId, string message) : base(controlId) { m_Message = message; }
		internal override void Apply(Control root) { var c = Find<IValueControl>(root); if (c != null) c.ValidationMessage = m_Message; }
		public override string ToString() { return base.ToString() + " \"" + m_Message + "\""; }
	}

	public class CmdSetControlAttribute : Command
	{
		private readonly string m_Attribute;
		private readonly bool m_Value;
		public CmdSetControlAttribute(string controlId, string attribute, bool value) : base(controlId) { m_Attribute = attribute; m_Value = value; }
		internal override void Apply(Control root)
		{
			Control c = Find<Control>(root);
			if (c != null) c.GetType().GetProperty(m_Attribute).SetValue(c, m_Value, null);
		}
		public override string ToString() { return base.ToString() + " " + m_Attribute + "=" + m_Value; }
	}

	public class CmdSetControlValue : Command
	{
		private readonly string m_Value;
		public CmdSetControlValue(string controlId, string value) : base(controlId) { m_Value = value; }
		internal override void Apply(Control root) { var c = Find<IValueControl>(root); if (c != null) c.Value = m_Value; }
		public override string ToString() { return base.ToString() + " \"" + m_Value + "\""; }
	}

	public class CmdSetCurrentTab : Command
	{
		private readonly string m_TabText;
		public CmdSetCurrentTab(string tabPaneId, string tabText) : base(tabPaneId) { m_TabText = tabText; }
		/// <summary>Makes the tab current; a tab not shown yet asks for its content through its click rule.</summary>
		internal override Result Run(AppletWindow window)
		{
			TabPane pane = Find<TabPane>(window.Root);
			Tab tab = pane == null ? null : pane.Controls.OfType<Tab>().FirstOrDefault(t => t.Text == m_TabText);
			if (tab == null || (tab == pane.CurrentTab && tab.Controls.Count > 0)) return Result.Success;
			window.Applet.SetSource(pane.ID);
			return AppletContainer.Invoke(window.Applet, tab.ClickRule, new object[] { tab.ID });
		}
		public override string ToString() { return base.ToString() + " \"" + m_TabText + "\""; }
	}

	public class CmdUpdateRecordSuccess : Command
	{
		public CmdUpdateRecordSuccess() : base("") { }
	}

	/// <summary>Drops a node's children so that they are asked for again.</summary>
	public class CmdResetNode : Command
	{
		protected readonly string m_NodeId;
		public CmdResetNode(string treeId, string nodeId) : base(treeId) { m_NodeId = nodeId; }
		protected TreeNodeWeb Node(Control root) { Tree tree = Find<Tree>(root); return tree != null ? tree.RootNode.Find(m_NodeId) : null; }
		internal override void Apply(Control root) { var n = Node(root); if (n != null) { n.Children.Clear(); n.MightHaveChildren = true; } }
		public override string ToString() { return base.ToString() + " " + m_NodeId; }
	}

	public class CmdNoMoreTreeNodes : CmdResetNode
	{
		public CmdNoMoreTreeNodes(string treeId, string nodeId) : base(treeId, nodeId) { }
		internal override void Apply(Control root) { var n = Node(root); if (n != null) n.MightHaveChildren = false; }
	}

	public class CmdAddTreeNode : CmdResetNode
	{
		private readonly TreeNodeWeb m_Node;
		public CmdAddTreeNode(string treeId, string parentNodeId, TreeNodeWeb node) : base(treeId, parentNodeId) { m_Node = node; }
		internal override void Apply(Control root) { var n = Node(root); if (n != null) { n.Children.Add(m_Node); n.MightHaveChildren = true; } }
		public override string ToString() { return base.ToString() + " " + m_Node.NodeId; }
	}
}

namespace Welririx.UI.Web
{
	using Welririx.UI.Web.Events;

	/// <summary>A message box; the host shows it and, with a callback, waits for OK or Cancel.</summary>
	public class CmdShowMessageBox : Command
	{
		public enum MessageBoxType { Ok, OK = Ok, OkCancel, Info, Information = Info }
		public enum MessageBoxButton { Ok, Cancel }

		public readonly string Text;
		public readonly MessageBoxType Type;
		public readonly EventDelegate Callback;

		public CmdShowMessageBox(string text, MessageBoxType type, EventDelegate callback) : base("")
		{
			Text = text; Type = type; Callback = callback;
		}

		public override string ToString() { return "message box [" + Type + "] \"" + Text + "\"" + (Callback != null ? " (ok / cancel)" : ""); }
	}
}
