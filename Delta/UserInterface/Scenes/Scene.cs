/*
 * Concrete scene that stretches over its parent's whole area, the screen for a root scene.
 */
using Delta.UserInterface.LayoutProperties;

namespace Delta.UserInterface.Scenes
{
	public class Scene : BaseScene
	{
		public Scene()
			: this(false)
		{
		}
		public Scene(bool constructFromContent)
			: base(constructFromContent)
		{
			VerticalAlignment = VerticalAlignmentType.Stretch;
			HorizontalAlignment = HorizontalAlignmentType.Stretch;
		}
	}
}
