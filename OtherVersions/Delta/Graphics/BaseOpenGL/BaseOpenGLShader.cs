using System;
using System.Runtime.InteropServices;
using Delta.ContentSystem.Graphics;
using Delta.ContentSystem.Graphics.Vertices;
using BralaVan;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Datatypes.Graphics;
using Delta.Utilities.Helpers;

namespace Delta.Graphics.BaseOpenGL
{
	internal abstract class BaseOpenGLShader : Shader
	{
		protected Int32 nextFreeSampler;

		#region Static OpenGL API functions and wrappers

		protected abstract Boolean CompileShader(Boolean isVertexShader, String source, ref Int32 shader);
		protected abstract String GetShaderErrorLog(Int32 shader, Boolean killShader);
		protected abstract Int32 CreateProgram(Int32 vertexShader, Int32 fragmentShader);
		protected abstract Boolean LinkProgram();
		protected abstract void UseProgram();
	   protected abstract string GetProgramErrorLog();
		protected abstract void DeleteProgram();

		protected abstract Int32 GetAttribLocation(String name);
		#endregion
		// Note: element 0 and element 1 are equal, since both represent Position, more types might be needed in the future 
		private Int32[] attribLocationCache = new Int32[EnumHelper.GetCount<VertexElementType>()];

      #region ImageHandles, ShaderFeature properties and Constructors

		/// <summary>
		/// Reading the handle triggers a load while it is still -1.
		/// </summary>
		public Int32 ShaderHandle { get { if (shaderHandle == -1) Load(); return shaderHandle; } }
		protected Int32 shaderHandle = -1;

		public BaseOpenGLShader(String setShaderName) : base(setShaderName) { }

      public BaseOpenGLShader(ShaderFeatures.ShaderFeatureFlags setShaderFlags)
         : base(setShaderFlags) { }

      public BaseOpenGLShader(ShaderData setShaderData) : base(setShaderData) { }
		#endregion

		public Int32 GetAttribLocation(VertexElementType elementType)
		{
			return attribLocationCache[(Int32)elementType];
		}

	#region Shader loading and Uniform locations refreshing / ShaderHandle convenience class

      private static readonly string UseFogDefine = "USE_FOG";
      private static readonly string EnableBlurDefine = "ENABLE_BLUR";
      private static readonly string EnableDerivatives = "ENABLE_GL_DERIVATIVES";

      protected override object LoadShaderCode(string vertexAndFragmentSource)
      {
         // The eventually loaded and used shader code already got processed in Content class constructor...
         if (String.IsNullOrEmpty(vertexAndFragmentSource))
         {
            Log.Warning("Error: Unable to load shader because text file is empty or could not be loaded: " + this +
                        ". Shader is not valid for OpenGL!");
            shaderHandle = -1;
            return shaderHandle;
         }
         
         // The source must split into exactly two parts: the vertex part first, then the fragment
         // part.
         String[] vertexAndFragmentSources = StringHelper.Split(vertexAndFragmentSource, "--##dsf##--");
         if (vertexAndFragmentSources.Length != 2)
         {
            Log.Warning("Shader is not valid for OpenGL, we need both vertex and pixel shader " +
                        "parts separated by a '--##dsf##--' separator line:\n" +
                        vertexAndFragmentSource);
            shaderHandle = -1;
            return shaderHandle;
         }
         
         // Apply shader features (defines to be included and handled in the shader code).
         String enableStr = Settings.UseAdvancedShaderFeatures ? " 1" : " 0";
         // This overrides the setting above, so fog and blur are always defined as 0.
         enableStr = " 0";
         vertexAndFragmentSources[0] = "#define " + UseFogDefine + enableStr + "\n" + vertexAndFragmentSources[0];
         vertexAndFragmentSources[1] = "#define " + UseFogDefine + enableStr + "\n" + vertexAndFragmentSources[1];

         // Defines are prepended, so ENABLE_BLUR ends up above USE_FOG in each source.
         vertexAndFragmentSources[0] = "#define " + EnableBlurDefine + enableStr + "\n" + vertexAndFragmentSources[0];
         vertexAndFragmentSources[1] = "#define " + EnableBlurDefine + enableStr + "\n" + vertexAndFragmentSources[1];
         
         // Only add such extentions if they are supported by the hardware!
         if (Settings.SupportsShaderDerivatives)
         {
            vertexAndFragmentSources[1] = "#define EnableDerivatives 1\n" + vertexAndFragmentSources[1];
            // Prepended last, so the #extension line comes before every define at the top of the
            // fragment source.
            vertexAndFragmentSources[1] = "#extension GL_OES_standard_derivatives : enable\n" + vertexAndFragmentSources[1];
         }
         else
            vertexAndFragmentSources[1] = "#define EnableDerivatives 0\n" + vertexAndFragmentSources[1];

         shaderHandle = LoadFromSource(vertexAndFragmentSources[0], vertexAndFragmentSources[1]);
         return shaderHandle;
      }

