/*
 * Plays back a camera path stored as an array of view matrices sampled 30 times per second,
 * choosing two neighbouring matrices from the elapsed time and blending them. Elapsed time starts
 * on the first run after construction or Restart, is scaled by SpeedScaler, and can be limited to
 * a PathStartTime–PathEndTime window that either loops or finishes. Position, LookDirection and
 * Target read back from Screen.ViewInverse, so they reflect the last matrices sent to the screen.
 * GameCamera wraps a path camera and switches to a FreeCamera while Space, the left mouse button
 * or the first touch is held.
 */
using System;
using Delta.ContentSystem.Graphics;
using BralaVan;
using Delta.InputSystem;
using Delta.InputSystem.Buttons;
using Delta.InputSystem.Data;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;

namespace Delta.Rendering.Cameras
{
	public class PathCamera : LookAtCamera
	{

		#region Contants

        /// <summary>
        /// Each path matrix covers 1/30 s, so 1.05 s of elapsed time maps to index 31.5.
        /// </summary>
        const float FrameTime = 1.0f / 30.0f;
        /// <summary>
        /// Squared threshold: neighbouring matrices more than 5 units apart are not blended.
        /// </summary>
        const float NoInterpolateDistanceSquared = 25f;

		#endregion

		#region Public Variables

		public Matrix[] pathByMatrices;

		#endregion

		#region Private Variables

		private bool firstFrame = true;
		private long startTime;

		#endregion

		#region Properties

		public bool IsFinished  { get; private set; }
		public bool Loop { get; set; }

		public float SpeedScaler { get; set; }
		public Vector Offset { get; set; }
		public float ZRotation { get; set; }

		public float PathStartTime { get; set; }
		public float PathEndTime { get; set; }

		public override Vector LookDirection {
			get {
				return -Screen.ViewInverse.Front;
			}
			set {
				base.LookDirection = value;
			}
		}

		public override Vector Position {
			get {
				return Screen.ViewInverse.Translation;
			}
			set {
				base.Position = value;
			}
		}

		public override Vector Target {
			get { return Position + LookDirection * 10f; }
			set {
				base.Target = value;
			}
		}

		#endregion

		#region Constructors

		public PathCamera(string cameraName) : base(DefaultLookAtCamPosition, DefaultTargetPosition)
		{
			var cameraData = new CameraData(cameraName);
			pathByMatrices = cameraData.Path != null ? cameraData.Path : new Matrix[]{};
			FOV = MathHelper.DegreeToRadians(cameraData.FieldOfView) / 1.333f;
			// With an empty path InternalRun returns early, so a view is built once here to give
			// the screen matrices a value.
			if (pathByMatrices.Length < 1) {
				Log.Warning("There is no camera path. We can't move any path with at least 1 matrix.");
				UpdateViewMatrix();
				UpdateScreenProperties();
			}

			Offset = Vector.Zero;
			ZRotation = 0f;
			IsFinished = false;

			SpeedScaler = 1f;
			PathStartTime = 0f;
			PathEndTime = 0f;
		}

		/// <summary>
		/// Plays the given path (for example a level's camera path) with the default field of
		/// view.
		/// </summary>
		public PathCamera(Matrix[] setPath) : base(DefaultLookAtCamPosition, DefaultTargetPosition)
		{
			pathByMatrices = setPath ?? new Matrix[]{};
			SpeedScaler = 1f;
			if (pathByMatrices.Length < 1) {
				Log.Warning("There is no camera path. We can't move any path with at least 1 matrix.");
				UpdateViewMatrix();
				UpdateScreenProperties();
			}
		}

		#endregion

		#region Public Methods

		public void Restart()
		{
			IsFinished = false;
			firstFrame = true;
		}

		#endregion

		#region BaseCamera Overrides

