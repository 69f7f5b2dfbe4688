using Delta.ContentSystem.Graphics.Vertices;
using Delta.ContentSystem.Graphics.ShaderFeatures;
using Delta.Utilities.Helpers;
using OpenTK.Graphics.ES20;
using Delta.Graphics.OpenGLES20;
using Delta.Utilities.Datatypes;

namespace Delta.Graphics.BaseOpenGL
{
	/// <summary>
	/// Holds the native vertex array, vertex buffer and index buffer ids of a vertex array object
	/// together with the used and maximum vertex and index counts.
	/// </summary>
	public class VaoData
	{
		public int NativeVertexArrayID;
		public int NativeVertexBufferID;
		public int NativeIndexBufferID;
		//Will never mix 16/32 bit or change type but must compare as they are not vaild on different shader batches
		public int LastHashCodeVertices;
		public int LastHashCodeIndices;
		public int NumberOfUsedVertices;
		public int NumberOfUsedIndices; //ncrunch: no coverage
		public int CurrentMaxNumberOfVertices;
		public int CurrentMaxNumberOfIndices; //ncrunch: no coverage

		/// <summary>
		/// An id or count of -1 means not yet created or not yet set. The hash codes stay 0 until
		/// something sets them.
		/// </summary>
		public VaoData()
		{
			NativeVertexArrayID = -1;
			NativeVertexBufferID = -1;
			NativeIndexBufferID = -1;
			NumberOfUsedVertices = -1;
			NumberOfUsedIndices = -1; //ncrunch: no coverage
			CurrentMaxNumberOfVertices = -1; //ncrunch: no coverage
			CurrentMaxNumberOfIndices = -1; //ncrunch: no coverage
			LastHashCodeVertices = 0; //ncrunch: no coverage
			LastHashCodeIndices = 0; //ncrunch: no coverage
		}
	}
}
