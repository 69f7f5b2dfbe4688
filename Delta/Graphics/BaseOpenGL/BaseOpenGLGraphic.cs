using System;
using System.Runtime.InteropServices;
using BralaVan;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Datatypes.Graphics;
using Delta.Utilities.Helpers;
using OpenTK.Graphics;

namespace Delta.Graphics.BaseOpenGL
{
	/// <summary>
	/// OpenGL graphic provides graphical methods to set flags and draw vertices using VAOs or without.
	/// </summary>
	internal abstract class BaseOpenGLGraphic : Graphic
	{
		/// <summary>
		/// Function addresses below this value, including zero, count as not found.
		/// </summary>
		private const int MinValidAddress = 5;

		public BaseOpenGLGraphic(string setName)
			: base(setName)
		{
			// Every OpenGL graphic sets this flag.
			NeedsYFlip = true;
		}

		/// <summary>
		/// After a vendor-suffixed entry point has loaded, this also fills the field named without
		/// the suffix, for example "BindVertexArrayOES" to "BindVertexArray". Names without one of
		/// the listed suffixes are ignored.
		/// </summary>
		private static void MapToGeneric(Type extensionClassType, string extensionFunction, IntPtr functionAddress)
		{
			//This shouldn't be here at all... Very ugly hacks to map extension methods back to common things
			string processedFunction = extensionFunction;
			if (processedFunction.EndsWith("NV"))
				processedFunction = processedFunction.Substring(0, processedFunction.Length - 2);
			else if (processedFunction.EndsWith("IMG") || processedFunction.EndsWith("OES") ||
				processedFunction.EndsWith("ARB") || processedFunction.EndsWith("AMD"))
				processedFunction = processedFunction.Substring(0, processedFunction.Length - 3);
			else if (processedFunction.EndsWith("QCOM"))
				processedFunction = processedFunction.Substring(0, processedFunction.Length - 4);
			else if (processedFunction.EndsWith("APPLE") || processedFunction.EndsWith("ANGLE"))
				processedFunction = processedFunction.Substring(0, processedFunction.Length - 5);
			else
				return;

			var fieldInfo = extensionClassType.GetField(processedFunction);
			if (fieldInfo != null)
			{
				var del = Marshal.GetDelegateForFunctionPointer(functionAddress, fieldInfo.FieldType);
				fieldInfo.SetValue(null, del);
			}
		}

		/// <summary>
		/// Each public static field of extensionClassType is filled with a delegate loaded from
		/// functionPrefix plus the field name. Fields whose function is not found keep their
		/// current value.
		/// </summary>
		public static void LoadExtensions(Type extensionClassType, IGraphicsContextInternal internalContext,
			string functionPrefix)
		{
			var extensionDesc = extensionClassType.GetFields(System.Reflection.BindingFlags.Static |
				System.Reflection.BindingFlags.Public);
			if (internalContext == null) //ncrunch: no coverage start
			{
				Log.Info("-> internalContext == null. Can not load extensions.");
				return;
			} //ncrunch: no coverage end
			if (extensionDesc == null)
				return;
			if (extensionDesc.Length == 0) //ncrunch: no coverage start
			{
				Log.Info("-> There are no loadable extensions.");
				return;
			}
			foreach (var ext in extensionDesc)
			{
				IntPtr address = internalContext.GetAddress(functionPrefix + ext.Name);
				if ((long)address >= MinValidAddress) //Not really valid but constant from OpenTK BindingsBase.cs
				{
					var functionDelegate = Marshal.GetDelegateForFunctionPointer(address, ext.FieldType);
					ext.SetValue(null, functionDelegate);
					// Runs after the suffixed field is set, so both the suffixed field and the
					// unsuffixed one point to the same address.
					MapToGeneric(extensionClassType, ext.Name, address);
				}
			} //ncrunch: no coverage end
		}

		//ncrunch: no coverage start
		protected override void SwitchDepthBuffer(bool switchToOn)
		{
			BaseGL.Binding.SetDepthTest(switchToOn);
		}

		protected override void SetBlendMode(BlendMode blendMode)
		{
			BaseGL.Binding.SetBlendMode(blendMode);
		}

		protected override void SetViewportSize(int width, int height)
		{
			BaseGL.Binding.Viewport(0, 0, width, height);
		}

		protected override void Clear(Color clearColor, bool clearDepthBuffer)
		{
			//Optimize Opaque rendering: Only Clear if the new color replaces the whole screen anyways
			bool clearColorBuffer = Screen.BackgroundColor.AlphaByte != 0;
			if (clearColorBuffer)
			{
				lastClearColor = clearColor;
				BaseGL.Binding.SetClearColor(clearColor.R, clearColor.G, clearColor.B, clearColor.A);
			}
			// Clearing the depth buffer honours the depth write mask, so depth writes are enabled
			// before the clear.
			if (clearDepthBuffer)
				DepthWrite = true;
			BaseGL.Binding.Clear(clearColorBuffer, clearDepthBuffer);
		}

		private static Color lastClearColor;

		protected override bool SwitchTextureFiltering(bool switchToOn)
		{
			// Reports the requested state back and makes no GL call.
			return switchToOn;
		}
		//ncrunch: no coverage end
	}
}
