using System.Collections.Generic;

namespace BralaVan.Dynamic
{
	/// <summary>
	/// Development project output folders whose assemblies may be newer than the loaded ones. A
	/// device has no development projects, so the list stays empty unless one is added.
	/// </summary>
	public static class AssemblyListGenerator
	{
		public static readonly List<AssemblyDevelopmentPaths> DevelopmentProjectPaths =
			new List<AssemblyDevelopmentPaths>();
	}
}
