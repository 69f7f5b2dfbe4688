/*
 * Holds one mesh as raw vertex bytes in a MemoryStream, laid out by a VertexFormat, plus a ushort
 * index array, and tracks used counts apart from capacity. The setters seek to a vertex and write
 * each element through the shared writer. The getters seek and read through the shared reader, so
 * the stream position is shared state and every access seeks first. Static data starts with every
 * vertex and index counted as used; dynamic data starts at zero, grows through the AddNumberOfUsed
 * methods, can absorb static meshes through AddMeshGeometry, and is frozen by SwitchToStaticData.
 * Save and Load use a versioned binary layout, and static factories build primitive shapes.
 */
using System;
using System.IO;
using Delta.ContentSystem.Graphics.Vertices;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Datatypes.Collisions;
using Delta.Utilities.Helpers;
using Delta.Utilities.Testing;
using Buffer = System.Buffer;

namespace Delta.ContentSystem.Graphics
{
	/// <summary>
	/// Capacity lives in MaxNumberOfVertices and Indices.Length, while the amounts actually filled
	/// live in numberOfUsedVerticesInternal and NumberOfUsedIndices; hashing, saving and bounds use
	/// the used counts.
	/// </summary>
	public class GeometryData : ISaveBinary
	{
		/// <summary>
		/// Load accepts this version and the one before it (1), which differs only by lacking the
		/// trailing bone section.
		/// </summary>
		private const int VersionNumber = 2;

		/// <summary>
		/// Built on first access from CreateBox with size 1 and cached in defaultCubeMesh, so every
		/// caller gets the same instance and changes made through one caller are seen by all.
		/// </summary>
		public static GeometryData DefaultCube
		{
			get
			{
				if (defaultCubeMesh == null)
				{
					defaultCubeMesh = CreateBox(VertexFormat.Position3DTextured, 1);
				}
				return defaultCubeMesh;
			}
		}
		private static GeometryData defaultCubeMesh;
		public string Name { get; private set; }
		/// <summary>
		/// Capacity in vertices; the stream length is always this times VertexDataLengthInBytes
		/// after construction or growth.
		/// </summary>
		public int MaxNumberOfVertices { get; private set; }
		public int NumberOfUsedVertices { get { return numberOfUsedVerticesInternal; } }
        public VertexFormat Format { get; private set; }
		/// <summary>
		/// Gets the size of the vertex data for a single vertex in bytes.
		/// </summary>
		public int VertexDataLengthInBytes { get; private set; }
        /// <summary>
        /// Its length is passed as a flag to every vector SaveData and LoadData call, so vertices
        /// written before Bones is filled are encoded with the flag false and later reads use
        /// whatever the flag is then.
        /// </summary>
        public BoneData[] Bones = new BoneData[0];

		/// <summary>
		/// Both writer and reader wrap the same stream, so any read or write moves the position the
		/// other one sees.
		/// </summary>
		public BinaryWriter writer;
		public BinaryReader reader;
		private int numberOfUsedVerticesInternal;

		/// <summary>
		/// Within this class only ResetUsedVerticesAndIndices changes it, setting it to false.
		/// </summary>
		public bool HasDataChanged = true;
		public ushort[] Indices;
		public int NumberOfUsedIndices;

		/// <summary>
		/// Gets or sets if the indices should be flipped.
		/// </summary>
		public bool FlippedIndices { get; set; }

		public bool IsStatic { get; private set; }

		public bool IsLineData { get; private set; }

		public bool IsSky { get; private set; }

		/// <summary>
		/// Divides the whole index array length, not NumberOfUsedIndices, by three; 36 indices give
		/// 12 polygons, and unfilled capacity is counted too.
		/// </summary>
		public int PolygonCount { get { return Indices.Length / 3; } }

		public BoundingBox BoundingBox
		{
			get
			{
				// Static data reuses the stored box unless its Max is exactly the zero vector; a
				// zero Max is treated as not yet computed, so such a box is rebuilt on every call.
				if (IsStatic && (boundingBox.Max.X != 0 || boundingBox.Max.Y != 0 || boundingBox.Max.Z != 0))
				{
					return boundingBox;
				}

				// Reads every used vertex through GetPosition, which moves the shared stream
				// position; with zero used vertices an empty array is passed to
				// BoundingBox.Create.
				Vector[] positions = new Vector[numberOfUsedVerticesInternal];
				for (int i = 0; i < numberOfUsedVerticesInternal; i++)
				{
					positions[i] = GetPosition(i);
				}
				boundingBox = BoundingBox.Create(positions);
				return boundingBox;
			}
		}

		private BoundingSphere sphere = new BoundingSphere(Vector.Zero, 0);
		public BoundingSphere BoundingSphere
		{
			get
			{
				// Dynamic data recomputes the sphere from BoundingBox on each access; static data
				// computes it once and keeps it while its radius is nonzero.
				if (!IsStatic || sphere.Radius == 0)
				{
					sphere = BoundingBox.ToBoundingSphere();
				}
				return sphere;
			}
		}

		/// <summary>
		/// Either the box passed to the constructor or the last one computed by the BoundingBox
		/// getter.
		/// </summary>
		private BoundingBox boundingBox;

		/// <summary>
		/// This will store the data of the vertices and support the above functions in a quite memory-space-efficient way.
		/// </summary>
		private MemoryStream stream;

		public byte CheckFirstPlaneId { get; set; }

		/// <summary>
		/// Chains with a zero box, which the BoundingBox getter treats as uncomputed, so the first
		/// access derives it from the positions.
		/// </summary>
		public GeometryData(string setName, int setMaxNumberOfVertices, VertexFormat setVertexFormat, int setNumberOfIndices, bool setIsStaticData, bool setIsLineData)
			: this(setName, setMaxNumberOfVertices, setVertexFormat, setNumberOfIndices, setIsStaticData, setIsLineData, new BoundingBox(Vector.Zero, Vector.Zero))
		{
		}

		public GeometryData(string setName, int setMaxNumberOfVertices, VertexFormat setVertexFormat, int setNumberOfIndices, bool setIsStaticData, bool setIsLineData, BoundingBox setBoundingBox)
		{
			Name = setName;

			IsStatic = setIsStaticData;

			IsLineData = setIsLineData;

			// A case-sensitive substring test on the name; a null name throws here.
			IsSky = Name.Contains("Sky");

			Format = setVertexFormat;

			VertexDataLengthInBytes = Format.LengthInBytes;

			MaxNumberOfVertices = setMaxNumberOfVertices;
			// Static geometry counts every slot as used from the start, so factories can fill
			// vertices by index without calling AddNumberOfUsedVertices; dynamic geometry starts
			// empty.
			numberOfUsedVerticesInternal = setIsStaticData ? MaxNumberOfVertices : 0;

			// Example: 24 vertices of 32 bytes each reserve 768 bytes.
			stream = new MemoryStream(MaxNumberOfVertices * VertexDataLengthInBytes);
			// Setting the length to the capacity makes every vertex slot addressable for Seek and
			// Write and gives GetBuffer a zero-filled array of full size.
			stream.SetLength(stream.Capacity);
			writer = new BinaryWriter(stream);
			reader = new BinaryReader(stream);

			Indices = new ushort[setNumberOfIndices];
			// Static index arrays count as fully used, matching the vertex rule above.
			NumberOfUsedIndices = setIsStaticData ? setNumberOfIndices : 0;

			boundingBox = setBoundingBox;
		}

		public GeometryData(BinaryReader dataReader)
		{
			Load(dataReader);
			// IsSky is set after Load because Name only exists once it has been read.
			IsSky = Name.Contains("Sky");
		}

