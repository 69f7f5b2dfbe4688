using System;
using System.Reflection;
using System.Runtime.InteropServices;
using BralaVan;
using Delta.Graphics.BaseOpenGL;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Datatypes.Graphics;
using Delta.Utilities.Helpers;
using OpenTK.Graphics;

namespace Delta.Graphics.BaseOpenGL
{
   internal abstract class BaseOpenGLGraphic : Graphic
   {
      public BaseOpenGLGraphic(string setName) : base(setName)
      {
         // Needed because in OpenGL the Y axis is inverted.
         NeedsYFlip = true;
      }

   #region EXTENSION

      /// <summary>
      /// Addresses below this are treated as not found, since some drivers return small non-zero
      /// values instead of zero for missing functions.
      /// </summary>
      private const Int32 MinValidAddress = 5;

      /// <summary>
      /// Only names with a known vendor suffix are mapped; any other name returns without touching
      /// a field.
      /// </summary>
      private static void MapToGeneric(Type extensionClassType, string extensionFunction, IntPtr functionAddress)
      {
         string FunctionName = extensionFunction;

         if (FunctionName.EndsWith("NV"))
         {
            // strip "NV" from function names to roughly match functions on the main OpenGL class
            FunctionName = FunctionName.Substring(0, FunctionName.Length - "NV".Length);
         }
         else if (FunctionName.EndsWith("IMG") || FunctionName.EndsWith("OES") ||
                  FunctionName.EndsWith("ARB") || FunctionName.EndsWith("AMD"))
         {
            // strip "IMG" and similar from function names to roughly match functions on the main OpenGL class
            FunctionName = FunctionName.Substring(0, FunctionName.Length - "IMG".Length);
         }
         else if (FunctionName.EndsWith("QCOM"))
         {
            FunctionName = FunctionName.Substring(0, FunctionName.Length - "QCOM".Length);
         }
         else if (FunctionName.EndsWith("APPLE") || FunctionName.EndsWith("ANGLE"))
         {
            // "APPLE" and "ANGLE" both have five letters, so the same length strips either.
            FunctionName = FunctionName.Substring(0, FunctionName.Length - "APPLE".Length);
         }
         else
         {
            return;
         }

         // check if the core OpenGL class supports this
         FieldInfo GenericExtensionField = extensionClassType.GetField(FunctionName);
         // A suffix-stripped name with no matching field is skipped silently.
         if (GenericExtensionField != null)
         {
            Delegate ExtensionDelegate = Marshal.GetDelegateForFunctionPointer(functionAddress, GenericExtensionField.FieldType);
            GenericExtensionField.SetValue(null, ExtensionDelegate);
         }
      }

      public static void LoadExtensions(Type extensionClassType, IGraphicsContextInternal internalContext,
                                        string functionPrefix)
      {
         // Fields are read before the null check, so an invalid extension class type fails here
         // even when there is no context.
         FieldInfo[] extensionFields = extensionClassType.GetFields(BindingFlags.Static | BindingFlags.Public);
         if (internalContext == null)
         {
            Log.Info("-> internalContext == null. Can not load extensions.");
            return;
         }
         if (extensionFields == null || extensionFields.Length <= 0)
         {
            Log.Info("-> There are no loadable extensions.");
            return;
         }

         foreach (FieldInfo extField in extensionFields)
         {
            // Each public static field name, with the prefix, is looked up as a native function
            // name.
            IntPtr extensionFunctionAddress = internalContext.GetAddress(functionPrefix + extField.Name);
            // The full address is compared as an unsigned value.
            if ((UInt64)extensionFunctionAddress.ToInt64() >= MinValidAddress)
            {
               // load the extension
               var ExtensionDelegate = Marshal.GetDelegateForFunctionPointer(
                  extensionFunctionAddress,
                  extField.FieldType);

               // Static field, so the target object is null.
               extField.SetValue(null, ExtensionDelegate);

               // check if there's a core version of this extension
               MapToGeneric(extensionClassType, extField.Name, extensionFunctionAddress);
            }
         }
      }
      #endregion

   #region RenderState manipulation

      protected override void SwitchDepthBuffer(bool switchToOn)
      {
         BaseGL.Binding.SetDepthTest(switchToOn);
      }

      protected override void SetViewportSize(Int32 width, Int32 height)
      {
         BaseGL.Binding.Viewport(0, 0, width, height);
      }

      private static Color lastClearColor;

      protected override void Clear(Color clearColor, Boolean clearDepthBuffer)
      {
         // Calling GL.ClearColor() (even with a black color) resets the ColorBuffer mask to not display any colors. 
         // The performance speedup (or re-enabling colors) is so noticeable, that this branching is worth it.
         Boolean clearGraphicsColorBuffer = Screen.BackgroundColor.AlphaByte != 0;
         if (clearGraphicsColorBuffer)
         {
            lastClearColor = clearColor;
            BaseGL.Binding.SetClearColor(clearColor.R, clearColor.G, clearColor.B, clearColor.A);
         }

         if (clearDepthBuffer)
            // Make sure depth buffer writes get enabled.
            DepthWrite = true;

         BaseGL.Binding.Clear(clearGraphicsColorBuffer, clearDepthBuffer);
      }


      protected override Boolean SwitchTextureFiltering(Boolean switchToOn)
      {
         // Nothing is sent to GL here; the requested state is reported back unchanged.
         return switchToOn;
      }
   #endregion
   }
}
