// Stand-in for the Welririx platform: the platform's configured data that the module names by number.
using Welririx.Core.AccessControl;

namespace Welririx.Core
{
	internal static class PlatformData
	{
		internal static void Seed()
		{
			AddGroup(5030, "Duplicate Per Status Code", 0, false);
			AddGroup(5031, "Duplicate Per Status Code (Agency)", 5030, true);
		}

		private static void AddGroup(int key, string name, int source, bool isVirtual)
		{
			AccessGroup group = new AccessGroup();
			group.AccessGroupKey = key;
			group.AccessGroupName = name;
			group.SourceGroupKey = source;
			group.IsVirtual = isVirtual;
			ComponentStore.Table(typeof(AccessGroup))[key] = group.ToRow();
		}
	}
}