		public byte[] GetVerticesBytes()
		{
			// Returns the stream's underlying array rather than a copy; it covers the whole
			// capacity, not only used vertices, and growth through SetLength can replace it with a
			// new array.
			return stream.GetBuffer();
		}

		public void AddNumberOfUsedVertices(int numberOfNewVerticesWeWantToAdd)
		{
			numberOfUsedVerticesInternal += numberOfNewVerticesWeWantToAdd;
			// The capacity doubles until it fits, so adding 10 vertices to a limit of 4 gives 8
			// and then 16. A limit of zero grows to 1 first.
			while (numberOfUsedVerticesInternal > MaxNumberOfVertices)
			{
				MaxNumberOfVertices += Math.Max(MaxNumberOfVertices, 1);
				// SetLength keeps the existing vertex bytes and zero-fills the added tail.
				stream.SetLength(MaxNumberOfVertices * VertexDataLengthInBytes);
			}
		}

		public void AddNumberOfUsedIndices(int numberOfNewIndicesWeWantToAdd)
		{
			NumberOfUsedIndices += numberOfNewIndicesWeWantToAdd;
			// Each step doubles the index array; an empty array (Length 0) grows to 1 first.
			while (NumberOfUsedIndices > Indices.Length)
			{
				// ResizeIndices copies the current entries, so indices already written survive
				// each doubling.
				ResizeIndices(Math.Max(Indices.Length * 2, 1));
			}
		}

		/// <summary>
		/// Moves the used count without growing anything, so the caller must already have room; the
		/// count can pass MaxNumberOfVertices here.
		/// </summary>
		internal void AddNumberOfUsedVerticesFast(int newVertices)
		{
			numberOfUsedVerticesInternal += newVertices;
		}

		/// <summary>
		/// Like the fast vertex variant, this neither grows the stream nor resizes Indices.
		/// </summary>
		internal void AddNumberOfUsedVerticesAndIndicesFast(int newVertices, int newIndices)
		{
			numberOfUsedVerticesInternal += newVertices;
			NumberOfUsedIndices += newIndices;
		}

		public void ResizeIndices(int newSize)
		{
			// Only growth is allowed; an equal size passes and still reallocates and copies the
			// array.
			if (newSize < Indices.Length)
			{
				throw new ArgumentOutOfRangeException("newSize=" + newSize + " must be bigger than existing indices length=" + Indices.Length);
			}

			var temporaryIndices = new ushort[newSize];
			for (int index = 0; index < Indices.Length; index++)
			{
				temporaryIndices[index] = Indices[index];
			}
			Indices = temporaryIndices;
		}

		public int GetIndicesHashCode()
		{
			// Seeded with the used count; for each used index the hash is multiplied by 65537 and
			// XORed with the index, wrapping on overflow in the default unchecked context.
			// Example: one index 5 gives 1 × 65537 = 65537, XOR 5 = 65540.
			int hash = NumberOfUsedIndices;
			for (int i = 0; i < NumberOfUsedIndices; i++)
			{
				hash *= 65537;
				hash ^= Indices[i];
			}
			return hash;
		}

		public int GetVerticesHashCode()
		{
			var dataBuffer = stream.GetBuffer();
			// An empty backing array returns 0 before any hashing.
			if (dataBuffer == null || dataBuffer.Length == 0)
			{
				return 0;
			}

			// Only the bytes of used vertices are hashed, so unused capacity and stale tail bytes
			// do not affect the result.
			var usedDataBuffer = NumberOfUsedVertices * VertexDataLengthInBytes;
			int start = 0;
			// Same scheme as the index hash with 257 per byte; a single used byte of 3 gives 1 ×
			// 257 = 257, XOR 3 = 258. With zero used vertices the seed 0 is returned.
			int hash = usedDataBuffer;
			for (int i = start; i < usedDataBuffer; i++)
			{
				hash *= 257;
				hash ^= dataBuffer[i];
			}

			return hash;
		}

		public void ResetUsedVerticesAndIndices()
		{
			// Capacity and the old vertex bytes stay in place; only the counts and the stream
			// position go back to zero, so later writes overwrite the old data.
			numberOfUsedVerticesInternal = 0;
			stream.Seek(0, SeekOrigin.Begin);
			NumberOfUsedIndices = 0;
			HasDataChanged = false;
		}

		public void SetVertexData(int vertexIndex, Vector position, Point uv)
		{
			// Uses white, zero normal and tangent, and zero skin values for the elements the
			// caller does not give.
			SetVertexData(vertexIndex, position, uv, Color.White, Vector.Zero, Vector.Zero);
		}

		public void SetVertexData(int vertexIndex, Vector position, Point uv, Color color, Vector normal, Vector tangent)
		{
			SetVertexData(vertexIndex, position, uv, color, normal, tangent, Point.Zero, Point.Zero);
		}

		/// <summary>
		/// The index is checked against capacity, not the used count, so writing a vertex does not
		/// make it used; dynamic callers must also advance the count for getters and Save to see
		/// it.
		/// </summary>
		public void SetVertexData(int vertexIndex, Vector position, Point uv, Color color, Vector normal, Vector tangent, Point skinWeights, Point skinIndices)
		{
			if (vertexIndex < 0 || vertexIndex >= MaxNumberOfVertices)
			{
				throw new IndexOutOfRangeException("vertexIndex=" + vertexIndex + " is invalid, we only have " + MaxNumberOfVertices + " vertices!");
			}

			// Elements are then written one after another from the vertex start, so the bytes each
			// SaveData writes must match the element offsets that the getters seek to.
			stream.Seek(vertexIndex * VertexDataLengthInBytes, SeekOrigin.Begin);
			for (int i = 0; i < Format.Elements.Length; i++)
			{
				switch (Format.Elements[i].Type)
				{
					case VertexElementType.Position2D:
					case VertexElementType.Position3D:
						Format.Elements[i].SaveData(writer, position, Bones.Length > 0);
						break;
					case VertexElementType.Normal:
						Format.Elements[i].SaveData(writer, normal, Bones.Length > 0);
						break;
					case VertexElementType.Tangent:
						Format.Elements[i].SaveData(writer, tangent, Bones.Length > 0);
						break;
					case VertexElementType.Binormal:
						// The binormal is derived as tangent × normal; tangent UnitX with normal
						// UnitZ gives (0, -1, 0).
						Format.Elements[i].SaveData(writer, Vector.Cross(tangent, normal), Bones.Length > 0);
						break;
					case VertexElementType.Color:
						Format.Elements[i].SaveData(writer, color);
						break;
					case VertexElementType.TextureUV:
					// Every UV slot in the format receives the same uv value.
					case VertexElementType.LightMapUV:
					case VertexElementType.ExtraUV:
						Format.Elements[i].SaveData(writer, uv);
						break;
					case VertexElementType.TextureUVW:
						// Maps the normal from the range -1..1 into 0..1; normal (0, 0, 1) is
						// stored as (0.5, 0.5, 1).
						Format.Elements[i].SaveData(writer, (normal + Vector.One) / 2, Bones.Length > 0);
						break;
					case VertexElementType.SkinIndices:
						Format.Elements[i].SaveData(writer, skinIndices);
						break;
					case VertexElementType.SkinWeights:
						Format.Elements[i].SaveData(writer, skinWeights);
						break;
					default:
						// Elements before the unsupported one have already been written when this
						// throws, so the vertex is left partly updated.
						throw new NotSupportedException("Invalid vertex type for SetVertexData with color: " + Format.Elements[i].Type);
				}
			}
		}

