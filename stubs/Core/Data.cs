// Stand-in for the Welririx platform: query operatives and a query builder, evaluated on the components in the store.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data.Paging;

namespace Welririx.Core.Data
{
	/// <summary>The comparisons; several names stand for one comparison, as the platform's callers spell them.</summary>
	public enum ComparisonOperator
	{
		Equal,
		EqualTo = Equal,
		Equals = Equal,
		EQUAL_TO = Equal,
		NotEqual,
		Greater,
		GreaterThan = Greater,
		Later = Greater,
		GreaterThanEqualTo,
		GREATER_THAN_OR_EQUAL_TO = GreaterThanEqualTo,
		LessThanEqual,
		LessEqual = LessThanEqual,
		LESS_THAN_OR_EQUAL_TO = LessThanEqual,
		LessThanEqualToNoNull,
		IsNull,
		Is = IsNull,
		IS = IsNull,
		IsNotNull,
		IsNot = IsNotNull,
		Like,
		STARTS_WITH,
		NotInList
	}

	/// <summary>How a condition joins the ones before it.</summary>
	public enum Concatinator
	{
		None,
		And,
		AND = And,
		Or,
		OR = Or
	}

	public enum OrderByDirection
	{
		Ascend,
		Descend
	}

	/// <summary>A condition on the components of a query.</summary>
	public abstract class DBOperative
	{
		internal Concatinator Join = Concatinator.And;

		/// <summary>The value compared with (none for a group).</summary>
		public virtual object Value
		{
			get { return null; }
		}

		internal abstract bool Matches(object item);
	}

	/// <summary>One condition: "Class.Property.Path" compared with a value.</summary>
	public class IDOperativeByCommonID : DBOperative
	{
		private string m_Path;
		private readonly ComparisonOperator m_Operator;
		private readonly object m_Value;

		private readonly bool m_AnyValue;

		/// <summary>A field named without a condition: it meets any value.</summary>
		public IDOperativeByCommonID(string family, string path)
			: this(family, path, ComparisonOperator.Equal, null)
		{
			m_AnyValue = true;
		}

		public IDOperativeByCommonID(string family, string path, ComparisonOperator comparison, object value)
		{
			m_Path = path;
			m_Operator = comparison;
			m_Value = value;
		}

		/// <summary>The "Class.Property.Path" compared.</summary>
		public string QualifiedCommonID
		{
			get { return m_Path; }
			set { m_Path = value; }
		}

		public override object Value
		{
			get { return m_Value; }
		}

		/// <summary>Whether the value at the path meets the condition; through a collection, whether any item's does.</summary>
		internal override bool Matches(object item)
		{
			if (m_AnyValue)
				return true;
			List<object> values = new List<object>();
			Collect(item, m_Path.Split('.'), 1, values);
			foreach (object value in values)
			{
				if (MatchesValue(value))
					return true;
			}
			return false;
		}

		/// <summary>The values at the path from the step on; a step through a collection reads each of its items.</summary>
		private static void Collect(object value, string[] names, int from, List<object> values)
		{
			for (int i = from; i < names.Length && value != null; i++)
			{
				if (value is IComponentCollection)
				{
					foreach (object child in (IComponentCollection)value)
						Collect(child, names, i, values);
					return;
				}
				PropertyInfo property = Reflect.Property(value.GetType(), names[i]);
				value = property == null ? null : property.GetValue(value, null);
			}
			values.Add(value is Component ? ((Component)value).KeyValue : value);
		}

		private bool MatchesValue(object value)
		{
			bool isNull = value == null || (value is DateTime && (DateTime)value == DateTime.MinValue) || (value is string && ((string)value).Length == 0);
			switch (m_Operator)
			{
				case ComparisonOperator.IsNull:
					return isNull;
				case ComparisonOperator.IsNotNull:
					return !isNull;
				case ComparisonOperator.NotEqual:
					return Compare(value, m_Value) != 0;
				case ComparisonOperator.Greater:
					return !isNull && Compare(value, m_Value) > 0;
				case ComparisonOperator.GreaterThanEqualTo:
					return !isNull && Compare(value, m_Value) >= 0;
				case ComparisonOperator.LessThanEqual:
				case ComparisonOperator.LessThanEqualToNoNull:
					return !isNull && Compare(value, m_Value) <= 0;
				case ComparisonOperator.Like:
					return Text(value).ToUpper().Contains(Text(m_Value).Replace("%", "").ToUpper());
				case ComparisonOperator.STARTS_WITH:
					return Text(value).StartsWith(Text(m_Value), StringComparison.OrdinalIgnoreCase);
				case ComparisonOperator.NotInList:
					foreach (object excluded in AsList(m_Value))
					{
						if (Compare(value, excluded) == 0)
							return false;
					}
					return true;
				default:
					return Compare(value, m_Value) == 0;
			}
		}

		/// <summary>Reads "Class.Property.Path" from a component: the class name is skipped.</summary>
		internal static object Read(object item, string path)
		{
			object value = item;
			string[] names = path.Split('.');
			for (int i = 1; i < names.Length && value != null; i++)
			{
				PropertyInfo property = Reflect.Property(value.GetType(), names[i]);
				if (property == null)
					return null;
				value = property.GetValue(value, null);
			}
			if (value is Component)
				return ((Component)value).KeyValue;
			return value;
		}

		private static IEnumerable AsList(object value)
		{
			if (value is string)
				return ((string)value).Split(',');
			return value as IEnumerable ?? new object[] { value };
		}

