using BralaVan;
using Delta.Graphics.BaseOpenGL;
using Delta.Platforms.MonoDroid;
using OpenTK.Graphics;
using OpenTK.Graphics.ES20;

namespace Delta.Graphics.OpenGLES20
{
	/// <summary>
	/// The graphic module on OpenGL ES 2.0. It is created while the game view's context is
	/// current, loads the GL extensions there and learns whether shaders may use derivatives;
	/// when the view destroys its context the device is reset.
	/// </summary>
	internal class OpenGLES20Graphic : BaseOpenGLGraphic
	{
		#region Constructor
		public OpenGLES20Graphic()
			: base("OpenGLES20Graphic")
		{
			MonoDroidGameView view = MonoDroidActivity.OurGameView;
			LoadExtensions(typeof(GLExtensions),
				view != null ? view.GraphicsContext as IGraphicsContextInternal : null, "gl");
			string extensions = GL.GetString(All.Extensions) ?? "";
			Settings.SupportsShaderDerivatives = extensions.Contains("GL_OES_standard_derivatives");
			MonoDroidGameView.DisposeContent += OnDeviceReset;
		}
		#endregion

		#region Methods
		protected override void SwitchDepthWrite(bool switchToOn)
		{
			GL.DepthMask(switchToOn);
		}
		#endregion
	}
}
