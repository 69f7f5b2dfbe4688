/*
 * Carries out the OpenGL ES 2.0 steps that the base shader's load path calls in order: compile
 * each stage, create a program holding both, link it, read its log and make it current. Uniform
 * handles are the int locations from GetUniformLocation, boxed as objects, or null when a name is
 * not found. Texture uniforms take consecutive sampler units, counted by nextFreeSampler, which
 * PrepareShaderParameters resets to 0 before each set of parameters. The last active unit is kept
 * in a static field shared by every instance.
 */
using System;
using System.Text;
using Delta.Graphics.BaseOpenGL;
using Delta.ContentSystem.Graphics.ShaderFeatures;
using BralaVan;
using BralaVan.Dynamic;
using OpenTK.Graphics.ES20;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;

namespace Delta.Graphics.OpenGLES20
{
	/// <summary>
	/// Holds a Shader object from a compiled shader or shader file that can be set active.
	/// </summary>
	internal class OpenGLES20Shader : BaseOpenGLShader
	{
		public OpenGLES20Shader(string setShaderName)
			: base(setShaderName)
		{}

		public OpenGLES20Shader(ShaderFeatureFlags setShaderFlags)
			: base(setShaderFlags)
		{}

		protected override bool CompileShader(bool isVertexShader, string shaderCode, ref int shader)
		{
			// The new id is stored in shader even when compiling fails, so that GetShaderErrorLog
			// can read its log and delete it.
			shader = GL.CreateShader(isVertexShader ? All.VertexShader : All.FragmentShader);
			var length = shaderCode.Length;
			GL.ShaderSource(shader, 1, new[] { shaderCode }, ref length);
			GL.CompileShader(shader);
			int compileStatus = 0;
			GL.GetShader(shader, All.CompileStatus, ref compileStatus);
			return compileStatus != 0;
		}

		//ncrunch: no coverage start
		protected override string GetShaderErrorLog(int shader, bool killShader)
		{
			var result = "";
			try
			{
				int length = 0;
				GL.GetShader(shader, All.InfoLogLength, ref length);
				// The info log length includes the null terminator, so it is enough as the
				// builder's capacity.
				var log = new StringBuilder(length);
				GL.GetShaderInfoLog(shader, length, ref length, log);
				result = log.ToString();
			}
			catch (Exception ex)
			{
				result += "Failed to get log info for " + this + ": " + ex;
			}
			if (killShader)
			{
				GL.DeleteShader(shader);
				shader = -1;
			}
			return result;
		}

		/// <summary>
		/// The program is not linked here; the base class stores the returned id in shaderHandle
		/// first, which LinkProgram and GetProgramErrorLog then read.
		/// </summary>
		protected override int CreateProgram(int vertexShader, int fragmentShader)
		{
			int program = GL.CreateProgram();
			GL.AttachShader(program, vertexShader);
			GL.AttachShader(program, fragmentShader);
			return program;
		}

		protected override bool LinkProgram()
		{
			GL.LinkProgram(shaderHandle);
			int withinLength = 0;
			GL.GetProgram(shaderHandle, All.LinkStatus, ref withinLength);
			return withinLength != 0;
		}

		protected override void UseProgram()
		{
			// This goes through the ShaderHandle property, which calls Load() while the handle is
			// still -1.
			GL.UseProgram(ShaderHandle);
		}

		protected override string GetProgramErrorLog()
		{
			try
			{
				int length = 0;
				GL.GetProgram(shaderHandle, All.InfoLogLength, ref length);
				// An empty result tells the base class that there are no link messages to log.
				if (length == 0)
					return "";

				var log = new StringBuilder(length);
				int returnedLength = 0;
				GL.GetProgramInfoLog(shaderHandle, length, ref returnedLength, log);
				return log.ToString();
			}
			catch (Exception ex)
			{
				return "Failed to get shader log error for " + this + ": " + ex;
			}
		}

		protected override void DeleteProgram()
		{
			GL.DeleteProgram(shaderHandle);
		}
		//ncrunch: no coverage end

		protected override int GetAttribLocation(string name)
		{
			return GL.GetAttribLocation(shaderHandle, name);
		}

		protected override object GetUniformHandle(ShaderUniformNames name)
		{
			// GL returns -1 for a name the program has no active uniform for; null lets callers
			// test for that instead.
			var handle = GL.GetUniformLocation(shaderHandle, name.ToString());
			return handle == -1 ? null : (object)handle; //ncrunch: no coverage
		}