		/// <summary>
		/// Takes indices before weights, the reverse of the skinWeights, skinIndices order of
		/// SetVertexData.
		/// </summary>
		public void SetSkinData(int vertexIndex, Point skinIndices, Point skinWeights)
		{
			if (vertexIndex < 0 || vertexIndex >= MaxNumberOfVertices)
			{
				throw new IndexOutOfRangeException("vertexIndex=" + vertexIndex + " is invalid, we only have " + MaxNumberOfVertices + " vertices!");
			}

			stream.Seek(vertexIndex * VertexDataLengthInBytes, SeekOrigin.Begin);
			for (int i = 0; i < Format.Elements.Length; i++)
			{
				switch (Format.Elements[i].Type)
				{
					case VertexElementType.SkinIndices:
						Format.Elements[i].SaveData(writer, skinIndices);
						break;
					case VertexElementType.SkinWeights:
						Format.Elements[i].SaveData(writer, skinWeights);
						break;
					default:
						//This will skip all other elements and leave their data untouched.
						stream.Position += Format.Elements[i].Size;
						break;
				}
			}
		}

		public Vector GetPosition(int vertexIndex)
		{
			// Reads are checked against the used count, unlike the setters, and out-of-range
			// access logs a warning and returns zero instead of throwing.
			if (vertexIndex >= NumberOfUsedVertices || vertexIndex < 0)
			{
				Log.Warning("The vertex '" + vertexIndex + "' can't be accessed because the geometry data '" + Name + "' has only '" + NumberOfUsedVertices + "' used vertices.");
				return Vector.Zero;
			}
			// Position3D is preferred; Position2D is used only when the format has no 3D position.
			int elementIndex = Format.GetElementIndex(VertexElementType.Position3D);
			if (elementIndex == -1)
			{
				elementIndex = Format.GetElementIndex(VertexElementType.Position2D);
			}
			if (elementIndex == -1)
			{
				Log.Warning("The GeometryData '" + Name + "' has no positions, can only return an empty position.");
				return Vector.Zero;
			}
			VertexElement positionElement = Format.Elements[elementIndex];
			// The read starts at the vertex's byte start plus the element's offset inside the
			// vertex.
			stream.Seek(vertexIndex * VertexDataLengthInBytes + positionElement.Offset, SeekOrigin.Begin);
			return positionElement.LoadData(reader, Bones.Length > 0);
		}

		/// <summary>
		/// Same pattern as GetPosition: check the used range, find the element, seek to vertex
		/// start plus offset, read.
		/// </summary>
		public Vector GetNormal(int vertexIndex)
		{
			if (vertexIndex >= NumberOfUsedVertices || vertexIndex < 0)
			{
				Log.Warning("The vertex '" + vertexIndex + "' can't be accessed because the geometry data '" + Name + "' has only '" + NumberOfUsedVertices + "' used vertices.");
				return Vector.Zero;
			}
			int elementIndex = Format.GetElementIndex(VertexElementType.Normal);
			if (elementIndex == -1)
			{
				Log.Warning("The GeometryData '" + Name + "' has no normals, can only return an empty normal.");
				return Vector.Zero;
			}
			VertexElement normalElement = Format.Elements[elementIndex];
			stream.Seek(vertexIndex * VertexDataLengthInBytes + normalElement.Offset, SeekOrigin.Begin);
			return normalElement.LoadData(reader, Bones.Length > 0);
		}

		/// <summary>
		/// Follows the GetNormal pattern for the Tangent element.
		/// </summary>
		public Vector GetTangent(int vertexIndex)
		{
			if (vertexIndex >= NumberOfUsedVertices || vertexIndex < 0)
			{
				Log.Warning("The vertex '" + vertexIndex + "' can't be accessed because the geometry data '" + Name + "' has only '" + NumberOfUsedVertices + "' vertices.");
				return Vector.Zero;
			}
			int elementIndex = Format.GetElementIndex(VertexElementType.Tangent);
			if (elementIndex == -1)
			{
				Log.Warning("The GeometryData '" + Name + "' has no tangents, can only return an empty tangent.");
				return Vector.Zero;
			}
			VertexElement tangentElement = Format.Elements[elementIndex];
			stream.Seek(vertexIndex * VertexDataLengthInBytes + tangentElement.Offset, SeekOrigin.Begin);
			return tangentElement.LoadData(reader, Bones.Length > 0);
		}

		/// <summary>
		/// Only the TextureUV element is read; LightMapUV and ExtraUV are never returned here. The
		/// value is loaded as a Vector and converted with ToPoint.
		/// </summary>
		public Point GetUV(int vertexIndex)
		{
			if (vertexIndex >= NumberOfUsedVertices || vertexIndex < 0)
			{
				Log.Warning("The vertex '" + vertexIndex + "' can't be accessed because the GeometryData '" + Name + "' has only '" + NumberOfUsedVertices + "' vertices.");
				return Point.Zero;
			}
			int elementIndex = Format.GetElementIndex(VertexElementType.TextureUV);
			if (elementIndex == -1)
			{
				Log.Warning("The GeometryData '" + Name + "' has no TextureUVs, can only return an empty point.");
				return Point.Zero;
			}
			VertexElement textureElement = Format.Elements[elementIndex];
			stream.Seek(vertexIndex * VertexDataLengthInBytes + textureElement.Offset, SeekOrigin.Begin);
			return textureElement.LoadData(reader, Bones.Length > 0).ToPoint();
		}

		public void BeginUseReader()
		{
			// Rewinds the shared stream so sequential reads through reader start at vertex 0.
			stream.Seek(0, SeekOrigin.Begin);
		}

		/// <summary>
		/// Latest Version
		/// </summary>
		public void Save(BinaryWriter dataWriter)
		{
			// Layout: version, name, used vertex count, format, bytes per vertex, vertex byte
			// total, the raw vertex bytes, used index count, raw index bytes, bone count, bones.
			// Example: 24 vertices of 32 bytes store a total of 768 followed by 768 bytes.
			dataWriter.Write(VersionNumber);
			dataWriter.Write(Name);
			dataWriter.Write(NumberOfUsedVertices);
			Format.Save(dataWriter);
			dataWriter.Write(VertexDataLengthInBytes);
			var dataBytes = stream.GetBuffer();
			var dataTotalLength = VertexDataLengthInBytes * NumberOfUsedVertices;
			dataWriter.Write(dataTotalLength);
			// Only used vertices are written, so loading gives a stream exactly as large as the
			// used data.
			dataWriter.Write(dataBytes, 0, dataTotalLength);
			dataWriter.Write(NumberOfUsedIndices);
			// Two bytes per index; BlockCopy copies the ushort memory as it lies, in the machine's
			// byte order.
			dataBytes = new byte[NumberOfUsedIndices * 2];
			Buffer.BlockCopy(Indices, 0, dataBytes, 0, dataBytes.Length);
			dataWriter.Write(dataBytes);
			dataWriter.Write(Bones.Length);
			foreach (var bone in Bones)
			{
				bone.Save(dataWriter);
			}
		}

		public void Load(BinaryReader dataReader)
		{
			int version = dataReader.ReadInt32();

			switch (version)
			{
				// Version 1 data has no bone section, so Bones keeps its current value, which is
				// an empty array for a newly built object.
				case VersionNumber - 1:
					LoadContentVersion1(dataReader);
					break;

				case VersionNumber:
					LoadContentVersion1(dataReader);

					int numberOfBones = dataReader.ReadInt32();
					// The bone count is checked as if every bone took at least one byte, so a
					// count larger than the bytes left in a seekable stream is rejected before the
					// array is allocated.
					CheckLengthInBytes(dataReader, numberOfBones, "bone count");
					Bones = new BoneData[numberOfBones];
					for (int i = 0; i < Bones.Length; i++)
					{
						Bones[i] = new BoneData(dataReader);
					}
					break;

				default:
					// An unknown version only logs a warning; no fields are loaded and the reader
					// stays just after the version number.
					Content.WarnInvalidVersion(GetType().Name, VersionNumber, version);
					break;
			}
		}

