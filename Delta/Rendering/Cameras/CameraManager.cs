/*
 * Keeps one lazily created manager whose Current field names the active camera; each module run
 * forwards to that camera's InternalRun and does nothing when none is set.
 */
using BralaVan;
using BralaVan.Dynamic;
using Delta.InputSystem;
using Delta.Utilities.Helpers;

namespace Delta.Rendering.Cameras
{
	public class CameraManager : DynamicModule
	{
		static CameraManager instance;

		public static CameraManager Instance {
			get {
				if (instance == null) {
					instance = new CameraManager();
				}
				return instance;
			}
		}

		public BaseCamera Current;

		public CameraManager()
			: base("CameraManager", typeof(Input))
		{
		}

		public override void Run()
		{
			if (Current != null) {
				Current.InternalRun();
			}
		}
	}
}
