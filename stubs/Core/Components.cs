// Stand-in for the Welririx platform: business components over one in-memory store per process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Welririx.Core.Data;
using Welririx.Core.Security;

namespace Welririx.Core
{
	public interface IReadOnlyComponent
	{
		Result Load();
		Result LoadByKey();
		Result LoadByID();
		Result Clear();
		bool IsLoaded { get; }
	}

	public interface IComponent : IReadOnlyComponent
	{
		Result Add();
		Result Update();
		Result Delete();
		Result BeginTransaction(string name);
		Result CommitTransaction(string name);
		Result RollBackTransaction(string name);
	}

	public interface IComponentCollection : IEnumerable
	{
		int Count { get; }
		bool IsLoaded { get; }
		Result Load();
		Result Load(DBOperativeCollection operatives);
		Result Add(IComponent component);
		Result Remove(IComponent component);
		Result Clear();
		Result BeginTransaction(string name);
		Result CommitTransaction(string name);
		Result RollBackTransaction(string name);
	}

	/// <summary>The platform's factory: makes the class whose full name is the moniker, from any loaded assembly.</summary>
	public static class ServerApplication
	{
		private static bool m_AssembliesLoaded;

		public static object NewComponent(string moniker, object owner, WelririxUser user)
		{
			Type type = FindType(moniker);
			if (type == null || type.IsAbstract)
				return null;
			object instance = Activator.CreateInstance(type);
			PropertyInfo userProperty = type.GetProperty("User", typeof(WelririxUser));
			if (userProperty != null && userProperty.CanWrite)
				userProperty.SetValue(instance, user, null);
			return instance;
		}

		public static DateTime GetDateToday()
		{
			return DateTime.Today;
		}

		public static DateTime GetDateNow()
		{
			return DateTime.Now;
		}

