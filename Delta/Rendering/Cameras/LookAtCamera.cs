/*
 * Orbits a camera around a target point. The pose is held as yaw in rotation.X, pitch in
 * rotation.Y and a distance, and UpdatePosition turns these into a point on a sphere around
 * Target. Setting Position or Target takes the reverse path, SetPositionValues, which derives the
 * look direction, the distance and the angles from the two points. Each run reads the modifier
 * keys and then mouse and keyboard or touch input to zoom, rotate or reset, unless IsLocked; the
 * base class then rebuilds the matrices.
 */
using BralaVan;
using Delta.InputSystem;
using Delta.InputSystem.Buttons;
using Delta.InputSystem.Devices;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;

namespace Delta.Rendering.Cameras
{
	public class LookAtCamera : BaseCamera
	{

		#region Constants

		protected const float MPS = 100.0f;
		protected const float MouseSpeedFactor = 2.75f;
		const float KeyboardSpeedFactor = 1f;

		const float MinPitchRotation = -89.0f;
		const float MaxPitchRotation = 89.0f;

		#endregion

		#region Private Variables

		Vector defaultPosition;
		Vector defaultTarget;

		#endregion

		#region Properties

		public override Vector Position {
			get { return position; }
			set {
				position = value;
				SetPositionValues();
			}
		}

		public override Vector Target {
			get { return target; }
			set {
				target = value;
				SetPositionValues();
			}
		}

		public override float Distance {
			get { return base.Distance; }
			set {
				base.Distance = value;
				UpdatePosition();
			}
		}

		bool shiftPressed, ctrlPressed;
		/// <summary>
		/// Shift is checked first, so when Shift and Ctrl are both held the slow multiplier 0.2
		/// wins over the fast 5.
		/// </summary>
		protected float SpeedMultiplier {
			get {
				if (shiftPressed) return SlowMultiplier;
				if (ctrlPressed) return FastMultiplier;
				return 1;
			}
		}
		static float MoveSpeed { get { return MPS * Time.Delta; } }

		#endregion

		#region Constructors

		public LookAtCamera(Vector setPosition) : this(setPosition, DefaultTargetPosition) { }

		/// <summary>
		/// The base constructor has already run the virtual Position setter while target was still
		/// zero; assigning target and calling SetPositionValues again replaces those values.
		/// </summary>
		public LookAtCamera(Vector setPosition, Vector setTarget) : base(setPosition)
		{
			target = setTarget;
			SetPositionValues();
			defaultPosition = setPosition;
			defaultTarget = setTarget;
		}

		#endregion

		#region BaseCamera Overrides
		
		public static readonly Vector DefaultLookAtCamPosition = new Vector(0f, -5f, 5f);
		public static readonly Vector DefaultTargetPosition = Vector.Zero;

		internal override void InternalRun()
		{
			if (!IsLocked) {
				shiftPressed = Input.Keyboard.GetState(KeyboardButton.LeftShift) == InputState.On ||
					Input.Keyboard.GetState(KeyboardButton.RightShift) == InputState.On;
				ctrlPressed = Input.Keyboard.GetState(KeyboardButton.ControlKey) == InputState.On;

				if (Input.ActiveDevice == DeviceType.Mouse || Input.ActiveDevice == DeviceType.Pointer) {
					UpdateMouseInput();
				}
				else if (Input.ActiveDevice == DeviceType.Touch) {
					UpdateTouchInput();
				}
			}

			base.InternalRun();
		}

		public override void UpdateViewMatrix()
		{
			viewMatrix = Matrix.CreateLookAt(Position, Target, UpVector);
		}

		#endregion

		#region Methods

		protected override void SetupInputCommands()
		{
			base.SetupInputCommands();
		}

		public void Zoom(bool zoomIn, bool respectFPS)
		{
			// The step is 10% of the distance, with the distance floored at 0.1: at distance 10
			// with no modifier and respectFPS false, add = 10 * 0.1 = 1. The step is then capped
			// at 100000 * Time.Delta.
			var add = MathHelper.Max(Distance, 0.1f) * 0.1f * SpeedMultiplier * (respectFPS ? Time.Delta * 10 : 1);
			if (add > 100000f * Time.Delta) {
				add = 100000f * Time.Delta;
			}
			// The Distance setter calls UpdatePosition, so the camera moves along its current
			// orbit direction toward or away from the target.
			Distance += zoomIn? -add : add;
		}

		public void RotateHorizontal(bool left, bool respectFPS)
		{
			// With respectFPS and Time.Delta 0.016, a key held with no modifier turns the camera
			// by 5 * 0.16 = 0.8 per frame.
			rotation.X += 5 * (left ? -SpeedMultiplier : SpeedMultiplier) * (respectFPS ? Time.Delta * 10 : 1);
			UpdatePosition();
		}

