using System;
using System.Collections.Generic;
using System.Globalization;
using Delta.Utilities.Helpers;
using Delta.Utilities.Xml;

namespace Delta.Rendering.Models
{
    /// <summary>
    /// Named set of animations that plays in Normal, Random or Sequential order, with a priority
    /// that only counts while the group is active.
    /// </summary>
    public class AnimationGroup : IXmlSavable
    {
        #region variables
        private const string AnimationGroupProperty = "AnimationGroup";
        private const string AnimationGroupNameProperty = "Name";
        private const string OverridableProperty = "Overridable";
        private const string AnimationPriorityProperty = "Priority";
        private const string AnimationPlayTypeProperty = "PlayType";
        private const string AnimationGroupDataProperty = "AnimationData";
        private const string AnimationGroupDataStartFrameProperty = "AnimationFrameRangeStart";
        private const string AnimationGroupDataEndFrameProperty = "AnimationFrameRangeEnd";
        private const string AnimationGroupDataLoopedProperty = "AnimationFrameIsLooped";
        private const string AnimationGroupDataBlendTimeProperty = "AnimationBlendFactor";
        private const string AnimationGroupDataProbability = "AnimationProbability";
        public string Name { get; set; }
        public bool IsOverridable
        {
            // An inactive group can always be overridden, whatever Overridable says.
            get { return Overridable || !isActive; }
        }
        public bool Overridable { get; set; }

        private AnimationData[] animations;
        public bool isActive = false;
        public AnimationPlayType PlayType { get; private set; }
        public AnimationGroupPriorities BasePriority = AnimationGroupPriorities.Normal;

        /// <summary>
        /// While inactive the group reports Deactivated, so any active group outranks it.
        /// </summary>
        public AnimationGroupPriorities Priority { get { if(isActive) return BasePriority; else return AnimationGroupPriorities.Deactivated; } }
        /// <summary>
        /// This is the array length, so a group holding a single animation reports one.
        /// </summary>
        public int NumberOfAnimations { get { if (animations == null) { return 0;} else { return animations.Length; } } }

        public int ActiveAnimationIndex { get { return currentAnimationId; } }

        private int currentAnimationId = 0; //index to animations.
        private float[] randomFactors = null; //list to the randomValues of the animation

        private float maxProbability = 0.0f;
        #endregion

        #region constructors
        /// <summary>
        /// Creade a new AnimationGroup
        /// </summary>
        public AnimationGroup()
        {
            Overridable = true;
            Name = "";
            animations = null;

            currentAnimationId = 0;

            PlayType = AnimationPlayType.Normal;
        }
        //single animation:
        /// <summary>
        /// Create a new AnimationGroup from a single animation with defaults values and it's not Overridable
        /// </summary>
        /// <param name="groupName">The name of the animation</param>
        /// <param name="animation">The specific animation</param>
        public AnimationGroup(string groupName, AnimationData animation)
            : this(groupName, new[] { animation }, AnimationPlayType.Normal)
        {
        }

        /// <summary>
        /// Create a new AnimationGroup from a single animation with defaults values
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="animation"></param>
        /// <param name="overridable">Set this group as a default or an animation group, that is not overridable</param>
        public AnimationGroup(string groupName, AnimationData animation, bool overridable)
            : this(groupName, new[] { animation }, AnimationPlayType.Normal, overridable, AnimationGroupPriorities.Normal)
        {
        }
        /// <summary>
        /// Create a new AnimationGroup from a single animation
        /// </summary>
        /// <param name="groupName">The name of the animation</param>
        /// <param name="animation">The specific animation</param>
        /// <param name="overridable">Set this group as a default or an animation group, that is not overridable</param>
        /// <param name="priority">The priority of the animation group</param>
        public AnimationGroup(string groupName, AnimationData animation, bool overridable, AnimationGroupPriorities priority)
            : this(groupName, new[] { animation }, AnimationPlayType.Normal, overridable, priority)
        {
        }

        //animations as list:
        /// <summary>
        /// Create a new AnimationGroup from a list of animations with defaults values and it's not Overridable
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="animations"></param>
        /// <param name="playType"></param>
        public AnimationGroup(string groupName, List<AnimationData> animations, AnimationPlayType playType)
            : this(groupName, animations.ToArray(), playType, false, AnimationGroupPriorities.Normal)
        {
        }

