using Delta.ContentSystem.Graphics;

namespace Delta.Graphics.BaseOpenGL
{
   /// <summary>
   /// A static mesh is generally a bunch of vertices and triangles that get sent
   /// to opengl for rendering.
   /// </summary>
   public abstract class BaseOpenGLGeometry : Geometry
   {
      /// <summary>
      /// Adds nothing beyond the base, so the mesh data passes through unchanged.
      /// </summary>
      public BaseOpenGLGeometry(GeometryData setMeshData)
         : base(setMeshData)
      { }
   }
}