		public void RotateVertical(bool up, bool respectFPS)
		{
			rotation.Y += 5 * (up ? SpeedMultiplier : -SpeedMultiplier) * (respectFPS ? Time.Delta * 10 : 1);
			UpdatePosition();
		}

		public void ResetCamera()
		{
			position = defaultPosition;
			target = defaultTarget;
			SetPositionValues();
			UpdatePosition();
		}

		void UpdateMouseInput()
		{
			var mouse = Input.Mouse;
			// Zoom in/out with scrollwheel or +/- keys
			if (Input.Mouse.ScrollWheelDelta != 0) {
				Zoom(Input.Mouse.ScrollWheelDelta > 0, false);
			}
			
			if (Input.Keyboard.GetState(KeyboardButton.Add) == InputState.On) {
				Zoom(true, true);
			}

			if (Input.Keyboard.GetState(KeyboardButton.Subtract) == InputState.On) {
				Zoom(false, true);
			}

			// Rotate with arrow keys
			if (Input.Keyboard.GetState(KeyboardButton.Up) == InputState.On) {
				RotateVertical(true, true);
			}

			if (Input.Keyboard.GetState(KeyboardButton.Down) == InputState.On) {
				RotateVertical(false, true);
			}

			if (Input.Keyboard.GetState(KeyboardButton.Left) == InputState.On) {
				RotateHorizontal(true, true);
			}

			if (Input.Keyboard.GetState(KeyboardButton.Right) == InputState.On) {
				RotateHorizontal(false, true);
			}

			// Reset camera with delete key
			if (Input.Keyboard.GetState(KeyboardButton.Delete) == InputState.On) {
				ResetCamera();
			}
			
			// Rotate with right mouse button hold
			if (mouse.GetState(MouseButton.Right) == InputState.On) {
				// Dragging rotates only while Shift is held, which also makes SpeedMultiplier the
				// slow 0.2 here.
				if (Input.Keyboard.GetState(KeyboardButton.LeftShift) == InputState.On
				    || Input.Keyboard.GetState(KeyboardButton.RightShift) == InputState.On) {
					var posDiff = mouse.Position - mouse.LastFramePosition;

					if (posDiff != Point.Zero) {
						rotation.X -= MPS * posDiff.X * MouseSpeedFactor * SpeedMultiplier;
						rotation.Y += MPS * posDiff.Y * MouseSpeedFactor * SpeedMultiplier;
						UpdatePosition();
					}
				}
			}
		}

		void UpdateTouchInput()
		{
			var touch = Input.Touch;
			if (touch.GetState(0) == InputState.On) {
				var data = touch.ActiveButtons[0];
				var posDiff = data.Position - data.LastFramePosition;

				if (posDiff != Point.Zero) {
					// Touch drags rotate without any modifier key; SpeedMultiplier still applies
					// the modifier keys read this run.
					rotation.X -= MPS * posDiff.X * MouseSpeedFactor * SpeedMultiplier;
					rotation.Y += MPS * posDiff.Y * MouseSpeedFactor * SpeedMultiplier;
					UpdatePosition();
				}
			}
		}

		protected void UpdatePosition()
		{
			// Pitch is kept within -89 to 89 before the offset is rotated, so repeated key or drag
			// input cannot push it past that range.
			rotation.Y = MathHelper.Clamp(rotation.Y, MinPitchRotation, MaxPitchRotation);

			var rotationMatrix = Matrix.Identity;
			// rotation.Y tilts about X and rotation.X turns about the Z up axis. The offset (0,
			// Distance, 0) is rotated and added to Target: with both angles zero, Distance 5 and
			// Target at the origin, the position is (0, 5, 0).
			var rotationMatrixY = Matrix.CreateRotationX(rotation.Y);
			var rotationMatrixX = Matrix.CreateRotationZ(rotation.X);
			
			Matrix.Multiply(ref rotationMatrixY, ref rotationMatrixX, ref rotationMatrix);
			var vector = new Vector(0, Distance, 0);
			position = Target + Vector.TransformNormal(vector, rotationMatrix);
		}

		void SetPositionValues()
		{
			// base.Position reads the stored position field. For a position (0, -5, 5) and target
			// (0, 0, 0), the vector is (0, 5, -5) with length about 7.07, giving a look direction
			// of (0, 0.707, -0.707) and rotation.Y = Asin(0.707).
			var newVector = Target - base.Position;
			var distance = newVector.Length;
			LookDirection = newVector / distance;

			base.Distance = distance;
			rotation.Y = MathHelper.Asin(-LookDirection.Z);
			rotation.X = -MathHelper.Atan(-LookDirection.X, -lookDirection.Y);
		}

		#endregion
	}
}
