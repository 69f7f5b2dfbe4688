/*
 * Collects every material draw queued during a tick into 48 static layers and draws them when the
 * module runs in the render part of the tick. Each layer keeps a three-level list: shader, then
 * atlas image, then RenderGeometry. Materials cache their place in that list, so repeat adds skip
 * the search. Models are queued as geometry plus matrices. 2D quads and 3D billboards are written
 * vertex by vertex through a BinaryWriter into a shared, growing quad batch per atlas list. Lists
 * are not shrunk between frames: Render walks only the entries counted as used and then sets those
 * counts back to zero, so each frame must queue its draws again. FreeResources, hooked to the
 * device reset event, disposes geometries, images and render-to-texture textures and clears the
 * materials' cached list positions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BralaVan;
using Delta.Rendering.Dynamic;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Datatypes.Graphics;
using Delta.Utilities.Helpers;
using Delta.ContentSystem;
using Delta.ContentSystem.Graphics;
using BralaVan.Dynamic;
using BralaVan.Dynamic.Attributes;
using Delta.Graphics;
using Delta.Rendering.Enums;
using Delta.Utilities;
using Rectangle = Delta.Utilities.Datatypes.Rectangle;
using Size = Delta.Utilities.Datatypes.Size;
using Vector = Delta.Utilities.Datatypes.Vector;
using Color = Delta.Utilities.Datatypes.Color;

namespace Delta.Rendering
{
	/// <summary>
	/// This module manages all materials for 2D and 3D rendering.
	/// All models and solid materials are added to its many internal render lists
	/// and drawn at the end of each frame.
	/// </summary>
	[Singleton]
	public class MaterialManager : DynamicModule
	{
		/// <summary>
		/// Ten quads at four vertices each for a new dynamic quad batch; GetGeometryAndAddQuad
		/// grows the batch when more quads arrive.
		/// </summary>
		const int InitialNumberOfVertices = 40;
		/// <summary>
		/// Matches the vertex count above: 60 / 6 = 10 quads, and 10 * 4 = 40 vertices.
		/// </summary>
		const int InitialNumberOfIndices = 60; // currently this needs to be 6*HowManyQuadsShouldFitIntoOnebatch
		/// <summary>
		/// Set on the first read of Instance. The constructor hooks device reset and the
		/// render-to-texture hook, so those only exist once this has been created.
		/// </summary>
		static MaterialManager instance = null;

		/// <summary>
		/// Gets and automatically initializes the MaterialManager.
		/// </summary>
		/// <seealso cref="DynamicModule.Instance">
		/// This is the static open Instance pattern that every module uses.
		/// </seealso>
		public static MaterialManager Instance
		{
			// The first read creates the module through Factory.Create, which runs the constructor
			// below; later reads return the same object.
			get
			{
				if (instance == null)
					instance = Factory.Create<MaterialManager>();

				return instance;
			}
		}

		/// <summary>
		/// The materials are drawn after the game's code queued them, in the render part of each
		/// tick.
		/// </summary>
		public override ModuleRunType ModuleRunType
		{
			get { return ModuleRunType.Render; }
		}

		/// <summary>
		/// Chooses what Run draws. In ScenePass it draws only layers 12 to 17; in any other pass it
		/// draws every layer and then the dynamic manager. The constructor sets it to ScenePass.
		/// </summary>
		public static RenderPasses RenderPass;


		/// <summary>
		/// Freed at the end of FreeResources and run after all layers whenever Run is not in
		/// ScenePass.
		/// </summary>
		internal static DynamicMaterialManager dynamicManager = new DynamicMaterialManager(); // Dynamic render managers that cannot be handled with layers


		/// <summary>
		/// Index = render layer slot * 6 + blend slot, with blend slots ordered Mix, Solid, Max,
		/// Add, Subtract, Multiply. For example, Front with Add is 3 * 6 + 3 = 21. Run draws in
		/// index order, so earlier render layers are drawn first.
		/// </summary>
		internal static MaterialLayer[] layers = new MaterialLayer[48]
		{
			new MaterialLayer( RenderLayer.Background, BlendMode.Mix ),
			new MaterialLayer( RenderLayer.Background, BlendMode.Solid ),
			new MaterialLayer( RenderLayer.Background, BlendMode.Max ),
			new MaterialLayer( RenderLayer.Background, BlendMode.Add ),
			new MaterialLayer( RenderLayer.Background, BlendMode.Subtract ),
			new MaterialLayer( RenderLayer.Background, BlendMode.Multiply ),

			new MaterialLayer( RenderLayer.Normal, BlendMode.Mix ),
			new MaterialLayer( RenderLayer.Normal, BlendMode.Solid ),
			new MaterialLayer( RenderLayer.Normal, BlendMode.Max ),
			new MaterialLayer( RenderLayer.Normal, BlendMode.Add ),
			new MaterialLayer( RenderLayer.Normal, BlendMode.Subtract ),
			new MaterialLayer( RenderLayer.Normal, BlendMode.Multiply ),

			new MaterialLayer( RenderLayer.NormalWithDepth, BlendMode.Mix ),
			new MaterialLayer( RenderLayer.NormalWithDepth, BlendMode.Solid ),
			new MaterialLayer( RenderLayer.NormalWithDepth, BlendMode.Max ),
			new MaterialLayer( RenderLayer.NormalWithDepth, BlendMode.Add ),
			new MaterialLayer( RenderLayer.NormalWithDepth, BlendMode.Subtract ),
			new MaterialLayer( RenderLayer.NormalWithDepth, BlendMode.Multiply ),

			new MaterialLayer( RenderLayer.Front, BlendMode.Mix ),
			new MaterialLayer( RenderLayer.Front, BlendMode.Solid ),
			new MaterialLayer( RenderLayer.Front, BlendMode.Max ),
			new MaterialLayer( RenderLayer.Front, BlendMode.Add ),
			new MaterialLayer( RenderLayer.Front, BlendMode.Subtract ),
			new MaterialLayer( RenderLayer.Front, BlendMode.Multiply ),

			new MaterialLayer( RenderLayer.UI, BlendMode.Mix ),
			new MaterialLayer( RenderLayer.UI, BlendMode.Solid ),
			new MaterialLayer( RenderLayer.UI, BlendMode.Max ),
			new MaterialLayer( RenderLayer.UI, BlendMode.Add ),
			new MaterialLayer( RenderLayer.UI, BlendMode.Subtract ),
			new MaterialLayer( RenderLayer.UI, BlendMode.Multiply ),

			new MaterialLayer( RenderLayer.Text, BlendMode.Mix ),
			new MaterialLayer( RenderLayer.Text, BlendMode.Solid ),
			new MaterialLayer( RenderLayer.Text, BlendMode.Max ),
			new MaterialLayer( RenderLayer.Text, BlendMode.Add ),
			new MaterialLayer( RenderLayer.Text, BlendMode.Subtract ),
			new MaterialLayer( RenderLayer.Text, BlendMode.Multiply ),

			new MaterialLayer( RenderLayer.Overlay, BlendMode.Mix ),
			new MaterialLayer( RenderLayer.Overlay, BlendMode.Solid ),
			new MaterialLayer( RenderLayer.Overlay, BlendMode.Max ),
			new MaterialLayer( RenderLayer.Overlay, BlendMode.Add ),
			new MaterialLayer( RenderLayer.Overlay, BlendMode.Subtract ),
			new MaterialLayer( RenderLayer.Overlay, BlendMode.Multiply ),

			new MaterialLayer( RenderLayer.OverlayText, BlendMode.Mix ),
			new MaterialLayer( RenderLayer.OverlayText, BlendMode.Solid ),
			new MaterialLayer( RenderLayer.OverlayText, BlendMode.Max ),
			new MaterialLayer( RenderLayer.OverlayText, BlendMode.Add ),
			new MaterialLayer( RenderLayer.OverlayText, BlendMode.Subtract ),
			new MaterialLayer( RenderLayer.OverlayText, BlendMode.Multiply ),
		};

		/// <summary>
		/// One draw: a material, the geometry to render with it, and the per-object values the 3D
		/// shader path sets before drawing. The same type holds both queued models and the shared
		/// quad batches.
		/// </summary>
		internal class RenderGeometry
		{
			public BaseMaterial Material;
			public Geometry Geometry;
			/// <summary>
			/// Stays Identity for quad batches, whose vertices are already written in final 2D or
			/// world coordinates.
			/// </summary>
			public Matrix RenderMatrix = Matrix.Identity;
			/// <summary>
			/// Passed with the two colors to Set3DRenderMatrix; only read for shaders that are not
			/// 2D.
			/// </summary>
			public Matrix[] FinalBoneMatrices = null;
			public PreciseColor BlendColor;
			public PreciseColor EmissiveColor;
		}

		/// <summary>
		/// Groups draws that share one atlas image under one shader. RenderGeometriesUsed counts
		/// how many leading entries of RenderGeometries are drawn this frame; entries past it are
		/// kept for reuse.
		/// </summary>
		internal class RenderGeometryByAtlas
		{
			public Image AtlasImage;
			public int RenderGeometriesUsed;
			public List<RenderGeometry> RenderGeometries = new List<RenderGeometry>();
		}

		/// <summary>
		/// Groups atlas lists under one shader, so Render enters shader.Render once and draws every
		/// used atlas list inside that call.
		/// </summary>
		internal class RenderGeometryByShader
		{
			public Shader Shader;
			/// <summary>
			/// Number of leading RenderListByAtlas entries to draw this frame; Render resets it to
			/// 0.
			/// </summary>
			public int RenderListByAtlasUsed;
			public List<RenderGeometryByAtlas> RenderListByAtlas = new List<RenderGeometryByAtlas>();
		}

		/// <summary>
		/// One layer and blend mode pair. Entries added to its lists stay across frames and only
		/// the used counters are reset, so steady frames reuse the same objects and geometry
		/// buffers instead of allocating.
		/// </summary>
		internal class MaterialLayer
		{
			RenderLayer layer;
			BlendMode blendMode;

			/// <summary>
			/// Read by Run to skip layers nothing was queued in; raised by GetRenderGeometryLists
			/// and set back to 0 by Render.
			/// </summary>
			internal int renderListByShaderUsed;
			List<RenderGeometryByShader> renderListByShader = new List<RenderGeometryByShader>();

			/// <summary>
			/// transformMatrix is rebuilt for every non-collective billboard. The other four are
			/// built once per frame for collective billboards, each guarded by its matching
			/// calculated flag, and Render clears those flags.
			/// </summary>
			Matrix transformMatrix, transformMatrixAll, transformMatrixRight, transformMatrixFront, transformMatrixUp;
			bool calculatedTransformAll, calculatedTransformRight, calculatedTransformFront, calculatedTransformUp;

			/// <summary>
			/// Scratch corner buffers reused by every quad and billboard add, so no arrays are
			/// allocated per call.
			/// </summary>
			Point[] rotatedPoints = new Point[4];
			Vector[] points3D = new Vector[4];

			public MaterialLayer( RenderLayer setLayer, BlendMode setBlendMode )
			{
				layer = setLayer;
				blendMode = setBlendMode;
			}

			/// <summary>
			/// Computes the billboard basis only on the first call after alreadyDone was cleared;
			/// later calls in the same frame keep the matrix. That works because collective
			/// billboards do not use their own position for facing.
			/// </summary>
			void SetupBillboardTransformOnce( ref Matrix transform, Vector position3D, BillboardMode billboardMode, ref bool alreadyDone )
			{
				if ( !alreadyDone )
				{
					SetupBillboardTransform( ref transform, position3D, billboardMode );
					alreadyDone = true;
				}
			}

			/// <summary>
			/// Builds only the rotation axes of the matrix; the translation is set afterwards by
			/// ApplyBillboardTransform.
			/// </summary>
			void SetupBillboardTransform( ref Matrix transform, Vector position3D, BillboardMode billboardMode )
			{
				// Collective billboards all face along the camera's view direction (the cross of
				// the view's right and up), so one matrix serves them all. Other billboards face
				// the camera position from their own position3D.
				Vector front = billboardMode.IsFlagSet( BillboardMode.Collective ) ?
					Vector.Cross( Screen.ViewInverse.Right, Screen.ViewInverse.Up ) : Screen.ViewInverse.Translation - position3D;

				Vector up = Screen.ViewInverse.Up;

				// Axis-limited modes swap in a fixed up axis and zero that component of front, so
				// the quad can only turn around that axis; for RightAxisOnly the turn is about X.
				if ( billboardMode.IsFlagSet( BillboardMode.RightAxisOnly ) )
				{
					up = Vector.UnitX;
					front.X = 0;
				}
				else if ( billboardMode.IsFlagSet( BillboardMode.FrontAxisOnly ) )
				{
					up = Vector.UnitY;
					front.Y = 0;
				}
				else if ( billboardMode.IsFlagSet( BillboardMode.UpAxisOnly ) )
				{
					up = Vector.UnitZ;
					front.Z = 0;
				}

				// Normalized after the component is zeroed, so front has unit length within the
				// allowed plane.
				front.Normalize();

				// The default billboard lies in the local XZ plane with its face normal along
				// local Y. Assigning front to Up below turns that normal toward the camera, while
				// local X maps to right and local Z to front2.
				Vector right = Vector.Cross( up, front );
				Vector front2 = Vector.Cross( front, right );

				transform.Right = right;
				transform.Up = front;
				transform.Front = front2;
			}

			/// <summary>
			/// Sets the translation to the billboard position and transforms each corner in place,
			/// so points ends up holding world positions.
			/// </summary>
			void ApplyBillboardTransform( ref Matrix transform, Vector[] points, Vector position )
			{
				transform.Translation = position;

				int count = points.Length;

				for ( int i = 0; i < count; i++ )
				{
					points[ i ] = Vector.Transform( points[ i ], transform );
				}
			}

			/// <summary>
			/// Packs a 2D position into two shorts at 16383 per unit, so only about -2 to 2 fits;
			/// 0.5 becomes 8191.
			/// </summary>
			static void SaveCompressedPosition( Point pos, BinaryWriter writer )
			{
				writer.Write( (short)( pos.X * 16383.0f ) );
				writer.Write( (short)( pos.Y * 16383.0f ) );
			}

			/// <summary>
			/// Packs a 3D position at 163.835 per unit, so about -200 to 200 fits (200 * 163.835 =
			/// 32767). The fourth short is zero padding, giving 8 bytes per position.
			/// </summary>
			static void SaveCompressedPosition( Vector pos, BinaryWriter writer )
			{
				writer.Write( (short)( pos.X * 163.835f ) );
				writer.Write( (short)( pos.Y * 163.835f ) );
				writer.Write( (short)( pos.Z * 163.835f ) );
				writer.Write( (short)0 );
			}

			/// <summary>
			/// Packs a uv at 4095.875 per unit, so values from about -8 to 8 fit; 1.0 becomes 4095.
			/// </summary>
			static void SaveCompressedUV( Point uv, BinaryWriter writer )
			{
				writer.Write( (short)( uv.X * 4095.875f ) );
				writer.Write( (short)( uv.Y * 4095.875f ) );
			}

			/// <summary>
			/// Finds or creates this material's shader list and atlas list in the layer and, when
			/// updateRenderGeometry is true, its shared quad batch, storing each on the material.
			/// The cached length fields remember the used count at the time the material was
			/// placed. On later frames the used counts are raised back over its entry without a
			/// search.
			/// </summary>
			void GetRenderGeometryLists( BaseMaterial material,
				bool updateRenderGeometry,
				int expectedCompressedVertexSize,
				int expectedUncompressedVertexSize )
			{
				// Runs on every add, so a playing material added three times in one frame is
				// updated three times.
				if ( material.IsPlaying )
					material.UpdateAnimation();

				// we just saved the passes to avoid redundent runs in comparing and looping
				RenderGeometryByShader tempRenderShader = material.cachedRenderShader;

				if ( tempRenderShader != null )
				{
					// Render zeroed the count at the end of the last frame. Raising it to the
					// cached length brings this material's entry, which lies below that length,
					// back into the drawn range.
					if ( material.cachedRenderShaderLength > renderListByShaderUsed )
						renderListByShaderUsed = material.cachedRenderShaderLength;
				}
				else
				{
					// Linear search by shader reference; the match is counted as used only if it
					// lies past the current used count.
					for ( int i = 0; i < renderListByShader.Count; i++ )
					{
						if ( renderListByShader[ i ].Shader == material.shader )
						{
							tempRenderShader = renderListByShader[ i ];

							if ( i >= renderListByShaderUsed )
							{
								renderListByShaderUsed = i + 1;
								break;
							}

							break;
						}
					}

					// No list for this shader yet, so one is appended; since it is last, the used
					// count becomes the full count.
					if ( tempRenderShader == null )
					{
						tempRenderShader = new RenderGeometryByShader();
						tempRenderShader.Shader = material.shader;

						renderListByShader.Add( tempRenderShader );

						renderListByShaderUsed = renderListByShader.Count;
					}

					material.cachedRenderShader = tempRenderShader;
					material.cachedRenderShaderLength = renderListByShaderUsed;
				}

				Image tempAtlasImage = material.diffuseMap;
				RenderGeometryByAtlas tempRenderListByAtlas = material.cachedRenderAtlas;

				// Same restore as for the shader list, applied to the shader list's atlas count.
				if ( tempRenderListByAtlas != null )
				{
					if ( material.cachedRenderAtlasLength > tempRenderShader.RenderListByAtlasUsed )
						tempRenderShader.RenderListByAtlasUsed = material.cachedRenderAtlasLength;
				}
				else
				{
					// Unlike the shader search there is no break here, so when several atlas lists
					// match, the last match is kept.
					for ( int i = 0; i < tempRenderShader.RenderListByAtlas.Count; i++ )
					{
						// Images match when they are the same reference or, for a non-null image,
						// when HasSameAtlasImage reports a shared atlas. A null image only matches
						// a list whose AtlasImage is also null.
						bool isSameImage = tempAtlasImage == tempRenderShader.RenderListByAtlas[ i ].AtlasImage;
						bool hasAtlasImage = tempAtlasImage != null;
						bool hasSameAtlasImage = hasAtlasImage ? tempAtlasImage.HasSameAtlasImage( tempRenderShader.RenderListByAtlas[ i ].AtlasImage ) : isSameImage;

						if ( isSameImage || ( hasAtlasImage && hasSameAtlasImage == true ) )
						{
							tempRenderListByAtlas = tempRenderShader.RenderListByAtlas[ i ];

							if ( i >= tempRenderShader.RenderListByAtlasUsed )
								tempRenderShader.RenderListByAtlasUsed = i + 1;
						}
					}

					if ( tempRenderListByAtlas == null )
					{
						tempRenderListByAtlas = new RenderGeometryByAtlas();
						tempRenderListByAtlas.AtlasImage = material.diffuseMap;

						tempRenderShader.RenderListByAtlas.Add( tempRenderListByAtlas );
						tempRenderShader.RenderListByAtlasUsed = tempRenderShader.RenderListByAtlas.Count;
					}

					material.cachedRenderAtlas = tempRenderListByAtlas;
					material.cachedRenderAtlasLength = tempRenderShader.RenderListByAtlasUsed;
				}

				RenderGeometry geometryByMaterial;

				// Model adds stop here: they bring their own Geometry and only need the shader and
				// atlas lists.
				if ( !updateRenderGeometry )
					return;

				geometryByMaterial = material.cachedRenderGeometry;

				// Cached batch: only restore the used count, as for the shader and atlas lists
				// above.
				if ( geometryByMaterial != null )
				{
					if ( material.cachedRenderGeometryLength > tempRenderListByAtlas.RenderGeometriesUsed )
						tempRenderListByAtlas.RenderGeometriesUsed = material.cachedRenderGeometryLength;

					return;
				}

				int count = tempRenderListByAtlas.RenderGeometries.Count;

				for ( int i = 0; i < count; i++ )
				{
					// Entries with static geometry are skipped; the first non-static one is taken
					// as this atlas list's shared quad batch.
					if ( tempRenderListByAtlas.RenderGeometries[ i ].Geometry.Data.IsStatic == false )
					{
						geometryByMaterial = tempRenderListByAtlas.RenderGeometries[ i ];

						if ( i >= tempRenderListByAtlas.RenderGeometriesUsed )
						{
							tempRenderListByAtlas.RenderGeometriesUsed = i + 1;
							break;
						}

						break;
					}
				}

				// No batch yet: create a dynamic GeometryData sized for ten quads in the shader's
				// vertex format, named from the used shader count, the material name and the entry
				// count.
				if ( geometryByMaterial == null )
				{
					// Textures are loaded before the batch is created and this material is stored
					// as the batch's material.
					material.MakeSureAllTexturesAreLoaded();

					geometryByMaterial = new RenderGeometry();

					geometryByMaterial.Material = material;
					geometryByMaterial.Geometry = Geometry.Create( 
						new GeometryData( 
							"<MaterialManagerDynamicGeometry_Shader" + renderListByShaderUsed + "_" + material.Name + "_" + count + ">",
							InitialNumberOfVertices,
							material.shader.VertexFormat,
							InitialNumberOfIndices,
							false,
							false ) );

					tempRenderListByAtlas.RenderGeometries.Add( geometryByMaterial );

					tempRenderListByAtlas.RenderGeometriesUsed = tempRenderListByAtlas.RenderGeometries.Count;

					// write indices for the first time
					GeometryData geometryData = geometryByMaterial.Geometry.Data;

					// Fills the fixed index pattern once: quad i uses vertices 4i to 4i+3 as
					// triangles (0,2,1) and (1,2,3). For i = 1 that writes indices 6 to 11 as 4,
					// 6, 5, 5, 6, 7. Every quad writer must therefore emit corners as top-left,
					// top-right, bottom-left, bottom-right.
					for ( int i = 0; i < ( geometryData.Indices.Length / 6 ); i++ )
					{
						int testedI = i * 4;

						geometryData.Indices[ i * 6 + 0 ] = (ushort)( testedI + 0 );
						geometryData.Indices[ i * 6 + 1 ] = (ushort)( testedI + 2 );
						geometryData.Indices[ i * 6 + 2 ] = (ushort)( testedI + 1 );

						geometryData.Indices[ i * 6 + 3 ] = (ushort)( testedI + 1 );
						geometryData.Indices[ i * 6 + 4 ] = (ushort)( testedI + 2 );
						geometryData.Indices[ i * 6 + 5 ] = (ushort)( testedI + 3 );
					}
				}

				// Stored even when an existing batch was found, so the next add from this material
				// takes the cached path above.
				material.cachedRenderGeometry = geometryByMaterial;
				material.cachedRenderGeometryLength = tempRenderListByAtlas.RenderGeometriesUsed;
			}

			bool SameDataAsLastTime( int index, int maxCalls, Rectangle drawArea, Rectangle uv )
			{
				return false;
			}

			bool SameDataAsLastTime( int index, int maxCalls, Rectangle drawArea, Rectangle uv, Color blendColor, float rotation )
			{
				return false;
			}

			/// <summary>
			/// Reserves the next quad (4 vertices, 6 indices) in the material's cached batch and
			/// returns the batch data; verticesIndex is the first vertex of the reserved quad.
			/// GetRenderGeometryLists with updateRenderGeometry true must run first so
			/// cachedRenderGeometry is set.
			/// </summary>
			GeometryData GetGeometryAndAddQuad( BaseMaterial material, out int verticesIndex )
			{
				GeometryData geometryData = material.cachedRenderGeometry.Geometry.Data;

				// If the batch was last given a material on another atlas, this material replaces
				// it. Render applies the batch material's shader parameters once for the whole
				// batch.
				if ( material.diffuseMap.HasSameAtlasImage( material.cachedRenderGeometry.Material.diffuseMap ) == false )
				{
					material.cachedRenderGeometry.Material = material;
				}

				// Read before the counts grow, so it points at the slot the new quad fills; with 3
				// quads already in, it is 12.
				verticesIndex = geometryData.NumberOfUsedVertices;

				int oldIndicesLength = geometryData.Indices.Length;

				// resizing buffer vs. just adding end indices
				if ( geometryData.NumberOfUsedIndices + 6 > oldIndicesLength )
				{
					// Slow path, taken when the indices would not fit. With the initial 60 indices
					// the eleventh quad needs 66, so these calls may enlarge the arrays.
					geometryData.AddNumberOfUsedVertices( 4 );
					geometryData.AddNumberOfUsedIndices( 6 );

					// Only when the index array actually grew: quads from oldIndicesLength / 6 to
					// the new end get the same pattern as in GetRenderGeometryLists, and earlier
					// quads keep theirs. Growing from 60 indices starts at quad 10, vertex 40.
					if ( oldIndicesLength != geometryData.Indices.Length )
					{
						// update new indices
						for ( int i = oldIndicesLength / 6; i < geometryData.Indices.Length / 6; i++ )
						{
							int startIndex = i * 4;

							geometryData.Indices[ i * 6 + 0 ] = (ushort)( startIndex + 0 );
							geometryData.Indices[ i * 6 + 1 ] = (ushort)( startIndex + 2 );
							geometryData.Indices[ i * 6 + 2 ] = (ushort)( startIndex + 1 );

							geometryData.Indices[ i * 6 + 3 ] = (ushort)( startIndex + 1 );
							geometryData.Indices[ i * 6 + 4 ] = (ushort)( startIndex + 2 );
							geometryData.Indices[ i * 6 + 5 ] = (ushort)( startIndex + 3 );
						}
					}
				}
				else
				{
					// Room is left, so both counts are bumped without the resize handling.
					geometryData.AddNumberOfUsedVerticesAndIndicesFast( 4, 6 );
				}

				return geometryData;
			}

			/// <summary>
			/// Queues a model for a 3D shader without a render matrix; RenderMatrix is not set
			/// here, so a new slot keeps its Identity default.
			/// </summary>
			public void Add( BaseMaterial material, Geometry geometry,
				Matrix[] finalBoneMatrices,
				PreciseColor blendColor,
				PreciseColor emissiveColor )
			{
				// Only the shader and atlas lists are looked up; the model's own geometry goes
				// into a slot of that atlas list.
				GetRenderGeometryLists( material, false, 0, 0 );

				RenderGeometry renderItem = null;

				RenderGeometryByAtlas tempRenderListByAtlas = material.cachedRenderAtlas;

				// Reuses the slot at the used count if an earlier frame left one there, otherwise
				// appends; either way the used count then covers it.
				if ( tempRenderListByAtlas.RenderGeometriesUsed >= tempRenderListByAtlas.RenderGeometries.Count )
				{
					renderItem = new RenderGeometry();
					tempRenderListByAtlas.RenderGeometries.Add( renderItem );
				}
				else
				{
					renderItem = tempRenderListByAtlas.RenderGeometries[ tempRenderListByAtlas.RenderGeometriesUsed ];
				}

				tempRenderListByAtlas.RenderGeometriesUsed++;

				renderItem.Material = material;
				renderItem.Geometry = geometry;
				renderItem.FinalBoneMatrices = finalBoneMatrices;
				renderItem.BlendColor = blendColor;
				renderItem.EmissiveColor = emissiveColor;
			}

			/// <summary>
			/// Same as the overload above, with the render matrix also copied into the slot.
			/// </summary>
			public void Add( BaseMaterial material, Geometry geometry, ref Matrix renderMatrix, 
				Matrix[] finalBoneMatrices,
				PreciseColor blendColor,
				PreciseColor emissiveColor )
			{
				GetRenderGeometryLists( material, false, 0, 0 );

				RenderGeometry renderItem = null;

				RenderGeometryByAtlas tempRenderListByAtlas = material.cachedRenderAtlas;

				if ( tempRenderListByAtlas.RenderGeometriesUsed >= tempRenderListByAtlas.RenderGeometries.Count )
				{
					renderItem = new RenderGeometry();
					tempRenderListByAtlas.RenderGeometries.Add( renderItem );
				}
				else
				{
					renderItem = tempRenderListByAtlas.RenderGeometries[ tempRenderListByAtlas.RenderGeometriesUsed ];
				}

				tempRenderListByAtlas.RenderGeometriesUsed++;

				renderItem.Material = material;
				renderItem.Geometry = geometry;
				renderItem.RenderMatrix = renderMatrix;
				renderItem.FinalBoneMatrices = finalBoneMatrices;
				renderItem.BlendColor = blendColor;
				renderItem.EmissiveColor = emissiveColor;
			}

			/// <summary>
			/// Only the material, geometry and matrix are written here; the slot's other fields are
			/// left as they are.
			/// </summary>
			public void Add( BaseMaterial material, Geometry geometry, ref Matrix renderMatrix )
			{
				GetRenderGeometryLists( material, false, 0, 0 );

				RenderGeometry renderItem = null;

				RenderGeometryByAtlas tempRenderListByAtlas = material.cachedRenderAtlas;

				if ( tempRenderListByAtlas.RenderGeometriesUsed >= tempRenderListByAtlas.RenderGeometries.Count )
				{
					renderItem = new RenderGeometry();
					tempRenderListByAtlas.RenderGeometries.Add( renderItem );
				}
				else
				{
					renderItem = tempRenderListByAtlas.RenderGeometries[ tempRenderListByAtlas.RenderGeometriesUsed ];
				}

				tempRenderListByAtlas.RenderGeometriesUsed++;

				renderItem.Material = material;
				renderItem.Geometry = geometry;
				renderItem.RenderMatrix = renderMatrix;
			}

			/// <summary>
			/// Queues a plain 2D quad, taking positions from drawArea and uvs from the material's
			/// diffuse map, with corners in the order the index pattern expects.
			/// </summary>
			public void Add( BaseMaterial material, Rectangle drawArea )
			{
				GetRenderGeometryLists( material, true, 8, 16 );

				int verticesIndex;

				GeometryData geometryData = GetGeometryAndAddQuad( material, out verticesIndex );

				// don't add if not necessary
				if ( SameDataAsLastTime( verticesIndex / 4, geometryData.MaxNumberOfVertices / 4, drawArea, material.diffuseMap.uv ) )
					return;

				// While the data is not yet marked changed, the writer is moved to the new quad's
				// byte offset. For example, vertex 8 at 16 bytes per vertex seeks to byte 128. At
				// vertex 0 no seek is done.
				if ( geometryData.HasDataChanged == false && verticesIndex > 0 )
					geometryData.writer.BaseStream.Seek( verticesIndex * geometryData.VertexDataLengthInBytes, SeekOrigin.Begin );

				geometryData.HasDataChanged = true;

				// drawArea is replaced by its inner rectangle, taken from the diffuse map's
				// innerDrawArea.
				if ( material.diffuseMap.useInnerDrawArea )
					drawArea = drawArea.GetInnerRectangle( material.diffuseMap.innerDrawArea );

				// Compressed materials store shorts through the SaveCompressed helpers; other
				// materials store each value's own Save output.
				if ( material.IsCompressed )
				{
					SaveCompressedPosition( drawArea.TopLeft, geometryData.writer );
					SaveCompressedUV( material.diffuseMap.uv.TopLeft, geometryData.writer );

					SaveCompressedPosition( drawArea.TopRight, geometryData.writer );
					SaveCompressedUV( material.diffuseMap.uv.TopRight, geometryData.writer );

					SaveCompressedPosition( drawArea.BottomLeft, geometryData.writer );
					SaveCompressedUV( material.diffuseMap.uv.BottomLeft, geometryData.writer );

					SaveCompressedPosition( drawArea.BottomRight, geometryData.writer );
					SaveCompressedUV( material.diffuseMap.uv.BottomRight, geometryData.writer );
					return;
				}

				drawArea.TopLeft.Save( geometryData.writer );
				material.diffuseMap.uv.TopLeft.Save( geometryData.writer );

				drawArea.TopRight.Save( geometryData.writer );
				material.diffuseMap.uv.TopRight.Save( geometryData.writer );

				drawArea.BottomLeft.Save( geometryData.writer );
				material.diffuseMap.uv.BottomLeft.Save( geometryData.writer );

				drawArea.BottomRight.Save( geometryData.writer );
				material.diffuseMap.uv.BottomRight.Save( geometryData.writer );
			}

			/// <summary>
			/// Same as the plain 2D quad, but the UVs come from the caller, for example the part
			/// of the image a clip area leaves.
			/// </summary>
			internal void Add( BaseMaterial material, Rectangle drawArea, Rectangle overwriteUv )
			{
				// Unlike the plain overload, innerDrawArea is not applied here; drawArea is
				// written as given.
				GetRenderGeometryLists( material, true, 8, 16 );

				int verticesIndex;

				GeometryData geometryData = GetGeometryAndAddQuad( material, out verticesIndex );

				// Same seek rule as the plain overload: only while the data is not yet marked
				// changed and the quad is not the first.
				if ( geometryData.HasDataChanged == false && verticesIndex > 0 )
					geometryData.writer.BaseStream.Seek( verticesIndex * geometryData.VertexDataLengthInBytes, SeekOrigin.Begin );

				geometryData.HasDataChanged = true;

				if ( material.IsCompressed )
				{
					SaveCompressedPosition( drawArea.TopLeft, geometryData.writer );
					SaveCompressedUV( overwriteUv.TopLeft, geometryData.writer );

					SaveCompressedPosition( drawArea.TopRight, geometryData.writer );
					SaveCompressedUV( overwriteUv.TopRight, geometryData.writer );

					SaveCompressedPosition( drawArea.BottomLeft, geometryData.writer );
					SaveCompressedUV( overwriteUv.BottomLeft, geometryData.writer );

					SaveCompressedPosition( drawArea.BottomRight, geometryData.writer );
					SaveCompressedUV( overwriteUv.BottomRight, geometryData.writer );
					return;
				}

				drawArea.TopLeft.Save( geometryData.writer );
				overwriteUv.TopLeft.Save( geometryData.writer );

				drawArea.TopRight.Save( geometryData.writer );
				overwriteUv.TopRight.Save( geometryData.writer );

				drawArea.BottomLeft.Save( geometryData.writer );
				overwriteUv.BottomLeft.Save( geometryData.writer );

				drawArea.BottomRight.Save( geometryData.writer );
				overwriteUv.BottomRight.Save( geometryData.writer );
			}

			/// <summary>
			/// Queues a rotated 2D quad. Each vertex is written as position, the material's
			/// BlendColor, then uv.
			/// </summary>
			public void Add( BaseMaterialColored material, Rectangle drawArea, float rotation )
			{
				GetRenderGeometryLists( material, true, 12, 20 );

				int verticesIndex;

				GeometryData geometryData = GetGeometryAndAddQuad( material, out verticesIndex );

				// don't add if not necessary
				if ( SameDataAsLastTime( verticesIndex / 4, geometryData.MaxNumberOfVertices / 4, drawArea, material.diffuseMap.uv, material.BlendColor, rotation ) )
					return;

				// This overload seeks whenever the stream is not already at the quad's byte
				// offset, regardless of HasDataChanged.
				int seek = verticesIndex * geometryData.VertexDataLengthInBytes;

				if ( geometryData.writer.BaseStream.Position != seek )
					geometryData.writer.BaseStream.Seek( seek, SeekOrigin.Begin );

				geometryData.HasDataChanged = true;

				// With an inner area, the rotation pivots on the center of the full drawArea, so
				// the trimmed quad turns with the whole image; otherwise Rotate uses its own
				// pivot.
				Point center = new Point();
				if ( material.diffuseMap.useInnerDrawArea )
				{
					center = drawArea.Center;
					drawArea = drawArea.GetInnerRectangle( material.diffuseMap.innerDrawArea );
					drawArea.Rotate( rotation, rotatedPoints, center );
				}
				else
				{
					drawArea.Rotate( rotation, rotatedPoints );
				}

				// Corners are written in the order 0, 1, 3, 2. The uv pairing shows these as
				// top-left, top-right, bottom-left and bottom-right, the order the index pattern
				// needs.
				if ( material.IsCompressed )
				{
					SaveCompressedPosition( rotatedPoints[ 0 ], geometryData.writer );
					material.BlendColor.Save( geometryData.writer );
					SaveCompressedUV( material.diffuseMap.uv.TopLeft, geometryData.writer );

					SaveCompressedPosition( rotatedPoints[ 1 ], geometryData.writer );
					material.BlendColor.Save( geometryData.writer );
					SaveCompressedUV( material.diffuseMap.uv.TopRight, geometryData.writer );

					SaveCompressedPosition( rotatedPoints[ 3 ], geometryData.writer );
					material.BlendColor.Save( geometryData.writer );
					SaveCompressedUV( material.diffuseMap.uv.BottomLeft, geometryData.writer );

					SaveCompressedPosition( rotatedPoints[ 2 ], geometryData.writer );
					material.BlendColor.Save( geometryData.writer );
					SaveCompressedUV( material.diffuseMap.uv.BottomRight, geometryData.writer );

					return;
				}

				rotatedPoints[ 0 ].Save( geometryData.writer );
				material.BlendColor.Save( geometryData.writer );
				material.diffuseMap.uv.TopLeft.Save( geometryData.writer );

				rotatedPoints[ 1 ].Save( geometryData.writer );
				material.BlendColor.Save( geometryData.writer );
				material.diffuseMap.uv.TopRight.Save( geometryData.writer );

				rotatedPoints[ 3 ].Save( geometryData.writer );
				material.BlendColor.Save( geometryData.writer );
				material.diffuseMap.uv.BottomLeft.Save( geometryData.writer );

				rotatedPoints[ 2 ].Save( geometryData.writer );
				material.BlendColor.Save( geometryData.writer );
				material.diffuseMap.uv.BottomRight.Save( geometryData.writer );
			}
			
			/// <summary>
			/// Queues a 3D billboard of the given size at position3D. The corners are built around
			/// the origin, oriented by normal or by the billboard mode, moved to position3D and
			/// written as world positions.
			/// </summary>
			public void Add( BaseMaterialColored material, Vector position3D, Size size, float rotation, Vector normal )
			{
				GetRenderGeometryLists( material, true, 16, 24 );

				int verticesIndex;

				GeometryData geometryData = GetGeometryAndAddQuad( material, out verticesIndex );
				// No seek is done here; the four vertices are written at the writer's current
				// position.
				geometryData.HasDataChanged = true;

				BillboardMode billboardMode = material.billboardMode;
				// CreateInXYPlane puts the quad in the XY plane with Z = 0. Otherwise it lies in
				// XZ, with its height along Z and Y = 0.
				bool createUpAxis = billboardMode.IsFlagSet( BillboardMode.CreateInXYPlane );
				
				// These are corner indices 0 to 3 into the point arrays, not coordinates. defaultY
				// and defaultZ are the zero coordinate of the flat axis.
				int x = 0;
				int y = 1;
				int z = 2;
				int w = 3;
				int defaultY = 0;
				int defaultZ = 0;

				if ( rotation != 0 )
				{
					// Rotates a rectangle centered on the origin; the rotated corners are then
					// copied in reverse order, 3 down to 0.
					Rectangle localArea = new Rectangle( -size.WidthHalf, -size.HeightHalf, size.Width, size.Height );

					localArea.Rotate( rotation, rotatedPoints );

					points3D[ x ].X = rotatedPoints[ w ].X;
					points3D[ x ].Y = createUpAxis ? rotatedPoints[ w ].Y : defaultY;
					points3D[ x ].Z = createUpAxis ? defaultZ : rotatedPoints[ w ].Y;

					points3D[ y ].X = rotatedPoints[ z ].X;
					points3D[ y ].Y = createUpAxis ? rotatedPoints[ z ].Y : defaultY;
					points3D[ y ].Z = createUpAxis ? defaultZ : rotatedPoints[ z ].Y;

					points3D[ z ].X = rotatedPoints[ y ].X;
					points3D[ z ].Y = createUpAxis ? rotatedPoints[ y ].Y : defaultY;
					points3D[ z ].Z = createUpAxis ? defaultZ : rotatedPoints[ y ].Y;

					points3D[ w ].X = rotatedPoints[ x ].X;
					points3D[ w ].Y = createUpAxis ? rotatedPoints[ x ].Y : defaultY;
					points3D[ w ].Z = createUpAxis ? defaultZ : rotatedPoints[ x ].Y;
				}
				else
				{
					// Unrotated corners go from (-w/2, h/2) to (w/2, h/2), (w/2, -h/2) and (-w/2,
					// -h/2). A 2 by 1 quad in XZ gets corner 0 at (-1, 0, 0.5).
					points3D[ x ].X = -size.WidthHalf;
					points3D[ x ].Y = createUpAxis ? size.HeightHalf : defaultY;
					points3D[ x ].Z = createUpAxis ? defaultZ : size.HeightHalf;

					points3D[ y ].X = size.WidthHalf;
					points3D[ y ].Y = createUpAxis ? size.HeightHalf : defaultY;
					points3D[ y ].Z = createUpAxis ? defaultZ : size.HeightHalf;

					points3D[ z ].X = size.WidthHalf;
					points3D[ z ].Y = createUpAxis ? -size.HeightHalf : defaultY;
					points3D[ z ].Z = createUpAxis ? defaultZ : -size.HeightHalf;

					points3D[ w ].X = -size.WidthHalf;
					points3D[ w ].Y = createUpAxis ? -size.HeightHalf : defaultY;
					points3D[ w ].Z = createUpAxis ? defaultZ : -size.HeightHalf;
				}
				
				// An explicit normal overrides the billboard mode. The corners are rotated by the
				// angle between Z and normal, about the axis Z x normal.
				if ( normal != Vector.Zero ) // override
				{
					Vector zUnit = Vector.UnitZ;
					Vector zCross = Vector.Cross( zUnit, normal );
					// A normal along the Z axis gives no cross product, so any perpendicular axis works.
					if ( zCross == Vector.Zero )
						zCross = Vector.UnitX;
					zCross.Normalize();

					// The angle is converted from degrees. A normal along -Z gives 180 degrees
					// about the X fallback axis.
					float angle = Vector.AngleBetweenVectors( zUnit, normal );
					Matrix transform = Matrix.CreateFromAxisAngle( zCross, 
						MathHelper.DegreeToRadians( angle ) );

					ApplyBillboardTransform( ref transform, points3D, position3D );
				}
				else if ( billboardMode.IsFlagSet( BillboardMode.Collective ) )
				{
					// Collective modes share one matrix per axis choice for the whole layer this
					// frame. The first billboard computes it; later ones only change the
					// translation.
					if ( billboardMode.IsFlagSet( BillboardMode.RightAxisOnly ) )
					{
						SetupBillboardTransformOnce( ref transformMatrixRight, position3D, billboardMode,
							ref calculatedTransformRight );
						ApplyBillboardTransform( ref transformMatrixRight, points3D, position3D );
					}
					else if ( billboardMode.IsFlagSet( BillboardMode.FrontAxisOnly ) )
					{
						SetupBillboardTransformOnce( ref transformMatrixFront, position3D, billboardMode,
							ref calculatedTransformFront );

						ApplyBillboardTransform( ref transformMatrixFront, points3D, position3D );
					}
					else if ( billboardMode.IsFlagSet( BillboardMode.UpAxisOnly ) )
					{
						SetupBillboardTransformOnce( ref transformMatrixUp, position3D, billboardMode,
							ref calculatedTransformUp );
						ApplyBillboardTransform( ref transformMatrixUp, points3D, position3D );
					}
					else if ( billboardMode.IsFlagSet( BillboardMode.AllAxes ) )
					{
						SetupBillboardTransformOnce( ref transformMatrixAll, position3D, billboardMode,
							ref calculatedTransformAll );
						ApplyBillboardTransform( ref transformMatrixAll, points3D, position3D );
					}
					else
					{
						// Collective with no axis flag: corners are only shifted to position3D,
						// not turned.
						int count = points3D.Length;

						for ( int i = 0; i < count; i++ )
						{
							points3D[ i ] += position3D;
						}
					}
				}
				else if ( billboardMode.IsFlagSet( BillboardMode.NoAxis ) )
				{
					// NoAxis keeps the local orientation and only moves the quad to position3D.
					int count = points3D.Length;

					for ( int i = 0; i < count; i++ )
					{
						points3D[ i ] += position3D;
					}
				}
				else
				{
					// Basis facing the camera from this billboard's own position, recomputed on
					// every call.
					SetupBillboardTransform( ref transformMatrix, position3D, billboardMode ); // separated
					ApplyBillboardTransform( ref transformMatrix, points3D, position3D );
				}
				
				// Written as corners 0, 1, 3, 2 with matching uvs, the same top-left, top-right,
				// bottom-left, bottom-right order as the 2D quads.
				if ( material.IsCompressed )
				{
					SaveCompressedPosition( points3D[ x ], geometryData.writer );
					material.BlendColor.Save( geometryData.writer );
					SaveCompressedUV( material.diffuseMap.uv.TopLeft, geometryData.writer );

					SaveCompressedPosition( points3D[ y ], geometryData.writer );
					material.BlendColor.Save( geometryData.writer );
					SaveCompressedUV( material.diffuseMap.uv.TopRight, geometryData.writer );

					SaveCompressedPosition( points3D[ w ], geometryData.writer );
					material.BlendColor.Save( geometryData.writer );
					SaveCompressedUV( material.diffuseMap.uv.BottomLeft, geometryData.writer );

					SaveCompressedPosition( points3D[ z ], geometryData.writer );
					material.BlendColor.Save( geometryData.writer );
					SaveCompressedUV( material.diffuseMap.uv.BottomRight, geometryData.writer );

					return;
				}

				// The nested blocks only scope the uv locals; the write order matches the
				// compressed branch.
				points3D[ x ].Save( geometryData.writer );
				material.BlendColor.Save( geometryData.writer );
				{
					Point uv = material.diffuseMap.uv.TopLeft;
					uv.Save( geometryData.writer );
				
					points3D[ y ].Save( geometryData.writer );
					material.BlendColor.Save( geometryData.writer );
					{
						Point uv2 = material.diffuseMap.uv.TopRight;
						uv2.Save( geometryData.writer );

						points3D[ w ].Save( geometryData.writer );
						material.BlendColor.Save( geometryData.writer );
						{
							Point uv3 = material.diffuseMap.uv.BottomLeft;
							uv3.Save( geometryData.writer );

							points3D[ z ].Save( geometryData.writer );
							material.BlendColor.Save( geometryData.writer );

							material.diffuseMap.uv.BottomRight.Save( geometryData.writer );
						}
					}
				}
			}

			/// <summary>
			/// Like the rotated colored overload, but the vertex color and the uvs come from the
			/// caller instead of the material.
			/// </summary>
			internal void Add( BaseMaterial material, Rectangle drawArea, float rotation, 
				Color color, Rectangle overwriteUv )
			{
				GetRenderGeometryLists( material, true, 12, 20 );

				int verticesIndex;

				GeometryData geometryData = GetGeometryAndAddQuad( material, out verticesIndex );

				// don't add if not necessary
				if ( SameDataAsLastTime( verticesIndex / 4, geometryData.MaxNumberOfVertices / 4, drawArea, overwriteUv, color, rotation ) )
					return;

				// Same seek rule as the plain 2D overload.
				if ( geometryData.HasDataChanged == false && verticesIndex > 0 )
					geometryData.writer.BaseStream.Seek( verticesIndex * geometryData.VertexDataLengthInBytes, SeekOrigin.Begin );

				geometryData.HasDataChanged = true;
				
				// As above, the rotation pivots on the full drawArea's center when an inner area
				// is used.
				if ( material.diffuseMap.useInnerDrawArea )
				{
					Point center = drawArea.Center;
					drawArea = drawArea.GetInnerRectangle( material.diffuseMap.innerDrawArea );
					drawArea.Rotate( rotation, rotatedPoints, center );
				}
				else
				{
					drawArea.Rotate( rotation, rotatedPoints );
				}

				if ( material.IsCompressed )
				{
					SaveCompressedPosition( rotatedPoints[ 0 ], geometryData.writer );
					color.Save( geometryData.writer );
					SaveCompressedUV( overwriteUv.TopLeft, geometryData.writer );

					SaveCompressedPosition( rotatedPoints[ 1 ], geometryData.writer );
					color.Save( geometryData.writer );
					SaveCompressedUV( overwriteUv.TopRight, geometryData.writer );

					SaveCompressedPosition( rotatedPoints[ 3 ], geometryData.writer );
					color.Save( geometryData.writer );
					SaveCompressedUV( overwriteUv.BottomLeft, geometryData.writer );

					SaveCompressedPosition( rotatedPoints[ 2 ], geometryData.writer );
					color.Save( geometryData.writer );
					SaveCompressedUV( overwriteUv.BottomRight, geometryData.writer );

					return;
				}

				rotatedPoints[ 0 ].Save( geometryData.writer );
				color.Save( geometryData.writer );
				overwriteUv.TopLeft.Save( geometryData.writer );

				rotatedPoints[ 1 ].Save( geometryData.writer );
				color.Save( geometryData.writer );
				overwriteUv.TopRight.Save( geometryData.writer );

				rotatedPoints[ 3 ].Save( geometryData.writer );
				color.Save( geometryData.writer );
				overwriteUv.BottomLeft.Save( geometryData.writer );

				rotatedPoints[ 2 ].Save( geometryData.writer );
				color.Save( geometryData.writer );
				overwriteUv.BottomRight.Save( geometryData.writer );
			}

			/// <summary>
			/// Draws the layer's used entries and leaves every used count at zero, so callers must
			/// queue again before the next Render.
			/// </summary>
			public void Render()
			{
				// Cleared so the collective billboard matrices are recomputed from the next
				// frame's camera.
				calculatedTransformAll = false;
				calculatedTransformRight = false;
				calculatedTransformFront = false;
				calculatedTransformUp = false;

				// Set once for the whole layer, since every entry in it shares this blend mode.
				Graphic.ActiveBlendMode = blendMode;

				int shaderCount = renderListByShader.Count;

				for ( int i = 0; i < shaderCount; i++ )
				{
					RenderGeometryByShader shaderList = renderListByShader[ i ];

					// Shader lists with no atlas list used this frame are skipped without entering
					// shader.Render.
					if ( shaderList.RenderListByAtlasUsed == 0 )
						continue;

					Shader shader = shaderList.Shader;

					shader.Render( delegate
					{
						bool is2D = shader.Is2D;

						// The current depth-write state is read, so the branches below only change
						// it when needed.
						bool alphaState = Graphic.DepthWrite;

						// 2D shaders get the 2D matrix once and turn depth writes on if they were
						// off.
						if ( is2D )
						{
							shader.Set2DRenderMatrix();

							if ( alphaState == false )
								Graphic.DepthWrite = true;
						}
						else
						{
							// 3D shaders using Add or Max blending without alpha test draw without
							// depth writes; every other case writes depth. The state is only
							// changed when it differs from the current one.
							bool depthWrite = ( blendMode == BlendMode.Add || blendMode == BlendMode.Max ) &&
							                  shader.IsAlphaTest == false
								? false
								: true;

							if ( alphaState != depthWrite )
								Graphic.DepthWrite = depthWrite;
						}

						for ( int j = 0; j < shaderList.RenderListByAtlasUsed; j++ )
						{
							RenderGeometryByAtlas atlasList = shaderList.RenderListByAtlas[ j ];

							for ( int k = 0; k < atlasList.RenderGeometriesUsed; k++ )
							{
								RenderGeometry unit = atlasList.RenderGeometries[ k ];

								// 3D entries set their own matrix, bones and colors; quad batches
								// pass Identity here.
								if ( is2D == false )
									shader.Set3DRenderMatrix( ref unit.RenderMatrix, unit.FinalBoneMatrices, unit.BlendColor, unit.EmissiveColor );

								// Material parameters, then uniforms, are applied per entry, just
								// before its geometry is drawn.
								unit.Material.ApplyShaderParameters();

								shader.ApplyUniforms();
								unit.Geometry.Render( shader );

								// A quad batch is drawn once; the next frame's draws fill it again.
								if ( unit.Geometry.Data.IsStatic == false )
									unit.Geometry.Data.ResetUsedVerticesAndIndices();
							}

							// Zeroed per atlas list after its entries are drawn; the list objects
							// stay for reuse.
							atlasList.RenderGeometriesUsed = 0;
						}
					} );

					// Zeroed after shader.Render returns, so the next frame's adds must raise it
					// again.
					shaderList.RenderListByAtlasUsed = 0;
				}

				renderListByShaderUsed = 0;
			}

			/// <summary>
			/// Drops the layer's lists entirely. It clears the cached positions on every material
			/// found in them, disposes each geometry and invalidates its native side, then empties
			/// the shader list.
			/// </summary>
			public void InvalidateDynamicGeometry()
			{
				// The count is read once into i before the loop.
				for ( int i = renderListByShader.Count, j = 0; j < i; j++ )
				{
					RenderGeometryByShader s = renderListByShader[ j ];

					for ( int k = s.RenderListByAtlas.Count, l = 0; l < k; l++ )
					{
						RenderGeometryByAtlas a = s.RenderListByAtlas[ l ];

						for ( int m = a.RenderGeometries.Count, n = 0; n < m; n++ )
						{
							RenderGeometry rg = a.RenderGeometries[ n ];

							rg.Material.cachedRenderAtlas = null;
							rg.Material.cachedRenderGeometry = null;
							rg.Material.cachedRenderShader = null;
							rg.Material.cachedRenderShaderLength = 0;
							rg.Material.cachedRenderGeometryLength = 0;
							rg.Material.cachedRenderAtlasLength = 0;

							rg.Geometry.Dispose();
							rg.Geometry.InvalidateNative();
						}
					}

					s.RenderListByAtlasUsed = 0;
				}

				renderListByShader.Clear();
			}

			/// <summary>
			/// Like InvalidateDynamicGeometry, but it also disposes atlas images and keeps the list
			/// objects, only zeroing the used counts. Because the material caches are cleared, each
			/// material searches the lists again on its next add.
			/// </summary>
			public void FreeResources()
			{
				for ( int i = renderListByShader.Count, j = 0; j < i; j++ )
				{
					RenderGeometryByShader s = renderListByShader[ j ];

					for ( int k = s.RenderListByAtlas.Count, l = 0; l < k; l++ )
					{
						RenderGeometryByAtlas a = s.RenderListByAtlas[ l ];

						// Lists created for a material with no diffuse map hold no image to
						// dispose.
						if ( a.AtlasImage != null )
							a.AtlasImage.Dispose();

						for ( int m = a.RenderGeometries.Count, n = 0; n < m; n++ )
						{
							RenderGeometry rg = a.RenderGeometries[ n ];

							rg.Material.cachedRenderAtlas = null;
							rg.Material.cachedRenderGeometry = null;
							rg.Material.cachedRenderShader = null;
							rg.Material.cachedRenderShaderLength = 0;
							rg.Material.cachedRenderGeometryLength = 0;
							rg.Material.cachedRenderAtlasLength = 0;

							rg.Geometry.Dispose();
							rg.Geometry.InvalidateNative();
						}

						a.RenderGeometriesUsed = 0;
					}

					s.RenderListByAtlasUsed = 0;
				}

				// With the count at zero, Run skips this layer until something is queued again.
				renderListByShaderUsed = 0;
			}

			/// <summary>
			/// Reloads each shader this layer has a list for; a shader used in several layers is
			/// reloaded once per layer.
			/// </summary>
			public void ReloadShaders()
			{
				for ( int i = renderListByShader.Count, j = 0; j < i; j++ )
				{
					RenderGeometryByShader s = renderListByShader[ j ];

					s.Shader.Reload();
				}
			}

			public override string ToString()
			{
				return "MaterialLayer " + layer +
				       ", blendMode=" + blendMode +
				       ", renderListByShaderUsed=" + renderListByShaderUsed;
			}
		}

		/// <summary>
		/// Construcuts a new MaterialManager and automatically registers the lost and reset events for FreeResources and ReloadShaders.
		/// </summary>
		public MaterialManager()
			: base( "MaterialManager", typeof(Graphic) )
		{
			// A device reset frees everything through the parameterless FreeResources, which also
			// clears the global lists.
			Graphic.DeviceReset += FreeResources;

			// Starts in ScenePass, so Run draws only layers 12 to 17 until RenderPass is changed.
			RenderPass = RenderPasses.ScenePass;

			// Lets render-to-texture drawing call this module's Run.
			RenderToTexture.RenderingHook = Run;
		}

		internal static void MakeSureItIsCreated()
		{
			// Read only so that Instance creates the module.
			var instance = Instance;
		}

		/// <summary>
		/// Invalidates the dynamic geometry of all layers.
		/// </summary>
		/// <seealso cref="FreeResources">
		/// The other way to cleanup previously added geometries.
		/// </seealso>
		[Obsolete( "Please use FreeResources instead. This is only here for reference. Maybe needed again when fixing Home/Resume on Android" )]
		public void InvalidateDynamicGeometry()
		{
			// Invalidates each layer in index order.
			for ( int i = 0; i < layers.Length; i++ )
			{
				layers[ i ].InvalidateDynamicGeometry();
			}
		}

		/// <summary>
		/// This is called automatically when the graphic device is reset.
		/// </summary>
		/// <seealso cref="Graphic.DeviceReset">
		/// Event handler for losing and gaining focus.
		/// </seealso>
		public static void FreeResources()
		{
			// Event-handler form; it always clears the global lists too.
			FreeResources( true );
		}

		/// <summary>
		/// Deletes Render Lists and releases all resources.
		/// </summary>
		public static void FreeResources( bool cleanGlobalList )
		{
			// Frees, in order: content, every layer's lists, all geometries, all images,
			// render-to-texture textures and image handles. The global lists are emptied only when
			// cleanGlobalList is true; otherwise their disposed objects stay listed.
			ContentManager.Instance.Dispose();

			for ( int layerId = 0, layersCount = layers.Length; layerId < layersCount; layerId++ )
			{
				layers[ layerId ].FreeResources();
			}

			// The geometry count is read once before the loop.
			for ( int i = Geometry.AllGeometries.Count, j = 0; j < i; j++ )
			{
				Geometry.AllGeometries[ j ].Dispose();
			}
			
			foreach ( Image image in Image.AllImages.Values )
			{
				image.Dispose();
			}

			foreach ( RenderToTexture renderToTexture in RenderToTexture.AllRenderToTextures )
			{
				renderToTexture.DisposeTexture();
			}
			
			Image.AllImageHandles.Clear();

			if ( cleanGlobalList )
			{
				Geometry.AllGeometries.Clear();
				Image.AllImages.Clear();
				RenderToTexture.AllRenderToTextures.Clear();
			}

			// The dynamic manager and FileHelper are disposed last, whether or not the global
			// lists were cleared.
			dynamicManager.FreeResources();

			Delta.Utilities.Helpers.FileHelper.Dispose();
		}

		public void ReloadShaders()
		{
			for ( int i = 0; i < layers.Length; i++ )
			{
				layers[ i ].ReloadShaders();
			}
		}

		/// <summary>
		/// Draws the queued layers for the current RenderPass. Layers with nothing queued this
		/// frame are skipped.
		/// </summary>
		public override void Run()
		{
			if ( RenderPass == RenderPasses.ScenePass )
			{
				// Layer indices 12 to 17, the six NormalWithDepth entries of the layers array.
				int listCount = 12, startUi = listCount, endUi = startUi + 6; // 6 blend modes
				int renderListByShaderUsed;

				for ( int j = startUi; j < endUi; j++ )
				{
					renderListByShaderUsed = layers[ j ].renderListByShaderUsed;

					if ( renderListByShaderUsed > 0 )
					{
						layers[ j ].Render();
					}
				}

				// ScenePass returns here, so the dynamic manager only runs in other passes.
				return;
			}
			else
			{
				// All 48 layers are drawn in array order, from Background to OverlayText.
				for ( int j = 0; j < layers.Length; j++ )
				{
					int renderListByShaderUsed = layers[ j ].renderListByShaderUsed;

					if ( renderListByShaderUsed > 0 )
					{
						layers[ j ].Render();
					}
				}
			}

			// Dynamic render managers draw after every layer.
			dynamicManager.Run();
		}
	}
}
