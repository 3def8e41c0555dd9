// Stand-in for the Welririx business component base: a component persists its scalar public
// properties to the table named like its class, and a nested component as its key in the column
// named like the property. The real framework is not to be had.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
	/// <summary>A component that can be loaded from and stored to its table.</summary>
	public abstract class BusinessComponent
	{
		#region Persistence settings
		protected internal virtual string TableName { get { return GetType().Name; } }
		protected internal virtual string KeyName { get { return TableName + "Key"; } }
		/// <summary>The natural identifiers LoadByID selects by.</summary>
		protected virtual string[] IDFields { get { return new string[0]; } }
		#endregion

		/// <summary>The key property's value.</summary>
		internal object KeyValue
		{
			get { return Property(KeyName).GetValue(this, null); }
			set { PropertyInfo p = Property(KeyName); p.SetValue(this, Converter.ChangeType(value, p.PropertyType), null); }
		}

		private PropertyInfo Property(string name) { return GetType().GetProperties().First(p => p.Name == name); }

		private IEnumerable<PropertyInfo> Properties
		{
			get { return GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0 && p.DeclaringType != typeof(BusinessComponent)); }
		}

		private static bool IsScalar(Type t)
		{
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime);
		}

		#region Load
		/// <summary>Loads by the key, with the nested components and the collections.</summary>
		public virtual Result LoadByKey() { return Load(true); }

		/// <summary>Loads by the natural identifiers set first.</summary>
		public virtual Result LoadByID()
		{
			return LoadWhere(true, IDFields.SelectMany(f => new object[] { f, ColumnValue(Property(f)) }).ToArray());
		}

		internal Result Load(bool withCollections) { return LoadWhere(withCollections, KeyName, KeyValue); }

		/// <summary>Loads the first row whose columns equal the values (column, value, column, value ...).</summary>
		protected Result LoadWhere(bool withCollections, params object[] columnValues)
		{
			string where = string.Join(" AND ", Enumerable.Range(0, columnValues.Length / 2).Select(i => "[" + columnValues[2 * i] + "] = @p" + i));
			DataTable rows = Database.Query("SELECT * FROM [" + TableName + "] WHERE " + where,
				Enumerable.Range(0, columnValues.Length / 2).Select(i => columnValues[2 * i + 1]).ToArray());
			if (rows.Rows.Count == 0) return Result.NoDataFound(this);
			Fill(rows.Rows[0], withCollections);
			return Result.Success;
		}

		private void Fill(DataRow row, bool withCollections)
		{
			foreach (PropertyInfo p in Properties)
			{
				object current = p.GetValue(this, null);
				if (current is IComponentCollection)
				{
					if (withCollections) ((IComponentCollection)current).Load();
					continue;
				}
				if (!row.Table.Columns.Contains(p.Name)) continue;
				object value = row[p.Name];
				BusinessComponent nested = current as BusinessComponent;
				if (nested != null)
				{
					nested.Clear();
					if (!(value is DBNull)) { nested.KeyValue = value; nested.Load(false); }
				}
				else if (p.CanWrite && IsScalar(p.PropertyType))
					p.SetValue(this, Converter.ChangeType(value, p.PropertyType), null);
			}
		}

		/// <summary>Resets every field, nested components and collections included.</summary>
		public virtual Result Clear()
		{
			foreach (PropertyInfo p in Properties)
			{
				object current = p.GetValue(this, null);
				if (current is BusinessComponent) ((BusinessComponent)current).Clear();
				else if (current is IComponentCollection) ((IComponentCollection)current).Clear();
				else if (p.CanWrite && IsScalar(p.PropertyType)) p.SetValue(this, Converter.ChangeType(null, p.PropertyType), null);
			}
			return Result.Success;
		}
		#endregion

		#region Store
		private object ColumnValue(PropertyInfo p)
		{
			object value = p.GetValue(this, null);
			return value is BusinessComponent ? ((BusinessComponent)value).KeyValue : value;
		}

		/// <summary>The table's columns with this component's values, the key left out.</summary>
		private List<KeyValuePair<string, object>> Row()
		{
			List<string> columns = Database.Columns(TableName);
			return Properties.Where(p => columns.Contains(p.Name) && p.Name != KeyName)
				.Select(p => new KeyValuePair<string, object>(p.Name, ColumnValue(p))).ToList();
		}

		/// <summary>Inserts this component and takes the new key.</summary>
		protected Result Insert()
		{
			var row = Row();
			KeyValue = Database.Insert("INSERT INTO [" + TableName + "] (" + string.Join(", ", row.Select(c => "[" + c.Key + "]")) + ") VALUES ("
				+ string.Join(", ", row.Select((c, i) => "@p" + i)) + ")", row.Select(c => c.Value).ToArray());
			return Result.Success;
		}

		protected Result Update()
		{
			var row = Row();
			Database.Execute("UPDATE [" + TableName + "] SET " + string.Join(", ", row.Select((c, i) => "[" + c.Key + "] = @p" + i))
				+ " WHERE [" + KeyName + "] = @p" + row.Count, row.Select(c => c.Value).Concat(new[] { KeyValue }).ToArray());
			return Result.Success;
		}

		protected Result Delete()
		{
			Database.Execute("DELETE FROM [" + TableName + "] WHERE [" + KeyName + "] = @p0", KeyValue);
			return Result.Success;
		}
		#endregion
	}

	internal interface IComponentCollection
	{
		Result Load();
		void Clear();
	}

	/// <summary>
	/// The components of one type that belong to an owner: those whose column named like the owner's
	/// table holds the owner's key.
	/// </summary>
	public class ComponentCollection<T> : IComponentCollection, IEnumerable<T> where T : BusinessComponent, new()
	{
		private readonly BusinessComponent m_Owner;
		private readonly List<T> m_Items = new List<T>();
		private string m_OrderBy = "";

		public ComponentCollection() { }
		public ComponentCollection(BusinessComponent owner) { m_Owner = owner; }

		public int Count { get { return m_Items.Count; } }

		/// <summary>Sort order of the next load: property name, OrderByDirection, ...</summary>
		public Result SetOrderBy(object[] order)
		{
			m_OrderBy = " ORDER BY " + string.Join(", ", Enumerable.Range(0, order.Length / 2)
				.Select(i => "[" + order[2 * i] + "]" + ((OrderByDirection)order[2 * i + 1] == OrderByDirection.Descending ? " DESC" : "")));
			return Result.Success;
		}

		public Result Load()
		{
			m_Items.Clear();
			T probe = new T();
			DataTable keys = Database.Query("SELECT [" + probe.KeyName + "] FROM [" + probe.TableName + "] WHERE [" + m_Owner.TableName + "] = @p0" + m_OrderBy, m_Owner.KeyValue);
			foreach (DataRow row in keys.Rows)
			{
				T item = new T();
				item.KeyValue = row[0];
				item.Load(false);
				m_Items.Add(item);
			}
			return Result.Success;
		}

		public Result Add(T item) { m_Items.Add(item); return Result.Success; }
		public void Clear() { m_Items.Clear(); }
		public IEnumerator<T> GetEnumerator() { return m_Items.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return m_Items.GetEnumerator(); }
	}

	/// <summary>The components an applet works on, by id.</summary>
	public class CompList
	{
		private readonly Dictionary<string, object> m_Items = new Dictionary<string, object>();

		public void Add(object component, string id) { m_Items[id] = component; }
		/// <summary>Registers a component by its moniker (a search applet's result shape).</summary>
		public void Add(string moniker, string id) { m_Items[id] = ServerApplication.NewComponent(moniker, null); }
		public object GetByID(string id) { object c; return m_Items.TryGetValue(id, out c) ? c : null; }
		public T GetById<T>(string id) { return (T)GetByID(id); }
		public Result Clear() { m_Items.Clear(); return Result.Success; }
	}
}
