// Stand-in for the Welririx platform: business components over one in-memory store per process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Security;

namespace Welririx.Core
{
	/// <summary>Finds a property of a class, or of one of its interfaces when the class implements it explicitly.</summary>
	internal static class Reflect
	{
		internal static PropertyInfo Property(Type type, string name)
		{
			PropertyInfo property = type.GetProperty(name);
			if (property != null)
				return property;
			foreach (Type implemented in type.GetInterfaces())
			{
				property = implemented.GetProperty(name);
				if (property != null)
					return property;
			}
			return null;
		}
	}

	/// <summary>The platform's factory: makes the class whose full name is the moniker, from any loaded assembly.</summary>
	public static class ServerApplication
	{
		private static bool m_AssembliesLoaded;

		public static IComponent NewComponent(string moniker, object user)
		{
			return NewComponent(moniker, null, user);
		}

		public static IComponent NewComponent(string moniker, object owner, object user)
		{
			Type type = FindType(moniker);
			if (type == null || type.IsAbstract || !typeof(IComponent).IsAssignableFrom(type))
				return null;
			object instance = Activator.CreateInstance(type);
			PropertyInfo userProperty = type.GetProperty("User", typeof(WelririxUser));
			if (userProperty != null && userProperty.CanWrite)
				userProperty.SetValue(instance, user, null);
			return (IComponent)instance;
		}

		/// <summary>The server's folder, where the data files that ship with the code lie.</summary>
		public static string Path
		{
			get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'); }
		}

		public static EnumerationsConfig EnumerationsConfig
		{
			get { return new EnumerationsConfig(); }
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
			if (name == "Welririx.Core.EventHandler")
				return typeof(Welririx.Core.EventHandlers.EventHandler);
			// The CDR fee group is the Business License module's fee group: one component under two monikers.
			if (name == "Welririx.CDR.FeeGroup")
				name = "Welririx.CDR.BusinessLicense.FeeGroup";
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
		internal static void LoadAssemblies()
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
			return Table(type.FullName);
		}

		/// <summary>The table of the class of that full name.</summary>
		internal static SortedDictionary<int, Dictionary<string, object>> Table(string className)
		{
			SortedDictionary<int, Dictionary<string, object>> table;
			if (!m_Tables.TryGetValue(className, out table))
			{
				table = new SortedDictionary<int, Dictionary<string, object>>();
				m_Tables.Add(className, table);
			}
			return table;
		}

		/// <summary>Every stored component of the class.</summary>
		internal static List<Component> All(Type type)
		{
			List<Component> components = new List<Component>();
			foreach (Dictionary<string, object> row in new List<Dictionary<string, object>>(Table(type).Values))
			{
				Component component = (Component)Activator.CreateInstance(type);
				component.FromRow(row);
				components.Add(component);
			}
			return components;
		}

		/// <summary>The next key of the table; keys start at 2, as 1 stands for "none" in the module's rows.</summary>
		internal static int NextKey(Type type)
		{
			int key = 1;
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
}

namespace Welririx.Core.Business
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
		/// <summary>Whether Add, Update and Delete also save the child collections.</summary>
		bool ProcessCollectionsRecursively { get; set; }
		/// <summary>Effective today: not yet expired and already in effect.</summary>
		bool IsEffective { get; }
		Result CheckInDatabase();
		/// <summary>The key, as the grids hand it back.</summary>
		object PrimaryKey { get; set; }
		Result Load(DBOperativeCollection operatives);
		Result BeginTransaction();
		Result CommitTransaction();
		Result RollBackTransaction();
		Result SetProperty(string path, object value);
		Result Add();
		Result Update();
		Result Delete();
		Result BeginTransaction(string name);
		Result CommitTransaction(string name);
		Result RollBackTransaction(string name);
	}

