using System;
using Delta.ContentSystem.Graphics;
using BralaVan;
using Delta.InputSystem;
using Delta.InputSystem.Devices;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Datatypes.Collisions;
using Delta.Utilities.Helpers;

namespace Delta.Rendering.Cameras
{
	/// <summary>
	/// Base for all cameras. Constructing one makes it the current camera, and CameraManager runs
	/// only the current camera each frame.
	/// </summary>
	public abstract class BaseCamera : IDisposable
	{
		protected const float FastMultiplier = 5;
		protected const float SlowMultiplier = 0.2f;
		protected static readonly Vector UpVector = Vector.UnitZ;

		protected Vector position = Vector.Zero;
		protected Vector lookDirection = Vector.Zero;
		protected Vector target = Vector.Zero;
		protected Vector rotation = Vector.Zero;

		//any camera needs a FOV, near plane and a far plane
		protected float distance;
		float fov;
		float nearPlane = 0.45f;
		float farPlane = 120f;	

		protected Matrix projectionMatrix = Matrix.Identity;
		protected Matrix viewMatrix = Matrix.Identity;

		protected Plane[] viewFrustum = new Plane[6];
		protected int[,] vertexLookupTable = new int[6,3];

		public static BaseCamera Current {
			get { return CameraManager.Instance.Current; }
		}

		/// <summary>
		/// Sets the view and projection matrices in the engine screen so that the CameraManager can access it
		/// </summary>
		protected void UpdateScreenProperties()
		{
			// View times projection gives the combined matrix that BuildViewFrustum reads the
			// planes from. ViewInverse is what PathCamera reads its Position and LookDirection
			// back from.
			Matrix.Multiply(ref viewMatrix, ref projectionMatrix, ref Screen.ViewProjection3D);
			Matrix.Invert(ref viewMatrix, ref Screen.ViewInverse);
		}

		/// <summary>
		/// Gets or sets the position of the camera.
		/// </summary>
		/// <value>The position.</value>
		public virtual Vector Position {
			get { return position; }
			set { position = value; }
		}

		/// <summary>
		/// Gets or sets the look direction.
		/// </summary>
		/// <value>The look direction.</value>
		public virtual Vector LookDirection {
			get { return lookDirection; }
			set { lookDirection = value; }
		}

		/// <summary>
		/// Gets or sets the target, the camera is facing.
		/// </summary>
		/// <value>The target.</value>
		public virtual Vector Target {
			get { return target; }
			set { target = value; }
		}

		/// <summary>
		/// Gets or sets the distance from the camera to target.
		/// </summary>
		/// <value>The distance.</value>
		public virtual float Distance {
			get {
				// A stored distance of 0 is reported as 0.0001 so callers never scale or divide by
				// zero. The field itself still holds 0.
				if (distance == 0) {
					return 0.0001f;
				}
				return distance;
			}
			set { distance = value; }
		}

		/// <summary>
		/// Gets or sets the camera rotation. x => yaw; y => pitch
		/// </summary>
		/// <value>The rotation.</value>
		public virtual Vector Rotation {
			get { return rotation; }
			set { rotation = value; }
		}

		public virtual float FOV {
			get { return fov; }
			// The projection is rebuilt at once only for the current camera. An inactive camera
			// picks up the new value in its next InternalRun.
			set {
				fov = value;
				if (IsActive) {
					UpdateProjectionMatrix();
				}
			}
		}

		public float NearPlane {
			get { return nearPlane; }
			set {
				nearPlane = value;
				if (IsActive) {
					UpdateProjectionMatrix();
				}
			}
		}

		public float FarPlane {
			get { return farPlane; }
			set {
				farPlane = value;
				if (IsActive) {
					UpdateProjectionMatrix();
				}
			}
		}

		protected bool AlwaysNeedsUpdate { get; set; }

		public bool IsActive {
			get { return (CameraManager.Instance.Current == this); }
		}

		public bool IsLocked { get; set; }

		/// <summary>
		/// The camera becomes current first, so IsActive is already true inside
		/// UpdateProjectionMatrix. fov must be set before that call because the field starts at 0.
		/// SetupInputCommands is virtual, so an override runs before the derived constructor body.
		/// </summary>
		protected BaseCamera(Vector setPosition)
		{
			CameraManager.Instance.Current = this;
			Screen.OnAdditionalProjectionMatrixChanged = HandleAdditionalProjectionMatrixChanged;
			Position = setPosition;
			fov = MathHelper.DegreeToRadians(60);
			UpdateProjectionMatrix();
			SetupInputCommands();
		}

		void HandleAdditionalProjectionMatrixChanged()
		{
			UpdateProjectionMatrix();
		}

		~BaseCamera()
		{
			Dispose();
		}

		/// <summary>
		/// Removes the camera.
		/// </summary>
		public void Dispose()
		{
			if (CameraManager.Instance.Current == this) {
				CameraManager.Instance.Current = null;
			}
		}

		/// <summary>
		/// Activates the camera.
		/// </summary>
		public virtual bool Activate()
		{
			// Returns true only when the current camera actually changed. GameCamera relies on
			// this to switch modes only once while input stays held.
			if (CameraManager.Instance.Current != this) {
				CameraManager.Instance.Current = this;
				Screen.OnAdditionalProjectionMatrixChanged = HandleAdditionalProjectionMatrixChanged;
				return true;
			}
			return false;
		}

		protected virtual void SetupInputCommands()
		{
		}

