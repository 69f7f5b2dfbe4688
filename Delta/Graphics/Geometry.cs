using System;
using System.Collections.Generic;
using BralaVan.Dynamic;
using Delta.ContentSystem.Graphics;
using Delta.Utilities.Datatypes;

namespace Delta.Graphics
{
	/// <summary>
	/// A mesh on the graphics device: the vertices and indices of a GeometryData, drawn as
	/// triangles (or lines) with the shader that is in use. Each platform implements it
	/// (OpenGLES20Geometry); Create picks the platform's class.
	/// </summary>
	public abstract class Geometry : IDisposable
	{
		#region Variables
		/// <summary>
		/// Every geometry created, so their native data can be released when the device is
		/// reset.
		/// </summary>
		public static readonly List<Geometry> AllGeometries = new List<Geometry>();
		#endregion

		#region Properties
		/// <summary>
		/// The vertices and indices this geometry draws; changes are uploaded again when its
		/// HasDataChanged is set.
		/// </summary>
		public GeometryData Data { get; private set; }

		/// <summary>
		/// The matrix of each bone of the data as the geometry is posed: the bind pose (identity
		/// matrices) until an animation sets them.
		/// </summary>
		public Matrix[] FinalBoneMatrices;
		#endregion

		#region Constructor
		protected Geometry(GeometryData setData)
		{
			Data = setData;
			FinalBoneMatrices = new Matrix[setData.Bones.Length];
			for (int bone = 0; bone < FinalBoneMatrices.Length; bone++)
				FinalBoneMatrices[bone] = Matrix.Identity;
			AllGeometries.Add(this);
		}
		#endregion

		#region Methods
		/// <summary>
		/// The platform's geometry for the data.
		/// </summary>
		public static Geometry Create(GeometryData data)
		{
			return Factory.Create<Geometry>(data);
		}

		/// <summary>
		/// Draws all used indices of the data with the shader, which must be in use (inside its
		/// Render call).
		/// </summary>
		public abstract void Render(Shader shader);

		/// <summary>
		/// Releases the native vertex and index buffers; the next Render creates them again.
		/// </summary>
		public abstract void Dispose();

		/// <summary>
		/// Forgets the native buffers without releasing them (their device is gone); the next
		/// Render creates them again.
		/// </summary>
		public abstract void InvalidateNative();

		public override string ToString()
		{
			return GetType().Name + "(" + Data + ")";
		}
		#endregion
	}
}
