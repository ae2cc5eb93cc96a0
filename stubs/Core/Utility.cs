// Stand-in for the Welririx platform: small helpers the module calls (defaults, conversions, monikers, enum texts).
using System;
using System.Text.RegularExpressions;

namespace Welririx.Core
{
	public static class NullDefault
	{
		public const string StringDefault = "";
		public const int IntDefault = 0;
	}

	public static class Converter
	{
		public static string CastToString(object value)
		{
			return value == null ? "" : value.ToString();
		}

		public static int CastToInt(object value)
		{
			int number;
			return value != null && int.TryParse(value.ToString(), out number) ? number : 0;
		}
	}

	public static class XmlUtils
	{
		/// <summary>The first node at the path ("A/B/C") whose attribute has that value; null when none.</summary>
		public static System.Xml.XmlNode FindSubNode(System.Xml.XmlNode root, string path, string attribute, string value)
		{
			foreach (System.Xml.XmlNode node in root.SelectNodes(path))
			{
				System.Xml.XmlNode named = node.Attributes == null ? null : node.Attributes.GetNamedItem(attribute);
				if (named != null && named.Value == value)
					return node;
			}
			return null;
		}
	}

	/// <summary>Parts of a moniker "Welririx.Family.Name.Component".</summary>
	public static class Moniker
	{
		public static string GetFamilyName(string moniker)
		{
			string name = moniker.StartsWith("Welririx.") ? moniker.Substring("Welririx.".Length) : moniker;
			int last = name.LastIndexOf('.');
			return last < 0 ? "" : name.Substring(0, last);
		}

		public static string GetCompName(string moniker)
		{
			return moniker.Substring(moniker.LastIndexOf('.') + 1);
		}
	}

	public static class CoreComponentNames
	{
		public const string ACCESSGROUP = "Welririx.Core.AccessControl.AccessGroup";
	}

	/// <summary>The texts of an enumeration's members, as the user sees them: words split at capitals.</summary>
	public class EnumerationUtil
	{
		private readonly Type m_Type;

		public EnumerationUtil(Type type)
		{
			m_Type = type;
		}

		public string GetDisplayText(object value)
		{
			return Regex.Replace(Enum.GetName(m_Type, value), "([a-z])([A-Z])", "$1 $2");
		}

		/// <summary>The member whose name or text is the given text.</summary>
		public static T GetValue<T>(string text)
		{
			EnumerationUtil util = new EnumerationUtil(typeof(T));
			foreach (object value in Enum.GetValues(typeof(T)))
			{
				if (Enum.GetName(typeof(T), value) == text || util.GetDisplayText(value) == text)
					return (T)value;
			}
			return default(T);
		}
	}

	public class EnumerationsConfig
	{
		public EnumerationUtil GetEnumerationUtil(Type type)
		{
			return new EnumerationUtil(type);
		}
	}
}
