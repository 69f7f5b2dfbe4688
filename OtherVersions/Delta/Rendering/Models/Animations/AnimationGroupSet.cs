/*
 * Keeps animation groups looked up by name and can write all of them into one MeshAnimation XML
 * file. Names are the only key, so two groups with the same name cannot both be added.
 */
using System.Collections.Generic;

using Delta.ContentSystem.Graphics;
using Delta.Utilities.Xml;
using Delta.Utilities.Xml.Wrapper;

namespace Delta.Rendering.Models.Animations
{
	/// <summary>
	///   A set of animation which are played by an animator.
	/// </summary>
	public class AnimationGroupSet
	{
        #region Constructors and Destructors

        public AnimationGroupSet()
		{
			this.animationGroupMap = new Dictionary<string, AnimationGroup>();
		}

        #endregion

        #region Instance Fields

        private readonly Dictionary<string, AnimationGroup> animationGroupMap;

        #endregion

        #region Instance Properties

        public int Count { get { return this.animationGroupMap.Count; } }

        #endregion

        #region Methods

        public void Add(AnimationGroup animationGroup)
		{
            // Dictionary.Add throws when a group with the same name is already in the set.
            this.animationGroupMap.Add(animationGroup.Name, animationGroup);
		}

		public bool Contains(AnimationGroup animationGroup)
		{
            // Matches by name only, so a different group instance with the same name also counts.
            return this.animationGroupMap.ContainsKey(animationGroup.Name);
		}

		public AnimationGroup Get(string name)
		{
			AnimationGroup animGroup = null;

            if (this.animationGroupMap.TryGetValue(name, out animGroup))
                return animGroup;
            // A missing name gives null instead of an exception.
            return null;
		}

		public void SetRootBoneIndexForAllGroups(int bodyPart, int rootBoneIndex)
		{
            foreach (AnimationGroup animationGroup in this.animationGroupMap.Values)
			{
                // Only groups whose body part value equals bodyPart are changed.
                if ((int)animationGroup.AnimationGroupBodyPart == bodyPart)
					animationGroup.SetRootBoneIndex(rootBoneIndex);
			}
		}

		public void Save(string fileName, string animationMeshName)
		{
			MeshAnimationMetaInfo metaInfo = new MeshAnimationMetaInfo();
			metaInfo.AnimationMeshName = animationMeshName;

		    foreach (KeyValuePair<string, AnimationGroup> keyValuePair in this.animationGroupMap)
			{
				// The groups are written in the order the dictionary enumerates them.
				metaInfo.AnimationNamesAndRanges.Add(keyValuePair.Value);
			}

			var node = new XmlNode("MeshAnimation");
			// The Save mode is what makes AnimationGroup.SaveToXml write its attributes and clips.
			var info = new XmlInfo(node, 1, LoadSaveMode.Save);

			metaInfo.SaveToXml(node, info);
			node.Save(fileName);
		}

		#endregion
	}
}
