// Stand-in for the Welririx applet bases: state values, component list, control lookup and binding,
// child applets, windows and message boxes, searching. The real framework is not to be had; the
// stand-in host (AppletContainer) runs the request cycle around these members.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Core.Principal;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web
{
	/// <summary>The page an applet shows.</summary>
	public class AppletPage
	{
		internal AppletWindow Window;
		public string ViewPage { get { return Window.Url; } }

		public Result AddCommand(Command command)
		{
			Window.Container.Log(command.ToString());
			return command.Run(Window);
		}
	}

	/// <summary>What raised the current request.</summary>
	public class VContext
	{
		public string SourceID { get; internal set; }
	}

	/// <summary>Base of the visual applets.</summary>
	[Serializable]
	public abstract class VisualApplet
	{
		#region Members
		internal AppletWindow Window;
		private readonly Dictionary<string, object> m_State = new Dictionary<string, object>();
		/// <summary>The text each bound control showed when it was last bound or stored.</summary>
		private readonly Dictionary<Control, string> m_Bound = new Dictionary<Control, string>();
		/// <summary>Its component's value, as text, at that time.</summary>
		private readonly Dictionary<Control, string> m_BoundSource = new Dictionary<Control, string>();
		private readonly CompList m_CompList = new CompList();
		private readonly UserPrincipal m_User = new UserPrincipal();
		private readonly VContext m_VContext = new VContext();
		#endregion

		#region Properties
		protected abstract string PageUrl { get; }
		/// <summary>Folder of the module's views, relative to the program.</summary>
		protected string PagePath { get { return "Pages"; } }
		protected CompList CompList { get { return m_CompList; } }
		protected UserPrincipal CurrentUser { get { return m_User; } }
		protected AppletPage Page { get { return Window.Page; } }
		protected VContext VContext { get { return m_VContext; } }
		/// <summary>The callback the opener gave when it called this applet.</summary>
		protected EventDelegate ParentDelegate { get { return Window.Callback as EventDelegate; } }
		internal AppletContainer Container { get { return Window.Container; } }
		#endregion

		#region Request cycle
		protected virtual Result SetDefaultValues() { return Result.Success; }
		public virtual Result InitView() { return Result.Success; }
		/// <summary>Runs once the view is loaded: binds the page to the components.</summary>
		protected virtual Result InitialLoad() { Bind(Window.Root); return Result.Success; }
		protected virtual Result RetrieveStateSettings() { return Result.Success; }
		protected virtual void SaveStateSettings(bool final) { SaveStateSettings(); }
		protected virtual void SaveStateSettings() { }
		protected virtual void CleanUpStateSettings() { }

		internal Result RunSetDefaultValues() { return SetDefaultValues(); }
		internal Result RunInitialLoad() { return InitialLoad(); }
		internal Result RunRetrieveStateSettings() { return RetrieveStateSettings(); }
		internal void RunSaveStateSettings() { SaveStateSettings(false); }
		internal void RunCleanUpStateSettings() { CleanUpStateSettings(); }
		internal void SetSource(string id) { m_VContext.SourceID = id; }
		#endregion

		#region Components and state
		protected object NewComponent(string moniker) { return ServerApplication.NewComponent(moniker, CurrentUser); }
		protected object NewComponent(string moniker, UserPrincipal user) { return ServerApplication.NewComponent(moniker, user); }

		protected object GetStateValue(string key) { object v; return m_State.TryGetValue(key, out v) ? v : null; }
		protected T GetStateValue<T>(string key) { return (T)GetStateValue(key); }
		protected void SaveStateValue(string key, object value) { m_State[key] = value; }
		protected void ClearStateValue(string key) { m_State.Remove(key); }

		protected Result LoadLocalString(ref string text, string stringId) { return ServerApplication.Strings.LoadLocalString(ref text, this, stringId); }
		protected string LoadLocalString(string stringId) { string s = stringId; LoadLocalString(ref s, stringId); return s; }
		#endregion

		#region Windows and child applets
		protected Result SetViewPage(string url) { return Window.Request(url, "top", null); }
		protected Result OpenWindow(string url, int width, int height) { return Window.Request(url, "window", null); }
		protected Result OpenModalWindow(string url, int width, int height, string title) { return Window.Request(url, "modal", title); }
		protected Result ReturnToHomePage() { Container.CloseAll(); return Result.Success; }

		protected Result CallChildApplet(string moniker, EventDelegate callback, params object[] args)
		{
			return Container.OpenApplet(moniker, callback, args, Window);
		}

		protected Result CloseModalView(params object[] values) { return CloseModalView((EventDelegate)null, values); }
		protected Result CloseModalView(EventDelegate callback, params object[] values) { Window.Close(callback ?? Window.Callback, values); return Result.Success; }
		protected Result CloseModalView(string ruleName, params object[] values) { Window.Close(ruleName, values); return Result.Success; }

		/// <summary>Opens the generic search over the table that the source control's SearchField names.</summary>
		protected Result OpenGenericSearchWindow(EventDelegate callback, bool modal, bool singleSelect)
		{
			IValueControl source = FindControl(VContext.SourceID ?? "") as IValueControl;
			if (source == null || source.SearchField == null) source = AllControls(Window.Root).OfType<IValueControl>().FirstOrDefault(c => c.SearchField != null);
			if (source == null) return new Result(this, 0, ResultSeverity.Error, "No search field for the generic search.");
			return Container.OpenApplet(typeof(Welririx.Search.GenericSearchApplet).FullName, callback, new object[] { source.SearchField }, Window);
		}

		protected Result OpenMessageBox(string text) { return OpenMessageBox(text, CmdShowMessageBox.MessageBoxType.Ok); }
		protected Result OpenMessageBox(string text, CmdShowMessageBox.MessageBoxType type) { return OpenMessageBox(text, type, null, CmdShowMessageBox.MessageBoxButton.Ok); }
		protected Result OpenMessageBox(string text, CmdShowMessageBox.MessageBoxType type, EventDelegate callback, CmdShowMessageBox.MessageBoxButton defaultButton)
		{
			var box = new CmdShowMessageBox(text, type, callback);
			if (callback != null) Window.MessageBox = box;
			Container.Log(box.ToString());
			return Result.Success;
		}

		protected void OpenErrorBox(Exception e) { Container.Log("error box \"" + e.Message + "\""); }
		#endregion

		#region Controls
		protected string GetDecoratedName(string id) { return id; }

		protected Control FindControl(string id) { return FindIn(Window.Root, id); }
		protected T FindControl<T>(string id) where T : Control { return FindControl(id) as T; }

		internal static Control FindIn(Control root, string id)
		{
			return AllControls(root).FirstOrDefault(c => c.ID == id);
		}

		public static IEnumerable<Control> AllControls(Control root)
		{
			if (root == null) yield break;
			yield return root;
			foreach (Control child in root.Controls)
				foreach (Control c in AllControls(child)) yield return c;
		}

		/// <summary>The value of a control: text, selected value, grid or tree state, search range.</summary>
		internal static object ValueOf(Control c)
		{
			if (c is IValueControl) return ((IValueControl)c).Value;
			if (c is System.Web.UI.WebControls.TextBox) return ((System.Web.UI.WebControls.TextBox)c).Text;
			if (c is Grid) return ((Grid)c).State;
			if (c is Tree) return ((Tree)c).State;
			if (c is SearchRange) return c;
			return null;
		}

		private Control Containing(string partialId)
		{
			var valued = AllControls(Window.Root).Where(c => c.ID != null && ValueOf(c) != null).ToList();
			return valued.FirstOrDefault(c => c.ID == partialId) ?? valued.FirstOrDefault(c => c.ID.Contains(partialId));
		}

		protected object GetControlValue(string id) { Control c = FindControl(id); return c == null ? null : ValueOf(c); }
		protected object GetControlValueContaining(string partialId) { Control c = Containing(partialId); return c == null ? null : ValueOf(c); }
		protected object GetControlValContaining(string partialId) { return GetControlValueContaining(partialId); }
		protected T GetControlValContaining<T>(string partialId) { return (T)Converter.ChangeType(GetControlValueContaining(partialId), typeof(T)); }

		protected Result SetControlValue(string id, object value) { return SetValue(FindControl(id), id, value); }
		protected Result SetControlValueContaining(string partialId, object value) { return SetValue(Containing(partialId), partialId, value); }

		private Result SetValue(Control c, string id, object value)
		{
			if (c is IValueControl) ((IValueControl)c).Value = Converter.CastToString(value);
			else if (c is System.Web.UI.WebControls.TextBox) ((System.Web.UI.WebControls.TextBox)c).Text = Converter.CastToString(value);
			else return new Result(this, 0, ResultSeverity.Error, "No control " + id + ".");
			return Result.Success;
		}
		#endregion

		#region Binding and validation
		/// <summary>Shows the components' values in the bound controls under root.</summary>
		internal void Bind(Control root)
		{
			foreach (Control c in AllControls(root))
			{
				IValueControl vc = c as IValueControl;
				if (vc != null && vc.DataField != null)
				{
					object value = Resolve(vc.DataField);
					DropDownBox ddb = c as DropDownBox;
					if (ddb != null && ddb.Items.Count == 0 && value is Enum)
						ddb.Items.AddRange(Enum.GetNames(value.GetType()).Select(n => new DropDownItem(n, n, "")));
					vc.Value = Display(value);
					vc.ValidationMessage = null;
					m_Bound[c] = vc.Value;
					m_BoundSource[c] = vc.Value;
				}
				Grid grid = c as Grid;
				if (grid != null && grid.DataField != null)
				{
					grid.Refresher = () => { BindGrid(grid); return Result.Success; };
					BindGrid(grid);
				}
			}
		}

		private static string Display(object value)
		{
			return value is Enum ? Enum.GetName(value.GetType(), value) ?? "" : Converter.CastToString(value);
		}

		private void BindGrid(Grid grid)
		{
			var items = (Resolve(grid.DataField) as System.Collections.IEnumerable ?? new object[0]).Cast<object>();
			grid.Bind(items.Select(item => (Func<string, object>)(path => Resolve(item, path))).ToList());
		}

		/// <summary>Shows the components' current values in the bound controls; a marked one keeps what was typed while its component's value is unchanged.</summary>
		internal void RefreshBound()
		{
			var onPage = new HashSet<Control>(AllControls(Window.Root));
			foreach (var bound in m_Bound.ToList())
			{
				if (!onPage.Contains(bound.Key)) continue;
				IValueControl vc = (IValueControl)bound.Key;
				string now = Display(Resolve(vc.DataField));
				if (now != m_BoundSource[bound.Key] || vc.Value == bound.Value && vc.ValidationMessage == null && now != vc.Value) Bind(bound.Key);
			}
		}

		/// <summary>Puts the values of the controls changed since they were bound into their components.</summary>
		internal void StoreDirtyFields()
		{
			var onPage = new HashSet<Control>(AllControls(Window.Root));
			foreach (var bound in m_Bound.ToList())
			{
				IValueControl vc = (IValueControl)bound.Key;
				if (vc.Value == bound.Value || !onPage.Contains(bound.Key)) continue;
				int dot = vc.DataField.LastIndexOf('.');
				object owner = Resolve(vc.DataField.Substring(0, dot));
				var prop = owner == null ? null : owner.GetType().GetProperty(vc.DataField.Substring(dot + 1));
				try
				{
					if (prop != null && prop.CanWrite) prop.SetValue(owner, Converter.ChangeType(vc.Value, prop.PropertyType), null);
					m_Bound[bound.Key] = vc.Value;
					m_BoundSource[bound.Key] = Display(Resolve(vc.DataField));
				}
				catch (FormatException) { }
			}
		}

		private object Resolve(string path)
		{
			int dot = path.IndexOf('.');
			object comp = CompList.GetByID(dot < 0 ? path : path.Substring(0, dot));
			return dot < 0 ? comp : Resolve(comp, path.Substring(dot + 1));
		}

		internal static object Resolve(object item, string path)
		{
			foreach (string name in path.Split('.'))
			{
				if (item == null) return null;
				var prop = item.GetType().GetProperties().FirstOrDefault(p => p.Name == name);
				item = prop == null ? null : prop.GetValue(item, null);
			}
			return item;
		}

		/// <summary>Fails, and marks the control, when a required control is empty or a typed one doesn't parse.</summary>
		protected bool ValidatePageControls()
		{
			bool valid = true;
			foreach (IValueControl c in AllControls(Window.Root).OfType<IValueControl>())
			{
				string v = (c.Value ?? "").Trim();
				c.ValidationMessage = c.Required && v == "" ? "Required" : v != "" && !Parses(v, c.DataType) ? "Not a valid " + c.DataType : null;
				valid &= c.ValidationMessage == null;
			}
			return valid;
		}

		private static bool Parses(string text, string dataType)
		{
			int i; double d; DateTime t;
			return dataType == "int" ? int.TryParse(text, out i)
				: dataType == "double" ? double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d)
				: dataType == "date" ? DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out t) : true;
		}

		/// <summary>These pages embed no child applets.</summary>
		protected Result ValidateChildApplets() { return Result.Success; }
		#endregion
	}

	/// <summary>Base of the applets that open as a child of another (the manage screens).</summary>
	[Serializable]
	public abstract class ChildVisualApplet : VisualApplet { }

	/// <summary>Base of the viewers of one record, with tabs, detail views and next / previous.</summary>
	public abstract class InfoViewerApplet : VisualApplet
	{
		private string m_ComponentId;
		public bool PerformToWindow { get; set; }

		protected Result InitInfoViewer(int key, string componentId)
		{
			m_ComponentId = componentId;
			return CompList.GetByID(componentId) != null ? Result.Success : new Result(this, 0, ResultSeverity.Error, "No component " + componentId + ".");
		}

		/// <summary>Runs when a tab's view is loaded: binds it.</summary>
		protected virtual Result InitialLoad(string id) { Bind(FindControl(id)); return Result.Success; }

		public virtual Result InfoNextButtonClicked(object key, bool windowClosed) { return ShowRecord(key); }
		public virtual Result InfoPreviousButtonClicked(object key, bool windowClosed) { return ShowRecord(key); }

		/// <summary>The navigation bar's next button: hands the viewer the next record's key, or "" when there is none.</summary>
		public Result InfoNextButtonClicked() { return InfoNextButtonClicked(AdjacentKey(">", ""), false); }
		public Result InfoPreviousButtonClicked() { return InfoPreviousButtonClicked(AdjacentKey("<", " DESC"), false); }

		/// <summary>The first existing key after (">") or before ("<") the shown record's, in key order.</summary>
		private object AdjacentKey(string comparison, string order)
		{
			BusinessComponent comp = (BusinessComponent)CompList.GetByID(m_ComponentId);
			System.Data.DataTable keys = Database.Query("SELECT [" + comp.KeyName + "] FROM [" + comp.TableName + "] WHERE [" + comp.KeyName + "] "
				+ comparison + " @p0 ORDER BY 1" + order + " LIMIT 1", comp.KeyValue);
			return keys.Rows.Count == 0 ? NullDefault.StringDefault : keys.Rows[0][0];
		}

		/// <summary>Loads the record with that key and binds the page; a "" key (no record) changes nothing.</summary>
		private Result ShowRecord(object key)
		{
			if (NullDefault.StringDefault.Equals(key)) return Result.Success;
			BusinessComponent comp = (BusinessComponent)CompList.GetByID(m_ComponentId);
			comp.KeyValue = key;
			Result res = comp.LoadByKey();
			Bind(Window.Root);
			return res;
		}

		/// <summary>Loads the view into the tab, makes it current and runs InitialLoad(tabId).</summary>
		protected Result FillTab(string tabPaneId, string tabId, string pageUrl)
		{
			TabPane pane = FindControl(tabPaneId) as TabPane;
			Tab tab = pane == null ? null : pane.Controls.OfType<Tab>().FirstOrDefault(t => t.ID == tabId);
			if (tab == null) return new Result(this, 0, ResultSeverity.Error, "No tab " + tabId + ".");
			foreach (Tab t in pane.Controls.OfType<Tab>()) t.Controls.Clear();
			tab.Controls.Add(ViewLoader.Load(pageUrl));
			pane.CurrentTab = tab;
			return InitialLoad(tabId);
		}

		/// <summary>Loads the view into the container and binds it.</summary>
		protected Result SwapView(string containerClientId, string pageUrl)
		{
			Control ucc = AllControls(Window.Root).FirstOrDefault(c => c is UserControlContainer && (c.ClientID == containerClientId || c.ID == containerClientId));
			if (ucc == null) return new Result(this, 0, ResultSeverity.Error, "No container " + containerClientId + ".");
			ucc.Controls.Clear();
			ucc.Controls.Add(ViewLoader.Load(pageUrl));
			Bind(ucc);
			return Result.Success;
		}
	}
}

