using System;
using Delta.Utilities.Datatypes;
using BralaVan;
using BralaVan.Dynamic;
using Delta.ContentSystem.Graphics;
using Delta.ContentSystem.Graphics.Vertices;
using Delta.ContentSystem.Graphics.ShaderFeatures;
using Delta.Utilities.Helpers;

namespace Delta.Graphics.BaseOpenGL
{
	/// <summary>
	/// Base OpenGL shader, totally compatible to OpenGLES2 - but not very optimized for it.
	/// So you want to have two versions of this class: One BaseOpenGLShader and a WinGLShader,
	///  flat state, no optimization and one OpenGLES20Shader with optimizations 
	/// (such as removing int, float mult and casting in shaders).
	/// </summary>
	internal abstract class BaseOpenGLShader : Shader
	{
		protected BaseOpenGLShader(string setShaderName)
			: base(setShaderName)
		{}

		protected BaseOpenGLShader(ShaderFeatureFlags setShaderFlags)
			: base(setShaderFlags)
		{}

		protected BaseOpenGLShader(ShaderData setShaderData)
			: base(setShaderData)
		{}

		protected abstract bool CompileShader(bool isVertexShader, string source, ref int shader);
		protected abstract string GetShaderErrorLog(int shader, bool killShader);
		protected abstract int CreateProgram(int vertexShader, int fragmentShader);
		protected abstract bool LinkProgram();
		protected abstract void UseProgram();
		protected abstract string GetProgramErrorLog();
		protected abstract void DeleteProgram();
		protected abstract int GetAttribLocation(string name);

		/// <summary>
		/// -1 means not loaded or failed. Reading this property while it is -1 calls Load.
		/// </summary>
		public int ShaderHandle
		{
			get
			{
				if (shaderHandle == -1) //ncrunch: no coverage
					Load();
				return shaderHandle;
			}
		}

		protected int shaderHandle = -1;
		/// <summary>
		/// One slot per VertexElementType, indexed by the enum value. The slots are all 0 until a
		/// successful load fills them.
		/// </summary>
		private int[] attribLocationCache = new int[EnumHelper.GetCount<VertexElementType>()];

		public int GetAttribLocation(VertexElementType elementType)
		{
			return attribLocationCache[(int)elementType];
		}

		private const string UseFogDefine = "USE_FOG";
		private const string EnableBlurDefine = "ENABLE_BLUR";
		/// <summary>
		/// Shader text must contain exactly one of these separators, with the vertex part before it
		/// and the pixel part after it.
		/// </summary>
		private const string ShaderStageSeparator = "--##dsf##--";
		protected int nextFreeSampler;

		protected override object LoadShaderCode(string vertexAndFragmentSource)
		{
			if (string.IsNullOrEmpty(vertexAndFragmentSource)) //ncrunch: no coverage start
			{
				Log.Warning("Error: Unable to load shader because text file is empty or could not be loaded: " + this +
					". Shader is not valid for OpenGL!");
				shaderHandle = -1;
				return shaderHandle;
			} //ncrunch: no coverage end

			// Exactly two parts are required, so text with no separator or more than one separator
			// is rejected.
			string[] parts = StringHelper.Split(vertexAndFragmentSource, ShaderStageSeparator);
			if (parts.Length != 2)
			{
				Log.Warning("Shader is not valid for OpenGL, we need both vertex and pixel shader parts separated by " +
					"a '" + ShaderStageSeparator + "' separator line:\n" + vertexAndFragmentSource);
				//ncrunch: no coverage
				shaderHandle = -1;
				return shaderHandle;
			}

			//ncrunch: no coverage start
			string define = Settings.UseAdvancedShaderFeatures ? " 1" : " 0";
			//Currently shaders aren't finished, so always say "0"
			define = " 0";
			// Each define is prepended, so a line added later ends up above the earlier ones. Both
			// stages get identical values.
			parts[0] = "#define " + UseFogDefine + define + "\n" + parts[0];
			parts[1] = "#define " + UseFogDefine + define + "\n" + parts[1];
			parts[0] = "#define " + EnableBlurDefine + define + "\n" + parts[0];
			parts[1] = "#define " + EnableBlurDefine + define + "\n" + parts[1];
			if(Settings.SupportsShaderDerivatives)
			{
				parts[1] = "#define EnableDerivatives 1\n" + parts[1];
				// This line is prepended last so it becomes the first line of the pixel stage,
				// above all the defines.
				parts[1] = "#extension GL_OES_standard_derivatives : enable\n" + parts[1];
			}
			else
				parts[1] = "#define EnableDerivatives 0\n" + parts[1];
			shaderHandle = LoadFromSource(parts[0], parts[1]);
			return shaderHandle;
		}

