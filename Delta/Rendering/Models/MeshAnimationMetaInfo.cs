/*
 * Stores a mesh name with its animation groups and maps them to and from XML: SaveToXml writes a
 * MeshAnimationInfo node carrying the name and lets each group append its own node, and
 * LoadFromXml builds one AnimationGroup per child of such a node. Both directions act only when
 * the XmlInfo mode is Save; other modes change nothing. Load pulls the XML content through the
 * static Cache and hands the root's first child to LoadFromXml. The nested Tests class saves a
 * sample group to a file and loads it back.
 */
using System.Collections.Generic;
using Delta.ContentSystem.Xml;
using Delta.Utilities.Helpers.CacheHelper;
using Delta.Utilities.Xml;
namespace Delta.Rendering.Models
{
    public class MeshAnimationMetaInfo : IXmlSavable
    {
        #region Variables
        private const string MeshAnimationRootProperty = "MeshAnimation";
        private const string MeshAnimationMetaInfoProperty = "MeshAnimationInfo";
        private const string NameProperty = "AnimationMeshName";
        private const string AnimationNameProperty = "Name";
        private const string AnimationRangeProperty = "Range";
        public string AnimationMeshName;
        public List<AnimationGroup> AnimationGroups;
        #endregion //Variables
        private static XmlContent CreateXmlContent(string contentName)
        {
            return new XmlContent(contentName);
        }
        private static void DisposeXmlContent(XmlContent content)
        {
            content.Dispose();
        }

        #region constructors
        public MeshAnimationMetaInfo()
            : this("")
        {
        }
        public MeshAnimationMetaInfo(string setMeshName)
            : this(setMeshName, null)
        {
        }
        /// <summary>
        /// The given groups are copied into a fresh list, so later changes to the caller's list
        /// have no effect here.
        /// </summary>
        public MeshAnimationMetaInfo(string setMeshName, List<AnimationGroup> setRanges)
        {
            AnimationMeshName = setMeshName;
            AnimationGroups = new List<AnimationGroup>();
            if (setRanges != null)
            {
                AnimationGroups.AddRange(setRanges);
            }
        }
        #endregion //constructors

        public void Load(string contentName)
        {
            XmlContent xmlData = Cache.Get(contentName);

            XmlNode node = xmlData.XmlData;
            XmlInfo info = new XmlInfo(node);
            // The root's first child is expected to be the MeshAnimationInfo node that SaveToXml
            // places under the root.
            LoadFromXml(node.Children[0], info);
        }

        public static SimpleCache<string, XmlContent> Cache = new SimpleCache<string, XmlContent>(CreateXmlContent, DisposeXmlContent);

        public void SetIdentifier(int identifier)
        {

        }

        public int GetIdentifier(bool tellIfIdentifierNeeded)
        {
            return -1;
        }
        public virtual XmlNode SaveToXml(XmlNode parentNode, XmlInfo info)
        {
            XmlNode node = info.SaveToXml<MeshAnimationMetaInfo>(parentNode, MeshAnimationMetaInfoProperty, this);
            switch (info.Mode)
            {
                case LoadSaveMode.Save:
                    node.AddAttribute(NameProperty, AnimationMeshName);
                    foreach (AnimationGroup animationGroup in AnimationGroups)
                    {
                        // Each group writes its own AnimationGroup node, with one AnimationData
                        // child per clip, under this node.
                        animationGroup.SaveToXml(node, info);
                    }
                    return node;
                case LoadSaveMode.Load:
                case LoadSaveMode.Remove:
                default:
                    return node;
            }
        }
        public virtual void LoadFromXml(XmlNode node, XmlInfo info)
        {
            switch (info.Mode)
            {
                // Loading runs under the Save mode as well, matching how SaveToXml is driven;
                // Tests reuses its Save-mode info for both directions.
                case LoadSaveMode.Save:
                    AnimationMeshName = node.GetAttribute(NameProperty, false);
                    // New groups are appended to AnimationGroups without clearing it, so loading
                    // into the same object twice keeps the earlier groups.
                    foreach (XmlNode child in node.Children)
                    {
                        string name = child.GetAttribute(AnimationNameProperty);
                        string range = child.GetAttribute(AnimationRangeProperty);
                        string[] numbers = range.Split(',');
                        AnimationGroup animationGroup = new AnimationGroup();
                        // The group rebuilds name, overridable flag, priority, play type and clips
                        // from the child; clips without a probability attribute keep a random
                        // factor of 1.
                        animationGroup.LoadFromXml(child, info);
                        AnimationGroups.Add(animationGroup);

                    }
                    break;
                case LoadSaveMode.Load:
                    break;
                case LoadSaveMode.Remove:
                    break;
            }
        }

        #region Tests
        public static class Tests
        {
            public static void TestAninMetaData()
            {
                MeshAnimationMetaInfo infoSave = new MeshAnimationMetaInfo();
                infoSave.AnimationMeshName = "Shadowassassin_Animation";

                // Each clip keeps the default random factor of 1, so the weights sum to 4, below
                // 100, and this Random group logs a warning when built.
                infoSave.AnimationGroups.Add(new AnimationGroup("LeftHandGesture", new AnimationData[]  
                {  
                      
				    new AnimationData(106, 140, false, 0.125f)
                    ,new AnimationData(141, 160, false, 0.125f)
                     ,new AnimationData(161, 180, false, 0.125f)
                     ,new AnimationData(181, 210, false, 0.125f)
		    }, AnimationPlayType.Random, false, AnimationGroupPriorities.High));

                XmlNode node = new XmlNode(MeshAnimationRootProperty);
                XmlInfo info = new XmlInfo(node, 1, LoadSaveMode.Save);
                infoSave.SaveToXml(node, info);
                node.Save("E:\\DummyPlatformContent\\Windows\\OpenGL\\Models\\PlayerModels\\ShadowAssassin\\AssasinAnimationMetaInfo.xml");
                MeshAnimationMetaInfo infoLoad = new MeshAnimationMetaInfo();

                node = XmlNode.LoadFile("E:\\DummyPlatformContent\\Windows\\OpenGL\\Models\\PlayerModels\\ShadowAssassin\\AssasinAnimationMetaInfo.xml");
                // The saved clips carry no probability attribute, so the reloaded group weights
                // its four clips 1 each, for a sum of 4.
                infoLoad.LoadFromXml(node.Children[0], info);
            }
        }
        #endregion
    }
}
