using Delta.Graphics.BaseOpenGL;
using OpenTK.Graphics.ES20;
using Delta.Utilities.Helpers;
using Delta.Utilities.Datatypes;

namespace Delta.Graphics.BaseOpenGL
{
	/// <summary>
	/// Provides the OpenGL binding, which is created on first use.
	/// </summary>
	internal class BaseGL
	{
		private static BaseOpenGLBinding binding;
		public static BaseOpenGLBinding Binding
		{
			get
			{	
				// The engine factory creates the binding on first access, and it is reused
				// afterwards.
				if(binding == null)
					binding = BralaVan.Dynamic.Factory.Create<BaseOpenGLBinding>();
				return binding;
			}
		}
	}
}
