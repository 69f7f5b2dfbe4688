/*
 * Describes an animated mesh in XML: its name, body-part count, the bones that separate body
 * parts, and a set of AnimationGroup children. SaveToXml writes the attributes and one child per
 * group only in Save mode. LoadFromXml reads them back only in Read mode. Load opens the XML
 * content and reads the root's first child into this instance.
 */
using System.Collections.Generic;
using System.Globalization;
using Delta.Utilities.Helpers;
using Delta.Utilities.Xml;
using Delta.ContentSystem.Xml;

namespace Delta.Rendering.Models.Animations
{
    public class MeshAnimationMetaInfo : IXmlSavable
    {
        public const int XmlVersion = 1;
        private const string MeshAnimationRootProperty = "MeshAnimation";
        private const string MeshAnimationMetaInfoProperty = "MeshAnimationInfo";
        private const string NameProperty = "AnimationMeshName";
        private const string NumberOfBodyPartsProperty = "NumberOfBodyParts";
        private const string BodyPartSeparationBonesProperty = "BodyPartSeparationBones";
        private const string AnimationNameProperty = "Name";
        private const string AnimationRangeProperty = "Range";
        
        public string AnimationMeshName;
        public int NumberOfBodyParts;
        public string[][] BodyPartSeparationBones;
        public HashSet<AnimationGroup> AnimationNamesAndRanges;

        public MeshAnimationMetaInfo()
            : this("")
        {}

        public MeshAnimationMetaInfo(string setAnimName)
            : this(setAnimName, null)
        {}

        /// <summary>
        /// Starts with one body part, no separation bones and an empty group set.
        /// </summary>
        public MeshAnimationMetaInfo(string setAnimName, HashSet<AnimationGroup> setRanges)
        {
            NumberOfBodyParts = 1;
            BodyPartSeparationBones = null;

            AnimationMeshName = setAnimName;
            AnimationNamesAndRanges = new HashSet<AnimationGroup>();
        }

        public void SetIdentifier(int identifier)
        {
        }

        /// <summary>
        /// No identifier is kept, so this returns -1 for either argument.
        /// </summary>
        public int GetIdentifier(bool tellIfIdentifierNeeded)
        {
            return -1;
        }

        public virtual XmlNode SaveToXml(XmlNode parentNode, XmlInfo info)
        {
            XmlNode node = info.SaveToXml(parentNode, MeshAnimationMetaInfoProperty, this);

            // Attributes are written only when the mode is Save, so in any other mode only the bare
            // node is produced.
            if (info.Mode == LoadSaveMode.Save)
            {
                node.AddAttribute(NameProperty, AnimationMeshName);
                node.AddAttribute(NumberOfBodyPartsProperty, NumberOfBodyParts.ToString(CultureInfo.InvariantCulture.NumberFormat));
                // A null separation array is written as an empty string rather than being omitted.
                string bodyPartSeparation = "";
                if (BodyPartSeparationBones != null)
                {
                    bodyPartSeparation = BodyPartSeparationBones.ToCSV();
                }
                node.AddAttribute(BodyPartSeparationBonesProperty, bodyPartSeparation);
                // Groups are written in the set's enumeration order, which is not guaranteed to
                // match insertion order.
                foreach (var animationGroup in AnimationNamesAndRanges)
                {
                    animationGroup.SaveToXml(node, info);
                }
            }

            return node;
        }

        public virtual void LoadFromXml(XmlNode node, XmlInfo info)
        {
            if (info.Mode == LoadSaveMode.Read)
            {
                AnimationMeshName = node.GetAttribute(NameProperty, false);

                // Parsed with the invariant culture to match how it was written; a non-numeric
                // value makes int.Parse throw.
                NumberOfBodyParts = int.Parse(node.GetAttribute(NumberOfBodyPartsProperty, false),
                                              CultureInfo.InvariantCulture.NumberFormat);
                string bodyPartSeparationString = node.GetAttribute(BodyPartSeparationBonesProperty, false);
                // Rebuilds the jagged bone-name array from the comma-separated text written by
                // SaveToXml.
                BodyPartSeparationBones = bodyPartSeparationString.ArrayFromCSV(true);


                foreach (var animationChildNode in node.Children)
                {
                    string name = animationChildNode.GetAttribute(AnimationNameProperty);
                    string[] rangeAsString = animationChildNode.GetAttribute(AnimationRangeProperty).Split(',');
                    var animationGroup = new AnimationGroup();
                    // Each child node is parsed by AnimationGroup itself; every child is treated
                    // as a group.
                    animationGroup.LoadFromXml(animationChildNode, info);

                    // Groups that the set considers equal are added only once. Existing entries
                    // are kept, so loading into the same instance twice merges the two sets.
                    AnimationNamesAndRanges.Add(animationGroup);
                }
            }
        }

        public void Load(string contentName)
        {
            using (var xmlContent = new XmlContent(contentName))
            {
                XmlNode parentNode = xmlContent.XmlData;
                var info = new XmlInfo(parentNode);
                // Only the root's first child is read; any further top-level nodes are ignored.
                LoadFromXml(parentNode.Children[0], info);
            }
        }

    }
}
