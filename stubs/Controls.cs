// Stand-in for the Welririx web controls: real System.Web.UI controls built from the view markup,
// and the state values (grid, tree) that applets read from them. The real framework is not to be had.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
	/// <summary>A control that holds a value the applet can bind, validate or search on.</summary>
	public interface IValueControl
	{
		string DataField { get; }
		string SearchField { get; }
		string Operator { get; }
		string DataType { get; }
		bool Required { get; set; }
		string ValidationMessage { get; set; }
		string Value { get; set; }
	}

	public class EditBox : TextBox, IValueControl
	{
		public string DataField { get; set; }
		public string SearchField { get; set; }
		/// <summary>Comparison used when searching on this box (ComparisonOperator name); Equal by default.</summary>
		public string Operator { get; set; }
		/// <summary>"int", "double" or "date": the text must parse as one.</summary>
		public string DataType { get; set; }
		public bool Required { get; set; }
		public string ValidationMessage { get; set; }
		public string Value { get { return Text; } set { Text = value; } }
	}

	public class DropDownItem
	{
		public string Text { get; private set; }
		public string Value { get; private set; }
		public DropDownItem(string text, string value, string imageUrl) { Text = text; Value = value; }
	}

	public class DropDownBox : Control, IValueControl
	{
		public readonly List<DropDownItem> Items = new List<DropDownItem>();
		public string DataField { get; set; }
		public string SearchField { get; set; }
		public string Operator { get; set; }
		public string DataType { get; set; }
		public bool Required { get; set; }
		public string ValidationMessage { get; set; }
		private string m_Value;
		/// <summary>The selected value; the first item's until one is chosen.</summary>
		public string Value
		{
			get { return m_Value ?? (Items.Count > 0 ? Items[0].Value : ""); }
			set { DropDownItem item = Items.FirstOrDefault(i => i.Value == value) ?? Items.FirstOrDefault(i => i.Text == value); m_Value = item != null ? item.Value : value; }
		}
	}

	public class GroupBox : Control
	{
		public string GroupBoxTitle { get; set; }
	}

	/// <summary>Holds the user control named by Src as its Controls[0].</summary>
	public class UserControlContainer : Control
	{
		public string Src { get; set; }
	}

	public class TabPane : Control
	{
		public Tab CurrentTab { get; set; }
	}

	public class Tab : Control
	{
		public string Text { get; set; }
		/// <summary>Rule run when the tab is clicked, with the tab's id.</summary>
		public string ClickRule { get; set; }
	}

	/// <summary>A from / to pair of text boxes.</summary>
	public class SearchRange : Control
	{
		public ControlCollection Items { get { return Controls; } }
	}

	public class Button
	{
		public enum PredefinedButtons { None, ContextAlternateOk }
	}

	public class MenuCommand
	{
		public string Text { get; private set; }
		public string ServerRuleParameter { get; set; }
		public int ViewAccessId { get; set; }
		public MenuCommand(string text, string serverRuleName) { Text = text; }
	}

	public class NavigationItem : Control
	{
		public string Text { get; set; }
		public Button.PredefinedButtons PredefinedType { get; set; }
		public string ClickRuleId { get; set; }
		public readonly List<MenuCommand> ContextMenu = new List<MenuCommand>();
	}

	public class NavigationBar : Control
	{
		public IList<NavigationItem> Items { get { return Controls.OfType<NavigationItem>().ToList(); } }
	}

	public class TreeNodeWeb
	{
		public string NodeId { get; set; }
		public string DisplayText { get; set; }
		public string IconUrl { get; set; }
		public bool MightHaveChildren { get; set; }
		public readonly List<MenuCommand> ContextMenu = new List<MenuCommand>();
		public readonly List<TreeNodeWeb> Children = new List<TreeNodeWeb>();
		public TreeNodeWeb() { }
		public TreeNodeWeb(string nodeId, string text) { NodeId = nodeId; DisplayText = text; }

		public TreeNodeWeb Find(string nodeId)
		{
			return NodeId == nodeId ? this : Children.Select(c => c.Find(nodeId)).FirstOrDefault(n => n != null);
		}
	}

	public class TreeSelectionState
	{
		public string ActionNodeId { get; set; }
	}

	public class Tree : Control
	{
		public readonly TreeNodeWeb RootNode = new TreeNodeWeb();
		public readonly TreeSelectionState State = new TreeSelectionState { ActionNodeId = "" };
	}

	public class GridColumn : Control
	{
		/// <summary>Common id "Table.Column" in a search grid, property path of the item in a detail grid.</summary>
		public string Field { get; set; }
		/// <summary>Name of the column in the result data, when it differs from Field.</summary>
		public string DataName { get; set; }
		public string Zoom { get; set; }
		public string ZoomColumn { get; set; }
		public string Name { get { return DataName ?? Field; } }
	}

	/// <summary>
	/// A search grid (columns by common id) or a detail grid bound to a component collection
	/// (DataField). KeyField names the key field(s); several keys are joined with "-".
	/// </summary>
	public class Grid : Control
	{
		public string DataField { get; set; }
		public string KeyField { get; set; }
		public readonly List<GridState.GridRow> Rows = new List<GridState.GridRow>();
		/// <summary>Reads the grid's data again.</summary>
		public Func<Result> Refresher;
		public GridState State { get { return new GridState(this); } }

		public IDictionary<string, GridColumn> Columns
		{
			get { return Controls.OfType<GridColumn>().ToDictionary(c => c.ID); }
		}

		/// <summary>Fills the rows, each cell read by its column's name.</summary>
		public void Bind(IEnumerable<Func<string, object>> items)
		{
			var columns = Controls.OfType<GridColumn>().ToList();
			string[] keys = (KeyField ?? columns[0].Field).Split(',');
			Rows.Clear();
			foreach (var item in items)
			{
				var row = new GridState.GridRow();
				foreach (GridColumn c in columns) row.Cells.Add(new GridState.GridCell(c, item(c.Name)));
				row.Key = keys.Length == 1 ? item(Name(keys[0], columns)) : string.Join("-", keys.Select(k => Converter.CastToString(item(Name(k, columns)))));
				Rows.Add(row);
			}
		}

		private static string Name(string field, List<GridColumn> columns)
		{
			GridColumn c = columns.FirstOrDefault(x => x.Field == field);
			return c != null ? c.Name : field;
		}
	}

	/// <summary>What a grid reports: its selected and deleted rows.</summary>
	public class GridState
	{
		private readonly Grid m_Grid;
		public GridState(Grid grid) { m_Grid = grid; }

		public IList<GridRow> SelectedRows { get { return m_Grid.Rows.Where(r => r.Selected).ToList(); } }
		public object SelectedKey { get { return SelectedRows.Select(r => r.Key).FirstOrDefault(); } }
		public IList<object> DeletedKeys { get { return m_Grid.Rows.Where(r => r.Deleted).Select(r => r.Key).ToList(); } }
		public Result Refresh(bool rebind) { return m_Grid.Refresher != null ? m_Grid.Refresher() : Result.Success; }

		public class GridCell
		{
			public readonly GridColumn Column;
			public object Value { get; private set; }
			public GridCell(GridColumn column, object value) { Column = column; Value = value; }
		}

		public class GridCells : List<GridCell>
		{
			public GridCell this[string field] { get { return this.First(c => c.Column.Field == field || c.Column.Name == field); } }
		}

		public class GridRow
		{
			public readonly GridCells Cells = new GridCells();
			public object Key;
			public bool Selected;
			public bool Deleted;
		}
	}
}