        /// <summary>
        /// Create a new AnimationGroup from a list of animations with defaults values
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="animations"></param>
        /// <param name="playType"></param>
        /// <param name="overridable">Set this group as a default or an animation group, that is not overridable</param>
        public AnimationGroup(string groupName, List<AnimationData> animations, AnimationPlayType playType, bool overridable)
            : this(groupName, animations.ToArray(), playType, overridable, AnimationGroupPriorities.Normal)
        {
        }

        //animations as array:

        /// <summary>
        /// Create a new AnimationGroup from an array of animations with defaults values and it's not Overridable
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="animations"></param>
        /// <param name="playType"></param>
        public AnimationGroup(string groupName, AnimationData[] animations, AnimationPlayType playType)
            : this(groupName, animations, playType, false, AnimationGroupPriorities.Normal)
        {
        }

        /// <summary>
        /// Create a new AnimationGroup from an array of animations with defaults values
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="animations"></param>
        /// <param name="playType"></param>
        /// <param name="overridable">Set this group as a default or an animation group, that is not overridable</param>
        public AnimationGroup(string groupName, AnimationData[] animations, AnimationPlayType playType, bool overridable)
            : this(groupName, animations, playType, overridable, AnimationGroupPriorities.Normal)
        {
        }

        /// <summary>
        /// Create a new AnimationGroup from an array with additional frame ranges
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="animations"></param>
        /// <param name="playType"></param>
        /// <param name="overridable"></param>
        /// <param name="priority"></param>
        /// <param name="additionalAnimationRanges"></param>
        public AnimationGroup(string groupName, AnimationData[] animations, AnimationPlayType playType, bool overridable, AnimationGroupPriorities priority,
            KeyValuePair<int, int>[] additionalAnimationRanges)
        {
            // Index i of additionalAnimationRanges is paired with animations[i], so that array
            // must be at least as long as animations.
            Overridable = overridable;
            Name = groupName;
            this.animations = animations;
            currentAnimationId = 0;

            PlayType = playType;
            BasePriority = priority;

            randomFactors = new float[animations.Length];
            float tempMaxProb = 0;
            for (int i = 0; i < animations.Length; i++)
            {
                // Each animation takes the group name, which overwrites any name it had before.
                animations[i].Name = groupName;
                animations[i].FrameStartIndices.Add(additionalAnimationRanges[i].Key);
                animations[i].FrameStopIndices.Add(additionalAnimationRanges[i].Value);
                randomFactors[i] = animations[i].RandomFactor;
                tempMaxProb += randomFactors[i];
            }
            // When no animation has a random factor, the weights are spread evenly over a total of
            // 100. The integer division truncates: with 3 animations each gets 33, not 33.33.
            if (tempMaxProb == 0)
            {
                float tmpProb = 100 / randomFactors.Length;
                for (int i = 0; i < randomFactors.Length; i++)
                {
                    randomFactors[i] = tmpProb;
                }
                tempMaxProb = 100.0f;
            }
            else if (tempMaxProb < 100 && PlayType == AnimationPlayType.Random)
            {
                Log.Warning("Max probability below 100% from animation group " + groupName);
            }
            maxProbability = tempMaxProb;
        }

        /// <summary>
        /// Create a new AnimationGroup from an array with defaults values
        /// </summary>
        /// <param name="groupName">the name of the animation group</param>
        /// <param name="animations">list of the animations</param>
        /// <param name="playType">how to play the animations</param>
        /// <param name="overridable">Set this group as a default or an animation group, that is not overridable</param>
        /// <param name="priority">How strong the animation is, to override another animation</param>
        public AnimationGroup(string groupName, AnimationData[] animations, AnimationPlayType playType, bool overridable, AnimationGroupPriorities priority)
        {
            // Same setup as the constructor above, without extra frame ranges. The array is kept,
            // not copied, so later changes to it reach this group.
            Overridable = overridable;
            Name = groupName;
            this.animations = animations;
            currentAnimationId = 0;

            PlayType = playType;
            BasePriority = priority;

            randomFactors = new float[animations.Length];
            float tempMaxProb = 0;
            for (int i = 0; i < animations.Length; i++)
            {
                animations[i].Name = groupName;
                randomFactors[i] = animations[i].RandomFactor;
                tempMaxProb += randomFactors[i];
            }
            if (tempMaxProb == 0)
            {
                // Integer division: 100 / 3 gives 33 each. An empty array gives a division by zero
                // here.
                float tmpProb = 100 / randomFactors.Length;
                for (int i = 0; i < randomFactors.Length; i++)
                {
                    randomFactors[i] = tmpProb;
                }
                tempMaxProb = 100.0f;
            }
            else if (tempMaxProb < 100 && PlayType == AnimationPlayType.Random)
            {
                Log.Warning("Max probability below 100% from animation group " + groupName);
            }
            maxProbability = tempMaxProb;
        }
        #endregion

