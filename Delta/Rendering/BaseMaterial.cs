using BralaVan;
using Delta.ContentSystem.Graphics;
using Delta.ContentSystem.Graphics.ShaderFeatures;
using Delta.Graphics;
using Delta.Rendering.Enums;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Datatypes.Graphics;

namespace Delta.Rendering
{
	/// <summary>
	/// What a quad or mesh is drawn with: a shader, its images, a blend mode and a render layer.
	/// Drawing only queues into the MaterialManager list of the layer and blend mode
	/// (cachedMaterialLayer); MaterialManager draws everything at the end of the frame. An image
	/// with animation frames can play them: frame i (from 1 on) of the image "X" is the image
	/// "X" + i, frame 0 is "X" itself.
	/// </summary>
	public abstract class BaseMaterial
	{
		#region Variables
		/// <summary>
		/// The shader everything of this material is drawn with.
		/// </summary>
		public Shader shader;

		/// <summary>
		/// The image shown, the current frame while an animation plays.
		/// </summary>
		public Image diffuseMap;

		/// <summary>
		/// How the material is blended, taken from its image; picks the list in its layer.
		/// </summary>
		public BlendMode blendMode;

		private readonly Image lightMap;
		private RenderLayer drawLayer;

		/// <summary>
		/// The animation frames, made when first needed.
		/// </summary>
		private Image[] frames;
		private int customIndex;
		private bool isLooped;
		private bool isBackward;
		private float animationStartTime;

		/// <summary>
		/// Where MaterialManager found this material's shader, atlas and quad batch lists, and
		/// how many lists were in use then; cleared when the lists are rebuilt.
		/// </summary>
		internal MaterialManager.RenderGeometryByShader cachedRenderShader;
		internal int cachedRenderShaderLength;
		internal MaterialManager.RenderGeometryByAtlas cachedRenderAtlas;
		internal int cachedRenderAtlasLength;
		internal MaterialManager.RenderGeometry cachedRenderGeometry;
		internal int cachedRenderGeometryLength;
		#endregion

		#region Properties
		/// <summary>
		/// Name of the material, the name of its image.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// The layer the material is drawn in: Normal for 2D shaders, NormalWithDepth for 3D ones,
		/// unless set. Changing it makes MaterialManager look up the lists again.
		/// </summary>
		public RenderLayer DrawLayer
		{
			get { return drawLayer; }
			set
			{
				drawLayer = value;
				cachedRenderShader = null;
				cachedRenderAtlas = null;
				cachedRenderGeometry = null;
			}
		}

		/// <summary>
		/// The MaterialManager list of this material's layer and blend mode (six blend modes per
		/// layer).
		/// </summary>
		internal MaterialManager.MaterialLayer cachedMaterialLayer
		{
			get { return MaterialManager.layers[(int)DrawLayer * 6 + (int)blendMode]; }
		}

		/// <summary>
		/// The shadow map drawn onto the material (by shaders that use one), null for none.
		/// </summary>
		public Image ShadowMap { get; set; }

		/// <summary>
		/// Whether the shader takes compressed vertices (positions and UVs as shorts).
		/// </summary>
		public bool IsCompressed
		{
			get { return shader.VertexFormat.Elements[0].IsCompressed; }
		}

		/// <summary>
		/// Size of the image in pixels.
		/// </summary>
		public Size PixelSize
		{
			get { return diffuseMap.PixelSize; }
		}

		/// <summary>
		/// Frames of the image's animation, 1 for a still image.
		/// </summary>
		public int AnimationFrameCount
		{
			get { return diffuseMap.AnimationFrameCount > 1 ? diffuseMap.AnimationFrameCount : 1; }
		}

		/// <summary>
		/// Frames per second of the animation, the image's own speed until set.
		/// </summary>
		public float AnimationSpeed { get; set; }

		/// <summary>
		/// The frame shown; an animation that plays moves it on, setting it shows that frame.
		/// </summary>
		public int CustomIndex
		{
			get { return customIndex; }
			set
			{
				customIndex = value;
				diffuseMap = Frames[value];
			}
		}

		/// <summary>
		/// The images of the animation's frames.
		/// </summary>
		private Image[] Frames
		{
			get
			{
				if (frames == null)
				{
					frames = new Image[AnimationFrameCount];
					frames[0] = diffuseMap;
					for (int frame = 1; frame < frames.Length; frame++)
						frames[frame] = Image.Create(Name + frame);
				}
				return frames;
			}
		}

		/// <summary>
		/// Whether an animation plays (MaterialManager then moves it on each frame).
		/// </summary>
		public bool IsPlaying { get; private set; }
		#endregion

