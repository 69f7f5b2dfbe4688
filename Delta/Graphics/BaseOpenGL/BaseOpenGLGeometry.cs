using Delta.ContentSystem.Graphics;

namespace Delta.Graphics.BaseOpenGL
{
	/// <summary>
	/// OpenGL VertexBufferObjects can strongly improve performance and can even do skinning on the GPU!
	/// Also sets up all triangles and vertices according to the architecture (WinOpenGL vs OpenGLES20).
	/// </summary>
	public abstract class BaseOpenGLGeometry : Geometry
	{
		/// <summary>
		/// Adds nothing beyond Geometry and passes the mesh data straight to it.
		/// </summary>
		public BaseOpenGLGeometry(GeometryData setMeshData)
			: base(setMeshData)
		{}
	}
}