        /// <summary>
        /// Shifts every animation's range by the same amount, for example to line up with a
        /// combined animation file. FramesCount is not changed because the range width stays the
        /// same.
        /// </summary>
        public void AddFrameOffset(int offset)
        {
            foreach (AnimationData animation in animations)
            {
                animation.StartFrame += offset;
                animation.EndFrame += offset;
            }
        }

        /// <summary>
        /// Returns the next animation in the animation group
        /// </summary>
        /// <returns>The next AnimationData element</returns>
        public AnimationData GetNext()
        {
            // In Sequential modes the returned index is the one before the increment, so the first
            // call returns animation 0.
            int tempCurrentId = currentAnimationId;
            switch (PlayType)
            {
                case AnimationPlayType.Normal:
                    if (animations.Length > 1)
                    {
                        // The upper bound is taken as exclusive, so every index in the array can
                        // come up.
                        currentAnimationId = RandomHelper.RandomInt(0, animations.Length);
                    }
                    else
                    {
                        currentAnimationId = 0;
                    }
                    tempCurrentId = currentAnimationId;
                    break;
                case AnimationPlayType.Random:
                    // Picks an index weighted by randomFactors against maxProbability, their sum.
                    currentAnimationId = RandomHelper.GetProbabilityIndex(randomFactors, maxProbability);
                    tempCurrentId = currentAnimationId;
                    break;
                case AnimationPlayType.Sequential:
                case AnimationPlayType.SequentialAuto:
                    tempCurrentId = currentAnimationId;
                    // Wraps back to 0 after the last animation, so sequential groups cycle through
                    // all animations.
                    currentAnimationId++;
                    if (currentAnimationId >= animations.Length)
                    {
                        currentAnimationId = 0; //restart
                    }
                    break;
            }
            return animations[tempCurrentId];
        }

        public void Reset()
        {
            isActive = false;
        }

        public int GetIndex()
        {
            return currentAnimationId;
        }
        public AnimationData GetActiveAnimation()
        {
            // Returns null instead of throwing when there are no animations or the index is out of
            // range.
            if (animations != null && currentAnimationId > -1 && currentAnimationId < animations.Length)
            {
                return animations[currentAnimationId];
            }
            else
            {
                return null;
            }
        }
        public override string ToString()
        {
            return String.Format("{0} {1}", Name, currentAnimationId);
        }
        #region Saving / Loading / identifier
        /// <summary>
        /// Set the identifier of this animationGroup.
        /// </summary>
        /// <param name="identifier">The identifier to set.</param>
        public void SetIdentifier(int identifier)
        {

        }

        /// <summary>
        /// Get the identifier of this class.
        /// </summary>
        /// <param name="tellIfIdentifierNeeded">Determines if the identifier is needed and thus has to be generated when it is not present yet.</param>
        /// <returns></returns>
        public int GetIdentifier(bool tellIfIdentifierNeeded)
        {
            return -1;
        }