		private void LoadContentVersion1(BinaryReader dataReader)
		{
			Name = dataReader.ReadString();
			numberOfUsedVerticesInternal = dataReader.ReadInt32();
			// Loaded geometry has capacity equal to its used count, and IsStatic is set at the
			// end, so nothing can be added to it.
			MaxNumberOfVertices = NumberOfUsedVertices;
			Format = new VertexFormat(dataReader);
			VertexDataLengthInBytes = dataReader.ReadInt32();
			var dataTotalLength = dataReader.ReadInt32();
			// A mismatch is only logged; dataTotalLength still decides the stream size and how
			// many bytes are read.
			if (dataTotalLength != MaxNumberOfVertices * VertexDataLengthInBytes)
			{
				Log.Warning("There seems to be something wrong with the length of the vertex data! We should have '" + MaxNumberOfVertices +
					"' vertices with each '" + VertexDataLengthInBytes + "' bytes of data. This is in total '" +
					MaxNumberOfVertices * VertexDataLengthInBytes + "' bytes, but instead we got '" + dataTotalLength + "' from the reader?");
			}
			// Rejecting a negative or oversized length here keeps a corrupt header from allocating
			// an array before any bytes are read.
			CheckLengthInBytes(dataReader, dataTotalLength, "vertex data length");
			stream = new MemoryStream(dataTotalLength);
			stream.SetLength(stream.Capacity);
			writer = new BinaryWriter(stream);
			reader = new BinaryReader(stream);
			// Reads the vertex bytes straight into the new stream's backing array, which was given
			// full length just above.
			dataReader.Read(stream.GetBuffer(), 0, dataTotalLength);
			int indicesLength = dataReader.ReadInt32();
			// The cast to long keeps the byte count from overflowing int; 1,073,741,824 indices
			// need 2,147,483,648 bytes, one more than int.MaxValue.
			CheckLengthInBytes(dataReader, (long)indicesLength * sizeof(ushort), "index count");
			Indices = new ushort[indicesLength];
			var indicesData = new byte[indicesLength * sizeof(ushort)];
			var read = dataReader.Read(indicesData, 0, indicesData.Length);
			// A short read is only logged; the indices not read stay zero.
			if (read != indicesData.Length)
			{
				Log.Warning("Loading all indices was not possible, the reader did not provide us with enough data, " +
					"we only got " + (read / sizeof(ushort)) + " indices instead of the total " + indicesLength);
			}
			Buffer.BlockCopy(indicesData, 0, Indices, 0, indicesData.Length);
			// Every loaded index counts as used.
			NumberOfUsedIndices = Indices.Length;
			IsStatic = true;
			IsLineData = false;
		}

		/// <summary>
		/// Negative lengths always throw InvalidDataException; the upper bound applies only to
		/// seekable streams. Example: length 100, position 90 and a request of 20 bytes throws,
		/// while a non-seekable stream accepts any non-negative length.
		/// </summary>
		private static void CheckLengthInBytes(BinaryReader dataReader, long lengthInBytes, string description)
		{
			Stream baseStream = dataReader.BaseStream;
			if (lengthInBytes < 0 ||
				(baseStream.CanSeek && lengthInBytes > baseStream.Length - baseStream.Position))
			{
				throw new InvalidDataException("Invalid " + description + " (" + lengthInBytes + ") in geometry data.");
			}
		}

		/// <summary>
		/// Makes the geometry static with capacity equal to the used count; the stream keeps its
		/// larger length. Afterwards AddMeshGeometry refuses it, SetVertexData only accepts used
		/// indices, and the bounding volumes are cached.
		/// </summary>
		public void SwitchToStaticData(string newName)
		{
			Name = newName;
			IsStatic = true;
			MaxNumberOfVertices = NumberOfUsedVertices;
		}

		/// <summary>
		/// Uses Elements[0] as the position, so it only works when the position is the format's
		/// first element at offset 0.
		/// </summary>
		private void ModifyVertexPosition(int vertexIndex, Vector positionOffset)
		{
			stream.Seek(vertexIndex * VertexDataLengthInBytes, SeekOrigin.Begin);
			var position = Format.Elements[0].LoadData(reader, Bones.Length > 0);
			position += positionOffset;
			// The load moved the stream past the position, so it seeks back before overwriting the
			// same bytes.
			stream.Seek(vertexIndex * VertexDataLengthInBytes, SeekOrigin.Begin);
			Format.Elements[0].SaveData(writer, position, Bones.Length > 0);
		}

		/// <summary>
		/// Will add mesh geometry to this one, used for static meshes (meaning if you add 100 houses with the same material
		/// on each each mesh, they can render in one call).
		/// </summary>
		public void AddMeshGeometry(GeometryData otherMeshGeometrySharingMaterial, Vector positionOffset)
		{
			// The source must be static and non-empty, and this geometry must be dynamic; each
			// failed check logs a warning and returns without changes.
			if (otherMeshGeometrySharingMaterial == null || otherMeshGeometrySharingMaterial.IsStatic == false ||
				otherMeshGeometrySharingMaterial.NumberOfUsedVertices == 0)
			{
				Log.Warning("Invalid argument for otherMeshGeometrySharingMaterial (" +
					(otherMeshGeometrySharingMaterial == null ? "is null" : "is static=" + otherMeshGeometrySharingMaterial.IsStatic + ", number of vertices=" + otherMeshGeometrySharingMaterial.NumberOfUsedVertices) +
					"), it needs to be a valid static mesh with vertices. Skipping.");
				return;
			}
			if (IsStatic)
			{
				Log.Warning("Cannot add geometry to a static mesh, please create a dynamic mesh instead (can be switched to static later once we added all meshes). Skipping this geometry.");
				return;
			}
			// Equal formats and vertex sizes let the other mesh's raw bytes be copied unchanged.
			if (Format != otherMeshGeometrySharingMaterial.Format || VertexDataLengthInBytes != otherMeshGeometrySharingMaterial.VertexDataLengthInBytes)
			{
				Log.Warning("The geometry vertex format needs to be the same in order to add the geometry data=" + otherMeshGeometrySharingMaterial.Name +
					". Our vertex format=" + Format + ", otherMeshGeometrySharingMaterial.Format=" +
					otherMeshGeometrySharingMaterial.Format + ". Skipping this geometry.");
				return;
			}
			const float positionRange = 200f;
			// An offset longer than 200 is only logged; the merge still goes ahead.
			if (positionOffset.Length > positionRange)
			{
				Log.Warning("The position offset=" + positionOffset + " is too big for adding this mesh=" + otherMeshGeometrySharingMaterial +
					", the maximum vertex distance for compressed vertices is=" + positionRange);
			}

			// Saved before growing, because AddNumberOfUsedVertices and AddNumberOfUsedIndices
			// change these counts.
			int oldNumberOfVertices = NumberOfUsedVertices;
			int oldNumberOfIndices = NumberOfUsedIndices;

			int numberOfAddedVertices = otherMeshGeometrySharingMaterial.NumberOfUsedVertices;
			// The other mesh's backing array is read directly; only its first
			// dataLengthWeNeedToAdd bytes, its used vertices, are copied.
			var otherData = otherMeshGeometrySharingMaterial.stream.GetBuffer();
			var dataLengthWeNeedToAdd = VertexDataLengthInBytes * otherMeshGeometrySharingMaterial.NumberOfUsedVertices;
			// The capacity grows to hold the added vertices first, then the copied block is
			// written after the old used vertices.
			AddNumberOfUsedVertices(numberOfAddedVertices);
			stream.Seek(VertexDataLengthInBytes * oldNumberOfVertices, SeekOrigin.Begin);
			stream.Write(otherData, 0, dataLengthWeNeedToAdd);

			// The offset is applied to the copied vertices, so the other mesh keeps its own
			// positions and can be added again at another offset.
			for (int i = 0; i < numberOfAddedVertices; i++)
			{
				ModifyVertexPosition(oldNumberOfVertices + i, positionOffset);
			}

			// Each copied index is shifted by the old vertex count, so with 100 existing vertices
			// an incoming index 3 becomes 103. The ushort cast keeps only the low 16 bits, so
			// merged vertex numbers must stay below 65536.
			AddNumberOfUsedIndices(otherMeshGeometrySharingMaterial.NumberOfUsedIndices);
			for (int i = 0; i < otherMeshGeometrySharingMaterial.NumberOfUsedIndices; i++)
			{
				Indices[oldNumberOfIndices + i] = (ushort)(oldNumberOfVertices + otherMeshGeometrySharingMaterial.Indices[i]);
			}
		}

