/*
 * Keeps animation groups keyed by their names and lets two of them trade places, names included,
 * while recording where each moved group came from so RevertSwap can undo all swaps at once. Keys
 * and each group's Name stay equal after Swap and RevertSwap. SaveToXML gathers all groups into
 * one MeshAnimationMetaInfo and writes it to a file.
 */
using System.Collections.Generic;
namespace Delta.Rendering.Models
{
    public class AnimationGroupSet
    {
        public int Count { get { return animationGroupMap.Count; } }
        private Dictionary<string, AnimationGroup> animationGroupMap;
        private Dictionary<string, string> swappedAnimations;

        public AnimationGroupSet()
        {
            animationGroupMap = new Dictionary<string, AnimationGroup>();
            swappedAnimations = new Dictionary<string, string>();
        }

        public void Add(AnimationGroup animationGroup)
        {
            // Throws ArgumentException when a group with the same name is already present.
            animationGroupMap.Add(animationGroup.Name, animationGroup);
        }

        public bool Contains(AnimationGroup animationGroup)
        {
            // Matches by name only, so another group with the same name also counts as contained.
            return animationGroupMap.ContainsKey(animationGroup.Name);
        }

        public AnimationGroup Get(string name)
        {
            AnimationGroup animationGroup = null;
            if (animationGroupMap.TryGetValue(name, out animationGroup))
            {
                return animationGroup;
            }
            return null;
        }

        public void Swap(string sourceName, string destName)
        {
            AnimationGroup source = null, dest = null;
            string temp;
            // A missing source or destination name leaves the set and the swap records unchanged.
            if (!animationGroupMap.TryGetValue(sourceName, out source))
            {
                return;
            }
            if (!animationGroupMap.TryGetValue(destName, out dest))
            {
                return;
            }

            // Exchanging names keeps each group's Name equal to the key it is stored under after
            // the move.
            temp = dest.Name;
            dest.Name = source.Name;
            source.Name = temp;

            animationGroupMap[sourceName] = dest;
            animationGroupMap[destName] = source;

            // Each record maps a slot to the original slot of the group now in it; a group back in
            // its own slot has no record, so swaps cancel out.
            string sourceOrigin = swappedAnimations.ContainsKey(sourceName) ? swappedAnimations[sourceName] : sourceName;
            string destOrigin = swappedAnimations.ContainsKey(destName) ? swappedAnimations[destName] : destName;
            // Example: swapping A and B from a clean state records A to B and B to A; swapping
            // them again records A to A and B to B, and both entries are removed.
            swappedAnimations[sourceName] = destOrigin;
            swappedAnimations[destName] = sourceOrigin;
            if (swappedAnimations[sourceName].Equals(sourceName))
            {
                swappedAnimations.Remove(sourceName);
            }
            // The ContainsKey check covers swapping a name with itself, where the entry was
            // already removed just above.
            if (swappedAnimations.ContainsKey(destName) && swappedAnimations[destName].Equals(destName))
            {
                swappedAnimations.Remove(destName);
            }
        }

        public void RevertSwap()
        {
            // Moves each recorded group back to its original slot; if a name is gone the method
            // returns early and keeps the records.
            Dictionary<string, AnimationGroup> moved = new Dictionary<string, AnimationGroup>();
            foreach (KeyValuePair<string, string> pair in swappedAnimations)
            {
                AnimationGroup source = null;
                if (!animationGroupMap.TryGetValue(pair.Key, out source))
                {
                    return;
                }
                // Groups are collected first and written afterwards, so no slot is overwritten
                // before its group has been read; with A and B swapped, A's group goes back to B
                // and B's to A.
                moved[pair.Value] = source;
            }
            foreach (KeyValuePair<string, AnimationGroup> pair in moved)
            {
                pair.Value.Name = pair.Key;
                animationGroupMap[pair.Key] = pair.Value;
            }
            swappedAnimations.Clear();
        }

        public void SaveToXML(string targetFileName)
        {
            MeshAnimationMetaInfo meta = new MeshAnimationMetaInfo();
            foreach (KeyValuePair<string, AnimationGroup> pair in animationGroupMap)
            {
                // Overwritten on each pass, so the mesh name ends as the last key enumerated, and
                // stays empty when there are no groups.
                meta.AnimationMeshName = pair.Key;
                meta.AnimationGroups.Add(pair.Value);
            }

            Utilities.Xml.XmlNode node = new Utilities.Xml.XmlNode("MeshAnimation");
            Utilities.Xml.XmlInfo info = new Utilities.Xml.XmlInfo(node, 1, Utilities.Xml.LoadSaveMode.Save);
            meta.SaveToXml(node, info);
            node.Save(targetFileName);
        }
    }
}
