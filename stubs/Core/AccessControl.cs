// Stand-in for the Welririx platform: access groups (a tree by name) and the access items they hold.
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Core.AccessControl
{
	public interface IAccessGroup : IComponent
	{
		int AccessGroupKey { get; set; }
		string AccessGroupName { get; set; }
		IAccessGroup AccessGroupParent { get; set; }
		int SourceGroupKey { get; set; }
		bool IsVirtual { get; set; }
		bool Display { get; set; }
		Result addAccessGrp(ref int accessId);
		Result UpdateAccessGroup();
		Result DeleteAccessGrp(int accessGroupKey);
	}

	public class AccessGroup : Component, IAccessGroup
	{
		private IAccessGroup m_Parent;

		public int AccessGroupKey { get; set; }
		public string AccessGroupName { get; set; }
		public int SourceGroupKey { get; set; }
		public bool IsVirtual { get; set; }
		public bool Display { get; set; }

		/// <summary>Made when first asked for: a group's parent is a group too.</summary>
		public IAccessGroup AccessGroupParent
		{
			get
			{
				if (m_Parent == null)
					m_Parent = new AccessGroup();
				return m_Parent;
			}
			set { m_Parent = value; }
		}

		/// <summary>Adds the group under its parent, with an access item of the same name in it.</summary>
		public Result addAccessGrp(ref int accessId)
		{
			Result result = Add();
			if (result.IsSuccess)
			{
				AccessItem item = new AccessItem();
				item.AccessName = AccessGroupName;
				item.AccessGroup = this;
				result = item.Add();
				accessId = item.AccessId;
			}
			return result;
		}

		public Result UpdateAccessGroup()
		{
			return Update();
		}

		/// <summary>Deletes the group, the groups under it and their access items.</summary>
		public Result DeleteAccessGrp(int accessGroupKey)
		{
			AccessItemCollection items = new AccessItemCollection();
			items.Load();
			foreach (AccessItem item in items)
			{
				if (item.AccessGroup.AccessGroupKey == accessGroupKey)
					item.Delete();
			}
			AccessGroupCollection groups = new AccessGroupCollection();
			groups.Load();
			foreach (AccessGroup group in groups)
			{
				if (group.AccessGroupParent.AccessGroupKey == accessGroupKey)
					DeleteAccessGrp(group.AccessGroupKey);
			}
			AccessGroup deleted = new AccessGroup();
			deleted.AccessGroupKey = accessGroupKey;
			return deleted.Delete();
		}
	}

	public interface IAccessGroupCollection : IComponentCollection
	{
		Result CopyGroups(int sourceGroupKey, int targetGroupKey, ref int copied);
	}

	public class AccessGroupCollection : ComponentCollection<AccessGroup>, IAccessGroupCollection
	{
		/// <summary>Copies the groups under the source group, with their items, under the target group.</summary>
		public Result CopyGroups(int sourceGroupKey, int targetGroupKey, ref int copied)
		{
			Result result = Load();
			List<AccessGroup> children = new List<AccessGroup>();
			foreach (AccessGroup group in this)
			{
				if (group.AccessGroupParent.AccessGroupKey == sourceGroupKey)
					children.Add(group);
			}
			foreach (AccessGroup child in children)
			{
				AccessGroup copy = new AccessGroup();
				copy.AccessGroupName = child.AccessGroupName;
				copy.AccessGroupParent.AccessGroupKey = targetGroupKey;
				copy.SourceGroupKey = child.AccessGroupKey;
				copy.Display = child.Display;
				int accessId = 0;
				result = copy.addAccessGrp(ref accessId);
				if (result.HasFailed)
					return result;
				copied++;
				result = CopyGroups(child.AccessGroupKey, copy.AccessGroupKey, ref copied);
			}
			return Result.Success;
		}
	}

	public interface IAccessItem : IComponent
	{
		int AccessId { get; set; }
		string AccessName { get; set; }
		IAccessGroup AccessGroup { get; set; }
		int SourceId { get; set; }
		bool GroupPermission { get; set; }
		int AccessNameColumnLength { get; }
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

		/// <summary>How long an access name may be.</summary>
		public int AccessNameColumnLength
		{
			get { return 50; }
		}
	}

	public interface IAccessItemCollection : IComponentCollection
	{
	}

	public class AccessItemCollection : ComponentCollection<AccessItem>, IAccessItemCollection
	{
	}
}