		public override string ToString()
		{
			return "GeometryData: " + Name + ", IsStatic=" + IsStatic + ", Vertices=" + NumberOfUsedVertices + ", Indices=" + NumberOfUsedIndices;
		}

		#region Mesh and Primitive Generation

		public static GeometryData CreatePlane(VertexFormat vertexFormat, float setWidth, float setHeight)
		{
			// Overload with a white vertex colour.
			return CreatePlane(vertexFormat, setWidth, setHeight, Color.White);
		}

		/// <summary>
		/// A static quad in the XY plane at z 0 with normal +Z and tangent +X; width 2 and height 1
		/// put the corners at x ±1 and y ±0.5, with UV (0,0) at the top left.
		/// </summary>
		public static GeometryData CreatePlane(VertexFormat vertexFormat, float setWidth, float setHeight, Color setColor)
		{
			// half size of the plane in both dimension
			float halfWidth = setWidth * 0.5f;
			float halfHeight = setHeight * 0.5f;

			float zInitial = 0;
			var info = new GeometryData("<GeneratedPlane(" + setWidth + "x" + setHeight + ")>", 4, vertexFormat, 6, true, false);
			var normal = new Vector(0, 0, 1);
			var tangent = new Vector(1, 0, 0);
			info.SetVertexData(0, new Vector(-halfWidth, halfHeight, zInitial), new Point(0, 0), setColor, normal, tangent);
			info.SetVertexData(1, new Vector(halfWidth, halfHeight, zInitial), new Point(1, 0), setColor, normal, tangent);
			info.SetVertexData(2, new Vector(-halfWidth, -halfHeight, zInitial), new Point(0, 1), setColor, normal, tangent);
			info.SetVertexData(3, new Vector(halfWidth, -halfHeight, zInitial), new Point(1, 1), setColor, normal, tangent);
			// Two triangles, (0,2,1) and (2,3,1), sharing the diagonal from vertex 1 to vertex 2.
			info.Indices[0] = 0;
			info.Indices[1] = 2;
			info.Indices[2] = 1;
			info.Indices[3] = 2;
			info.Indices[4] = 3;
			info.Indices[5] = 1;
			return info;
		}

		public static GeometryData CreateSegmentedPlane(VertexFormat vertexFormat, float setWidth, float setHeight, int segments)
		{
			// Overload with a white vertex colour.
			return CreateSegmentedPlane(vertexFormat, setWidth, setHeight, segments, Color.White);
		}

		public static GeometryData CreateSegmentedPlane(VertexFormat vertexFormat, float setWidth, float setHeight, int segments, Color setColor)
		{
			// Zero segments would divide by zero in the progressions below and create an empty
			// grid.
			if (segments < 1)
			{
				throw new InvalidOperationException("You need at least one segment for CreateSegmentedPlane!");
			}

			// Half size of the plane in both dimension
			float halfWidth = setWidth * 0.5f;
			float halfHeight = setHeight * 0.5f;

			// Number of quads (each made of two triangles)
			int triangles = segments * segments;

			// Number of vertices in both dimensions of the plane
			int verticesCount = segments + 1;
			// Example: 2 segments give a 3 × 3 grid of 9 vertices and 4 quads with 24 indices;
			// vertex numbers must stay within ushort, which limits segments to 255.
			int totalNumberOfVertices = verticesCount * verticesCount;

			float zInitial = 0f;

			// Calculation of plane vertices, normal vector, first and second texture coordinates
			var info = new GeometryData("<GeneratedSegmentedPlane(" + setWidth + "x" + setHeight + ")>", totalNumberOfVertices, vertexFormat, 6 * triangles, true, false);
			var normal = new Vector(0, 0, 1);
			var tangent = new Vector(1, 0, 0);
			int currentVertex = 0;
			// Rows go from top (y = +halfHeight) to bottom, columns from left to right, so vertex
			// number is row × verticesCount + column.
			for (int v = 0; v < segments + 1; v++)
			{
				for (int w = 0; w < segments + 1; w++)
				{
					// Progressions run from 0 to 1 across the grid and double as the UV
					// coordinates.
					float widthProgression = ((float)w / segments);
					float heightProgression = ((float)v / segments);

					info.SetVertexData(currentVertex++, new Vector(-halfWidth + (widthProgression * setWidth), halfHeight -
						(heightProgression * setHeight), zInitial), new Point(widthProgression, heightProgression), setColor, normal,
						tangent);
				}
			}

			// Calculation of plane indices
			int currentIndex = 0;
			for (int i = 0; i < segments; i++)
			{
				for (int j = 0; j < segments; j++)
				{
					// Per quad: top-left, bottom-left, top-right, then bottom-left, bottom-right,
					// top-right, the same winding as CreatePlane.
					info.Indices[currentIndex++] = (ushort)(j + (i * verticesCount));
					info.Indices[currentIndex++] = (ushort)(j + ((i + 1) * verticesCount));
					info.Indices[currentIndex++] = (ushort)(j + 1 + (i * verticesCount));
					info.Indices[currentIndex++] = (ushort)(j + ((i + 1) * verticesCount));
					info.Indices[currentIndex++] = (ushort)(j + 1 + ((i + 1) * verticesCount));
					info.Indices[currentIndex++] = (ushort)(j + 1 + (i * verticesCount));
				}
			}
			return info;
		}

		public static GeometryData CreateBox(VertexFormat vertexFormat, float size)
		{
			// A cube of equal sides, built through the full CreateBox overload.
			return CreateBox(vertexFormat, size, size, size);
		}

		public static GeometryData CreateBox(VertexFormat vertexFormat, float width, float depth, float height)
		{
			// A heightOffset of half the height puts the top at z = height and the bottom at z =
			// 0, so the box stands on the XY plane; DefaultCube therefore spans z 0 to 1.
			return CreateBox(vertexFormat, width, depth, height, "<GeneratedBox(" + width + ", " + depth + ", " + height + ")>", height / 2, Color.White);
		}

