using System.IO;
using Delta.Utilities.Helpers;

namespace Delta.ContentSystem.Graphics.Vertices
{
	/// <summary>
	/// The layout of a vertex: its elements one after another, each at its Offset. Two formats
	/// with the same elements are equal.
	/// </summary>
	public class VertexFormat
	{
		#region Static formats
		/// <summary>
		/// A 3D position and a texture coordinate, 20 bytes.
		/// </summary>
		public static readonly VertexFormat Position3DTextured = new VertexFormat(
			new VertexElement(VertexElementType.Position3D, false), new VertexElement(VertexElementType.TextureUV, false));

		/// <summary>
		/// A 2D position and a texture coordinate, 16 bytes.
		/// </summary>
		public static readonly VertexFormat Position2DTextured = new VertexFormat(
			new VertexElement(VertexElementType.Position2D, false), new VertexElement(VertexElementType.TextureUV, false));
		#endregion

		#region Properties
		public VertexElement[] Elements { get; private set; }

		/// <summary>
		/// Bytes of one vertex.
		/// </summary>
		public int LengthInBytes { get; private set; }
		#endregion

		#region Constructors
		public VertexFormat(params VertexElement[] setElements)
		{
			Elements = setElements;
			foreach (VertexElement element in Elements)
			{
				element.Offset = LengthInBytes;
				LengthInBytes += element.Size;
			}
		}

		/// <summary>
		/// Reads a format that Save wrote.
		/// </summary>
		public VertexFormat(BinaryReader reader)
			: this(LoadElements(reader))
		{
		}
		#endregion

		#region Methods
		/// <summary>
		/// Writes the element count, then the type and the compressed flag of each element.
		/// </summary>
		public void Save(BinaryWriter writer)
		{
			writer.Write(Elements.Length);
			foreach (VertexElement element in Elements)
			{
				writer.Write((int)element.Type);
				writer.Write(element.IsCompressed);
			}
		}

		private static VertexElement[] LoadElements(BinaryReader reader)
		{
			var elements = new VertexElement[reader.ReadInt32()];
			for (int index = 0; index < elements.Length; index++)
				elements[index] = new VertexElement((VertexElementType)reader.ReadInt32(), reader.ReadBoolean());
			return elements;
		}

		/// <summary>
		/// Index of the first element of this type, -1 when there is none.
		/// </summary>
		public int GetElementIndex(VertexElementType type)
		{
			for (int index = 0; index < Elements.Length; index++)
				if (Elements[index].Type == type)
					return index;
			return -1;
		}

		public static bool operator ==(VertexFormat format1, VertexFormat format2)
		{
			if (ReferenceEquals(format1, format2))
				return true;
			if (ReferenceEquals(format1, null) || ReferenceEquals(format2, null) ||
				format1.Elements.Length != format2.Elements.Length)
				return false;
			for (int index = 0; index < format1.Elements.Length; index++)
				if (format1.Elements[index].Type != format2.Elements[index].Type ||
					format1.Elements[index].IsCompressed != format2.Elements[index].IsCompressed)
					return false;
			return true;
		}

		public static bool operator !=(VertexFormat format1, VertexFormat format2)
		{
			return !(format1 == format2);
		}

		public override bool Equals(object obj)
		{
			return this == obj as VertexFormat;
		}

		public override int GetHashCode()
		{
			return LengthInBytes * 31 + Elements.Length;
		}

		/// <summary>
		/// The elements, for example "VertexFormat(Position3D, TextureUV)".
		/// </summary>
		public override string ToString()
		{
			return "VertexFormat(" + StringHelper.WriteArrayData(Elements) + ")";
		}
		#endregion
	}
}