        /// <summary>
        /// Saves the animationGroup to xml.
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public virtual XmlNode SaveToXml(XmlNode parentNode, XmlInfo info)
        {
            // The group is written as an AnimationGroup node under parentNode; attributes are
            // added only in Save mode.
            XmlNode node = info.SaveToXml<AnimationGroup>(parentNode, AnimationGroupProperty, this);
            switch (info.Mode)
            {
                case LoadSaveMode.Save:
                    node.AddAttribute(AnimationGroupNameProperty, Name);
                    node.AddAttribute(OverridableProperty, Overridable.ToString());
                    // Enums are stored as invariant integers, so LoadFromXml has to cast them back
                    // in the same enum order.
                    node.AddAttribute(AnimationPriorityProperty, EnumHelper.ToInt(BasePriority).ToString(CultureInfo.InvariantCulture.NumberFormat));
                    node.AddAttribute(AnimationPlayTypeProperty, EnumHelper.ToInt(PlayType).ToString(CultureInfo.InvariantCulture.NumberFormat));

                    XmlNode child;
                    foreach (AnimationData animation in animations)
                    {
                        child = node.AddChild(AnimationGroupDataProperty);
                        child.AddAttribute(AnimationGroupDataStartFrameProperty, animation.StartFrame.ToString(CultureInfo.InvariantCulture.NumberFormat));
                        child.AddAttribute(AnimationGroupDataEndFrameProperty, animation.EndFrame.ToString(CultureInfo.InvariantCulture.NumberFormat));
                        child.AddAttribute(AnimationGroupDataLoopedProperty, animation.Looped.ToString());
                        // The random factor is not written here, so weights read back on load stay
                        // zero unless the XML was edited by hand.
                        child.AddAttribute(AnimationGroupDataBlendTimeProperty, animation.BlendFactor.ToString(CultureInfo.InvariantCulture));
                    }
                    return node;
                case LoadSaveMode.Load:
                    return node;
                case LoadSaveMode.Remove:
                default:
                    return node;
            }
        }

        /// <summary>
        /// Loads the animationGroup from an XmlNode.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="info"></param>
        public virtual void LoadFromXml(XmlNode node, XmlInfo info)
        {
            switch (info.Mode)
            {
                // Loading happens under Save mode, matching the XmlInfo used by
                // MeshAnimationMetaInfo.
                case LoadSaveMode.Save:
                    Name = node.GetAttribute(AnimationGroupNameProperty);
                    Overridable = Boolean.Parse(node.GetAttribute(OverridableProperty));
                    BasePriority = (AnimationGroupPriorities)int.Parse(node.GetAttribute(AnimationPriorityProperty));
                    PlayType = (AnimationPlayType)int.Parse(node.GetAttribute(AnimationPlayTypeProperty));

                    // Every child node is read as an AnimationData, so the group node must hold
                    // nothing but those entries.
                    animations = new AnimationData[node.Children.Length];
                    int animationIndex = 0;
                    AnimationData anim;
                    string randomFactor;
                    foreach (XmlNode child in node.Children)
                    {
                        anim = new AnimationData(
                            int.Parse(child.GetAttribute(AnimationGroupDataStartFrameProperty), CultureInfo.InvariantCulture),
                            int.Parse(child.GetAttribute(AnimationGroupDataEndFrameProperty), CultureInfo.InvariantCulture),
                            Boolean.Parse(child.GetAttribute(AnimationGroupDataLoopedProperty)),
                            float.Parse(child.GetAttribute(AnimationGroupDataBlendTimeProperty), CultureInfo.InvariantCulture)
                        );
                        randomFactor = child.GetAttribute(AnimationGroupDataProbability);
                        // The probability attribute is optional; when it is missing the
                        // constructor default of 1 is kept.
                        if (!string.IsNullOrEmpty(randomFactor))
                        {
                            anim.RandomFactor = float.Parse(randomFactor, CultureInfo.InvariantCulture.NumberFormat);
                        }
                        animations[animationIndex++] = anim;
                    }
                    randomFactors = new float[animations.Length];
                    maxProbability = 0;
                    for (int i = 0; i < animations.Length; i++)
                    {
                        animations[i].Name = Name;
                        randomFactors[i] = animations[i].RandomFactor;
                        maxProbability += randomFactors[i];
                    }
                    if (maxProbability == 0)
                    {
                        // Here the even spread totals 1.0 instead of the 100 the constructors use:
                        // 4 animations get 0.25 each.
                        float tmpProb = 1.0f / randomFactors.Length;
                        for (int i = 0; i < randomFactors.Length; i++)
                        {
                            randomFactors[i] = tmpProb;
                        }
                        maxProbability = 1.0f;
                    }

                    break;
                case LoadSaveMode.Load:
                    break;
                case LoadSaveMode.Remove:
                    break;
            }
        }
        #endregion //Saving / Loading / identifier
    }
}
