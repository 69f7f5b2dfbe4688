/*
 * Abstract base of scenes: a centred control one unit in size that updates and draws only while
 * IsOpen. Drawing puts its Background material and then its background effects beneath the
 * element's own drawing and its children. Open marks it open and resets the control states from
 * this scene down. Close clears IsOpen and reports SceneClosed to the global hooks. The background
 * is saved and loaded only in editor mode.
 */
using Delta.Rendering.Basics;
using Delta.UserInterface.Base;
using Delta.UserInterface.Commands;
using Delta.UserInterface.Controls;
using Delta.UserInterface.Effects;
using Delta.UserInterface.Hooks;
using Delta.UserInterface.LayoutProperties;
using Delta.UserInterface.Materials;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Xml;
using System.Collections.Generic;
using System.ComponentModel;

namespace Delta.UserInterface.Scenes
{
	public abstract class BaseScene : BaseControl
	{
		private const string BackgroundMaterialProperty = "BackgroundMaterial";

		/// <summary>
		/// True skips both updating and drawing the effects; they stay in the list.
		/// </summary>
		public bool DisableBackgroundEffects;
		[Browsable(false)]
		private List<BaseEffect> BackgroundEffects { get; set; }
		[Browsable(true)]
		[DisplayName("Background")]
		[Description("Material that used as background.")]
		[Category("Material")]
		public Material Background { get; set; }
		[Browsable(true)]
		public bool IsOpen { get; set; }

		public BaseScene()
			: this(false)
		{
		}
		public BaseScene(bool constructFromContent)
			: base(constructFromContent)
		{
			// No own material, so the base drawing adds nothing and the scene shows only its
			// Background.
			DefaultMaterial = null;
			Background = new Material(Color.White);
			BackgroundEffects = new List<BaseEffect>();
			HorizontalAlignment = HorizontalAlignmentType.Center;
			VerticalAlignment = VerticalAlignmentType.Center;
			Size = Size.One;
			HandleInput = true;
			// In the editor a scene is shown at once without Open.
			if (BaseElement.IsInEditor)
			{
				IsOpen = true;
			}
		}

		public virtual void Open()
		{
			IsOpen = true;
			ResetControlState(this);
		}
		public override void Update()
		{
			// A closed scene runs no layout, reference assignment or child update; dirty flags
			// wait until it opens.
			if (!IsOpen)
			{
				return;
			}
			base.Update();
		}
		protected override void UpdateControl()
		{
			// Layout runs before the effects update.
			base.UpdateControl();
			if (!DisableBackgroundEffects)
			{
				foreach (var effect in BackgroundEffects)
				{
					effect.Update();
				}
			}
		}
		public override void Draw()
		{
			if (!IsOpen)
			{
				return;
			}
			if (Background != null)
			{
				// Background and effects come before base.Draw, so the children draw over them.
				Background.Draw(DrawArea, ClipArea);
			}

			if (!DisableBackgroundEffects)
			{
				foreach (var effect in BackgroundEffects)
				{
					effect.Draw();
				}
			}
			base.Draw();
		}

		public virtual void HandleGamepadMovement(Point stickValue)
		{
		}
		public virtual BaseControl GetActiveElement()
		{
			return null;
		}

		public virtual void Close()
		{
			IsOpen = false;
			BaseElement.HookManager.ProcessEvent(HookEventTypes.SceneClosed, this);
		}

		public void AddEffect(BaseEffect effect)
		{
			// The effect is tied to this scene; there is no check for an effect added twice.
			effect.Parent = this;
			BackgroundEffects.Add(effect);
		}
		public override XmlNode SaveToXml(XmlNode parentNode, XmlInfo info)
		{
			var item = base.SaveToXml(parentNode, info);

			// Outside editor mode no background is written.
			if (info.Mode == LoadSaveMode.Editor)
			{
				var materials = new List<Material>();
				if (Background != null)
				{
					materials.Add(Background);
				}
				info.ListToXml<Material>(item, BackgroundMaterialProperty, materials);
			}

			return item;
		}
		public override void LoadFromXml(XmlNode node, XmlInfo info)
		{
			base.LoadFromXml(node, info);
			if (info.Mode == LoadSaveMode.Editor)
			{
				var materials = info.ListFromXml<Material>(node, BackgroundMaterialProperty);
				if (materials.Count > 0)
				{
					Background = materials[0];
				}
				else
				{
					// In editor mode, a saved scene without a background material gets a fully
					// transparent one; outside editor mode the constructor's background stays.
					Background = new Material(new Color(0f, 0f, 0f, 0f));
				}
			}
		}
	}
}