		private int LoadFromSource(string vertexSource, string fragmentSource)
		{
			int vertexShader = -1;
			// The vertex stage is compiled first. If it fails, -1 is returned before the pixel
			// stage is compiled.
			if (!CompileShader(vertexSource, true, ref vertexShader))
				return -1;

			int fragmentShader = -1;
			if (!CompileShader(fragmentSource, false, ref fragmentShader))
				return -1;

			shaderHandle = CreateProgram(vertexShader, fragmentShader);
			// This must run after the program is created and before linking, because attribute
			// location bindings only take effect at the next link.
			ApplyVertexBinding();
			if (!LinkProgram())
			{
				// The log is read before the program is deleted.
				Log.Warning("Linking Shader '" + data.Name + "' failed:\n" + GetProgramErrorLog());
				DeleteProgram();
				return -1;
			}

			string linkStatus = GetProgramErrorLog();
			if (!String.IsNullOrEmpty(linkStatus))
			{
				// These driver messages only say that linking went well (or name the stage a
				// message came from), so they are removed and only the rest is logged as warnings.
				string shaderCorrect = linkStatus.Replace("Vertex shader(s) linked, fragment shader(s) linked.\n", "");
				shaderCorrect = shaderCorrect.Replace("Fragment shader(s) linked, vertex shader(s) linked.", "");
				shaderCorrect = shaderCorrect.Replace("--From Vertex Shader:", "");
				shaderCorrect = shaderCorrect.Replace("--From Fragment Shader:", "");
				shaderCorrect = shaderCorrect.Replace("Link was successful.", "");
				shaderCorrect = shaderCorrect.Replace("No errors.", "");
				if (shaderCorrect.Trim().Length > 0)
					Log.Warning("The shader " + Name + "  can be loaded, but the following warnings were reported: " +
						shaderCorrect);
			}

			// The program is made current as soon as it has linked.
			UseProgram();
			return shaderHandle;
		}

		protected virtual void ApplyVertexBinding() { }

		private bool CompileShader(string shaderCode, bool isVertexShader, ref int shader)
		{
			if (!CompileShader(isVertexShader, shaderCode, ref shader)) //ncrunch: no coverage start
			{
				// The log is read with killShader set to true.
				Log.Warning("Loading Shader '" + data.Name + "' (" + (isVertexShader ? "vertex shader" :
					"pixel shader") + ") failed:\n" + GetShaderErrorLog(shader, true));
				return false;
			} //ncrunch: no coverage end
			return true;
		}

		protected override void UpdateShaderHandleAndUniforms(object nativeData)
		{
			// nativeData must be a boxed int. A value of -1 leaves the base uniforms and the
			// attribute cache untouched.
			shaderHandle = (int)nativeData;
			if (shaderHandle != -1) //ncrunch: no coverage
			{
				base.UpdateShaderHandleAndUniforms(nativeData);
				// Position and Position2D share vPosition, and UV and TextureCoordinates share
				// vTexCoord. Attributes the program lacks are stored as -1.
				attribLocationCache[(int)VertexElementType.Position]
					= attribLocationCache[(int)VertexElementType.Position2D]
					= GetAttribLocation("vPosition");
				attribLocationCache[(int)VertexElementType.Normal] = GetAttribLocation("vNormal");
				attribLocationCache[(int)VertexElementType.Tangent] = GetAttribLocation("vTangent");
				attribLocationCache[(int)VertexElementType.Binormal] = GetAttribLocation("vBinormal");
				attribLocationCache[(int)VertexElementType.ColorRGBA] = GetAttribLocation("vColor");
				attribLocationCache[(int)VertexElementType.UV]
					= attribLocationCache[(int)VertexElementType.TextureCoordinates]
					= GetAttribLocation("vTexCoord");
				attribLocationCache[(int)VertexElementType.LightMapUV] = GetAttribLocation("vLightTexCoord");
				attribLocationCache[(int)VertexElementType.ExtraUV] = GetAttribLocation("vExtraTexCoord");
				attribLocationCache[(int)VertexElementType.BlendIndices] = GetAttribLocation("vSkinIndices");
				attribLocationCache[(int)VertexElementType.BlendWeights] = GetAttribLocation("vSkinWeights");
			} //ncrunch: no coverage end
		}

		public override void Dispose()
		{
			// Only a loaded program is deleted. After the reset, a later read of ShaderHandle will
			// load again.
			if (shaderHandle != -1) //ncrunch: no coverage
				DeleteProgram();
			shaderHandle = -1;
			base.Dispose();
		}

		public override void PrepareShaderParameters()
		{
			// Every parameter pass starts again at texture unit 0.
			nextFreeSampler = 0;
		}
	}
}
