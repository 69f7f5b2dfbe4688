using System;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Datatypes.Graphics;
using Delta.Graphics.BaseOpenGL;

namespace Delta.Graphics
{
    /// <summary>
    /// The base OpenGL(ES) implementation of a vertex buffer class.
    /// </summary>
    public class BaseOpenGLVertexBuffer : IDisposable
    {
        /// <summary>
        /// Nothing is allocated yet, so disposing has nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Enable and Disable take the shader and texture coordinate target but change no state
        /// yet.
        /// </summary>
        internal void Enable(BaseOpenGLShader shader, string texCoordsTarget)
        {
        }

        internal void Disable(BaseOpenGLShader shader, string texCoordsTarget)
        {
        }
    }
}