		/// <summary>
		/// Six faces of four vertices each (24) so every face has its own normal, tangent and UVs;
		/// heightUp and heightDown are used directly as the top and bottom z values.
		/// </summary>
		public static GeometryData CreateBox(VertexFormat vertexFormat, float width, float depth, float height, string meshName, float heightOffset, Color setColor)
		{
			float halfWidth = width / 2;
			float halfDepth = depth / 2;
			float heightUp = height / 2 + heightOffset;
			float heightDown = height / 2 - heightOffset;
			var info = new GeometryData(meshName, 24, vertexFormat, 36, true, false);
			Vector horizontalNormal = new Vector(0, -1, 0);
			Vector horizontalTangent = new Vector(1, 0, 0);
			// Face order: -Y, +Y, -X, +X, +Z, -Z, each with corners top-left, top-right,
			// bottom-left, bottom-right in UV order.
			info.SetVertexData(0, new Vector(-halfWidth, -halfDepth, heightUp), new Point(0, 0), setColor, horizontalNormal, horizontalTangent);
			info.SetVertexData(1, new Vector(halfWidth, -halfDepth, heightUp), new Point(1, 0), setColor, horizontalNormal, horizontalTangent);
			info.SetVertexData(2, new Vector(-halfWidth, -halfDepth, heightDown), new Point(0, 1), setColor, horizontalNormal, horizontalTangent);
			info.SetVertexData(3, new Vector(halfWidth, -halfDepth, heightDown), new Point(1, 1), setColor, horizontalNormal, horizontalTangent);
			Vector backwardNormal = new Vector(0, 1, 0);
			Vector backwardTangent = new Vector(-1, 0, 0);
			info.SetVertexData(4, new Vector(halfWidth, halfDepth, heightUp), new Point(0, 0), setColor, backwardNormal, backwardTangent);
			info.SetVertexData(5, new Vector(-halfWidth, halfDepth, heightUp), new Point(1, 0), setColor, backwardNormal, backwardTangent);
			info.SetVertexData(6, new Vector(halfWidth, halfDepth, heightDown), new Point(0, 1), setColor, backwardNormal, backwardTangent);
			info.SetVertexData(7, new Vector(-halfWidth, halfDepth, heightDown), new Point(1, 1), setColor, backwardNormal, backwardTangent);
			Vector leftNormal = new Vector(-1, 0, 0);
			Vector leftTangent = new Vector(0, -1, 0);
			info.SetVertexData(8, new Vector(-halfWidth, halfDepth, heightUp), new Point(0, 0), setColor, leftNormal, leftTangent);
			info.SetVertexData(9, new Vector(-halfWidth, -halfDepth, heightUp), new Point(1, 0), setColor, leftNormal, leftTangent);
			info.SetVertexData(10, new Vector(-halfWidth, halfDepth, heightDown), new Point(0, 1), setColor, leftNormal, leftTangent);
			info.SetVertexData(11, new Vector(-halfWidth, -halfDepth, heightDown), new Point(1, 1), setColor, leftNormal, leftTangent);
			Vector rightNormal = new Vector(1, 0, 0);
			Vector rightTangent = new Vector(0, 1, 0);
			info.SetVertexData(12, new Vector(halfWidth, -halfDepth, heightUp), new Point(0, 0), setColor, rightNormal, rightTangent);
			info.SetVertexData(13, new Vector(halfWidth, halfDepth, heightUp), new Point(1, 0), setColor, rightNormal, rightTangent);
			info.SetVertexData(14, new Vector(halfWidth, -halfDepth, heightDown), new Point(0, 1), setColor, rightNormal, rightTangent);
			info.SetVertexData(15, new Vector(halfWidth, halfDepth, heightDown), new Point(1, 1), setColor, rightNormal, rightTangent);
			Vector planeUpNormal = new Vector(0, 0, 1);
			Vector planeUpTangent = new Vector(1, 0, 0);
			info.SetVertexData(16, new Vector(-halfWidth, halfDepth, heightUp), new Point(0, 0), setColor, planeUpNormal, planeUpTangent);
			info.SetVertexData(17, new Vector(halfWidth, halfDepth, heightUp), new Point(1, 0), setColor, planeUpNormal, planeUpTangent);
			info.SetVertexData(18, new Vector(-halfWidth, -halfDepth, heightUp), new Point(0, 1), setColor, planeUpNormal, planeUpTangent);
			info.SetVertexData(19, new Vector(halfWidth, -halfDepth, heightUp), new Point(1, 1), setColor, planeUpNormal, planeUpTangent);
			Vector planeDownNormal = new Vector(0, 0, -1);
			Vector planeDownTangent = new Vector(-1, 0, 0);
			info.SetVertexData(20, new Vector(halfWidth, halfDepth, heightDown), new Point(0, 0), setColor, planeDownNormal, planeDownTangent);
			info.SetVertexData(21, new Vector(-halfWidth, halfDepth, heightDown), new Point(1, 0), setColor, planeDownNormal, planeDownTangent);
			info.SetVertexData(22, new Vector(halfWidth, -halfDepth, heightDown), new Point(0, 1), setColor, planeDownNormal, planeDownTangent);
			info.SetVertexData(23, new Vector(-halfWidth, -halfDepth, heightDown), new Point(1, 1), setColor, planeDownNormal, planeDownTangent);
			// Replaces the 36-entry array made by the constructor; each face uses triangles (a,
			// a+2, a+1) and (a+2, a+3, a+1) for its first vertex a.
			info.Indices = new ushort[] { 0, 2, 1, 2, 3, 1, 4, 6, 5, 6, 7, 5, 8, 10, 9, 10, 11, 9, 12, 14, 13, 14, 15, 13, 16, 18, 17, 18, 19, 17, 20, 22, 21, 22, 23, 21 };
			return info;
		}

		public static GeometryData CreateCube(VertexFormat vertexFormat, float width, float depth, float height)
		{
			// This overload builds the default name and white colour like CreateBox does.
			return CreateCube(vertexFormat, width, depth, height, "<GeneratedBox(" + width + ", " + depth + ", " + height + ")>", height / 2, Color.White);
		}

		public static GeometryData CreateCube(VertexFormat vertexFormat, float width, float depth, float height, string meshName, float heightOffset, Color setColor)
		{
			float halfWidth = width / 2;
			float halfDepth = depth / 2;
			float halfHeightUp = height / 2;
			float halfHeightDown = -height / 2;
			// Eight shared corners centred on the origin, from z = -height/2 to +height/2; faces
			// share vertices, so normals and UVs cannot differ per face.
			var info = new GeometryData(meshName, 8, vertexFormat, 36, true, false);
			// Each corner is written at its own vertex; the other elements get zero UVs and
			// normals and a white colour.
			info.SetVertexData(0, new Vector(-halfWidth, -halfDepth, halfHeightUp), Point.Zero);
			info.SetVertexData(1, new Vector(halfWidth, -halfDepth, halfHeightUp), Point.Zero);
			info.SetVertexData(2, new Vector(-halfWidth, -halfDepth, halfHeightDown), Point.Zero);
			info.SetVertexData(3, new Vector(halfWidth, -halfDepth, halfHeightDown), Point.Zero);
			info.SetVertexData(4, new Vector(halfWidth, halfDepth, halfHeightUp), Point.Zero);
			info.SetVertexData(5, new Vector(-halfWidth, halfDepth, halfHeightUp), Point.Zero);
			info.SetVertexData(6, new Vector(halfWidth, halfDepth, halfHeightDown), Point.Zero);
			info.SetVertexData(7, new Vector(-halfWidth, halfDepth, halfHeightDown), Point.Zero);
			// Two triangles for each of the six faces, 36 indices over the 8 corners.
			info.Indices = new ushort[] { 0, 1, 2, 2, 1, 3, 4, 5, 6, 6, 5, 7, 5, 0, 7, 7, 0, 2, 1, 4, 3, 3, 4, 6, 5, 4, 0, 0, 4, 1, 6, 7, 3, 3, 7, 2 };
			return info;
		}

