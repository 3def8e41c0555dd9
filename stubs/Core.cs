// Stand-in for the Welririx framework core (Result, defaults, conversions, the server application and
// its strings and enumeration configuration). The real framework is not to be had.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using Welririx.Core.Configuration;
using Welririx.Core.Principal;

namespace Welririx.Core
{
	/// <summary>Severity of a result; None and Success are the same value.</summary>
	public enum ResultSeverity { None = 0, Success = 0, Warning = 1, Information = 2, Error = 3 }

	/// <summary>
	/// Outcome of an operation. Results are summed: the sum keeps the more severe operand's severity,
	/// code and message, and IsNoDataFound when either operand has it.
	/// </summary>
	public class Result
	{
		#region Properties
		public object Sender { get; private set; }
		public long Code { get; private set; }
		public ResultSeverity Severity { get; private set; }
		public string Message { get; private set; }
		public bool IsNoDataFound { get; private set; }
		/// <summary>True for None/Success and Warning, false for Information and Error.</summary>
		public bool IsSuccess { get { return Severity == ResultSeverity.Success || Severity == ResultSeverity.Warning; } }
		/// <summary>A fresh success value on every call.</summary>
		public static Result Success { get { return new Result(); } }
		#endregion

		#region Construction
		public Result() { Message = ""; }

		public Result(object sender, long code, ResultSeverity severity, string message)
		{
			Sender = sender; Code = code; Severity = severity; Message = message ?? "";
		}

		/// <summary>A successful load that found nothing.</summary>
		public static Result NoDataFound(object sender)
		{
			return new Result(sender, 0, ResultSeverity.Success, "No data found.") { IsNoDataFound = true };
		}
		#endregion

		public static Result operator +(Result a, Result b)
		{
			if (a == null) return b ?? Success;
			if (b == null) return a;
			Result worse = b.Severity > a.Severity ? b : a;
			return new Result(worse.Sender, worse.Code, worse.Severity, worse.Message) { IsNoDataFound = a.IsNoDataFound || b.IsNoDataFound };
		}

		public override string ToString()
		{
			return Severity + " " + Code + ": " + Message;
		}
	}

	/// <summary>The framework's null defaults.</summary>
	public static class NullDefault
	{
		public static string StringDefault { get { return ""; } }
		public static int IntDefault { get { return 0; } }
		public static DateTime DateTimeDefault { get { return DateTime.MinValue; } }
	}

	/// <summary>Tolerant conversions; never returns null for strings.</summary>
	public static class Converter
	{
		public static int CastToInt(object value)
		{
			if (value == null || value is DBNull) return NullDefault.IntDefault;
			if (value is Enum) return Convert.ToInt32(value);
			if (value is IConvertible && !(value is string))
				return Convert.ToInt32(value, CultureInfo.InvariantCulture);
			double d;
			return double.TryParse(value.ToString().Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : NullDefault.IntDefault;
		}

		public static string CastToString(object value)
		{
			if (value == null || value is DBNull) return NullDefault.StringDefault;
			if (value is DateTime) return (DateTime)value == DateTime.MinValue ? "" : ((DateTime)value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
			return Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
		}

		public static double CastToDouble(object value)
		{
			if (value == null || value is DBNull) return 0;
			if (value is string)
			{
				double d;
				return double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
			}
			return Convert.ToDouble(value, CultureInfo.InvariantCulture);
		}

		/// <summary>Converts text or a value to the given type (used by binding and rule arguments).</summary>
		public static object ChangeType(object value, Type type)
		{
			Type t = Nullable.GetUnderlyingType(type) ?? type;
			if (value == null || value is DBNull) return t.IsValueType ? Activator.CreateInstance(t) : (t == typeof(string) ? "" : null);
			if (t.IsInstanceOfType(value)) return value;
			string s = value is string ? ((string)value).Trim() : null;
			if (t == typeof(string)) return CastToString(value);
			if (t == typeof(int)) return CastToInt(value);
			if (t == typeof(double)) return CastToDouble(value);
			if (t == typeof(decimal)) return (decimal)CastToDouble(value);
			if (t == typeof(DateTime)) return s == "" ? DateTime.MinValue : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
			if (t == typeof(bool)) return s != null ? (s == "" ? false : bool.Parse(s)) : Convert.ToBoolean(value);
			if (t.IsEnum)
			{
				if (s != null && Enum.IsDefined(t, s)) return Enum.Parse(t, s);
				if (s != null && s.Length == 1) return Enum.ToObject(t, (int)s[0]);
				return Enum.ToObject(t, CastToInt(value));
			}
			if (t == typeof(object)) return value;
			return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>The server application: component factory, strings and enumeration configuration.</summary>
	public static class ServerApplication
	{
		private static readonly LocalStrings m_Strings = new LocalStrings();
		private static readonly EnumerationsConfiguration m_Enums = new EnumerationsConfiguration();

		public static LocalStrings Strings { get { return m_Strings; } }
		public static EnumerationsConfiguration EnumerationsConfig { get { return m_Enums; } }

		/// <summary>Creates the component whose class's full name is the moniker, from its defaults; null when none.</summary>
		public static object NewComponent(string moniker, UserPrincipal user)
		{
			Type type = FindType(moniker);
			object component = type == null ? null : Activator.CreateInstance(type);
			if (component is Business.BusinessComponent) ((Business.BusinessComponent)component).Clear();
			return component;
		}

		/// <summary>Finds a type by its full name in the product's assemblies.</summary>
		public static Type FindType(string fullName)
		{
			foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "Welririx*.dll"))
			{
				string name = Path.GetFileNameWithoutExtension(file);
				if (!AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == name))
					Assembly.LoadFrom(file);
			}
			return AppDomain.CurrentDomain.GetAssemblies()
				.Where(a => a.GetName().Name.StartsWith("Welririx"))
				.Select(a => a.GetType(fullName, false)).FirstOrDefault(t => t != null);
		}
	}

	/// <summary>Localised strings: one resource file (namespace + ".Strings") per module.</summary>
	public class LocalStrings
	{
		public Result LoadLocalString(ref string text, object owner, string stringId)
		{
			Type type = owner.GetType();
			string value = null;
			try
			{
				value = new ResourceManager(type.Namespace + ".Strings", type.Assembly).GetString(stringId, CultureInfo.InvariantCulture);
			}
			catch (MissingManifestResourceException) { }
			if (value == null)
				return new Result(owner, 0, ResultSeverity.Error, "Unknown string id " + stringId + ".");
			text = value;
			return Result.Success;
		}
	}
}

namespace Welririx.Core.Configuration
{
	/// <summary>Hands out enumeration utilities.</summary>
	public class EnumerationsConfiguration
	{
		public EnumerationUtil GetEnumerationUtil(Type enumType) { return new EnumerationUtil(enumType); }
	}

	/// <summary>Display text of an enumeration's members: the member's name.</summary>
	public class EnumerationUtil
	{
		private readonly Type m_Type;
		public EnumerationUtil(Type enumType) { m_Type = enumType; }
		public string GetDisplayText(object value) { return Enum.GetName(m_Type, value) ?? ((char)Convert.ToInt32(value)).ToString(); }
	}
}

namespace Welririx.Core.Principal
{
	/// <summary>The signed-in user; sign-in itself is not part of this stand-in.</summary>
	public class UserPrincipal
	{
		public Welririx.Core.Data.DataProvider GetProvider() { return new Welririx.Core.Data.DataProvider(); }
	}
}
