using System;
using System.IO;
using Delta.Utilities.Datatypes;

namespace Delta.ContentSystem.Graphics.Vertices
{
	/// <summary>
	/// One element of a vertex: what it holds, how many bytes it takes and where it starts in the
	/// vertex (Offset, set by its VertexFormat). Uncompressed elements are floats (3 for
	/// positions, directions and TextureUVW, 2 for the others). Compressed elements are shorts:
	/// 2D positions at 16383 a unit, 3D positions at 163.835 a unit with a fourth short, texture
	/// coordinates at 4095.875 a unit, skin indices as they are and skin weights at 32767 for 1;
	/// compressed directions (normal, tangent, binormal, TextureUVW) are three signed bytes at
	/// 127 for 1 and a padding byte. A colour is always 4 bytes, R, G, B, A.
	/// </summary>
	public class VertexElement
	{
		#region Constants
		private const float Position2DScale = 16383.0f;
		private const float Position3DScale = 163.835f;
		private const float UVScale = 4095.875f;
		private const float DirectionScale = 127.0f;
		private const float WeightScale = 32767.0f;
		#endregion

		#region Properties
		public VertexElementType Type { get; private set; }

		public bool IsCompressed { get; private set; }

		/// <summary>
		/// Bytes this element takes in a vertex.
		/// </summary>
		public int Size { get; private set; }

		/// <summary>
		/// Bytes from the start of the vertex to this element.
		/// </summary>
		public int Offset { get; internal set; }

		/// <summary>
		/// 3 for positions in 3D, directions and TextureUVW, 2 for the others (colours aside).
		/// </summary>
		private int ComponentCount
		{
			get
			{
				return Type == VertexElementType.Position3D || IsDirection ? 3 : 2;
			}
		}

		private bool IsDirection
		{
			get
			{
				return Type == VertexElementType.Normal || Type == VertexElementType.Tangent ||
					Type == VertexElementType.Binormal || Type == VertexElementType.TextureUVW;
			}
		}

		/// <summary>
		/// Units a compressed short holds per 1.0 of the value.
		/// </summary>
		private float CompressionScale
		{
			get
			{
				switch (Type)
				{
					case VertexElementType.Position2D:
						return Position2DScale;
					case VertexElementType.Position3D:
						return Position3DScale;
					case VertexElementType.SkinIndices:
						return 1.0f;
					case VertexElementType.SkinWeights:
						return WeightScale;
					default:
						return IsDirection ? DirectionScale : UVScale;
				}
			}
		}
		#endregion

		#region Constructor
		public VertexElement(VertexElementType setType, bool setIsCompressed)
		{
			Type = setType;
			IsCompressed = setIsCompressed;
			if (Type == VertexElementType.Color || (IsCompressed && IsDirection))
				Size = 4;
			else if (IsCompressed)
				Size = Type == VertexElementType.Position3D ? 8 : 4;
			else
				Size = ComponentCount * 4;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Writes the value (X and Y for two component elements). A compressed 3D position of a
		/// mesh with bones gets 1 as its fourth component, so the bone matrices move it; without
		/// bones it is 0.
		/// </summary>
		public void SaveData(BinaryWriter writer, Vector value, bool meshHasBones)
		{
			CheckIsNoColor();
			for (int component = 0; component < ComponentCount; component++)
			{
				float number = component == 0 ? value.X : component == 1 ? value.Y : value.Z;
				if (IsCompressed == false)
					writer.Write(number);
				else if (IsDirection)
					writer.Write((sbyte)Math.Round(Math.Clamp(number, -1.0f, 1.0f) * DirectionScale));
				else
					writer.Write(Compress(number));
			}
			if (IsCompressed && IsDirection)
				writer.Write((byte)0);
			else if (IsCompressed && Type == VertexElementType.Position3D)
				writer.Write(meshHasBones ? Compress(1.0f) : (short)0);
		}

		public void SaveData(BinaryWriter writer, Point value)
		{
			SaveData(writer, new Vector(value.X, value.Y, 0), false);
		}

		/// <summary>
		/// Writes the colour as 4 bytes, each channel 0 to 1 as 0 to 255.
		/// </summary>
		public void SaveData(BinaryWriter writer, Color color)
		{
			if (Type != VertexElementType.Color)
				throw new InvalidOperationException("A colour cannot be stored in the " + Type + " element");
			writer.Write(ToByte(color.R));
			writer.Write(ToByte(color.G));
			writer.Write(ToByte(color.B));
			writer.Write(ToByte(color.A));
		}

		/// <summary>
		/// Reads the value SaveData wrote (Z is 0 for two component elements).
		/// </summary>
		public Vector LoadData(BinaryReader reader, bool meshHasBones)
		{
			CheckIsNoColor();
			var result = Vector.Zero;
			for (int component = 0; component < ComponentCount; component++)
			{
				float number;
				if (IsCompressed == false)
					number = reader.ReadSingle();
				else if (IsDirection)
					number = reader.ReadSByte() / DirectionScale;
				else
					number = reader.ReadInt16() / CompressionScale;
				if (component == 0)
					result.X = number;
				else if (component == 1)
					result.Y = number;
				else
					result.Z = number;
			}
			// The padding byte or fourth component is not part of the value.
			if (IsCompressed && IsDirection)
				reader.ReadByte();
			else if (IsCompressed && Type == VertexElementType.Position3D)
				reader.ReadInt16();
			return result;
		}

		public Point LoadDataAsPoint(BinaryReader reader)
		{
			return new Point(LoadData(reader, false));
		}

		public override string ToString()
		{
			return Type + (IsCompressed ? " (compressed)" : "");
		}

		private short Compress(float number)
		{
			return (short)Math.Round(Math.Clamp(number * CompressionScale, short.MinValue, short.MaxValue));
		}

		private static byte ToByte(float channel)
		{
			return (byte)Math.Round(Math.Clamp(channel, 0.0f, 1.0f) * 255);
		}

		private void CheckIsNoColor()
		{
			if (Type == VertexElementType.Color)
				throw new InvalidOperationException("The colour element holds no vector, use the Color overload");
		}
		#endregion
	}
}