		public static GeometryData CreateSphere(VertexFormat vertexFormat, float radius, Color setColor)
		{
			// Detail grows with the square root of the radius, is clamped to 6..32, then rounded
			// down to a multiple of 3: radius 4 gives 12, radius 2 gives 8 then 6, radius 100
			// gives 60, then 32, then 30.
			var tesselation = (int)(MathHelper.Sqrt(radius) * 6);
			tesselation = MathHelper.Clamp(tesselation, 6, 32);
			tesselation = (tesselation / 3) * 3;

			int verticalSegments = tesselation;
			// One extra column repeats the seam so its last column reaches u = 1; radius 4 gives
			// 12 × 25 = 300 vertices and 6 × 11 × 25 = 1650 indices.
			int horizontalSegments = tesselation * 2 + 1;
			GeometryData info = new GeometryData("<GeneratedSphere(" + radius + ")>", verticalSegments * horizontalSegments, vertexFormat, 6 * (verticalSegments - 1) * horizontalSegments, true, false);
			for (int i = 0; i < verticalSegments; i++)
			{
				// Latitude in degrees from -90 to 90
				float latitude = i * 180f / (verticalSegments - 1) - 90f;

				float dy = MathHelper.Sin(latitude);
				float dxz = MathHelper.Cos(latitude);

				for (int j = 0; j < horizontalSegments; j++)
				{
					// Longitude in degrees from 0 to 360
					float longitude = j * 360f / (horizontalSegments - 1);

					float dx = MathHelper.Cos(longitude) * dxz;
					float dz = MathHelper.Sin(longitude) * dxz;

					// The unit direction is the normal, and scaling it by the radius gives the
					// position; latitude drives Y here, so the poles lie on the Y axis.
					var normal = new Vector(dx, dy, dz);

					info.SetVertexData(i * horizontalSegments + j, normal * radius, new Point((float)j / (horizontalSegments - 1), (float)i / (verticalSegments - 1)), setColor, normal, Vector.Cross(normal, Vector.UnitZ));
				}
			}
			int currentIndex = 0;
			for (int i = 0; i < verticalSegments - 1; i++)
			{
				for (int j = 0; j < horizontalSegments; j++)
				{
					int nextI = i + 1;
					// The modulo links the last column back to column 0, which lies at the same
					// place as the repeated seam column.
					int nextJ = (j + 1) % horizontalSegments;

					// Two triangles per cell between row i and the next row.
					info.Indices[currentIndex++] = (ushort)(i * horizontalSegments + j);
					info.Indices[currentIndex++] = (ushort)(nextI * horizontalSegments + j);
					info.Indices[currentIndex++] = (ushort)(i * horizontalSegments + nextJ);

					info.Indices[currentIndex++] = (ushort)(i * horizontalSegments + nextJ);
					info.Indices[currentIndex++] = (ushort)(nextI * horizontalSegments + j);
					info.Indices[currentIndex++] = (ushort)(nextI * horizontalSegments + nextJ);
				}
			}
			return info;
		}

		public static GeometryData CreateCapsule(VertexFormat vertexFormat, float diameter, float length, Color setColor)
		{
			// Twelve latitude steps and 24 points per ring: one bottom pole, 11 rings, one top
			// pole, 266 vertices written in all.
			int tesselation = 12;

			// Number of latitude rings of the capsule.
			int verticalSegments = tesselation; //rings

			// Number of segments around each ring.
			int horizontalSegments = tesselation * 2; //segments

			int totalNumberOfVertices = verticalSegments * horizontalSegments;

			float radius = diameter / 2f;

			var info = new GeometryData("<GeneratedCapsule(" + diameter + ")>", totalNumberOfVertices, vertexFormat, 6 * totalNumberOfVertices, true, false);
			// The bottom pole sits below the lower hemisphere's centre at z = -length/2.
			info.SetVertexData(0, -Vector.UnitZ * radius - Vector.UnitZ * 0.5f * length, new Point(0.5f, 0), setColor, -Vector.UnitZ, Vector.Zero);

			int currentVertex = 1;

			for (int i = 0; i < verticalSegments - 1; i++)
			{
				// Ring latitudes run from -π/2 + π/12 in steps of π/12, leaving out the poles;
				// ring 5 has latitude 0.
				float latitude = ((i + 1) * 3.1415927f / verticalSegments) - 1.5707964f;

				float dy = (float)Math.Sin(latitude);
				float dxz = (float)Math.Cos(latitude);

				bool isHighHalf = false;
				// Rings 0 to 5 (5 = (12 - 2) / 2), including the equator ring, are moved down by
				// length/2 and rings 6 to 10 up, so the band between rings 5 and 6 forms the
				// straight middle.
				if (i > (verticalSegments - 2) / 2)
				{
					isHighHalf = true;
				}

				// Create a single ring of vertices at this latitude.
				for (int j = 0; j < horizontalSegments; j++)
				{
					float longitude = j * 6.2831855f / horizontalSegments;
					float dx = (float)Math.Cos(longitude) * dxz;
					float dz = (float)Math.Sin(longitude) * dxz;
					// Latitude drives Z here, unlike CreateSphere where it drives Y.
					var normal = new Vector(dx, dz, dy);

					var rbVertex = normal * radius;
					if (isHighHalf)
					{
						rbVertex += Vector.UnitZ * 0.5f * length;
					}
					else
					{
						rbVertex += -Vector.UnitZ * 0.5f * length;
					}

					// u runs from 0 to just below 1 around the ring; v is latitude / π, so it goes
					// from -5/12 to 5/12.
					var uv = new Point(longitude / 6.2831855f, latitude / 3.1415927f);
					info.SetVertexData(currentVertex++, rbVertex, uv, setColor, normal, Vector.Zero);
				}
			}

			// currentVertex is now 265, the last vertex, which the top fan uses below.
			info.SetVertexData(currentVertex, Vector.UnitZ * radius + Vector.UnitZ * 0.5f * length, new Point(0.5f, 1), setColor, Vector.UnitZ, Vector.Zero);

			// Create a fan connecting the bottom vertex to the bottom latitude ring.
			int currentIndex = 0;
			// Bottom fan: pole 0 with each neighbouring pair of ring 0, which starts at vertex 1;
			// the modulo closes the ring.
			for (int i = 0; i < horizontalSegments; i++)
			{
				info.Indices[currentIndex++] = 0;
				info.Indices[currentIndex++] = (ushort)(1 + ((i + 1) % horizontalSegments));
				info.Indices[currentIndex++] = (ushort)(1 + i);
			}

			// Fill the sphere body with triangles joining each pair of latitude rings.
			for (int i = 0; i < verticalSegments - 2; i++) //stacks
			{
				for (int j = 0; j < horizontalSegments; j++) //rings
				{
					int nextI = i + 1;
					int nextJ = (j + 1) % horizontalSegments;

					info.Indices[currentIndex++] = (ushort)(1 + (i * horizontalSegments) + j);
					info.Indices[currentIndex++] = (ushort)(1 + (i * horizontalSegments) + nextJ);
					info.Indices[currentIndex++] = (ushort)(1 + (nextI * horizontalSegments) + j);

					info.Indices[currentIndex++] = (ushort)(1 + (i * horizontalSegments) + nextJ);
					info.Indices[currentIndex++] = (ushort)(1 + (nextI * horizontalSegments) + nextJ);
					info.Indices[currentIndex++] = (ushort)(1 + (nextI * horizontalSegments) + j);
				}
			}

			// Create a fan connecting the top vertex to the top latitude ring.
			for (int i = 0; i < horizontalSegments; i++)
			{
				// currentVertex is the top pole's index; currentVertex-1-i walks the last ring
				// backwards.
				info.Indices[currentIndex++] = (ushort)currentVertex;
				info.Indices[currentIndex++] = (ushort)(currentVertex - 1 - ((i + 1) % horizontalSegments));
				info.Indices[currentIndex++] = (ushort)(currentVertex - 1 - i);
			}

			return info;
		}

