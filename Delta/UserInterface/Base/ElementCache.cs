/*
 * Pools elements in one queue per exact runtime type: Add keys by GetType() and Get<S> by
 * typeof(S), so a subclass instance never answers a request for its base type.
 */
using System;
using System.Collections.Generic;

namespace Delta.UserInterface.Base
{
	public class ElementCache<T, E> where T : E
		where E : BaseElement
	{
		private Dictionary<Type, Queue<T>> elementMap;

		public ElementCache()
		{
			elementMap = new Dictionary<Type, Queue<T>> ();
		}

		public virtual void Add(T element)
		{
			Queue<T> queue = null;
			Type wantedType = element.GetType();

			if (!elementMap.TryGetValue(wantedType, out queue))
			{
				queue = new Queue<T>();
				elementMap.Add(wantedType, queue);
			}

			queue.Enqueue(element);
		}

		public virtual S Get<S>() where S : T
		{
			S element = default(S);

			Queue<T> queue = null;
			// A missing or empty queue returns default(S).
			if (elementMap.TryGetValue(typeof(S), out queue) && queue.Count > 0)
			{
				element = (S)queue.Dequeue();
			}

			return element;
		}
	}
}