namespace Welririx.Search
{
	using Welririx.UI.Web;

	/// <summary>
	/// Base of the search applets: the criteria controls (SearchField) filter the table of the results
	/// grid (the page's grid without DataField). Opened modal, OnOK hands the grid's state back.
	/// </summary>
	public abstract class SearchApplet : VisualApplet
	{
		public string DefaultTitle { get; set; }

		protected Result InitView(bool modal, string pageUrl) { return InitView(modal, false, pageUrl); }
		protected Result InitView(bool modal, bool singleSelect, string pageUrl)
		{
			return Window.Request(pageUrl, modal ? "modal" : "top", DefaultTitle);
		}

		protected Grid ResultsGrid { get { return AllControls(Window.Root).OfType<Grid>().FirstOrDefault(g => g.DataField == null); } }

		public virtual Result PerformSearch() { return PerformSearch(new DBOperativeCollection(), false); }

		/// <summary>Searches with these operatives, and the page's criteria unless onlyThese.</summary>
		protected Result PerformSearch(DBOperativeCollection operatives, bool onlyThese)
		{
			Grid grid = ResultsGrid;
			if (grid == null) return new Result(this, 0, ResultSeverity.Error, "No results grid.");
			var all = new DBOperativeCollection();
			all.AddRange(operatives);
			if (!onlyThese)
				foreach (IValueControl c in AllControls(Window.Root).OfType<IValueControl>().Where(c => c.SearchField != null && (c.Value ?? "").Trim() != ""))
					all.Add(new IDOperativeByCommonID("", c.SearchField,
						c.Operator == null ? ComparisonOperator.Equal : (ComparisonOperator)Enum.Parse(typeof(ComparisonOperator), c.Operator),
						c.DataType == "date" ? (object)Converter.ChangeType(c.Value, typeof(DateTime)) : c.Value.Trim()));
			var columns = grid.Controls.OfType<GridColumn>().Select(c => new KeyValuePair<string, string>(c.Field, c.Name)).ToList();
			Result res = Result.Success;
			CDBSchema schema = null;
			var loader = new SchemaLoader(CurrentUser.GetProvider());
			res += loader.GenerateSchemaByCommonID("", columns[0].Key.Split('.')[0], ref schema);
			var source = new DataSource();
			res += source.Init(schema, CurrentUser.GetProvider());
			DataTablePager table;
			res += source.Select(columns, all, out table);
			grid.Refresher = () => PerformSearch(all, true);
			res += LoadGridData(table, grid.State);
			return res;
		}

