/*
 * Vertex buffer whose Dispose, Enable and Disable methods all have empty bodies and change no
 * state.
 */
using System;
using Delta.Graphics.BaseOpenGL;

namespace Delta.Graphics
{
   public class BaseOpenGLVertexBuffer : IDisposable
   {
		public void Dispose()
      { }
		internal void Enable(BaseOpenGLShader shader, String texCoordsTarget)
      { }
		internal void Disable(BaseOpenGLShader shader, String texCoordsTarget)
      { }
   }
}