		/// <summary>
		/// Side vertices alternate top and bottom, so vertex 2i is on top and 2i+1 below; the side
		/// uses 64 vertices and 192 indices.
		/// </summary>
		public static GeometryData CreateCylinder(VertexFormat vertexFormat, float height, float radius, Color setColor)
		{
			// Number of segments around the side of the cylinder.
			int tesselation = 32; //segments

			// Two vertices for each position around the side of the cylinder plus the vertices of both end caps
			int totalNumberOfVertices = 4 * tesselation;

			var info = new GeometryData("<GeneratedCapsule(" + radius + ")>", totalNumberOfVertices, vertexFormat, 6 * totalNumberOfVertices, true, false);

			// From here height is the half-height used for both end positions.
			height /= 2;

			int currentVertex = 0, currentIndex = 0;

			for (int i = 0; i < tesselation; i++)
			{
				var normal = GetCircleVector(i, tesselation);
				info.SetVertexData(currentVertex++, normal * radius + Vector.UnitZ * height, Point.Zero, setColor, normal, Vector.Zero);
				info.SetVertexData(currentVertex++, normal * radius + -Vector.UnitZ * height, Point.Zero, setColor, normal, Vector.Zero);

				// The modulo wraps the last segment back to vertices 0 and 1.
				info.Indices[currentIndex++] = (ushort)((i * 2 + 2) % (tesselation * 2));
				info.Indices[currentIndex++] = (ushort)(i * 2);
				info.Indices[currentIndex++] = (ushort)(i * 2 + 1);

				info.Indices[currentIndex++] = (ushort)((i * 2 + 2) % (tesselation * 2));
				info.Indices[currentIndex++] = (ushort)(i * 2 + 1);
				info.Indices[currentIndex++] = (ushort)((i * 2 + 3) % (tesselation * 2));
			}

			// The bottom cap takes vertices 64 to 95 from index 192; it writes 30 triangles (90
			// indices), so the top cap starts at index 282 with vertices 96 to 127.
			CreateCap(info, currentVertex, currentIndex, tesselation, height, radius, -Vector.UnitZ, setColor);
			CreateCap(info, currentVertex + tesselation, currentIndex + (tesselation - 2) * 3, tesselation, height, radius, Vector.UnitZ, setColor);

			return info;
		}

		/// <summary>
		/// A fan of tessellation-2 triangles from the first ring vertex, with winding chosen by the
		/// sign of normal.Z, then a ring of tessellation vertices at ±height with the flat cap
		/// normal.
		/// </summary>
		private static void CreateCap(GeometryData geometry, int currentVertex, int currentIndex, int tessellation, float height, float radius, Vector normal, Color setColor)
		{
			for (int i = 0; i < tessellation - 2; i++)
			{
				if (normal.Z > 0)
				{
					// The indices name vertex numbers only, so they can be written before the
					// vertices are set.
					geometry.Indices[currentIndex++] = (ushort)(currentVertex);
					geometry.Indices[currentIndex++] = (ushort)(currentVertex + ((i + 1) % tessellation));
					geometry.Indices[currentIndex++] = (ushort)(currentVertex + ((i + 2) % tessellation));
				}
				else
				{
					geometry.Indices[currentIndex++] = (ushort)(currentVertex);
					geometry.Indices[currentIndex++] = (ushort)(currentVertex + ((i + 2) % tessellation));
					geometry.Indices[currentIndex++] = (ushort)(currentVertex + ((i + 1) % tessellation));
				}
			}

			for (int i = 0; i < tessellation; i++)
			{
				var vector = GetCircleVector(i, tessellation);
				var position = (vector * radius) + (normal * height);
				geometry.SetVertexData(currentVertex++, position, Point.Zero, setColor, normal, Vector.Zero);
			}
		}

		private static Vector GetCircleVector(int i, int tessellation)
		{
			// The angle is in radians for Math.Cos and Math.Sin; i = 8 of 32 gives π/2, about (0,
			// 1, 0).
			float angle = (i * 6.2831855f / tessellation);
			float dx = (float)(Math.Cos(angle));
			float dy = (float)(Math.Sin(angle));
			return new Vector(dx, dy, 0);
		}

		#endregion Mesh and Primitive Generation

		/// <summary>
		/// Unit tests for GeometryData
		/// </summary>
		private class Tests
		{
			#region SetVertexData

			public void SetVertexData()
			{
				// Capacity of one static vertex and no indices, so vertex 1 is out of range and
				// must throw.
				GeometryData geometry = new GeometryData("<SetVertexData>", 1, VertexFormat.Position3DTextured, 0, true, false);
				geometry.SetVertexData(0, Vector.One, Point.One, Color.Blue, Vector.UnitZ, Vector.UnitX);
				Assert.Equal(Vector.One, geometry.GetPosition(0));
				// Reads the raw bytes back and expects the position followed directly by the UV,
				// the Position3DTextured layout.
				geometry.reader.BaseStream.Seek(0, SeekOrigin.Begin);
				var vector = new Vector(geometry.reader);
				var point = new Point(geometry.reader);
				Assert.Equal(Vector.One, vector);
				Assert.Equal(Point.One, point);
				Assert.Throws(typeof(IndexOutOfRangeException), () =>
					geometry.SetVertexData(1, Vector.One, Point.One, Color.Blue, Vector.UnitZ, Vector.UnitX));
			}

			#endregion SetVertexData

			#region SetSkinData

			public void SetSkinData()
			{
				var testVertexFormat = new VertexFormat(new VertexElement(VertexElementType.Position3D, false),
					new VertexElement(VertexElementType.SkinIndices, true), new VertexElement(VertexElementType.SkinWeights, true));
				// The format has no UV element, so the UV passed to SetVertexData is never stored.
				GeometryData geometry = new GeometryData("<SetSkinData>", 1, testVertexFormat, 0, true, false);
				var testVector = new Vector(1, 2, 3);
				var testIndices = new Point(0f, 1f);
				var testWeights = new Point(.5f, .5f);
				geometry.SetVertexData(0, testVector, new Point(0.99f, 0.99f));
				// Overwrites the zero skin data written by SetVertexData while keeping the
				// position.
				geometry.SetSkinData(0, testIndices, testWeights);
				Assert.Equal(geometry.GetPosition(0), testVector);
				geometry.reader.BaseStream.Seek(0, SeekOrigin.Begin);
				// Reads the position only to move the reader to the skin elements.
				testVertexFormat.Elements[0].LoadData(geometry.reader, geometry.Bones.Length > 0);
				Assert.Equal(testVertexFormat.Elements[1].LoadDataAsPoint(geometry.reader), testIndices);
				Assert.Equal(testVertexFormat.Elements[2].LoadDataAsPoint(geometry.reader), testWeights);
			}

			#endregion SetSkinData

			#region GetElementData

			public void GetElementData()
			{
				var vertexFormat = new VertexFormat(new VertexElement(VertexElementType.Position3D, false),
					new VertexElement(VertexElementType.Normal, false), new VertexElement(VertexElementType.Tangent, false));
				// Dynamic with two vertex slots, so the used count starts at 0 and the getters
				// would refuse every vertex.
				var geometry = new GeometryData("<GetElementDataGeometry>", 2, vertexFormat, 0, false, false);
				for (int i = 0; i < 2; i++)
				{
					float value = i * 3;
					// Writes sequentially from stream position 0; each vertex stores position,
					// normal, tangent as i×3, i×3+1, i×3+2.
					new Vector(value, value, value).Save(geometry.writer);
					value = i * 3 + 1;
					new Vector(value, value, value).Save(geometry.writer);
					value = i * 3 + 2;
					new Vector(value, value, value).Save(geometry.writer);
				}
				// Set directly because raw writes do not change the used count that the getters
				// check.
				geometry.numberOfUsedVerticesInternal = 2;

				Assert.Equal(geometry.GetPosition(0), new Vector(0, 0, 0));
				Assert.Equal(geometry.GetNormal(0), new Vector(1, 1, 1));
				Assert.Equal(geometry.GetTangent(0), new Vector(2, 2, 2));
			}

			#endregion GetElementData
		}
	}
}
