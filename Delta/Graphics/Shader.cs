using System;
using System.Collections.Generic;
using BralaVan;
using BralaVan.Dynamic;
using Delta.ContentSystem;
using Delta.ContentSystem.Graphics;
using Delta.ContentSystem.Graphics.ShaderFeatures;
using Delta.ContentSystem.Graphics.Vertices;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;

namespace Delta.Graphics
{
	/// <summary>
	/// A shader program on the graphics device, built from shader content (ShaderData): loading
	/// compiles the content's code, and the features' parameters become the values of the
	/// uniforms of the same name. Code sets more uniform values with SetUniformValue; ApplyUniforms
	/// hands them all to the shader while it is in use (inside Render). Each platform implements
	/// it (OpenGLES20Shader); Create picks the platform's class.
	/// </summary>
	public abstract class Shader : Content
	{
		#region Variables
		/// <summary>
		/// The shader content this shader is built from.
		/// </summary>
		protected new ShaderData data;

		/// <summary>
		/// Handle of each uniform by its ShaderUniformNames value, null for uniforms the shader
		/// does not have.
		/// </summary>
		private readonly object[] uniformHandles = new object[EnumHelper.GetCount<ShaderUniformNames>()];

		private readonly Dictionary<ShaderUniformNames, object> uniformValues =
			new Dictionary<ShaderUniformNames, object>();
		#endregion

		#region Constructors
		/// <summary>
		/// The shader of the shader content of this name in the content list.
		/// </summary>
		protected Shader(string setShaderName)
			: this(new ShaderData(setShaderName))
		{
		}

		/// <summary>
		/// The shader of the shader content made for exactly these features (or else of the
		/// fallback shader content); throws NotSupportedException when there is neither.
		/// </summary>
		protected Shader(ShaderFeatureFlags setShaderFlags)
			: this(new ShaderData(setShaderFlags))
		{
		}

		protected Shader(ShaderData setShaderData)
			: base(setShaderData.Name, ContentType.Shader, false)
		{
			data = setShaderData;
			// A shader found by its features has no content entry of its own (its shader content
			// has it), so none is looked up (which would list a fallback entry without a file):
			// it is built from its shader content's code.
			if (string.IsNullOrEmpty(Name))
				base.data = new ContentData(Name, ContentType.Shader, "English", "", Application.ProjectName, false, 0,
					DateTime.Now);
		}
		#endregion

		#region Properties
		/// <summary>
		/// The vertex layout the shader takes, from its content; geometry drawn with it is built
		/// in it.
		/// </summary>
		public VertexFormat VertexFormat
		{
			get { return data.VertexFormat; }
		}

		/// <summary>
		/// Whether the shader draws in 2D (its vertices have 2D positions, in quadratic screen
		/// space).
		/// </summary>
		public bool Is2D
		{
			get { return VertexFormat.GetElementIndex(VertexElementType.Position2D) >= 0; }
		}

