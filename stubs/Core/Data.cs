// Stand-in for the Welririx platform: query operatives, evaluated on the components a collection loads.
using System;
using System.Collections;
using System.Reflection;

namespace Welririx.Core.Data
{
	public enum ComparisonOperator
	{
		Equal
	}

	/// <summary>One condition: "Class.Property.Path" compared with a value.</summary>
	public class IDOperativeByCommonID
	{
		private readonly string m_Path;
		private readonly ComparisonOperator m_Operator;
		private readonly object m_Value;

		public IDOperativeByCommonID(string family, string path, ComparisonOperator comparison, object value)
		{
			m_Path = path;
			m_Operator = comparison;
			m_Value = value;
		}

		internal bool Matches(object item)
		{
			object value = item;
			string[] names = m_Path.Split('.');
			for (int i = 1; i < names.Length && value != null; i++)
			{
				PropertyInfo property = value.GetType().GetProperty(names[i]);
				if (property == null)
					return false;
				value = property.GetValue(value, null);
			}
			return string.Compare(Text(value), Text(m_Value), StringComparison.OrdinalIgnoreCase) == 0;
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

	/// <summary>Every condition must hold.</summary>
	public class DBOperativeCollection : CollectionBase
	{
		public int Add(IDOperativeByCommonID operative)
		{
			return List.Add(operative);
		}

		internal bool Matches(object item)
		{
			foreach (IDOperativeByCommonID operative in List)
			{
				if (!operative.Matches(item))
					return false;
			}
			return true;
		}
	}

	/// <summary>The database provider behind the store.</summary>
	public class DatabaseProvider
	{
		public string PlatformVendor
		{
			get { return "InMemory"; }
		}
	}
}
