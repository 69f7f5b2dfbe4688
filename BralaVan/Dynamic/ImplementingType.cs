/*
 * Holds one implementation candidate: a full type name, an assembly name and a priority, all set
 * once in the constructor, plus a lazily cached last name segment and a debug-only update check
 * run through a matching development path.
 */
namespace BralaVan.Dynamic {
    public class ImplementingType {
        public string TypeName { get; private set; }
        private string shortName;

        public string ShortName {
            get {
                if (shortName == null) {
                    // Computed on first read and cached, e.g. "Delta.Rendering.Cameras.GameCamera"
                    // gives "GameCamera"; a name without dots is returned whole.
                    var splittedTypeName = TypeName.Split('.');
                    shortName = splittedTypeName[splittedTypeName.Length - 1];
                }
                return shortName;
            }
        }
        public int Priority { get; private set; }

		private AssemblyDevelopmentPaths developmentPath;

        internal void CheckIfDependencyAssemblyIsUpdated() {
            if (Settings.Debug.AllowDevelopmentAssemblyUpdating) {
                // The path is looked up by Name equal to AssemblyName and cached once found; if
                // none matches, the search repeats on every call.
                if (developmentPath == null) {
                    foreach (var possibleDevelopmentPath in AssemblyListGenerator.DevelopmentProjectPaths) {
                        if (possibleDevelopmentPath.Name == AssemblyName) {
                            developmentPath = possibleDevelopmentPath;
                            break;
                        }
                    }
                }
                if (developmentPath != null) {
                    developmentPath.CheckIfDependencyAssemblyIsUpdated(AssemblyName);
                }
            }
        }

        public string AssemblyName { get; private set; }

        public ImplementingType(string setTypeName, string setAssemblyName, int setPriority) {
            TypeName = setTypeName;
            AssemblyName = setAssemblyName;
            Priority = setPriority;
        }

        public override string ToString() {
            return "ImplementingType(" + TypeName + ", " + Priority + ")";
        }
    }
}
