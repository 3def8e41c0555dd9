// Stand-in for the Welririx applet container and the browser: it opens applets in windows, loads
// their views, runs the request cycle around each rule, and shows the top window as text. The
// console host (Host/Program.cs) drives it one command a line; tests drive it directly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using Welririx.Core;
using Welririx.Search;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web
{
	/// <summary>A window: an applet's page, or an outside popup shown by its moniker.</summary>
	public class AppletWindow
	{
		public string Kind = "popup";
		public string Moniker, Url, Title;
		public object[] Args;
		public VisualApplet Applet;
		public Control Root;
		public AppletWindow Opener;
		/// <summary>The callback (EventDelegate) the opener gave.</summary>
		public object Callback;
		/// <summary>An OK / Cancel message box waiting for an answer.</summary>
		public CmdShowMessageBox MessageBox;
		internal AppletContainer Container;
		internal AppletPage Page;
		internal bool PageRequested, Closing;
		internal object CloseCallback;
		internal object[] CloseValues;

		internal Result Request(string url, string kind, string title)
		{
			if (Container != null && Container.Windows.Contains(this)) return Container.OpenOwnWindow(this, url, kind, title);
			Url = url; Kind = kind; Title = title; PageRequested = true;
			return Result.Success;
		}

		internal void Close(object callback, object[] values) { Closing = true; CloseCallback = callback; CloseValues = values ?? new object[0]; }
	}

	/// <summary>The applet container of one session.</summary>
	public class AppletContainer
	{
		public readonly List<AppletWindow> Windows = new List<AppletWindow>();
		/// <summary>Commands and message boxes that the last action raised.</summary>
		public readonly List<string> Messages = new List<string>();
		public Result LastResult { get; private set; }
		public AppletWindow Top { get { return Windows.LastOrDefault(); } }

		internal void Log(string text) { Messages.Add(text); }
		internal void CloseAll() { Windows.Clear(); }

		#region Actions
		/// <summary>Opens an applet as a menu would.</summary>
		public Result Open(string moniker, params object[] args) { return Act(() => OpenApplet(moniker, null, args, null)); }

		/// <summary>Runs a public rule of the top window's applet; "source:rule" names the control that raised it.</summary>
		public Result Click(string rule, params object[] args)
		{
			AppletWindow w = Top;
			string source = rule.Contains(":") ? rule.Substring(0, rule.IndexOf(':')) : null;
			rule = rule.Substring(rule.IndexOf(':') + 1);
			return Act(() => Request(w, () => Invoke(w.Applet, rule, args), source));
		}

		/// <summary>Types into a control of the top window.</summary>
		public void Set(string controlId, string text)
		{
			Control c = VisualApplet.FindIn(Top.Root, controlId);
			if (c is IValueControl) ((IValueControl)c).Value = text;
			else if (c is TextBox) ((TextBox)c).Text = text;
			else throw new ArgumentException("No control " + controlId);
		}

		/// <summary>Selects grid rows (numbered from 1).</summary>
		public void Select(string gridId, params int[] rows)
		{
			Grid grid = (Grid)VisualApplet.FindIn(Top.Root, gridId);
			for (int i = 0; i < grid.Rows.Count; i++) grid.Rows[i].Selected = rows.Contains(i + 1);
		}

		/// <summary>Marks a grid row (numbered from 1) deleted.</summary>
		public void Delete(string gridId, int row) { ((Grid)VisualApplet.FindIn(Top.Root, gridId)).Rows[row - 1].Deleted = true; }

		/// <summary>Makes a node the tree's action node.</summary>
		public void Node(string treeId, string nodeId) { ((Tree)VisualApplet.FindIn(Top.Root, treeId)).State.ActionNodeId = nodeId; }

		public Result Ok() { return Answer(new object[] { true }); }
		public Result Cancel() { return Answer(new object[0]); }

		/// <summary>Closes the top window, handing these values back as an outside popup would.</summary>
		public Result Close(params object[] values)
		{
			AppletWindow w = Top;
			return Act(() => { w.Close(w.Callback, values); return EndClose(w); });
		}

		private Result Answer(object[] values)
		{
			AppletWindow w = Windows.LastOrDefault(x => x.MessageBox != null);
			if (w == null) throw new InvalidOperationException("No message box is open.");
			EventDelegate callback = w.MessageBox.Callback;
			w.MessageBox = null;
			return Act(() => Request(w, () => callback(values), null));
		}

		private Result Act(Func<Result> action)
		{
			Messages.Clear();
			return LastResult = action();
		}
		#endregion

		#region Request cycle
		internal Result OpenApplet(string moniker, EventDelegate callback, object[] args, AppletWindow opener)
		{
			var w = new AppletWindow { Container = this, Moniker = moniker, Args = args ?? new object[0], Opener = opener, Callback = callback };
			Type type = ServerApplication.FindType(moniker);
			if (type == null || !typeof(VisualApplet).IsAssignableFrom(type))
			{
				Windows.Add(w);
				return Result.Success;
			}
			w.Applet = (VisualApplet)Activator.CreateInstance(type);
			w.Applet.Window = w;
			w.Page = new AppletPage { Window = w };
			Result res = w.Applet.RunSetDefaultValues();
			res += Invoke(w.Applet, "InitView", w.Args);
			if (!w.PageRequested) return res;
			Windows.Add(w);
			w.Root = w.Applet is GenericSearchApplet ? ((GenericSearchApplet)w.Applet).BuildPage() : ViewLoader.Load(w.Url);
			res += w.Applet.RunInitialLoad();
			foreach (TabPane pane in VisualApplet.AllControls(w.Root).OfType<TabPane>().Where(p => p.CurrentTab == null).ToList())
			{
				Tab first = pane.Controls.OfType<Tab>().First();
				w.Applet.SetSource(pane.ID);
				res += Invoke(w.Applet, first.ClickRule, new object[] { first.ID });
			}
			return res + Finish(w);
		}

		/// <summary>Another window of an applet already shown (a modal page the applet serves itself).</summary>
		internal Result OpenOwnWindow(AppletWindow opener, string url, string kind, string title)
		{
			var w = new AppletWindow { Container = this, Applet = opener.Applet, Moniker = opener.Moniker, Args = new object[0], Opener = opener };
			w.Page = new AppletPage { Window = w };
			w.Request(url, kind, title);
			w.Applet.Window = w;
			Windows.Add(w);
			w.Root = ViewLoader.Load(url);
			Result res = w.Applet.RunInitialLoad() + Finish(w);
			opener.Applet.Window = opener;
			return res;
		}

		/// <summary>A later action on a window: state, dirty fields, the rule, then render.</summary>
		private Result Request(AppletWindow w, Func<Result> rule, string sourceId)
		{
			w.Applet.Window = w;
			Result res = w.Applet.RunRetrieveStateSettings();
			w.Applet.StoreDirtyFields();
			w.Applet.SetSource(sourceId);
			res += rule();
			return res + Finish(w);
		}

		private Result Finish(AppletWindow w)
		{
			if (w.Closing) return EndClose(w);
			if (!Windows.Contains(w)) return Result.Success;
			w.Applet.Window = w;
			w.Applet.RefreshBound();
			foreach (Control c in VisualApplet.AllControls(w.Root).ToList())
				typeof(Control).GetMethod("OnPreRender", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
			w.Applet.RunSaveStateSettings();
			return Result.Success;
		}

		/// <summary>Closes the window, then the opener handles its callback with the values.</summary>
		private Result EndClose(AppletWindow w)
		{
			w.Closing = false;
			Windows.Remove(w);
			if (w.Applet != null && !Windows.Any(x => x.Applet == w.Applet)) w.Applet.RunCleanUpStateSettings();
			AppletWindow opener = w.Opener;
			if (w.CloseCallback == null || opener == null || !Windows.Contains(opener)) return Result.Success;
			if (w.CloseCallback is string) return Request(opener, () => Invoke(opener.Applet, (string)w.CloseCallback, w.CloseValues), null);
			return Request(opener, () => ((EventDelegate)w.CloseCallback)(w.CloseValues), null);
		}

		/// <summary>Calls the public method of that name whose parameters fit the arguments.</summary>
		internal static Result Invoke(object target, string name, object[] args)
		{
			args = args ?? new object[0];
			var methods = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == name).ToList();
			MethodInfo method = methods.FirstOrDefault(m => m.GetParameters().Length == args.Length && m.GetParameters().Zip(args, (p, a) => a == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(a)).All(ok => ok))
				?? methods.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].IsDefined(typeof(ParamArrayAttribute), false))
				?? methods.OrderBy(m => Math.Abs(m.GetParameters().Length - args.Length)).FirstOrDefault();
			if (method == null) return new Result(target, 0, ResultSeverity.Error, "No rule " + name + ".");
			ParameterInfo[] ps = method.GetParameters();
			object[] values = ps.Length == 1 && ps[0].IsDefined(typeof(ParamArrayAttribute), false) && !(args.Length == 1 && args[0] is object[])
				? new object[] { args }
				: ps.Select((p, i) => i < args.Length ? Converter.ChangeType(args[i], p.ParameterType) : (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null)).ToArray();
			try { return method.Invoke(target, values) as Result ?? Result.Success; }
			catch (TargetInvocationException e) { throw e.InnerException; }
		}
		#endregion

		#region Console
		/// <summary>Runs one command line and returns what the top window then shows.</summary>
		public string Execute(string line)
		{
			var words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Cast<Match>().Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
			if (words.Count == 0) return "";
			Messages.Clear();
			LastResult = null;
			object[] rest = words.Skip(1).Select(Typed).ToArray();
			try
			{
				switch (words[0])
				{
					case "open": Open(words[1], rest.Skip(1).ToArray()); break;
					case "set": Set(words[1], string.Join(" ", words.Skip(2))); break;
					case "select": Select(words[1], words.Skip(2).Select(int.Parse).ToArray()); break;
					case "delete": Delete(words[1], int.Parse(words[2])); break;
					case "node": Node(words[1], words[2]); break;
					case "click": Click(words[1], rest.Skip(1).ToArray()); break;
					case "ok": Ok(); break;
					case "cancel": Cancel(); break;
					case "close": Close(rest); break;
					case "show": break;
					default: return "unknown command " + words[0] + "\n";
				}
			}
			catch (Exception e) { return "error: " + e.GetType().Name + ": " + e.Message + "\n" + Show(); }
			return Show();
		}

		/// <summary>A typed word: an int when whole, a bool for true/false, else text.</summary>
		public static object Typed(string word)
		{
			int i; bool b;
			if (int.TryParse(word, out i)) return i;
			if (bool.TryParse(word, out b)) return b;
			return word;
		}

		/// <summary>The top window as text, with what the last action raised.</summary>
		public string Show()
		{
			var sb = new StringBuilder();
			AppletWindow w = Top;
			if (w == null) sb.AppendLine("(no window open)");
			else if (w.Applet == null) sb.AppendLine("window " + Windows.Count + ": popup " + w.Moniker + " (" + string.Join(", ", w.Args.Select(a => Converter.CastToString(a))) + ")");
			else
			{
				sb.AppendLine("window " + Windows.Count + ": " + w.Kind + (w.Title != null ? " \"" + w.Title + "\"" : "") + " " + w.Applet.GetType().Name + " " + w.Url);
				Print(w.Root, sb, "  ");
			}
			foreach (string m in Messages) sb.AppendLine("> " + m);
			if (LastResult != null && !LastResult.IsSuccess) sb.AppendLine("! " + LastResult);
			return sb.ToString();
		}

		private static void Print(Control c, StringBuilder sb, string indent)
		{
			if (c == null) return;
			IValueControl vc = c as IValueControl;
			if (vc != null || c is TextBox)
			{
				sb.Append(indent + c.ID + " = \"" + VisualApplet.ValueOf(c) + "\"");
				if (c is DropDownBox) sb.Append(" [" + string.Join(" | ", ((DropDownBox)c).Items.Select(i => i.Text + "=" + i.Value)) + "]");
				if (vc != null && vc.Required) sb.Append(" (required)");
				if (vc != null && vc.ValidationMessage != null) sb.Append(" ! " + vc.ValidationMessage);
				sb.AppendLine();
			}
			else if (c is Grid)
			{
				Grid g = (Grid)c;
				sb.AppendLine(indent + g.ID + ": grid, " + g.Rows.Count + " rows; key | " + string.Join(" | ", g.Controls.OfType<GridColumn>().Select(x => x.Name)));
				for (int i = 0; i < g.Rows.Count; i++)
					sb.AppendLine(indent + "  " + (i + 1) + (g.Rows[i].Selected ? " *" : "") + (g.Rows[i].Deleted ? " x" : "") + " " + g.Rows[i].Key + " | " + string.Join(" | ", g.Rows[i].Cells.Select(x => Converter.CastToString(x.Value))));
			}
			else if (c is Tree)
			{
				sb.AppendLine(indent + c.ID + ": tree, action node " + ((Tree)c).State.ActionNodeId);
				foreach (TreeNodeWeb n in ((Tree)c).RootNode.Children) PrintNode(n, sb, indent + "  ");
			}
			else if (c is GroupBox) sb.AppendLine(indent + c.ID + ": group box \"" + ((GroupBox)c).GroupBoxTitle + "\"");
			else if (c is NavigationItem)
			{
				var n = (NavigationItem)c;
				sb.AppendLine(indent + c.ID + ": button \"" + n.Text + "\" " + n.PredefinedType + " rule " + n.ClickRuleId + (n.ContextMenu.Count > 0 ? " menu " + string.Join(", ", n.ContextMenu.Select(m => m.Text)) : ""));
			}
			else if (c is TabPane) sb.AppendLine(indent + c.ID + ": tabs " + string.Join(", ", c.Controls.OfType<Tab>().Select(t => t.ID + (t == ((TabPane)c).CurrentTab ? "*" : ""))));
			if (!(c is TextBox))
				foreach (Control child in c.Controls) Print(child, sb, c is UserControlContainer || c is Tab ? indent + "  " : indent);
		}

		private static void PrintNode(TreeNodeWeb n, StringBuilder sb, string indent)
		{
			sb.AppendLine(indent + n.NodeId + " \"" + n.DisplayText + "\"" + (n.MightHaveChildren ? " +" : "") + " icon " + n.IconUrl
				+ (n.ContextMenu.Count > 0 ? " menu " + string.Join(", ", n.ContextMenu.Select(m => "\"" + m.Text + "\"")) : ""));
			foreach (TreeNodeWeb child in n.Children) PrintNode(child, sb, indent + "  ");
		}
		#endregion
	}

	/// <summary>Builds controls from a view's markup: wx: elements are the framework's controls, asp: ones System.Web's.</summary>
	public static class ViewLoader
	{
		public static Control Load(string url)
		{
			// Directives are cut out and the rest is read as well-formed XML, so markup that
			// ASP.NET's page parser accepts, such as unclosed or unquoted HTML, makes LoadXml
			// throw in this stub.
			string text = Regex.Replace(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, url)), "<%@.*?%>", "", RegexOptions.Singleline);
			var doc = new XmlDocument();
			doc.LoadXml("<view xmlns:wx=\"wx\" xmlns:asp=\"asp\">" + text + "</view>");
			var root = new UserControl { ID = Path.GetFileNameWithoutExtension(url) };
			AddChildren(root, doc.DocumentElement, url);
			return root;
		}

		private static void AddChildren(Control parent, XmlNode node, string url)
		{
			foreach (XmlElement e in node.ChildNodes.OfType<XmlElement>())
			{
				Type type = e.Prefix == "wx" ? typeof(EditBox).Assembly.GetType("Welririx.UI.Web.Controls." + e.LocalName)
					: e.Prefix == "asp" ? typeof(TextBox).Assembly.GetType("System.Web.UI.WebControls." + e.LocalName) : null;
				if (type == null && e.Prefix != "") throw new InvalidOperationException(url + ": no control " + e.Name);
				// Unprefixed elements and all literal text are dropped here and only their child
				// controls are kept, whereas ASP.NET keeps such markup in the tree as literal
				// controls.
				if (type == null) { AddChildren(parent, e, url); continue; }
				var c = (Control)Activator.CreateInstance(type);
				foreach (XmlAttribute a in e.Attributes)
				{
					// Here every wx: or asp: element becomes a control whether or not it has
					// runat="server"; ASP.NET passes a prefixed tag without runat="server" through
					// as plain markup.
					if (a.Name == "runat") continue;
					PropertyInfo p = type.GetProperty(a.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
					// An attribute that matches no public property throws in this stub, while
					// ASP.NET keeps it on a WebControl as an expando attribute and renders it into
					// the HTML.
					if (p == null) throw new InvalidOperationException(url + ": " + e.Name + " has no " + a.Name);
					p.SetValue(c, Converter.ChangeType(a.Value, p.PropertyType), null);
				}
				parent.Controls.Add(c);
				AddChildren(c, e, url);
				UserControlContainer ucc = c as UserControlContainer;
				if (ucc != null && ucc.Src != null) ucc.Controls.Add(Load(Path.Combine(Path.GetDirectoryName(url), ucc.Src)));
			}
		}
	}
}
