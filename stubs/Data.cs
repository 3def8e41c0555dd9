// Stand-in for the Welririx data layer: operatives, schemas and data sources over one SQLite
// database (Mono.Data.Sqlite). The real framework is not to be had.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;
using Welririx.Core.Data.Paging;

namespace Welririx.Core.Data
{
	public enum ComparisonOperator { Equal, NotEqual, GreaterThan, GreaterThanEqual, LessThan, LessThanEqual }
	public enum Concatinator { AND, OR }
	public enum OrderByDirection { Ascending, Descending }

	/// <summary>
	/// The product's one database. Its path is the setting WELRIRIX_DB (environment variable or the
	/// host's config file), else welririx.db in the working folder; a new file is created from the
	/// schema files and the seed found beside the program.
	/// </summary>
	public static class Database
	{
		private static string m_Path;
		/// <summary>Files run, in this order, to create a new database.</summary>
		private static readonly string[] m_CreateScripts = { "Schema.sql", "StubSchema.sql", "Seed.sql" };

		public static string Path
		{
			get
			{
				return m_Path ?? (m_Path = Environment.GetEnvironmentVariable("WELRIRIX_DB")
					?? ConfigurationManager.AppSettings["WELRIRIX_DB"] ?? "welririx.db");
			}
			set { m_Path = value; }
		}

