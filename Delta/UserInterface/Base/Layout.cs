/*
 * Keeps an ordered list of named LayoutData entries and applies each one to the element stored
 * under the same name in a map the caller passes in; Reset reapplies only the first entry with a
 * given name.
 */
namespace Delta.UserInterface.Base
{
	using System;
	using System.Collections.Generic;
	using Delta.UserInterface.LayoutProperties;

	public class Layout
	{
		protected BaseElement parentElement;
		/// <summary>
		/// A list rather than a dictionary, so duplicate keys are kept and applied in insertion
		/// order.
		/// </summary>
		protected List<KeyValuePair<string, LayoutData>> layoutDatas;

		public Layout(BaseElement parentElement)
		{
			this.parentElement = parentElement;
			layoutDatas = new List<KeyValuePair<string, LayoutData>>();
		}

		public void Add(string key, LayoutData data)
		{
			layoutDatas.Add(new KeyValuePair<string, LayoutData>(key, data));
		}

		public virtual void Apply(Dictionary<string, BaseElement> elementCache)
		{
			// A null map does nothing, and names that are not in the map are skipped.
			if (elementCache != null)
			{
				BaseElement element = null;

				foreach (var layoutData in layoutDatas)
				{
					element = null;

					if (elementCache.TryGetValue(layoutData.Key, out element))
					{
						layoutData.Value.Apply(element);
					}
				}
			}
		}

		public virtual void Reset(Dictionary<string, BaseElement> elementCache, string resetValueIdentifier)
		{
			LayoutData resetData = null;

			foreach (var layoutData in layoutDatas)
			{
				if (layoutData.Key.Equals(resetValueIdentifier))
				{
					resetData = layoutData.Value;
					break;
				}
			}
			// Unlike Apply, this needs a non-null map; an unknown name leaves jTarget null and
			// nothing is applied.
			BaseElement jTarget = null;
			elementCache.TryGetValue(resetValueIdentifier, out jTarget);

			if (resetData != null &&
			    jTarget != null)
			{
				resetData.Apply(jTarget);
			}
		}
	}
}
