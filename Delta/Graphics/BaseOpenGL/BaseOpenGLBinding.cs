/*
 * Abstract base for graphics bindings: keeps a name fixed at construction and makes each subclass
 * supply depth test, blending, viewport, clear color, clearing, texture filtering and error text.
 */
using BralaVan.Dynamic;
using Delta.Utilities.Datatypes.Graphics;
using BralaVan.Dynamic.Attributes;

namespace Delta.Graphics.BaseOpenGL
{
	[Setting(SettingItems.None, true)]
	internal abstract class BaseOpenGLBinding
	{
		public readonly string Name;
		public abstract void SetDepthTest(bool enable);
		public abstract void SetBlendMode(BlendMode blendMode);
		public abstract void Viewport(int x, int y, int width, int height);
		public abstract void SetClearColor(float r, float g, float b, float a);
		public abstract void Clear(bool clearColorBuffer, bool clearDepthBuffer);
		public abstract void TextureFilteringMode(TextureFilterMode mode);
		public abstract string GetErrorString();

		public BaseOpenGLBinding(string name)
		{
			// Name is readonly, so a subclass can set it only through this constructor.
			Name = name;
		}
	}
}