		public static SqliteConnection Open()
		{
			bool create = !File.Exists(Path);
			var con = new SqliteConnection("Data Source=" + Path + ";Version=3");
			con.Open();
			if (create)
				foreach (string script in m_CreateScripts)
					Run(con, File.ReadAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, script)), new object[0]).ExecuteNonQuery();
			return con;
		}

		/// <summary>Runs a query with positional parameters @p0, @p1 ... and returns its rows.</summary>
		public static DataTable Query(string sql, params object[] args)
		{
			using (var con = Open())
			using (var reader = Run(con, sql, args).ExecuteReader())
			{
				var table = new DataTablePager();
				for (int i = 0; i < reader.FieldCount; i++) table.Columns.Add(reader.GetName(i), typeof(object));
				while (reader.Read())
					table.Rows.Add(Enumerable.Range(0, reader.FieldCount).Select(i => FromDb(reader, i)).ToArray());
				return table;
			}
		}

		public static int Execute(string sql, params object[] args)
		{
			using (var con = Open()) return Run(con, sql, args).ExecuteNonQuery();
		}

		/// <summary>Runs an insert and returns the new row's id.</summary>
		public static int Insert(string sql, params object[] args)
		{
			using (var con = Open())
			{
				Run(con, sql, args).ExecuteNonQuery();
				return Convert.ToInt32(Run(con, "SELECT last_insert_rowid()", new object[0]).ExecuteScalar());
			}
		}

		/// <summary>The column names of a table, empty when there is no such table.</summary>
		public static List<string> Columns(string table)
		{
			return Query("SELECT name FROM pragma_table_info(@p0)", table).Rows.Cast<DataRow>().Select(r => (string)r[0]).ToList();
		}

		private static SqliteCommand Run(SqliteConnection con, string sql, object[] args)
		{
			var cmd = con.CreateCommand();
			cmd.CommandText = sql;
			for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, ToDb(args[i]));
			return cmd;
		}

		/// <summary>Database form of a value: dates as ISO text (an unset one as NULL), enums and chars as their letter.</summary>
		public static object ToDb(object value)
		{
			if (value == null || NullDefault.DateTimeDefault.Equals(value)) return DBNull.Value;
			if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			if (value is Enum) return ((char)Convert.ToInt32(value)).ToString();
			if (value is char) return value.ToString();
			if (value is bool) return (bool)value ? 1 : 0;
			if (value is decimal) return (double)(decimal)value;
			return value;
		}

		/// <summary>A cell as stored: whole numbers that fit come back as boxed int, REAL ones (handed out as float) as the stored double.</summary>
		private static object FromDb(SqliteDataReader reader, int i)
		{
			object value = reader.GetValue(i);
			if (value is float) return reader.GetDouble(i);
			if (value is long && (long)value <= int.MaxValue && (long)value >= int.MinValue) return (int)(long)value;
			return value;
		}
	}

	/// <summary>The database provider handed out by the current user.</summary>
	public class DataProvider { }

	/// <summary>One condition of a WHERE clause, joined to the one before it by Join.</summary>
	public abstract class DBOperative
	{
		public Concatinator Join = Concatinator.AND;
		internal abstract string ToSql(List<object> args);
	}

	/// <summary>A column named by its common id "Table.Column", compared to a value or another column.</summary>
	public class IDOperativeByCommonID : DBOperative
	{
		private static readonly string[] m_Ops = { "=", "<>", ">", ">=", "<", "<=" };
		public string CommonID { get; private set; }
		public ComparisonOperator Operator { get; private set; }
		public object Value { get; private set; }
		public string Table { get { return CommonID.Split('.')[0]; } }
		public string Column { get { return CommonID.Substring(CommonID.IndexOf('.') + 1); } }

		public IDOperativeByCommonID(string productFamily, string commonId)
		{
			CommonID = commonId;
		}

		public IDOperativeByCommonID(string productFamily, string commonId, ComparisonOperator op, object value)
			: this(productFamily, commonId)
		{
			Operator = op; Value = value;
		}

		internal string ColumnSql { get { return "[" + Table + "].[" + Column + "]"; } }

		internal override string ToSql(List<object> args)
		{
			IDOperativeByCommonID other = Value as IDOperativeByCommonID;
			if (other != null) return ColumnSql + " " + m_Ops[(int)Operator] + " " + other.ColumnSql;
			args.Add(Value);
			return ColumnSql + " " + m_Ops[(int)Operator] + " @p" + (args.Count - 1);
		}
	}

	/// <summary>A parenthesised group of operatives.</summary>
	public class IDOpNestCollection : DBOperative
	{
		internal readonly DBOperativeCollection m_Inner;
		private readonly Concatinator m_InnerJoin;

		public IDOpNestCollection(DBOperativeCollection inner, Concatinator innerJoin, Concatinator outerJoin)
		{
			m_Inner = inner; m_InnerJoin = innerJoin; Join = outerJoin;
		}

		internal override string ToSql(List<object> args)
		{
			return "(" + string.Join(" " + m_InnerJoin + " ", m_Inner.Select(o => o.ToSql(args))) + ")";
		}
	}

	public class DBOperativeCollection : List<DBOperative>
	{
		/// <summary>The WHERE clause of these operatives, or "" when there are none.</summary>
		internal string WhereSql(List<object> args)
		{
			string sql = "";
			foreach (DBOperative op in this)
				sql += (sql.Length == 0 ? "" : " " + op.Join + " ") + op.ToSql(args);
			return sql.Length == 0 ? "" : " WHERE " + sql;
		}

		/// <summary>Every common id named, nested groups and compared columns included.</summary>
		internal IEnumerable<IDOperativeByCommonID> Columns()
		{
			foreach (DBOperative op in this)
			{
				var id = op as IDOperativeByCommonID;
				if (id != null) { yield return id; if (id.Value is IDOperativeByCommonID) yield return (IDOperativeByCommonID)id.Value; }
				var nest = op as IDOpNestCollection;
				if (nest != null) foreach (var inner in nest.m_Inner.Columns()) yield return inner;
			}
		}
	}

	/// <summary>Tables and their columns, as read from the database.</summary>
	public class CDBSchema
	{
		public readonly Dictionary<string, List<string>> Tables = new Dictionary<string, List<string>>();
		/// <summary>The first table added: the one selected from.</summary>
		public string MainTable { get { return Tables.Keys.FirstOrDefault(); } }
	}

	/// <summary>Reads tables' columns from the database into a schema.</summary>
	public class SchemaLoader
	{
		public SchemaLoader(DataProvider provider) { }

		public Result GenerateSchemaByCommonID(string productFamily, string tableName, ref CDBSchema schema)
		{
			schema = new CDBSchema();
			return AddToSchemaByCommonID(productFamily, tableName, ref schema);
		}

		public Result AddToSchemaByCommonID(string productFamily, string tableName, ref CDBSchema schema)
		{
			if (schema.Tables.ContainsKey(tableName)) return Result.Success;
			List<string> columns = Database.Columns(tableName);
			if (columns.Count == 0) return new Result(this, 0, ResultSeverity.Error, "No table " + tableName + " in " + productFamily + ".");
			schema.Tables[tableName] = columns;
			return Result.Success;
		}
	}

	/// <summary>
	/// Selects from the schema's main table. A column of another table is reached through the main
	/// table's column named like that table, which holds that table's key.
	/// </summary>
	public class DataSource
	{
		private CDBSchema m_Schema;

		public Result Init(CDBSchema schema, DataProvider provider)
		{
			m_Schema = schema;
			return Result.Success;
		}

		public Result SelectCount(DBOperativeCollection selectList, DBOperativeCollection whereList, ref int count)
		{
			var args = new List<object>();
			string where = whereList.WhereSql(args);
			count = Convert.ToInt32(Database.Query("SELECT COUNT(*)" + From(selectList.Columns().Concat(whereList.Columns())) + where, args.ToArray()).Rows[0][0]);
			return Result.Success;
		}

		/// <summary>Selects the given columns, each named by its data name, into a pager.</summary>
		public Result Select(IList<KeyValuePair<string, string>> columns, DBOperativeCollection whereList, out DataTablePager table)
		{
			var args = new List<object>();
			var ops = columns.Select(c => new IDOperativeByCommonID("", c.Key)).ToList();
			string select = string.Join(", ", ops.Select((o, i) => o.ColumnSql + " AS [" + columns[i].Value + "]"));
			string where = whereList.WhereSql(args);
			table = (DataTablePager)Database.Query("SELECT " + select + From(ops.Concat(whereList.Columns())) + where, args.ToArray());
			return Result.Success;
		}

		private string From(IEnumerable<IDOperativeByCommonID> used)
		{
			string main = m_Schema.MainTable, sql = " FROM [" + main + "]";
			foreach (string other in used.Select(o => o.Table).Distinct().Where(t => t != main && m_Schema.Tables[main].Contains(t)))
				sql += " LEFT JOIN [" + other + "] ON [" + main + "].[" + other + "] = [" + other + "].[" + other + "Key]";
			return sql;
		}
	}
}

namespace Welririx.Core.Data.Paging
{
	/// <summary>A page of search results.</summary>
	public class DataTablePager : DataTable { }
}
