// Stand-in for the Welririx platform: access groups and access items.
using Welririx.Core;

namespace Welririx.Core.AccessControl
{
	public interface IAccessGroup : IComponent
	{
		int AccessGroupKey { get; set; }
		string AccessGroupName { get; set; }
		int SourceGroupKey { get; set; }
		bool IsVirtual { get; set; }
	}

	public class AccessGroup : Component, IAccessGroup
	{
		public int AccessGroupKey { get; set; }
		public string AccessGroupName { get; set; }
		public int SourceGroupKey { get; set; }
		public bool IsVirtual { get; set; }
	}

	public interface IAccessGroupCollection : IComponentCollection
	{
	}

	public class AccessGroupCollection : ComponentCollection<AccessGroup>, IAccessGroupCollection
	{
	}

	public interface IAccessItem : IComponent
	{
		int AccessId { get; set; }
		string AccessName { get; set; }
		IAccessGroup AccessGroup { get; set; }
		int SourceId { get; set; }
		bool GroupPermission { get; set; }
	}

	public class AccessItem : Component, IAccessItem
	{
		protected override string KeyName
		{
			get { return "AccessId"; }
		}

		public int AccessId { get; set; }
		public string AccessName { get; set; }
		public IAccessGroup AccessGroup { get; set; }
		public int SourceId { get; set; }
		public bool GroupPermission { get; set; }
	}

	public interface IAccessItemCollection : IComponentCollection
	{
	}

	public class AccessItemCollection : ComponentCollection<AccessItem>, IAccessItemCollection
	{
	}
}