		#region Constructors
		protected BaseMaterial(string setDiffuseMapName, Shader setShader)
			: this(Image.Create(setDiffuseMapName), setShader)
		{
		}

		protected BaseMaterial(Image setDiffuseMap, Shader setShader)
			: this(setDiffuseMap, setShader, null)
		{
		}

		/// <summary>
		/// A mesh's material: its shader by name (the textured 3D shader when there is none), its
		/// diffuse map and light map.
		/// </summary>
		protected BaseMaterial(MaterialData setData)
			: this(Image.Create(setData.DiffuseMapName),
				string.IsNullOrEmpty(setData.ShaderName)
					? Shader.Create(ShaderFeatureFlags.Texture0)
					: Shader.Create(setData.ShaderName),
				string.IsNullOrEmpty(setData.LightMapName) ? null : Image.Create(setData.LightMapName))
		{
		}

		private BaseMaterial(Image setDiffuseMap, Shader setShader, Image setLightMap)
		{
			diffuseMap = setDiffuseMap;
			shader = setShader;
			lightMap = setLightMap;
			Name = diffuseMap.Name;
			// The blend mode of the image is known once it is loaded.
			diffuseMap.MakeSureIsLoaded();
			blendMode = diffuseMap.BlendMode == BlendMode.OpaqueUnLit ? BlendMode.Solid
				: diffuseMap.BlendMode > BlendMode.Multiply ? BlendMode.Mix : diffuseMap.BlendMode;
			drawLayer = shader.Is2D ? RenderLayer.Normal : RenderLayer.NormalWithDepth;
			AnimationSpeed = diffuseMap.AnimationSpeed;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Queues a mesh (its geometry at the matrix) into the material's list.
		/// </summary>
		public void Draw(Geometry geometry, ref Matrix drawMatrix)
		{
			cachedMaterialLayer.Add(this, geometry, ref drawMatrix);
		}

		/// <summary>
		/// Queues a mesh with its bone matrices and colors (PreciseColor.Unused for none).
		/// </summary>
		public void Draw(Geometry geometry, ref Matrix drawMatrix, Matrix[] finalBoneMatrices,
			PreciseColor blendColor, PreciseColor emissiveColor)
		{
			cachedMaterialLayer.Add(this, geometry, ref drawMatrix, finalBoneMatrices, blendColor, emissiveColor);
		}

		/// <summary>
		/// Loads the images of the material that are not loaded yet.
		/// </summary>
		public void MakeSureAllTexturesAreLoaded()
		{
			diffuseMap.MakeSureIsLoaded();
			if (lightMap != null)
				lightMap.MakeSureIsLoaded();
		}

		/// <summary>
		/// Gives the shader this material's images and the light's direction; MaterialManager
		/// calls it before it draws the material's geometry.
		/// </summary>
		public void ApplyShaderParameters()
		{
			shader.SetUniformValue(ShaderUniformNames.DiffuseMap, diffuseMap);
			shader.SetUniformValue(ShaderUniformNames.LightMap, lightMap);
			shader.SetUniformValue(ShaderUniformNames.ShadowMap, ShadowMap);
			shader.SetUniformValue(ShaderUniformNames.DirectionalLightDirection, Light.Direction);
		}

		/// <summary>
		/// Plays the image's frames at AnimationSpeed, from the last frame down when backward,
		/// after delay seconds; a looped animation starts over, otherwise it stops at its end.
		/// </summary>
		public void StartAnimation(bool looped, bool backward, float delay)
		{
			isLooped = looped;
			isBackward = backward;
			animationStartTime = Time.Milliseconds / 1000f + delay;
			IsPlaying = true;
		}

		/// <summary>
		/// Stops the animation at the frame it shows.
		/// </summary>
		public void StopAnimation()
		{
			IsPlaying = false;
		}

		/// <summary>
		/// Shows the frame the animation is at now (CustomIndex keeps it); an animation that is
		/// not looped stops at its last frame.
		/// </summary>
		internal void UpdateAnimation()
		{
			float playTime = Time.Milliseconds / 1000f - animationStartTime;
			int frameCount = Frames.Length;
			int frame = playTime > 0 ? (int)(playTime * AnimationSpeed) : 0;
			if (frame >= frameCount)
			{
				if (isLooped)
					frame %= frameCount;
				else
				{
					frame = frameCount - 1;
					IsPlaying = false;
				}
			}
			CustomIndex = isBackward ? frameCount - 1 - frame : frame;
		}

		public override string ToString()
		{
			return GetType().Name + "(" + Name + ", " + DrawLayer + ", " + blendMode + ")";
		}
		#endregion
	}
}
