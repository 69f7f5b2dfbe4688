/*
 * Flies a camera from drag input: while the first touch or the left mouse button is held, drag
 * deltas turn the camera and it also drifts forward along its look direction. Each run rebuilds a
 * rotation matrix from Pitch, Yaw and Roll, derives the look, up and right axes from it, then lets
 * the base class rebuild the projection, view and screen matrices and the frustum. The static
 * stopMoving flag, shared by every instance, sends drags to the light's direction instead and
 * stops the drift.
 */
using BralaVan;
using Delta.InputSystem;
using Delta.InputSystem.Buttons;
using Delta.InputSystem.Devices;
using Delta.Utilities.Datatypes;

namespace Delta.Rendering.Cameras
{
	public class FreeCamera : BaseCamera
	{
		#region Constants

		const float MPS = 100.0f;
		const float MouseSpeedFactor = 2.75f;
		const float KeyboardSpeedFactor = 1f;

		const float MinPitchRotation = -89.0f;
		const float MaxPitchRotation = 89.0f;

		#endregion

		#region Private Variables

		Matrix rotationMatrix;

		#endregion

		#region Properties

		public float Pitch { get; set; }
		public float Yaw { get; set; }
		public float Roll { get; set; }

		/// <summary>
		/// These auto-properties store their own values instead of the base fields; the base
		/// constructor's Position assignment already lands here because the property is virtual.
		/// </summary>
		public override Vector Position { get; set; }
		public override Vector LookDirection { get; set; }

		/// <summary>
		/// Recomputed each run from the rotation matrix; the Move methods and UpdateViewMatrix read
		/// them, so movement follows the orientation from the most recent run.
		/// </summary>
		Vector UpDirection { get; set; }
		Vector RightDirection { get; set; }

		#endregion

		#region Constructors

		public FreeCamera(Vector setPosition) : base(setPosition)
		{
			LookDirection = Vector.UnitY;
			UpDirection = UpVector;
			RightDirection = Vector.UnitX;
		}

		#endregion

		#region Public Methods

		public void MoveUp(float moveVelocity)
		{
			Position += UpDirection * moveVelocity;
		}

		public void MoveDown(float moveVelocity)
		{
			Position -= UpDirection * moveVelocity;
		}

		public void MoveRight(float moveVelocity)
		{
			Position += RightDirection * moveVelocity;
		}

		public void MoveLeft(float moveVelocity)
		{
			Position -= RightDirection * moveVelocity;
		}

		public void MoveForward(float moveVelocity)
		{
			Position += LookDirection * moveVelocity;
		}

		public void MoveBackward(float moveVelocity)
		{
			Position -= LookDirection * moveVelocity;
		}

		public override void UpdateViewMatrix()
		{
			viewMatrix = Matrix.CreateLookAt(Position, Position + LookDirection, UpDirection);
		}

		#endregion

		#region BaseCamera Overrides

		public static readonly Vector DefaultLookAtCamPosition = new Vector(0f, -5f, 5f);
		public static readonly Vector DefaultTargetPosition = Vector.Zero;

		/// <summary>
		/// Static, so setting it affects every FreeCamera at once; while true, drags rotate the
		/// light and the forward drift stops.
		/// </summary>
		public static bool stopMoving = false;

		internal override void InternalRun()
		{
			var touch = Input.Touch;
			var mouse = Input.Mouse;
			if (Input.ActiveDevice == DeviceType.Touch) {
				if (touch.GetState(0) == InputState.On) {
					var data = touch.ActiveButtons[0];
					var posDiff = data.Position - data.LastFramePosition;

					if (posDiff != Point.Zero) {
						if (!stopMoving) {
							// A drag of 1 unit in X adds 100 * 1 * 2.75 = 275 to Roll, and a drag
							// of 1 unit in Y subtracts the same amount from Pitch.
							Roll += MPS * posDiff.X * MouseSpeedFactor;
							Pitch -= MPS * posDiff.Y * MouseSpeedFactor;
						}
						else {
							Light.RotateDirection(posDiff * MPS * MouseSpeedFactor);
						}
					}

					if (!stopMoving) {
						// The drift is 2.5 units per second for touch and 4.0 for the mouse,
						// because both are scaled by the frame's Time.Delta.
						Position += LookDirection * 2.5f * Time.Delta;
					}
				}
			}
			else {
				if (mouse.GetState(MouseButton.Left) == InputState.On) {
					var posDiff = mouse.Position - mouse.LastFramePosition;

					if (posDiff != Point.Zero) {
						if (!stopMoving) {
							Roll += MPS * posDiff.X * MouseSpeedFactor;
							Pitch -= MPS * posDiff.Y * MouseSpeedFactor;
						}
						else {
							Light.RotateDirection(posDiff * MPS * MouseSpeedFactor);
						}
					}

					if (!stopMoving) {
						Position += LookDirection * 4.0f * Time.Delta;
					}
				}
			}

			// Pitch turns about X, Yaw about Y and the negated Roll about Z, combined in that
			// order; the axes below are the unit Y, up and X vectors passed through that matrix.
			rotationMatrix = Matrix.Identity;
			
			var pitchRotationMatrix = Matrix.CreateRotationX(Pitch);
			var yawRotationMatrix = Matrix.CreateRotationY(Yaw);
			var rollRotationMatrix = Matrix.CreateRotationZ(-Roll);
			
			Matrix.Multiply(ref pitchRotationMatrix, ref yawRotationMatrix, ref rotationMatrix);
			Matrix.Multiply(ref rotationMatrix, ref rollRotationMatrix, ref rotationMatrix);
			
			LookDirection = Vector.TransformNormal(Vector.UnitY, rotationMatrix);
			UpDirection = Vector.TransformNormal(UpVector, rotationMatrix);
			RightDirection = Vector.TransformNormal(Vector.UnitX, rotationMatrix);
			
			// The base run calls Run, UpdateProjectionMatrix, this class's UpdateViewMatrix (which
			// uses the rotated UpDirection), UpdateScreenProperties and BuildViewFrustum, so the
			// axes must be set before this call.
			base.InternalRun();
		}

		#endregion
	}
}