	/// <summary>A collection is read like a component: Load, LoadByKey and LoadByID all load what its rule accepts.</summary>
	public interface IComponentCollection : IComponent, IEnumerable
	{
		int Count { get; }
		Result Load(DBOperativeCollection operatives);
		Result Add(IComponent component);
		Result Remove(IComponent component);
		Result RemoveByKey(int key);
		Result RemoveByKey(object key);
		/// <summary>The item of that key, if the collection holds one (NoDataFound when not).</summary>
		Result FindByKey(object key, ref IComponent component);
		Result CopyFrom(IComponentCollection other);
		void SetOrderBy(string property, OrderByDirection direction);
		Result BeginTransaction(string name);
		Result CommitTransaction(string name);
		Result RollBackTransaction(string name);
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

		/// <summary>
		/// Makes each referenced component. A component made while its own class is being made (a category's
		/// parent category) gets no references of its own: they would never end.
		/// </summary>
		protected Component()
		{
			foreach (PropertyInfo property in Fields())
			{
				if (property.PropertyType == typeof(string))
					property.SetValue(this, "", null);
			}
			if (m_Constructing == null)
				m_Constructing = new List<Type>();
			if (m_Constructing.Contains(GetType()))
				return;
			m_Constructing.Add(GetType());
			try
			{
				foreach (PropertyInfo property in Fields())
				{
					if (IsReference(property) && property.GetValue(this, null) == null)
					{
						Type type = ComponentType(property.PropertyType);
						if (type != null)
							property.SetValue(this, Activator.CreateInstance(type), null);
					}
				}
				foreach (PropertyInfo property in Children())
				{
					if (property.GetValue(this, null) == null)
					{
						Type type = ComponentType(property.PropertyType);
						if (type != null)
						{
							IOwnedCollection collection = (IOwnedCollection)Activator.CreateInstance(type);
							collection.Owner = this;
							property.SetValue(this, collection, null);
						}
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

		public bool ProcessCollectionsRecursively { get; set; }

		public object PrimaryKey
		{
			get { return KeyValue; }
			set { KeyValue = System.Convert.ToInt32(value); }
		}

		/// <summary>Effective today: its EffectiveDate (if it has one) is past, its ExpireDate (if set) is not.</summary>
		public bool IsEffective
		{
			get
			{
				PropertyInfo effective = GetType().GetProperty("EffectiveDate");
				PropertyInfo expire = GetType().GetProperty("ExpireDate");
				DateTime from = effective == null ? DateTime.MinValue : (DateTime)effective.GetValue(this, null);
				DateTime to = expire == null ? DateTime.MinValue : (DateTime)expire.GetValue(this, null);
				return from <= DateTime.Today && (to == DateTime.MinValue || to > DateTime.Today);
			}
		}

		/// <summary>The user the component works for.</summary>
		public WelririxUser UserInfo
		{
			get { return m_User; }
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
		/// <summary>Whether a stored row matches the fields set on this component (NoDataFound when none).</summary>
		public Result CheckInDatabase()
		{
			Dictionary<string, object> wanted = ToRow();
			Result result = Match(wanted);
			// A code typed over a loaded reference names another row: look it up by the fields typed over the
			// stored row of the old key, without that key.
			if (result.IsNoDataFound && KeyValue != 0)
			{
				Dictionary<string, object> stored;
				wanted.Remove(KeyName);
				if (ComponentStore.Table(GetType()).TryGetValue(KeyValue, out stored))
				{
					foreach (KeyValuePair<string, object> field in stored)
					{
						if (Equals(field.Value, wanted.ContainsKey(field.Key) ? wanted[field.Key] : null))
							wanted.Remove(field.Key);
					}
				}
				result = Match(wanted);
			}
			return result;
		}

		/// <summary>Sets the field at the path ("Property" or "Reference.Property") from a value as the user typed it.</summary>
		public Result SetProperty(string path, object value)
		{
			object owner = this;
			string[] names = path.Split('.');
			for (int i = 0; i < names.Length - 1 && owner != null; i++)
			{
				PropertyInfo step = Reflect.Property(owner.GetType(), names[i]);
				owner = step == null ? null : step.GetValue(owner, null);
			}
			PropertyInfo property = owner == null ? null : Reflect.Property(owner.GetType(), names[names.Length - 1]);
			if (property == null || !property.CanWrite)
				return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "No field " + path);
			property.SetValue(owner, ConvertValue(value, property.PropertyType), null);
			return Result.Success;
		}

		internal static object ConvertValue(object value, Type type)
		{
			Type inner = Nullable.GetUnderlyingType(type) ?? type;
			if (value == null || value is DBNull || (value is string && ((string)value).Length == 0 && inner != typeof(string)))
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (inner.IsInstanceOfType(value))
				return value;
			if (inner.IsEnum)
				return Enum.Parse(inner, value.ToString(), true);
			if (inner == typeof(bool) && value is string)
				return (string)value == "Y" || string.Compare((string)value, "true", StringComparison.OrdinalIgnoreCase) == 0;
			return System.Convert.ChangeType(value, inner);
		}

		public virtual Result Add()
		{
			if (KeyIsGenerated)
				KeyValue = ComponentStore.NextKey(GetType());
			else if (ComponentStore.Table(GetType()).ContainsKey(KeyValue))
				return new Result(6011, ResultSeverity.Error, "Record already exists.");
			ComponentStore.Table(GetType())[KeyValue] = ToRow();
			m_IsLoaded = true;
			return SaveChildren();
		}

		public virtual Result Update()
		{
			if (!ComponentStore.Table(GetType()).ContainsKey(KeyValue))
				return new Result((long)AppErrorCodes.NotFound, ResultSeverity.Error, "Record not found.");
			ComponentStore.Table(GetType())[KeyValue] = ToRow();
			return SaveChildren();
		}

		public virtual Result Delete()
		{
			if (ProcessCollectionsRecursively)
			{
				foreach (PropertyInfo property in Children())
				{
					IComponentCollection children = property.GetValue(this, null) as IComponentCollection;
					if (children == null)
						continue;
					foreach (IComponent child in children)
						child.Delete();
				}
			}
			if (!ComponentStore.Table(GetType()).Remove(KeyValue))
				return new Result((long)AppErrorCodes.NotFound, ResultSeverity.Error, "Record not found.");
			m_IsLoaded = false;
			return Result.Success;
		}

		/// <summary>Loads the row of the key afresh: the child collections load again when next read.</summary>
		public virtual Result LoadByKey()
		{
			Dictionary<string, object> row;
			if (!ComponentStore.Table(GetType()).TryGetValue(KeyValue, out row))
				return Result.NoDataFound;
			FromRow(row);
			foreach (PropertyInfo property in Children())
			{
				IOwnedCollection children = property.GetValue(this, null) as IOwnedCollection;
				if (children != null)
					children.Unload();
			}
			return Result.Success;
		}

		public virtual Result LoadByID()
		{
			return LoadByKey();
		}

		/// <summary>Loads the row of the key when the key is set, else the first row that matches every non-default field set.</summary>
		public virtual Result Load()
		{
			if (KeyValue != 0)
				return LoadByKey();
			return Match(ToRow());
		}

		/// <summary>Loads the first row that matches every non-default field wanted (NoDataFound when none is set).</summary>
		private Result Match(Dictionary<string, object> wanted)
		{
			bool any = false;
			foreach (KeyValuePair<string, object> field in wanted)
				any = any || !IsDefault(field.Value);
			if (!any)
				return Result.NoDataFound;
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

		/// <summary>With ProcessCollectionsRecursively, saves the items of the loaded child collections.</summary>
		private Result SaveChildren()
		{
			Result result = Result.Success;
			if (!ProcessCollectionsRecursively)
				return result;
			foreach (PropertyInfo property in Children())
			{
				IOwnedCollection children = (IOwnedCollection)property.GetValue(this, null);
				if (children == null || !((IComponentCollection)children).IsLoaded)
					continue;
				foreach (Component child in (IComponentCollection)children)
				{
					child.SetOwner(this);
					child.ProcessCollectionsRecursively = true;
					// A child never stored is added, whatever (temporary) key it holds.
					result += child.IsLoaded && ComponentStore.Table(child.GetType()).ContainsKey(child.KeyValue) ? child.Update() : child.Add();
				}
			}
			return result;
		}

		/// <summary>Points the first reference of the owner's class at the owner.</summary>
		internal void SetOwner(Component owner)
		{
			foreach (PropertyInfo property in Fields())
			{
				if (IsReference(property) && property.PropertyType.IsAssignableFrom(owner.GetType()))
				{
					property.SetValue(this, owner, null);
					return;
				}
			}
		}

		/// <summary>Whether the first reference of the owner's class points at the owner.</summary>
		internal bool IsOwnedBy(Component owner)
		{
			foreach (PropertyInfo property in Fields())
			{
				if (IsReference(property) && property.PropertyType.IsAssignableFrom(owner.GetType()))
				{
					Component reference = property.GetValue(this, null) as Component;
					return reference != null && reference.KeyValue == owner.KeyValue;
				}
			}
			return false;
		}

		/// <summary>Copies this component and, by the rule, its child collections; references to copied components follow the copies.</summary>
		public Result CloneComponent(CloningRule rule, ref IComponent clone)
		{
			Dictionary<Component, Component> copies = new Dictionary<Component, Component>();
			Component copy = CloneTree(rule, copies);
			Result result = Result.Success;
			foreach (KeyValuePair<Component, Component> pair in copies)
				pair.Value.RepairReferences(copies);
			copy.AddTree(rule, ref result);
			clone = copy;
			return result;
		}

		private Component CloneTree(CloningRule rule, Dictionary<Component, Component> copies)
		{
			Component copy = (Component)Activator.CreateInstance(GetType());
			copy.User = User;
			copy.FromRow(ToRow());
			copy.KeyValue = 0;
			copies[this] = copy;
			foreach (CloningRule childRule in rule.ChildRules)
			{
				PropertyInfo property = GetType().GetProperty(childRule.PropertyName);
				IComponentCollection children = property == null ? null : property.GetValue(this, null) as IComponentCollection;
				IComponentCollection copyChildren = property == null ? null : property.GetValue(copy, null) as IComponentCollection;
				if (children == null || copyChildren == null)
					continue;
				((IOwnedCollection)copyChildren).MarkLoaded();
				foreach (Component child in children)
				{
					if (childRule.Filter == null || childRule.Filter(child))
						copyChildren.Add(child.CloneTree(childRule, copies));
				}
			}
			return copy;
		}

		private void RepairReferences(Dictionary<Component, Component> copies)
		{
			foreach (PropertyInfo property in Fields())
			{
				Component reference = IsReference(property) ? property.GetValue(this, null) as Component : null;
				if (reference == null || reference.KeyValue == 0)
					continue;
				foreach (KeyValuePair<Component, Component> pair in copies)
				{
					if (pair.Key.GetType() == reference.GetType() && pair.Key.KeyValue == reference.KeyValue && pair.Value != this)
					{
						property.SetValue(this, pair.Value, null);
						break;
					}
				}
			}
		}

		private void AddTree(CloningRule rule, ref Result result)
		{
			result += Add();
			foreach (CloningRule childRule in rule.ChildRules)
			{
				PropertyInfo property = GetType().GetProperty(childRule.PropertyName);
				IComponentCollection children = property == null ? null : property.GetValue(this, null) as IComponentCollection;
				if (children == null)
					continue;
				foreach (Component child in children)
					child.AddTree(childRule, ref result);
			}
			result += Update();
		}

		public virtual Result Clear()
		{
			foreach (PropertyInfo property in Children())
			{
				IComponentCollection children = property.GetValue(this, null) as IComponentCollection;
				if (children != null)
					children.Clear();
			}
			foreach (PropertyInfo property in Fields())
			{
				if (IsReference(property))
				{
					// The reference points at no component again; a component it pointed at (maybe shared) stays.
					Type type = ComponentType(property.PropertyType);
					if (type != null && property.GetValue(this, null) != null)
						property.SetValue(this, Activator.CreateInstance(type), null);
				}
				else
				{
					property.SetValue(this, property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : property.PropertyType == typeof(string) ? "" : null, null);
				}
			}
			m_IsLoaded = false;
			return Result.Success;
		}

		/// <summary>Loads the first stored row that meets the conditions.</summary>
		public Result Load(DBOperativeCollection operatives)
		{
			foreach (Component component in ComponentStore.All(GetType()))
			{
				if (operatives.Matches(component))
				{
					FromRow(component.ToRow());
					return Result.Success;
				}
			}
			return Result.NoDataFound;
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

		public Result BeginTransaction()
		{
			return BeginTransaction("");
		}

		public Result CommitTransaction()
		{
			return CommitTransaction("");
		}

		public Result RollBackTransaction()
		{
			return RollBackTransaction("");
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
					property.SetValue(this, value == null && property.PropertyType == typeof(string) ? "" : value, null);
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

		/// <summary>The child collections: properties whose type is a collection.</summary>
		private IEnumerable<PropertyInfo> Children()
		{
			foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (property.CanRead && property.CanWrite && typeof(IComponentCollection).IsAssignableFrom(property.PropertyType))
					yield return property;
			}
		}

		private static bool IsReference(PropertyInfo property)
		{
			return typeof(IComponent).IsAssignableFrom(property.PropertyType) && !typeof(IComponentCollection).IsAssignableFrom(property.PropertyType);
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

	/// <summary>A collection that belongs to a component: it loads its owner's items when first read.</summary>
	internal interface IOwnedCollection
	{
		Component Owner { get; set; }
		void MarkLoaded();
		/// <summary>Drops the items: they load again when next read.</summary>
		void Unload();
	}

	/// <summary>
	/// Base of every collection: Load keeps the rows of its item class that its own rule accepts. A child
	/// collection of a component accepts, by default, the items whose reference of the owner's class is the owner.
	/// </summary>
	public class ComponentCollection<T> : IComponentCollection, IOwnedCollection where T : Component, new()
	{
		#region Private Declarations
		private readonly List<T> m_Items = new List<T>();
		private bool m_IsLoaded;
		private WelririxUser m_User;
		private Component m_Owner;
		private string m_OrderBy;
		private OrderByDirection m_Direction;
		#endregion

		Component IOwnedCollection.Owner
		{
			get { return m_Owner; }
			set { m_Owner = value; }
		}

		void IOwnedCollection.MarkLoaded()
		{
			m_IsLoaded = true;
		}

		void IOwnedCollection.Unload()
		{
			m_Items.Clear();
			m_IsLoaded = false;
		}

		/// <summary>The component this collection belongs to, if any.</summary>
		protected Component Owner
		{
			get { return m_Owner; }
		}

		private List<T> Items
		{
			get
			{
				if (!m_IsLoaded && m_Owner != null && m_Owner.KeyValue != 0)
					Load();
				return m_Items;
			}
		}

		#region Properties
		public WelririxUser User
		{
			get { return m_User; }
			set { m_User = value; }
		}

		public int Count
		{
			get { return Items.Count; }
		}

		public bool IsLoaded
		{
			get { return m_IsLoaded; }
		}

		public T this[int index]
		{
			get { return Items[index]; }
		}
		#endregion

		#region Loading
		/// <summary>The rule of this collection: whether a stored item belongs to it.</summary>
		protected virtual bool Accepts(T item)
		{
			return m_Owner == null || item.IsOwnedBy(m_Owner);
		}

		public void SetOrderBy(string property, OrderByDirection direction)
		{
			m_OrderBy = property;
			m_Direction = direction;
		}

		public virtual Result Load()
		{
			return Load(null);
		}

		public Result LoadByKey()
		{
			return Load();
		}

		public Result LoadByID()
		{
			return Load();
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
			if (m_OrderBy != null)
			{
				PropertyInfo order = typeof(T).GetProperty(m_OrderBy);
				m_Items.Sort(delegate(T first, T second)
				{
					int compare = System.Collections.Comparer.Default.Compare(order.GetValue(first, null), order.GetValue(second, null));
					return m_Direction == OrderByDirection.Ascend ? compare : -compare;
				});
			}
			m_IsLoaded = true;
			return m_Items.Count == 0 ? Result.NoDataFound : Result.Success;
		}
		#endregion

		#region Members
		/// <summary>Adds the item to the collection; the owner saves it with ProcessCollectionsRecursively.</summary>
		public Result Add(IComponent component)
		{
			Items.Add((T)component);
			m_IsLoaded = true;
			return Result.Success;
		}

		public Result Remove(IComponent component)
		{
			Items.Remove((T)component);
			return Result.Success;
		}

		/// <summary>Takes the item with that key out of the collection (the store keeps it).</summary>
		public Result RemoveByKey(int key)
		{
			Items.RemoveAll(delegate(T item) { return item.KeyValue == key; });
			return Result.Success;
		}

		/// <summary>The same, with the key as a component hands it (PrimaryKey).</summary>
		public Result RemoveByKey(object key)
		{
			return RemoveByKey(System.Convert.ToInt32(key));
		}

		/// <summary>The item whose key is the key given.</summary>
		public virtual Result FindByKey(object key, ref IComponent component)
		{
			foreach (T item in Items)
			{
				if (item.KeyValue.ToString() == System.Convert.ToString(key))
				{
					component = item;
					return Result.Success;
				}
			}
			return Result.NoDataFound;
		}

		/// <summary>Holds the items of the other collection.</summary>
		public Result CopyFrom(IComponentCollection other)
		{
			m_Items.Clear();
			foreach (T item in other)
				m_Items.Add(item);
			m_IsLoaded = true;
			return Result.Success;
		}

		/// <summary>Empties the collection and resets what it is loaded by (the properties its class adds).</summary>
		public virtual Result Clear()
		{
			m_Items.Clear();
			m_IsLoaded = false;
			foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (property.DeclaringType != typeof(ComponentCollection<T>) && typeof(ComponentCollection<T>).IsAssignableFrom(property.DeclaringType)
					&& property.CanWrite && (property.PropertyType.IsValueType || property.PropertyType == typeof(string)))
					property.SetValue(this, property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : "", null);
			}
			return Result.Success;
		}

		public IEnumerator GetEnumerator()
		{
			return new List<T>(Items).GetEnumerator();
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

		public Result BeginTransaction()
		{
			return BeginTransaction("");
		}

		public Result CommitTransaction()
		{
			return CommitTransaction("");
		}

		public Result RollBackTransaction()
		{
			return RollBackTransaction("");
		}
		#endregion

		#region As a component
		public bool ProcessCollectionsRecursively { get; set; }

		public bool IsEffective
		{
			get { return true; }
		}

		public object PrimaryKey { get; set; }

		public Result CheckInDatabase()
		{
			return Load();
		}

		public Result SetProperty(string path, object value)
		{
			return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "A collection has no field " + path);
		}

		/// <summary>Adds every item that is not stored yet.</summary>
		public Result Add()
		{
			Result result = Result.Success;
			foreach (T item in Items)
			{
				if (item.KeyValue == 0)
					result += item.Add();
			}
			return result;
		}

		/// <summary>Saves every item.</summary>
		public Result Update()
		{
			Result result = Result.Success;
			foreach (T item in Items)
				result += item.KeyValue == 0 ? item.Add() : item.Update();
			return result;
		}

		/// <summary>Deletes every item.</summary>
		public Result Delete()
		{
			Result result = Result.Success;
			foreach (T item in Items)
				result += item.Delete();
			m_Items.Clear();
			return result;
		}
		#endregion
	}
}