		protected override void SetUniform(object uniformHandle, bool value)
		{
			// The bool is sent as the float 1 or 0.
			var floatBoolValue = (uint)(value ? 1 : 0);
			GL.Uniform1((int)uniformHandle, (float)floatBoolValue);
		}

		protected override void SetUniform(object uniformHandle, float value)
		{
			GL.Uniform1((int)uniformHandle, value);
		}

		protected override void SetUniform(object uniformHandle, Vector value)
		{
			GL.Uniform3((int)uniformHandle, value.X, value.Y, value.Z);
		}

		protected override void SetUniform(object uniformHandle, ref Matrix value)
		{
			// Sixteen floats are read starting at the address of M11, untransposed.
			GL.UniformMatrix4((int)uniformHandle, 1, false, ref value.M11);
		}

		protected override void SetUniform(object uniformHandle, Matrix[] value)
		{
			// value.Length matrices are read starting at the first element, so an empty array
			// throws.
			GL.UniformMatrix4((int)uniformHandle, value.Length, false, ref value[0].M11);
		}

		protected override void SetUniform(object uniformHandle, Color value)
		{
			GL.Uniform4((int)uniformHandle, value.R, value.G, value.B, value.A);
		}

		protected override void SetUniform(object uniformHandle, PreciseColor value)
		{
			GL.Uniform4((int)uniformHandle, value.RedFloat, value.GreenFloat, value.BlueFloat, value.AlphaFloat);
		}

		protected override void SetUniform(object uniformHandle, Point value)
		{
			GL.Uniform2((int)uniformHandle, value.X, value.Y);
		}

		protected override void SetUniform(object uniformHandle, Image value)
		{
			if (uniformHandle == null || value == null)
				return;

			var imageHandle = 0;
			// A render target that is depth only gives its depth texture; any other type logs a
			// warning and binds texture 0.
			var image = value as BaseOpenGLImage;
			if (image != null)
				imageHandle = image.ImageHandle;
			else
			{
				var renderToTexture = value as BaseOpenGLRenderToTexture;
				if (renderToTexture != null)
					imageHandle = renderToTexture.isDepthOnly ? renderToTexture.DepthHandle : renderToTexture.ImageHandle;
				else
					Log.Warning("The given value: '" + value + "' is not supported in OpenGL.");//ncrunch: no coverage
			}

			// Texture unit enums are consecutive, so for example nextFreeSampler 2 gives Texture0
			// + 2, and samplerID below is 2.
			var activeAll = (All)((int)All.Texture0 + nextFreeSampler);
			// ActiveTexture is only called when the unit differs from the last one set by any
			// shader.
			if (activeAll != lastActiveAll)
			{
				lastActiveAll = activeAll;
				GL.ActiveTexture(activeAll);
			}
			GL.BindTexture(All.Texture2D, imageHandle);

			//ncrunch: no coverage start
			var samplerID = (int)activeAll - (int)All.Texture0;
			// A sampler uniform takes the unit index, not the texture id.
			GL.Uniform1((int)uniformHandle, samplerID);
			// The next texture set in the same pass then takes the following unit.
			nextFreeSampler++;
		}

		private static All lastActiveAll = All.Texture0;
		//ncrunch: no coverage end

		protected override void SetUniformDepth(object uniformHandle, Image value)
		{
			if (uniformHandle == null || value == null)
				return;

			int imageHandle = 0;
			// This always binds the depth texture; types other than render targets log a warning
			// and bind texture 0.
			var renderToTexture = value as BaseOpenGLRenderToTexture;
			if (renderToTexture != null)
				imageHandle = renderToTexture.DepthHandle;
			else
				Log.Warning("The given value: '" + value + "' is not supported in OpenGL."); //ncrunch: no coverage

			var activeAll = (All)((int)All.Texture0 + nextFreeSampler);
			if (activeAll != lastActiveAll)
			{
				lastActiveAll = activeAll;
				GL.ActiveTexture(activeAll);
			}
			GL.BindTexture(All.Texture2D, imageHandle);

			var samplerID = (int)activeAll - (int)All.Texture0;
			GL.Uniform1((int)uniformHandle, samplerID);
			nextFreeSampler++;
		}

		//ncrunch: no coverage start
		public override bool Render(RunDelegate renderDelegate)
		{
			// Reading ShaderHandle may load the shader; if it is still invalid, nothing is drawn
			// and false is returned.
			if (ShaderHandle == -1)
				return false;

			UseProgram();
			renderDelegate();
			return true;
		}
	}
}
//ncrunch: no coverage end
