/*
 * Keeps an orthographic camera whose look direction is fixed at (1, 1, -1), so that setting
 * Position or Target recomputes the other one Distance apart along that line. LookDirection
 * ignores writes, and the projection spans the screen resolution in pixels.
 */
using BralaVan;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;

namespace Delta.Rendering.Cameras
{
	public class IsometricCamera : BaseCamera
	{
		Matrix scale;

		#region Properties

		public override Vector Position {
			get { return position; }
			set {
				position = value;
				Target = position + lookDirection * distance;
			}
		}

		public override Vector Target {
			get { return target; }
			set {
				target = value;
				position = target - lookDirection * distance;
			}
		}

		public override float Distance {
			get { return distance; }
			set {
				// Zero and negative values are ignored and leave distance, position and scale
				// unchanged.
				if (value > 0.0f) {
					distance = value;
					position = target - lookDirection * distance;
					// The scale shrinks as distance grows: distance 2 gives 100 / 2 = 50.
					scale = Matrix.CreateScale(100.0f / distance);
				}
			}
		}

		public override Vector LookDirection {
			get { return lookDirection; }
			set { }
		}
		#endregion

		#region Constructors

		public IsometricCamera(Vector setPosition) : base(setPosition)
		{
			lookDirection = new Vector(1f, 1f, -1f);
			Distance = 1.0f;
		}

		#endregion

		#region BaseCamera Overrides
		
		public override void UpdateProjectionMatrix()
		{
			projectionMatrix = Matrix.CreateOrthographic(0, Settings.Resolution.Width, Settings.Resolution.Height, 0, -10000, 1000);
		}

		#endregion
	}
}
