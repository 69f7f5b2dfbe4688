using BralaVan.Dynamic;

namespace Delta.Graphics.BaseOpenGL
{
	/// <summary>
	/// This class directly accesses the native GL functions within the code.
	/// </summary>
	internal class BaseGL
	{
		private static BaseOpenGLBinding binding;

		public static BaseOpenGLBinding Binding
		{
			get
			{
				// The binding is created once on first access and reused afterwards; this lazy
				// check is not synchronized, so concurrent first calls could each create one.
				if (binding == null)
					binding = Factory.Create<BaseOpenGLBinding>();

				return binding;
			}
		}
	}
}
