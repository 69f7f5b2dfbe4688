using System;
using Delta.ContentSystem.Graphics;
using Delta.ContentSystem.Graphics.Vertices;
using Delta.Graphics.BaseOpenGL;
using OpenTK.Graphics.ES20;

namespace Delta.Graphics.OpenGLES20
{
	/// <summary>
	/// A geometry in an OpenGL ES 2.0 vertex buffer and index buffer (16 bit indices). The data is
	/// uploaded at the first Render and again whenever its HasDataChanged is set; each vertex
	/// element feeds the shader attribute of its type.
	/// </summary>
	internal class OpenGLES20Geometry : BaseOpenGLGeometry
	{
		#region Variables
		/// <summary>
		/// -1 while the buffers are not created.
		/// </summary>
		private int vertexBufferId = -1;
		private int indexBufferId = -1;
		#endregion

		#region Constructor
		public OpenGLES20Geometry(GeometryData setMeshData)
			: base(setMeshData)
		{
		}
		#endregion

		#region Methods
		public override void Render(Shader shader)
		{
			var glShader = shader as BaseOpenGLShader;
			if (glShader == null || Data.NumberOfUsedIndices == 0)
				return;

			if (vertexBufferId == -1)
			{
				GL.GenBuffers(1, ref vertexBufferId);
				GL.GenBuffers(1, ref indexBufferId);
				Data.HasDataChanged = true;
			}
			GL.BindBuffer(All.ArrayBuffer, vertexBufferId);
			GL.BindBuffer(All.ElementArrayBuffer, indexBufferId);
			if (Data.HasDataChanged)
			{
				All usage = Data.IsStatic ? All.StaticDraw : All.DynamicDraw;
				GL.BufferData(All.ArrayBuffer, new IntPtr(Data.NumberOfUsedVertices * Data.Format.LengthInBytes),
					Data.GetVerticesBytes(), usage);
				GL.BufferData(All.ElementArrayBuffer, new IntPtr(Data.NumberOfUsedIndices * sizeof(ushort)),
					Data.Indices, usage);
				Data.HasDataChanged = false;
			}

			VertexElement[] elements = Data.Format.Elements;
			foreach (VertexElement element in elements)
				EnableAttribute(glShader.GetAttribLocation(element.Type), element, Data.Format.LengthInBytes);
			GL.DrawElements(Data.IsLineData ? All.Lines : All.Triangles, Data.NumberOfUsedIndices, All.UnsignedShort,
				IntPtr.Zero);
			foreach (VertexElement element in elements)
			{
				int location = glShader.GetAttribLocation(element.Type);
				if (location >= 0)
					GL.DisableVertexAttribArray(location);
			}
		}

		/// <summary>
		/// Points the attribute at location (-1 when the shader does not use it) to the element:
		/// colours are 4 normalized bytes, uncompressed elements floats, compressed directions 3
		/// normalized signed bytes (and a padding byte), other compressed elements shorts the
		/// shader scales.
		/// </summary>
		private static void EnableAttribute(int location, VertexElement element, int stride)
		{
			if (location < 0)
				return;

			All type = All.Short;
			int components = element.Size / 2;
			bool normalized = false;
			if (element.Type == VertexElementType.Color)
			{
				type = All.UnsignedByte;
				components = 4;
				normalized = true;
			}
			else if (element.IsCompressed == false)
			{
				type = All.Float;
				components = element.Size / 4;
			}
			else if (element.Type == VertexElementType.Normal || element.Type == VertexElementType.Tangent ||
				element.Type == VertexElementType.Binormal || element.Type == VertexElementType.TextureUVW)
			{
				type = All.Byte;
				components = 3;
				normalized = true;
			}
			GL.EnableVertexAttribArray(location);
			GL.VertexAttribPointer(location, components, type, normalized, stride, new IntPtr(element.Offset));
		}

		public override void InvalidateNative()
		{
			vertexBufferId = -1;
			indexBufferId = -1;
		}

		/// <summary>
		/// Deletes the buffers; the next Render creates and fills them again.
		/// </summary>
		public override void Dispose()
		{
			if (vertexBufferId == -1)
				return;
			GL.DeleteBuffers(1, ref vertexBufferId);
			GL.DeleteBuffers(1, ref indexBufferId);
			vertexBufferId = -1;
			indexBufferId = -1;
		}
		#endregion
	}
}