		/// <summary>
		/// Updates the projection matrix based on current camera properties
		/// </summary>
		public virtual void UpdateProjectionMatrix()
		{
			// The perspective matrix is rebuilt from scratch and only then multiplied by
			// Screen.AdditionalProjectionMatrix, so that matrix is applied once per rebuild and
			// never accumulates.
			projectionMatrix = Matrix.CreatePerspective(FOV, Screen.AspectRatio, NearPlane, FarPlane);
			Matrix.Multiply(ref projectionMatrix, ref Screen.AdditionalProjectionMatrix, ref projectionMatrix);
			UpdateScreenProperties();
		}

		public virtual void UpdateProjectionOrthoMatrix(float fov)
		{
			// Spans -fov to fov on both axes with a fixed depth range of 1 to 120. NearPlane,
			// FarPlane and the aspect ratio do not affect it.
			projectionMatrix = Matrix.CreateOrthographic(-fov, fov, -fov, fov, 1f, 120f);
			UpdateScreenProperties();
		}

		public Matrix ViewMatrix {
			get { return viewMatrix; }
		}

		/// <summary>
		/// Updates the view matrix based on current camera properties
		/// </summary>
		public virtual void UpdateViewMatrix()
		{
			viewMatrix = Matrix.CreateLookAt(position, position + LookDirection, UpVector);
		}

		/// <summary>
		/// A 6 vector readonly array, containing the 6 planes, built from a view-projection matrix: Left, right, Top, Bottom, Near and Far.
		/// </summary>
		/// <value>The view frust.</value>
		public virtual Plane[] ViewFrustum {
			get { return viewFrustum; }
			private set { viewFrustum = value; }
		}

		public virtual int[,] VertexLookupTable {
			get { return vertexLookupTable; }
			set { vertexLookupTable = value; }
		}

		/// <summary>
		/// Builds the view frustum.
		/// </summary>
		protected virtual void BuildViewFrustum()
		{
			// Each plane is column 4 of the view-projection plus or minus another column. Planes 0
			// and 1 use column 1, planes 2 and 3 use column 3, and planes 4 and 5 use column 2.
			// The planes are not normalized, so only the sign of a plane test is meaningful, not
			// its size.
			var vp = Screen.ViewProjection3D;
			
			viewFrustum[0].Normal.X = (vp.M14 + vp.M11);
			viewFrustum[0].Normal.Y = (vp.M24 + vp.M21);
			viewFrustum[0].Normal.Z = (vp.M34 + vp.M31);
			viewFrustum[0].Distance = (vp.M44 + vp.M41);

			viewFrustum[1].Normal.X = (vp.M14 - vp.M11);
			viewFrustum[1].Normal.Y = (vp.M24 - vp.M21);
			viewFrustum[1].Normal.Z = (vp.M34 - vp.M31);
			viewFrustum[1].Distance = (vp.M44 - vp.M41);

			viewFrustum[2].Normal.X = (vp.M14 + vp.M13);
			viewFrustum[2].Normal.Y = (vp.M24 + vp.M23);
			viewFrustum[2].Normal.Z = (vp.M34 + vp.M33);
			viewFrustum[2].Distance = (vp.M44 + vp.M43);

			viewFrustum[3].Normal.X = (vp.M14 - vp.M13);
			viewFrustum[3].Normal.Y = (vp.M24 - vp.M23);
			viewFrustum[3].Normal.Z = (vp.M34 - vp.M33);
			viewFrustum[3].Distance = (vp.M44 - vp.M43);

			viewFrustum[4].Normal.X = (vp.M14 - vp.M12);
			viewFrustum[4].Normal.Y = (vp.M24 - vp.M22);
			viewFrustum[4].Normal.Z = (vp.M34 - vp.M32);
			viewFrustum[4].Distance = (vp.M44 - vp.M42);

			viewFrustum[5].Normal.X = (vp.M14 + vp.M12);
			viewFrustum[5].Normal.Y = (vp.M24 + vp.M22);
			viewFrustum[5].Normal.Z = (vp.M34 + vp.M32);
			viewFrustum[5].Distance = (vp.M44 + vp.M42);
			
			// Per axis, each entry picks index 0..2 or 3..5 of a six-value box layout, choosing
			// the side that lies farther along the plane normal. A culling test then needs only
			// one corner per plane.
			for(var i = 0; i < 6; i++) {
				// if < 0 then move in opposite direction of the normal vector to maximize the dot product
				vertexLookupTable[i, 0] = viewFrustum[i].Normal.X >= 0 ? 0 : 3;
				vertexLookupTable[i, 1] = viewFrustum[i].Normal.Y >= 0 ? 1 : 4;
				vertexLookupTable[i, 2] = viewFrustum[i].Normal.Z >= 0 ? 2 : 5;
			}
		}

		/// <summary>
		/// This method is run before UpdateViewMatrix
		/// </summary>
		public virtual void Run()
		{
		}

		/// <summary>
		/// This method is run by the CameraManager, you only want override this in derived classes
		/// </summary>
		internal virtual void InternalRun()
		{
			// Run goes first so per-frame changes land before the matrices are built. The
			// projection is rebuilt every frame so aspect ratio changes take effect. The frustum
			// comes last because it reads ViewProjection3D, which UpdateScreenProperties has just
			// written.
			Run();
			UpdateProjectionMatrix();
			UpdateViewMatrix();
			UpdateScreenProperties();
			BuildViewFrustum();
		}
	}
}