		/// <summary>
		/// Loads the vertex and fragment shader code and links them to a full shader.
		/// </summary>
		/// <param name="vertexSource">The vertex shader source code.</param>
		/// <param name="fragmentSource">The fragment (pixel) shader source code.</param>
      private Int32 LoadFromSource(String vertexSource, String fragmentSource)
      {
      // Compile
         Int32 vertexShader = -1;
         // A failed vertex compile returns before the fragment shader is compiled.
         if (!CompileShader(vertexSource, true, ref vertexShader))
            return -1;
         Int32 fragmentShader = -1;
         if (!CompileShader(fragmentSource, false, ref fragmentShader))
            return -1;

	     // Bind Vertexarrays of native code:
		 shaderHandle = CreateProgram(vertexShader, fragmentShader);

		 // Bind attrib shader parameters location to location search parameter in other methods to avoid GL.GetAttribLocation calls;
		 ApplyVertexBinding();

         // Link
         if (!LinkProgram())
         {
            // The program is deleted after a failed link, but the caller receives -1.
            DeleteProgram();
            return -1;
         }

	    String linkStatus = GetProgramErrorLog();
		if (!String.IsNullOrEmpty(linkStatus))
		{
			// All is OK is this message means, which gets generated from external uniform shader variables optimization
			String correctMessage1 = "Vertex shader(s) linked, fragment shader(s) linked.\n";
			String correctMessage2 = "Fragment shader(s) linked, vertex shader(s) linked.";
			
			// Debug/warning message if OpenGL (or one of it's device drivers) does not like the shader we are compiling and linking
			// Happens once the USE_FOG is set to 0/1
			String errorMessage1 = "--From Vertex Shader:";
			String errorMessage2 = "--From Fragment Shader:";
			
			// Happens if linking went well!
			String successMessage = "Link was successful.";
			String noErrorsMessage = "No errors.";
			// Known harmless driver messages are removed; only the text that remains is logged as
			// a warning.
			String shaderCorrect = linkStatus.Replace(correctMessage1, "");
			shaderCorrect = shaderCorrect.Replace(correctMessage2, "");
			shaderCorrect = shaderCorrect.Replace(errorMessage1, "");
			shaderCorrect = shaderCorrect.Replace(errorMessage2, "");
			shaderCorrect = shaderCorrect.Replace(successMessage, "");
			shaderCorrect = shaderCorrect.Replace(noErrorsMessage, "");

			if (shaderCorrect.Trim().Length > 0)
				Log.Warning("The shader " + Name + "  can be loaded, but the following warnings were reported: " +
							shaderCorrect);
		}

         // Activate the program
         UseProgram();
      
         return shaderHandle;     
      }
      
		/// <summary>
		/// In order to avoid GL.GetAttribLocation calls, bind vertex type to shader locations here
		/// </summary>
      protected virtual void ApplyVertexBinding()
      {}

		private Boolean CompileShader(string shaderCode, Boolean isVertexShader, ref Int32 shader)
		{
			// We cannot use post linking, since we would like to know which one caused the error
			if (!CompileShader(isVertexShader, shaderCode, ref shader))
			{
				Log.Warning("Loading Shader '" + data.Name + "' (" + (isVertexShader ? "vertex shader" : "pixel shader") +
							") failed:\n" + GetShaderErrorLog(shader, true));
				return false;
			}
			return true;
		}

		#region Shader parameter getter/setter compatiblity wrapper methods (OpenGL 2.0+)

		protected override void UpdateShaderHandleAndUniforms(Object nativeData)
		{
			shaderHandle = (Int32)nativeData;

			// A handle of -1 leaves the uniforms and attribute cache unchanged.
			if (shaderHandle != -1)
			{
				// Refreshes all locations with given names
				base.UpdateShaderHandleAndUniforms(nativeData);

				// Load attribute locations by names
				attribLocationCache[(int)VertexElementType.Position] =
					attribLocationCache[(int)VertexElementType.Position2] = GetAttribLocation("vPosition");

				attribLocationCache[(int)VertexElementType.Normal] = GetAttribLocation("vNormal");

				attribLocationCache[(int)VertexElementType.Tangent] = GetAttribLocation("vTangent");

				attribLocationCache[(int)VertexElementType.Binormal] = GetAttribLocation("vBinormal");
				attribLocationCache[(int)VertexElementType.Color] = GetAttribLocation("vColor");
				attribLocationCache[(int)VertexElementType.TextureCoordinates] =
					attribLocationCache[(int)VertexElementType.TextureCoordinates2] = GetAttribLocation("vTexCoord");
				attribLocationCache[(int)VertexElementType.LightTextureCoordinates] = GetAttribLocation("vLightTexCoord");

				attribLocationCache[(int)VertexElementType.ExtraTextureCoordinates] = GetAttribLocation("vExtraTexCoord");
				attribLocationCache[(int)VertexElementType.SkinningIndices] = GetAttribLocation("vSkinIndices");
				attribLocationCache[(int)VertexElementType.SkinningWeights] = GetAttribLocation("vSkinWeights");
			}
		}
		#endregion
      #endregion
		
      #region Overriden GraphicContent methods

		public override void Dispose()
		{
			if (shaderHandle != -1)
				DeleteProgram();

			shaderHandle = -1;
		}
      public override void PrepareShaderParameters()
      {
         // Sampler units are handed out again from 0 for each parameter pass.
         nextFreeSampler = 0;
      }
      #endregion
	}
}