		/// <summary>Finds a type by full name (or, failing that, by class name) in the loaded assemblies.</summary>
		public static Type FindType(string name)
		{
			LoadAssemblies();
			Type byName = null;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly.IsDynamic)
					continue;
				Type type = assembly.GetType(name, false);
				if (type != null)
					return type;
				if (byName == null && name.IndexOf('.') < 0)
				{
					try
					{
						foreach (Type candidate in assembly.GetTypes())
						{
							if (candidate.Name == name && candidate.IsPublic)
							{
								byName = candidate;
								break;
							}
						}
					}
					catch (ReflectionTypeLoadException)
					{
					}
				}
			}
			return byName;
		}

		/// <summary>Loads the assemblies that lie beside the platform, as the host loads its plug-ins.</summary>
		private static void LoadAssemblies()
		{
			if (m_AssembliesLoaded)
				return;
			m_AssembliesLoaded = true;
			string folder = System.IO.Path.GetDirectoryName(new Uri(typeof(ServerApplication).Assembly.CodeBase).LocalPath);
			foreach (string file in System.IO.Directory.GetFiles(folder, "Welririx*.dll"))
			{
				try
				{
					Assembly.LoadFrom(file);
				}
				catch (Exception)
				{
				}
			}
		}
	}

	/// <summary>
	/// One in-memory store per process: a table per component class, a row per saved component holding its
	/// scalar properties and the key of each referenced component.
	/// </summary>
	public static class ComponentStore
	{
		private static Dictionary<string, SortedDictionary<int, Dictionary<string, object>>> m_Tables = NewTables();
		private static readonly Stack<Dictionary<string, SortedDictionary<int, Dictionary<string, object>>>> m_Snapshots = new Stack<Dictionary<string, SortedDictionary<int, Dictionary<string, object>>>>();

		static ComponentStore()
		{
			PlatformData.Seed();
		}

		/// <summary>Empties the store and puts back the platform's configured data.</summary>
		public static void Reset()
		{
			m_Tables = NewTables();
			m_Snapshots.Clear();
			PlatformData.Seed();
		}

		internal static SortedDictionary<int, Dictionary<string, object>> Table(Type type)
		{
			SortedDictionary<int, Dictionary<string, object>> table;
			if (!m_Tables.TryGetValue(type.FullName, out table))
			{
				table = new SortedDictionary<int, Dictionary<string, object>>();
				m_Tables.Add(type.FullName, table);
			}
			return table;
		}

		internal static int NextKey(Type type)
		{
			int key = 0;
			foreach (int existing in Table(type).Keys)
				key = existing;
			return key + 1;
		}

		internal static void Begin()
		{
			Dictionary<string, SortedDictionary<int, Dictionary<string, object>>> copy = NewTables();
			foreach (KeyValuePair<string, SortedDictionary<int, Dictionary<string, object>>> table in m_Tables)
			{
				SortedDictionary<int, Dictionary<string, object>> rows = new SortedDictionary<int, Dictionary<string, object>>();
				foreach (KeyValuePair<int, Dictionary<string, object>> row in table.Value)
					rows.Add(row.Key, new Dictionary<string, object>(row.Value));
				copy.Add(table.Key, rows);
			}
			m_Snapshots.Push(copy);
		}

		internal static void Commit()
		{
			if (m_Snapshots.Count > 0)
				m_Snapshots.Pop();
		}

		internal static void RollBack()
		{
			if (m_Snapshots.Count > 0)
				m_Tables = m_Snapshots.Pop();
		}

		private static Dictionary<string, SortedDictionary<int, Dictionary<string, object>>> NewTables()
		{
			return new Dictionary<string, SortedDictionary<int, Dictionary<string, object>>>();
		}
	}

	/// <summary>
	/// Base of every component: its public read-write properties are its fields. Scalars are stored as they are,
	/// a referenced component by its key. The key property is named after the class ("FeeTypeKey") unless
	/// the class names another.
	/// </summary>
	public abstract class Component : IComponent
	{
		#region Private Declarations
		private bool m_IsLoaded;
		private WelririxUser m_User;
		#endregion

		[ThreadStatic]
		private static List<Type> m_Constructing;
		[ThreadStatic]
		private static int m_LoadDepth;

		/// <summary>Makes each referenced component, but not one whose class is being made already.</summary>
		protected Component()
		{
			if (m_Constructing == null)
				m_Constructing = new List<Type>();
			m_Constructing.Add(GetType());
			try
			{
				foreach (PropertyInfo property in Fields())
				{
					if (IsReference(property) && property.GetValue(this, null) == null)
					{
						Type type = ComponentType(property.PropertyType);
						if (type != null && !m_Constructing.Contains(type))
							property.SetValue(this, Activator.CreateInstance(type), null);
					}
				}
			}
			finally
			{
				m_Constructing.RemoveAt(m_Constructing.Count - 1);
			}
		}

		#region Properties
		public WelririxUser User
		{
			get { return m_User; }
			set { m_User = value; }
		}

		public bool IsLoaded
		{
			get { return m_IsLoaded; }
		}

		/// <summary>Name of the key property.</summary>
		protected virtual string KeyName
		{
			get { return GetType().Name + "Key"; }
		}

		/// <summary>Whether Add gives the next key, or the key is set by the caller.</summary>
		protected virtual bool KeyIsGenerated
		{
			get { return true; }
		}

		public int KeyValue
		{
			get
			{
				PropertyInfo key = GetType().GetProperty(KeyName);
				return key == null ? 0 : Convert.ToInt32(key.GetValue(this, null));
			}
			set
			{
				PropertyInfo key = GetType().GetProperty(KeyName);
				key.SetValue(this, key.PropertyType.IsEnum ? Enum.ToObject(key.PropertyType, value) : Convert.ChangeType(value, key.PropertyType), null);
			}
		}
		#endregion

		#region Persistence
		public virtual Result Add()
		{
			if (KeyIsGenerated)
				KeyValue = ComponentStore.NextKey(GetType());
			else if (ComponentStore.Table(GetType()).ContainsKey(KeyValue))
				return new Result(6011, ResultSeverity.Error, "Record already exists.");
			ComponentStore.Table(GetType())[KeyValue] = ToRow();
			m_IsLoaded = true;
			return Result.Success;
		}

		public virtual Result Update()
		{
			if (!ComponentStore.Table(GetType()).ContainsKey(KeyValue))
				return new Result(6010, ResultSeverity.Error, "Record not found.");
			ComponentStore.Table(GetType())[KeyValue] = ToRow();
			return Result.Success;
		}

		public virtual Result Delete()
		{
			if (!ComponentStore.Table(GetType()).Remove(KeyValue))
				return new Result(6010, ResultSeverity.Error, "Record not found.");
			m_IsLoaded = false;
			return Result.Success;
		}

		public virtual Result LoadByKey()
		{
			Dictionary<string, object> row;
			if (!ComponentStore.Table(GetType()).TryGetValue(KeyValue, out row))
				return Result.NoDataFound;
			FromRow(row);
			return Result.Success;
		}

		public virtual Result LoadByID()
		{
			return LoadByKey();
		}

		/// <summary>Loads the first row that matches every non-default field set on this object.</summary>
		public virtual Result Load()
		{
			Dictionary<string, object> wanted = ToRow();
			foreach (Dictionary<string, object> row in ComponentStore.Table(GetType()).Values)
			{
				bool matches = true;
				foreach (KeyValuePair<string, object> field in wanted)
				{
					if (!IsDefault(field.Value) && !Equals(field.Value, row[field.Key]))
					{
						matches = false;
						break;
					}
				}
				if (matches)
				{
					FromRow(row);
					return Result.Success;
				}
			}
			return Result.NoDataFound;
		}

		public virtual Result Clear()
		{
			foreach (PropertyInfo property in Fields())
			{
				if (IsReference(property))
				{
					Component reference = property.GetValue(this, null) as Component;
					if (reference != null)
						reference.Clear();
				}
				else
				{
					property.SetValue(this, property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null, null);
				}
			}
			m_IsLoaded = false;
			return Result.Success;
		}

		public Result BeginTransaction(string name)
		{
			ComponentStore.Begin();
			return Result.Success;
		}

		public Result CommitTransaction(string name)
		{
			ComponentStore.Commit();
			return Result.Success;
		}

		public Result RollBackTransaction(string name)
		{
			ComponentStore.RollBack();
			return Result.Success;
		}
		#endregion

		#region Rows
		internal Dictionary<string, object> ToRow()
		{
			Dictionary<string, object> row = new Dictionary<string, object>();
			foreach (PropertyInfo property in Fields())
			{
				object value = property.GetValue(this, null);
				if (IsReference(property))
					row[property.Name] = value is Component ? ((Component)value).KeyValue : 0;
				else
					row[property.Name] = value;
			}
			return row;
		}

		internal void FromRow(Dictionary<string, object> row)
		{
			foreach (PropertyInfo property in Fields())
			{
				object value;
				if (!row.TryGetValue(property.Name, out value))
					continue;
				if (IsReference(property))
				{
					Component reference = property.GetValue(this, null) as Component;
					if (reference == null)
						continue;
					reference.Clear();
					reference.KeyValue = (int)value;
					if ((int)value != 0 && m_LoadDepth < 6)
					{
						m_LoadDepth++;
						try
						{
							reference.LoadByKey();
						}
						finally
						{
							m_LoadDepth--;
						}
					}
				}
				else
				{
					property.SetValue(this, value, null);
				}
			}
			m_IsLoaded = true;
		}

		private IEnumerable<PropertyInfo> Fields()
		{
			foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (property.DeclaringType == typeof(Component) || !property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0)
					continue;
				if (IsReference(property) || IsScalar(property.PropertyType))
					yield return property;
			}
		}

		private static bool IsReference(PropertyInfo property)
		{
			return typeof(IComponent).IsAssignableFrom(property.PropertyType) || typeof(Component).IsAssignableFrom(property.PropertyType);
		}

		private static bool IsScalar(Type type)
		{
			Type inner = Nullable.GetUnderlyingType(type);
			if (inner != null)
				type = inner;
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime) || type == typeof(decimal) || type == typeof(Guid);
		}

		private static bool IsDefault(object value)
		{
			if (value == null)
				return true;
			if (value is string)
				return ((string)value).Length == 0;
			return value.GetType().IsValueType && value.Equals(Activator.CreateInstance(value.GetType()));
		}

		/// <summary>The class of an interface IX is X, in the same namespace.</summary>
		internal static Type ComponentType(Type type)
		{
			if (!type.IsInterface)
				return type.IsAbstract ? null : type;
			string name = type.Namespace + "." + type.Name.Substring(1);
			Type found = type.Assembly.GetType(name, false);
			return found != null ? found : ServerApplication.FindType(name);
		}
		#endregion
	}

	/// <summary>Base of every collection: Load keeps the rows of its item class that its own rule accepts.</summary>
	public class ComponentCollection<T> : IComponentCollection where T : Component, new()
	{
		#region Private Declarations
		private readonly List<T> m_Items = new List<T>();
		private bool m_IsLoaded;
		private WelririxUser m_User;
		#endregion

		#region Properties
		public WelririxUser User
		{
			get { return m_User; }
			set { m_User = value; }
		}

		public int Count
		{
			get { return m_Items.Count; }
		}

		public bool IsLoaded
		{
			get { return m_IsLoaded; }
		}

		public T this[int index]
		{
			get { return m_Items[index]; }
		}
		#endregion

		#region Loading
		/// <summary>The rule of this collection: whether a stored item belongs to it.</summary>
		protected virtual bool Accepts(T item)
		{
			return true;
		}

		public virtual Result Load()
		{
			return Load(null);
		}

		public virtual Result Load(DBOperativeCollection operatives)
		{
			m_Items.Clear();
			foreach (KeyValuePair<int, Dictionary<string, object>> row in new List<KeyValuePair<int, Dictionary<string, object>>>(ComponentStore.Table(typeof(T))))
			{
				T item = new T();
				item.User = m_User;
				item.FromRow(row.Value);
				if (Accepts(item) && (operatives == null || operatives.Matches(item)))
					m_Items.Add(item);
			}
			m_IsLoaded = true;
			return m_Items.Count == 0 ? Result.NoDataFound : Result.Success;
		}
		#endregion

		#region Members
		public Result Add(IComponent component)
		{
			m_Items.Add((T)component);
			return Result.Success;
		}

		public Result Remove(IComponent component)
		{
			m_Items.Remove((T)component);
			return Result.Success;
		}

		public Result Clear()
		{
			m_Items.Clear();
			m_IsLoaded = false;
			return Result.Success;
		}

		public IEnumerator GetEnumerator()
		{
			return new List<T>(m_Items).GetEnumerator();
		}

		public Result BeginTransaction(string name)
		{
			ComponentStore.Begin();
			return Result.Success;
		}

		public Result CommitTransaction(string name)
		{
			ComponentStore.Commit();
			return Result.Success;
		}

		public Result RollBackTransaction(string name)
		{
			ComponentStore.RollBack();
			return Result.Success;
		}
		#endregion
	}
}
