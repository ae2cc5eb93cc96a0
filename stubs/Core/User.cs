// Stand-in for the Welririx platform: the signed-in user. Sign-in is the platform's; this user is the administrator.
using System.Collections.Generic;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;

namespace Welririx.Core.Security
{
	public class WelririxUser
	{
		#region Private Declarations
		private const long m_GroupNotFound = 2934001;
		private const long m_ItemNotFound = 2934002;
		private readonly List<string> m_ServerLicenses = new List<string>();
		private readonly DatabaseProvider m_Provider = new DatabaseProvider();
		#endregion

		public string UserName
		{
			get { return "Administrator"; }
		}

		/// <summary>The user's details.</summary>
		public WelririxUser UserInfo
		{
			get { return this; }
		}

		public DatabaseProvider UsersDefaultProvider
		{
			get { return m_Provider; }
		}

		/// <summary>
		/// Whether the site bought the named server licence. Nothing is bought unless a test's own call
		/// says so through PurchaseServerLicense.
		/// </summary>
		public bool HasPurchasedServerLicense(string license)
		{
			return m_ServerLicenses.Contains(license);
		}

		/// <summary>Whether the site holds the named licence: the same purchases.</summary>
		public bool HasLicense(string license)
		{
			return HasPurchasedServerLicense(license);
		}

		/// <summary>For a test's own call only: the site has bought the licence.</summary>
		public void PurchaseServerLicense(string license)
		{
			m_ServerLicenses.Add(license);
		}

		/// <summary>The administrator holds every access right.</summary>
		public bool HasAccess(int accessId)
		{
			return true;
		}

		public DatabaseProvider GetProvider()
		{
			return m_Provider;
		}

		/// <summary>The key of the access group at the path "Group/Group/.../Group".</summary>
		public int GetGroupId(string path, ref Result result)
		{
			AccessGroup group = FindGroup(path.Split('/'), path.Split('/').Length);
			result = group == null ? new Result(m_GroupNotFound, ResultSeverity.Error, "Access group " + path + " not found.") : Result.Success;
			return group == null ? 0 : group.AccessGroupKey;
		}

		/// <summary>The id of the access item at the path "Group/.../Group/Item".</summary>
		public int GetAccessId(string path, ref Result result)
		{
			string[] names = path.Split('/');
			AccessGroup group = FindGroup(names, names.Length - 1);
			if (group == null)
			{
				result = new Result(m_GroupNotFound, ResultSeverity.Error, "Access group of " + path + " not found.");
				return 0;
			}
			AccessItemCollection items = new AccessItemCollection();
			items.Load();
			foreach (AccessItem item in items)
			{
				if (item.AccessGroup.AccessGroupKey == group.AccessGroupKey && item.AccessName == names[names.Length - 1])
				{
					result = Result.Success;
					return item.AccessId;
				}
			}
			result = new Result(m_ItemNotFound, ResultSeverity.Error, "Access item " + path + " not found.");
			return 0;
		}

		/// <summary>Whether the user holds the access item at each path: it must exist, and the administrator holds it.</summary>
		public bool HaveAccRight(params string[] paths)
		{
			foreach (string path in paths)
			{
				Result result = Result.Success;
				if (GetAccessId(path, ref result) == 0)
					return false;
			}
			return true;
		}

		/// <summary>The administrator holds the access item at the path when it exists.</summary>
		public bool HasAccess(IList<string> path)
		{
			Result result = Result.Success;
			return GetAccessId(new List<string>(path).ToArray(), ref result) != 0;
		}

		/// <summary>The names of the groups down to the access item, and the item's own name.</summary>
		public Result GetAccessPath(int accessId, ref IList<string> path)
		{
			AccessItem item = new AccessItem();
			item.AccessId = accessId;
			if (item.LoadByKey().IsNoDataFound)
				return new Result(m_ItemNotFound, ResultSeverity.Error, "Access item " + accessId + " not found.");
			List<string> names = new List<string>();
			names.Add(item.AccessName);
			AccessGroup group = new AccessGroup();
			group.AccessGroupKey = item.AccessGroup.AccessGroupKey;
			while (group.AccessGroupKey > 0 && !group.LoadByKey().IsNoDataFound)
			{
				names.Insert(0, group.AccessGroupName);
				int parent = group.AccessGroupParent.AccessGroupKey;
				group = new AccessGroup();
				group.AccessGroupKey = parent;
			}
			path = names;
			return Result.Success;
		}

		/// <summary>The same, with the path given as its parts: looked up as a whole, a path not found is an item not found.</summary>
		public int GetAccessId(string[] path, ref Result result)
		{
			int accessId = GetAccessId(string.Join("/", path), ref result);
			if (accessId == 0)
				result = new Result(m_ItemNotFound, ResultSeverity.Error, "Access item " + string.Join("/", path) + " not found.");
			return accessId;
		}

		private static AccessGroup FindGroup(string[] names, int count)
		{
			AccessGroupCollection groups = new AccessGroupCollection();
			groups.Load();
			int parent = 0;
			AccessGroup found = null;
			for (int i = 0; i < count; i++)
			{
				found = null;
				foreach (AccessGroup group in groups)
				{
					if (group.AccessGroupName == names[i] && group.AccessGroupParent.AccessGroupKey == parent)
					{
						found = group;
						break;
					}
				}
				if (found == null)
					return null;
				parent = found.AccessGroupKey;
			}
			return found;
		}
	}
}