		/// <summary>Binds a page of results to the grid.</summary>
		protected virtual Result LoadGridData(DataTablePager table, GridState gridState)
		{
			Grid grid = ResultsGrid;
			grid.Bind(table.Rows.Cast<System.Data.DataRow>().Select(r => (Func<string, object>)(name => r.Table.Columns.Contains(name) ? r[name] : null)).ToList());
			return Result.Success;
		}

		/// <summary>OK of a modal search: hands the results grid's state to the opener.</summary>
		public Result OnOK() { return CloseModalView(ResultsGrid.State); }
	}

	/// <summary>The framework's generic search over one table, keyed by the column searched for.</summary>
	public class GenericSearchApplet : SearchApplet
	{
		private string m_Field;
		protected override string PageUrl { get { return null; } }

		public Result InitView(string searchField)
		{
			m_Field = searchField;
			DefaultTitle = "Search " + searchField.Split('.')[0];
			return InitView(true, true, null);
		}

		/// <summary>A page with one results grid over every column of the table.</summary>
		internal Control BuildPage()
		{
			string table = m_Field.Split('.')[0];
			var grid = new Grid { ID = "gResults", KeyField = m_Field };
			foreach (string column in Database.Columns(table)) grid.Controls.Add(new GridColumn { ID = "gc" + column, Field = table + "." + column });
			var page = new UserControl { ID = "GenericSearch" };
			page.Controls.Add(grid);
			return page;
		}

		protected override Result InitialLoad() { return base.InitialLoad() + PerformSearch(); }
	}
}