		internal override void InternalRun()
		{
			// The clock starts on the first run rather than at construction, so time passed before
			// activation does not skip the start of the path.
			if (firstFrame) {
				firstFrame = false;
				startTime = Time.Milliseconds;
			}

			if (pathByMatrices == null || pathByMatrices.Length == 0) {
				return;
			}
			var pathStartTime = PathStartTime;
			var pathEndTime = PathEndTime;
			var timeSinceStart = (Time.Milliseconds - startTime) / 1000f * SpeedScaler;
			
			// We want to cut out a part of the path and then calculate time values based on full path values
			if (PathStartTime > 0 || PathEndTime > 0) {
				// If this is the end, cut off
				if (!Loop && timeSinceStart >= pathEndTime - pathStartTime) {
					timeSinceStart = pathEndTime;
					IsFinished = true;
				}
				// Omit part of the path from the begining and calculate time for whole path conclusively
				else {
					var loopTime = timeSinceStart % (pathEndTime - pathStartTime);
					timeSinceStart = pathStartTime + loopTime;
				}
			}

			// At 1.05 s the index is 31.5: start 31, end 32 and a blend of 0.5; at an exact index
			// such as 31, start and end are equal.
			var indexTime = timeSinceStart / FrameTime;
			int start = (int)indexTime;
			int end = MathHelper.Ceiling(indexTime);
			
			// This is the fraction: index 31.5 gives 0.5 and index 31.25 gives 0.25.
			var lerpValue = indexTime - start;
			
			// IsFinished is set even when looping. Loop wraps both indices with modulo; otherwise
			// both are held at the last matrix.
			if (end >= pathByMatrices.Length) {
				IsFinished = true;
				if (Loop) {
					start %= pathByMatrices.Length;
					end %= pathByMatrices.Length;
				}
				else {
					start = pathByMatrices.Length - 1;
					end = pathByMatrices.Length - 1;
				}
			}
			
			// A large jump between neighbours is treated as a cut and snaps to the later matrix
			// rather than blending across the gap.
			if ((pathByMatrices[start].Translation - pathByMatrices[end].Translation).LengthSquared > NoInterpolateDistanceSquared) {
				viewMatrix = pathByMatrices[end];
			}
			else {
				Matrix.Lerp(ref pathByMatrices[start], ref pathByMatrices[end], lerpValue, ref viewMatrix);
			}
			
			// ZRotation and the negated Offset are multiplied in front of the path matrix, so they
			// apply on top of the path's own view.
			Matrix rotZ = Matrix.CreateRotationZ(ZRotation);
			Matrix.Multiply(ref rotZ, ref viewMatrix, ref viewMatrix);
			
			Matrix offset = Matrix.CreateTranslation(-Offset);
			Matrix.Multiply(ref offset, ref viewMatrix, ref viewMatrix);

			// UpdateViewMatrix is not called, so the view matrix built from the path is kept and
			// the screen matrices are updated from it.
			UpdateProjectionMatrix();

			UpdateScreenProperties();
			BuildViewFrustum();
		}

		#endregion
	}
	
	public class GameCamera : PathCamera
	{
		#region Private Variables

		FreeCamera freeCamera;
		/// <summary>
		/// 0 means the path is playing and 1 means the free camera is in control.
		/// </summary>
		int cameraMode;

		#endregion

		#region Properties

		public bool InLevelCameraMode {
			get { return cameraMode == 0; }
		}

		#endregion

		#region Constructors

		public GameCamera(Matrix[] setPath) : base(setPath)
		{
			AlwaysNeedsUpdate = true;
			// The FreeCamera constructor makes itself current, so Activate restores this camera as
			// current afterward.
			freeCamera = new FreeCamera(Vector.Zero);
			Activate();
		} 

		#endregion

		#region BaseCamera Overrides

		internal override void InternalRun()
		{
			// Runs only when either this camera or its free camera is current.
			if (!IsActive && !freeCamera.IsActive) {
				return;
			}

			base.InternalRun();

			if (IsLocked) {
				return;
			}

			if (cameraMode == 0) {
				// Activate returns false when the free camera is already current, so the switch
				// happens only once per press.
				if ((Input.Keyboard.GetState(KeyboardButton.Space) == InputState.On
					|| Input.Mouse.GetState(MouseButton.Left) == InputState.On
					|| Input.Touch.GetState(0) == InputState.On)
					&& freeCamera.Activate()) {
					cameraMode = 1;
					FreeCamera.stopMoving = false;
					//for free flight cameraposition set position in degrees (up/down && left/right *-1) 
					freeCamera.Position = Position;
					freeCamera.Target = Target;
					freeCamera.Yaw = 0f;
					// The free camera's pitch and roll are set from the current look direction so
					// that the free flight starts facing the same way as the path.
					freeCamera.Pitch = -MathHelper.Asin(-LookDirection.Z);
					freeCamera.Roll = 90f - MathHelper.Atan(LookDirection.Y, LookDirection.X);
					freeCamera.LookDirection = new Vector(0f, 0f, 1f);
				}
			}
			else {
				// Releasing all three inputs hands control back to the path camera and resets the
				// light.
				if (Input.Keyboard.GetState(KeyboardButton.Space) != InputState.On
					&& Input.Mouse.GetState(MouseButton.Left) != InputState.On
					&& Input.Touch.GetState(0) != InputState.On) {
					Activate();
					cameraMode = 0;

                    Light.Position = Light.Direction = Light.SolvazaTechDemoLightDirection;
                    Light.Direction.Normalize();
                }
			}
		}
		#endregion
	}
}