		private static int Compare(object value, object other)
		{
			if (value is DateTime || other is DateTime)
			{
				DateTime left = value is DateTime ? (DateTime)value : DateTime.MinValue;
				DateTime right;
				if (!(other is DateTime) && !DateTime.TryParse(Text(other), out right))
					right = DateTime.MinValue;
				else
					right = other is DateTime ? (DateTime)other : DateTime.Parse(Text(other));
				return left.CompareTo(right);
			}
			decimal leftNumber;
			decimal rightNumber;
			if (decimal.TryParse(Text(value), out leftNumber) && decimal.TryParse(Text(other), out rightNumber))
				return leftNumber.CompareTo(rightNumber);
			return string.Compare(Text(value).Trim(), Text(other).Trim(), StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>A value as the database column holds it (flags are Y / N).</summary>
		private static string Text(object value)
		{
			if (value is bool)
				return (bool)value ? "Y" : "N";
			if (value is Enum)
				return Convert.ToInt32(value).ToString();
			return value == null ? "" : value.ToString();
		}
	}

	/// <summary>A group of conditions joined by its own concatenator, joined to the others by another.</summary>
	public class IDOpNestCollection : DBOperative
	{
		private readonly DBOperativeCollection m_Operatives;
		private readonly Concatinator m_Inner;

		/// <summary>Alternatives (joined by Or), the group joined to the conditions before it by the concatenator.</summary>
		public IDOpNestCollection(DBOperativeCollection operatives, Concatinator outer)
			: this(operatives, Concatinator.Or, outer)
		{
		}

		public IDOpNestCollection(DBOperativeCollection operatives, Concatinator inner, Concatinator outer)
		{
			m_Operatives = operatives;
			m_Inner = inner;
			Join = outer;
		}

		internal override bool Matches(object item)
		{
			return m_Operatives.Matches(item, m_Inner);
		}
	}

	public class DBOperativeCollection : CollectionBase
	{
		public int Add(DBOperative operative)
		{
			return List.Add(operative);
		}

		public DBOperative this[int index]
		{
			get { return (DBOperative)List[index]; }
		}

		/// <summary>Each condition joins the ones before it by its own concatenator.</summary>
		internal bool Matches(object item)
		{
			bool result = true;
			bool first = true;
			foreach (DBOperative operative in List)
			{
				bool matches = operative.Matches(item);
				result = first ? matches : operative.Join == Concatinator.Or ? result || matches : result && matches;
				first = false;
			}
			return result;
		}

		/// <summary>Every condition joined by the one concatenator.</summary>
		internal bool Matches(object item, Concatinator join)
		{
			bool result = join != Concatinator.Or;
			foreach (DBOperative operative in List)
			{
				if (join == Concatinator.Or)
					result = result || operative.Matches(item);
				else
					result = result && operative.Matches(item);
			}
			return result;
		}
	}

	/// <summary>The database provider behind the store.</summary>
	public class DatabaseProvider
	{
		public string PlatformVendor
		{
			get { return "InMemory"; }
		}

		public int GetInt(object value)
		{
			return Convert.ToInt32(value);
		}
	}

	/// <summary>A query on the components of one class: where, select columns and order.</summary>
	public class SqlBuilder
	{
		private Type m_Table;
		private DBOperativeCollection m_Where = new DBOperativeCollection();
		private readonly List<string> m_Columns = new List<string>();
		private string m_OrderBy;

		public SqlBuilder(DatabaseProvider provider)
		{
		}

		public void InitializeQuery()
		{
			m_Table = null;
			m_Where = new DBOperativeCollection();
			m_Columns.Clear();
			m_OrderBy = null;
		}

		public void SetAllWhereOperatives(DBOperativeCollection operatives)
		{
			m_Where = operatives;
		}

		/// <summary>The component class of the table: "Family", "Class"; the tables added after the first are its joins.</summary>
		public void AddTableToQuery(string family, string table)
		{
			if (m_Table == null)
				m_Table = ServerApplication.FindType("Welririx." + family + "." + table) ?? ServerApplication.FindType(table);
		}

		public void AddSelectColumn(string family, string column)
		{
			m_Columns.Add(column);
		}

		public void AddOrderBy(string family, string column, OrderByDirection direction)
		{
			m_OrderBy = column;
		}

		/// <summary>The same, ascending.</summary>
		public void AddOrderBy(string family, string column)
		{
			AddOrderBy(family, column, OrderByDirection.Ascend);
		}

		public Result ExecuteSql(out DataSetPager results)
		{
			results = new DataSetPager();
			DataTablePager table = new DataTablePager();
			foreach (string column in m_Columns)
				table.Columns.Add(column, typeof(object));
			results.Tables.Add(table);
			if (m_Table == null)
				return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "No table in the query.");
			foreach (Component component in ComponentStore.All(m_Table))
			{
				if (!m_Where.Matches(component))
					continue;
				DataRow row = table.NewRow();
				for (int i = 0; i < m_Columns.Count; i++)
					row[i] = IDOperativeByCommonID.Read(component, m_Columns[i]) ?? DBNull.Value;
				table.Rows.Add(row);
			}
			if (m_OrderBy != null && table.Columns.Contains(m_OrderBy))
				table.DefaultView.Sort = "[" + m_OrderBy + "]";
			return table.Rows.Count == 0 ? Result.NoDataFound : Result.Success;
		}
	}
}

namespace Welririx.Core.Data.Paging
{
	public class DataTablePager : DataTable
	{
	}

	public class DataSetPager
	{
		private readonly List<DataTablePager> m_Tables = new List<DataTablePager>();

		public List<DataTablePager> Tables
		{
			get { return m_Tables; }
		}
	}
}
