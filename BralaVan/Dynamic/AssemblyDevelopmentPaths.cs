using System;
using System.IO;
using System.Linq;
using Delta.Utilities.Helpers;

namespace BralaVan.Dynamic
{
	/// <summary>
	/// Where the development build of an assembly lands, to tell when it is newer than the
	/// assembly that is loaded.
	/// </summary>
	public class AssemblyDevelopmentPaths
	{
		public string Name { get; private set; }
		public string OutputDirectory { get; private set; }

		public AssemblyDevelopmentPaths(string setName, string setOutputDirectory)
		{
			Name = setName;
			OutputDirectory = setOutputDirectory;
		}

		/// <summary>
		/// Warns when the development build of assemblyName was written after the loaded one.
		/// </summary>
		public void CheckIfDependencyAssemblyIsUpdated(string assemblyName)
		{
			string developmentFile = Path.Combine(OutputDirectory, assemblyName + ".dll");
			var loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(
				assembly => !assembly.IsDynamic && assembly.GetName().Name == assemblyName);
			if (loaded == null || loaded.Location.Length == 0 || !File.Exists(developmentFile))
				return;
			if (File.GetLastWriteTimeUtc(developmentFile) > File.GetLastWriteTimeUtc(loaded.Location))
				Log.Warning("The development build of " + assemblyName + " is newer than the " +
					"loaded one, restart to use it: " + developmentFile);
		}
	}
}
