using BralaVan.Dynamic;
using BralaVan.Dynamic.Attributes;
using Delta.Utilities.Datatypes.Graphics;

namespace Delta.Graphics.BaseOpenGL
{
	/// <summary>
	/// Binding class implementation for OpenGL 1.1. This class defines what we 
	/// believe is the greatest common denominator of functions that are 
	/// available on all GPUs manufactured in recent years.
	/// </summary>	
	[Setting(SettingItems.GraphicsBinding, true)]
	internal abstract class BaseOpenGLBinding
	{
		public readonly string Name;

		/// <summary>
		/// The name is stored as given and never changes afterwards.
		/// </summary>
		public BaseOpenGLBinding(string name)
		{
			Name = name;
		}

      #region GL 1.0 (from OpenTK.Graphics.OpenGL.GL.cs)

      public abstract void SetDepthTest(bool enable);
      public abstract void Viewport(int x, int y, int width, int height);
      public abstract void SetClearColor(float r, float g, float b, float a);
      /// <summary>
      /// Each flag selects one buffer; passing false for both clears nothing.
      /// </summary>
      public abstract void Clear(bool clearColorBuffer, bool clearDepthBuffer);
      public abstract void TextureFilteringMode(TextureFilterMode mode);

		public abstract string GetErrorString();

		#endregion
	}
}