		public bool IsAlphaTest
		{
			get { return data.UseAlphaTest; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// The platform's shader of the shader content of this name; null (with a warning) when
		/// it cannot be created.
		/// </summary>
		public static Shader Create(string shaderName)
		{
			return Factory.Create<Shader>(shaderName);
		}

		/// <summary>
		/// The platform's shader for these features; null (with a warning) when the content list
		/// has no shader for them and no fallback shader.
		/// </summary>
		public static Shader Create(ShaderFeatureFlags shaderFlags)
		{
			return Factory.Create<Shader>(shaderFlags);
		}

		/// <summary>
		/// Sets the value ApplyUniforms gives the uniform: a bool, float, Vector, Matrix, Matrix
		/// array, Color, PreciseColor, Point or Image.
		/// </summary>
		public void SetUniformValue(ShaderUniformNames name, object value)
		{
			uniformValues[name] = value;
		}

		/// <summary>
		/// 2D drawing: WorldViewProjection maps quadratic screen space (Screen.Area, y down) onto
		/// the screen.
		/// </summary>
		public void Set2DRenderMatrix()
		{
			Rectangle area = Screen.Area;
			SetUniformValue(ShaderUniformNames.WorldViewProjection,
				Matrix.CreateOrthographic(area.Left, area.Right, area.Bottom, area.Top, -1, 1));
		}

		/// <summary>
		/// 3D drawing at world (through the camera's Screen.ViewProjection3D), with the bone
		/// matrices of a skinned mesh and its colors: the blend color as diffuse color, the
		/// emissive one as ambient color (PreciseColor.Unused and null for none).
		/// </summary>
		public void Set3DRenderMatrix(ref Matrix world, Matrix[] boneMatrices, PreciseColor blendColor,
			PreciseColor emissiveColor)
		{
			Matrix worldViewProjection = Matrix.Identity;
			Matrix.Multiply(ref world, ref Screen.ViewProjection3D, ref worldViewProjection);
			SetUniformValue(ShaderUniformNames.WorldViewProjection, worldViewProjection);
			SetUniformValue(ShaderUniformNames.World, world);
			SetUniformValue(ShaderUniformNames.BoneMatrices, boneMatrices);
			SetUniformValue(ShaderUniformNames.DiffuseColor, blendColor.Equals(PreciseColor.Unused) ? null : (object)blendColor);
			SetUniformValue(ShaderUniformNames.AmbientColor,
				emissiveColor.Equals(PreciseColor.Unused) ? null : (object)emissiveColor);
		}

		/// <summary>
		/// Builds the shader again from its content (after the device lost it).
		/// </summary>
		public void Reload()
		{
			ForceLoad();
		}

		/// <summary>
		/// Hands every uniform value to the shader, which must be in use (inside Render); the
		/// images take the texture units one after another. Uniforms the shader does not have are
		/// skipped.
		/// </summary>
		public void ApplyUniforms()
		{
			PrepareShaderParameters();
			foreach (KeyValuePair<ShaderUniformNames, object> uniform in uniformValues)
			{
				object handle = uniformHandles[(int)uniform.Key];
				object value = uniform.Value;
				if (handle == null || value == null)
					continue;
				if (value is bool)
					SetUniform(handle, (bool)value);
				else if (value is float)
					SetUniform(handle, (float)value);
				else if (value is Vector)
					SetUniform(handle, (Vector)value);
				else if (value is Matrix)
				{
					var matrix = (Matrix)value;
					SetUniform(handle, ref matrix);
				}
				else if (value is Matrix[])
					SetUniform(handle, (Matrix[])value);
				else if (value is Color)
					SetUniform(handle, (Color)value);
				else if (value is PreciseColor)
					SetUniform(handle, (PreciseColor)value);
				else if (value is Point)
					SetUniform(handle, (Point)value);
				else if (uniform.Key == ShaderUniformNames.ShadowMap)
					SetUniformDepth(handle, value as Image);
				else
					SetUniform(handle, value as Image);
			}
		}

		/// <summary>
		/// Compiles the shader content's code, which the content read from the file already.
		/// </summary>
		protected override object LoadData(string filename)
		{
			return LoadShaderCode(data.ShaderCode);
		}

		/// <summary>
		/// A shader without an entry of its own in the content list (found by its features) is
		/// built from the code its shader content has as well.
		/// </summary>
		protected override object LoadFallbackData()
		{
			return LoadShaderCode(data.ShaderCode);
		}

		protected override void UpdateData(object nativeData)
		{
			UpdateShaderHandleAndUniforms(nativeData);
		}

		/// <summary>
		/// Finds the uniforms of the loaded shader; the features' parameters become the values of
		/// the uniforms that have none yet (their image names are loaded as images).
		/// </summary>
		protected virtual void UpdateShaderHandleAndUniforms(object nativeData)
		{
			foreach (ShaderUniformNames name in Enum.GetValues(typeof(ShaderUniformNames)))
				uniformHandles[(int)name] = GetUniformHandle(name);
			foreach (IShaderFeature feature in data.GetShaderFeatures())
				foreach (KeyValuePair<string, object> parameter in feature.Parameters)
				{
					ShaderUniformNames name;
					if (!Enum.TryParse(parameter.Key, out name) || uniformValues.ContainsKey(name))
						continue;
					var imageName = parameter.Value as string;
					if (imageName == null)
						uniformValues.Add(name, parameter.Value);
					else if (imageName.Length > 0)
						uniformValues.Add(name, Image.Create(imageName));
				}
		}

		/// <summary>
		/// Builds the shader from its code; returns the native shader (boxed), which UpdateData
		/// takes over.
		/// </summary>
		protected abstract object LoadShaderCode(string shaderCode);

		/// <summary>
		/// Starts handing values to the shader: the next image takes the first texture unit.
		/// </summary>
		public abstract void PrepareShaderParameters();

		/// <summary>
		/// The uniform's handle, null when the shader does not have it.
		/// </summary>
		protected abstract object GetUniformHandle(ShaderUniformNames name);

		protected abstract void SetUniform(object uniformHandle, bool value);
		protected abstract void SetUniform(object uniformHandle, float value);
		protected abstract void SetUniform(object uniformHandle, Vector value);
		protected abstract void SetUniform(object uniformHandle, ref Matrix value);
		protected abstract void SetUniform(object uniformHandle, Matrix[] value);
		protected abstract void SetUniform(object uniformHandle, Color value);
		protected abstract void SetUniform(object uniformHandle, PreciseColor value);
		protected abstract void SetUniform(object uniformHandle, Point value);
		protected abstract void SetUniform(object uniformHandle, Image value);

		/// <summary>
		/// Binds the depth texture of a render target to the uniform.
		/// </summary>
		protected abstract void SetUniformDepth(object uniformHandle, Image value);

		/// <summary>
		/// Puts the shader in use, runs renderDelegate (which draws with it) and returns true;
		/// false when the shader could not be loaded.
		/// </summary>
		public abstract bool Render(RunDelegate renderDelegate);
		#endregion
	}
}
