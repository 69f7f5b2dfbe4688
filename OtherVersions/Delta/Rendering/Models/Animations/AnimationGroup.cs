/*
 * Holds a named set of animation clips that share one body part, priority and play type, and picks
 * which clip plays next. Callers mark the group active through isActive, which decides both
 * Priority and IsOverridable, and then call GetNext to step through the clips. The constructor and
 * LoadFromXml both rename every clip after the group and rebuild the randomFactors weight table
 * that the Random play type samples from. SaveToXml and LoadFromXml write and read the same
 * attribute names, so a saved group can be read back into an empty instance.
 */
using System;
using System.Globalization;
using Delta.ContentSystem.Graphics;
using Delta.Utilities.Helpers;
using Delta.Utilities.Xml;
using Delta.Utilities.Xml.Wrapper;

namespace Delta.Rendering.Models.Animations
{
	/// <summary>
	/// Contains a series of animations which can be iterated or overridden
	///
	/// not actively changed during Game. Used by Animator to request animations in an animation group to play.
	/// </summary>
	public class AnimationGroup : IXmlSavable
	{
		#region Instance Fields

		/// <summary>
		/// These XML element and attribute names are shared by SaveToXml and LoadFromXml, so
		/// changing one changes both the written format and what can be read back.
		/// </summary>
		private const string AnimationGroupProperty = "AnimationGroup";
		private const string AnimationGroupNameProperty = "Name";
		private const string OverridableProperty = "Overridable";
		private const string AnimationBodyPartsProperty = "BodyParts";
		private const string AnimationPriorityProperty = "Priority";
		private const string AnimationPlayTypeProperty = "PlayType";
		private const string AnimationGroupDataProperty = "AnimationData";
		private const string AnimationGroupDataStartFrameProperty = "AnimationFrameRangeStart";
		private const string AnimationGroupDataEndFrameProperty = "AnimationFrameRangeEnd";
		private const string AnimationGroupDataLoopedProperty = "AnimationFrameIsLooped";
		private const string AnimationGroupDataBlendTimeProperty = "AnimationBlendFactor";
		private const string RandomFactorProperty = "RandomFactor";
		private const string FrameStartIndicesProperty = "FrameStartIndices";
		private const string FrameStopIndicesProperty = "FrameStopIndices";
		public AnimationBodyParts AnimationGroupBodyPart;
		public bool isActive;
		public AnimationGroupPriorities BasePriority;
		/// <summary>
		/// The clips in play order, or null for a group built with the parameterless constructor;
		/// GetNext, SetRootBoneIndex and SaveToXml index or loop over it without a null check.
		/// </summary>
		private AnimationData[] animations;
		/// <summary>
		/// Index into animations; after GetNext it is the clip just returned for Normal and Random,
		/// but the next clip to return for the sequential types.
		/// </summary>
		private int currentAnimationId;
		/// <summary>
		/// One weight per clip, parallel to animations, and passed to
		/// RandomHelper.GetProbabilityIndex.
		/// </summary>
		private float[] randomFactors;

		#endregion
        #region Instance Properties

        public string Name { get; private set; }

        public bool IsOverridable
        {
	        get
	        {
		        // An active group only counts as overridable when its Overridable flag is set; an
		        // inactive one always does.
		        return this.Overridable || (!this.isActive);
	        }
        }

        public bool Overridable { get; private set; }

        public AnimationPlayType PlayType { get; private set; }

        public AnimationGroupPriorities Priority
        {
	        get
	        {
                if (this.isActive)
                {
                    return this.BasePriority;
                }
                // An inactive group reports Deactivated whatever its BasePriority is.
                return AnimationGroupPriorities.Deactivated;
	        }
        }

        public int NumberOfAnimations
        {
	        get
	        {
		        if (this.animations == null)
		        {
			        return 0;
		        }
		        // The array length, so a single clip reports 1.
		        return this.animations.Length;
	        }
        }

        public int ActiveAnimationIndex
        {
	        get
	        {
		        return this.currentAnimationId;
	        }
        }
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the AnimationGroup.
        /// </summary>
		public AnimationGroup()
		{
			//reset all data
			this.Overridable = true;
			this.Name = "";
			this.animations = null;
			this.currentAnimationId = 0;
			this.PlayType = AnimationPlayType.Normal;
			this.AnimationGroupBodyPart = AnimationBodyParts.All;
		}

		/// <summary>
		/// Initializes a new instance of the AnimationGroup.
		/// </summary>
		public AnimationGroup(string groupName, AnimationData[] animations, AnimationPlayType playType, bool overridable, AnimationBodyParts bodyPart, AnimationGroupPriorities priority)
		{
			this.Overridable = overridable;
			this.Name = groupName;
			this.animations = animations;
			this.currentAnimationId = 0;
			this.PlayType = playType;
			this.AnimationGroupBodyPart = bodyPart;
        this.BasePriority = priority;

			// Every clip takes the group name, which is what Animation.BlendAnimation compares, so
			// a clip from the same group is never kept as a blend target of another clip from that
			// group.
			this.randomFactors = new float[animations.Length];

				float maxProb = 0.0f;
				for (int i = 0; i < animations.Length; i++)
				{
					animations[i].Name = groupName;
                
					this.randomFactors[i] = animations[i].RandomFactor;
					maxProb += this.randomFactors[i];	
				}
				// When all weights are zero they are spread evenly over 100, for example 4 clips
				// each get 25.
				if (maxProb == 0.0f) // Equal chance for all animations
				{
					float propsFac = 100.0f / this.randomFactors.Length;
					for (int i = 0; i < this.randomFactors.Length; i++)
						this.randomFactors[i] = propsFac;
					maxProb = 100.0f;
				}
				else if (maxProb < 100.0f && this.PlayType == AnimationPlayType.Random)
				{
                    // The sum is only checked against 100 for the Random play type; other play
                    // types never read the weights.
                    Log.Warning("Max probability below 100% from animation group " + groupName);
				}
		}
        #endregion

        #region Methods

        public AnimationData GetNext()
	    {
			int rv = this.currentAnimationId;
			switch (this.PlayType)
			{
			   case AnimationPlayType.Normal:
				   {
					   // With more than one clip the Normal type picks any index through
					   // RandomHelper.RandomInt, so the same clip can come up twice in a row.
					   if (this.animations.Length > 1)
					   {
						   this.currentAnimationId = RandomHelper.RandomInt(0, this.animations.Length);
					   }
					   else
					   {
						   // setting normal play mode but with just one animation data just use this animation data again 
						   this.currentAnimationId = 0;
					   }

						rv = this.currentAnimationId;

						break;
				   }

			   case AnimationPlayType.Random: // randomized mode
				   // Clips with higher weights in randomFactors are chosen more often.
				   this.currentAnimationId = RandomHelper.GetProbabilityIndex(this.randomFactors);
				   rv = this.currentAnimationId;
				   break;

			   case AnimationPlayType.Sequential:
			   case AnimationPlayType.SequentialAuto:

				   // The current clip is returned before the index advances and wraps, for example
				   // with 3 clips and index 2 it returns the third clip and sets the index to 0.
				   rv = this.currentAnimationId;
				   this.currentAnimationId++;

				   if (this.currentAnimationId >= this.animations.Length)
				   {
					   this.currentAnimationId = 0;
				   }

				   break;
		   }

			return this.animations[rv]; //returns new animation id for modules for animation changement
		}

		public void Reset()
		{
			// Only the active flag is cleared; currentAnimationId stays where it was.
			this.isActive = false;
		}

		public int GetIndex()
	    {
			return this.currentAnimationId;
		}

        public AnimationData GetActiveAnimation()
        {
            // Returns null instead of throwing when there are no clips or the index is out of
            // range.
            if (this.animations != null && this.currentAnimationId > -1 && this.currentAnimationId < this.animations.Length)
            {
                return this.animations[this.currentAnimationId];
            }
            return null;
        }

        /// <summary>
        /// Every clip gets the same index, which Animation.Update reads from the lower body clip to
        /// line the upper body up with it.
        /// </summary>
        public void SetRootBoneIndex(int rootboneIndex)
		{
			for (int i = 0; i < this.animations.Length; i++)
			{
				this.animations[i].RootBoneIndex = rootboneIndex;
			}
		}

		#endregion

		public override string ToString()
		{
			return Name + " " + currentAnimationId;
		}

		#region IXmlSavable implementation

        public void SetIdentifier(int identifier)
        {
        }

        public int GetIdentifier(bool tellIfIdentifierNeeded)
        {
            return -1;
        }

		public virtual XmlNode SaveToXml(XmlNode parentNode, XmlInfo info)
		{
			// The group attributes and one AnimationData child per clip are only written when
			// info.Mode is Save.
			XmlNode animationGroupNode = info.SaveToXml<AnimationGroup>(parentNode, AnimationGroupProperty, this);
			if (info.Mode == LoadSaveMode.Save)
			{
				animationGroupNode.AddAttribute(AnimationGroupNameProperty, this.Name);
				animationGroupNode.AddAttribute(OverridableProperty, this.Overridable.ToString());
				animationGroupNode.AddAttribute(AnimationBodyPartsProperty, EnumHelper.ToInt(this.AnimationGroupBodyPart).ToString());
				animationGroupNode.AddAttribute(AnimationPriorityProperty, EnumHelper.ToInt(this.BasePriority).ToString());
				animationGroupNode.AddAttribute(AnimationPlayTypeProperty, EnumHelper.ToInt(this.PlayType).ToString());

					// Clip names and body parts are not written per clip, because loading takes
					// both from the group.
					foreach (AnimationData animationData in this.animations)
					{
						XmlNode animationDataNode = animationGroupNode.AddChild(AnimationGroupDataProperty);
						animationDataNode.AddAttribute(AnimationGroupDataStartFrameProperty, animationData.StartFrame.ToString());
						animationDataNode.AddAttribute(AnimationGroupDataEndFrameProperty, animationData.EndFrame.ToString());
						animationDataNode.AddAttribute(AnimationGroupDataLoopedProperty, animationData.Looped.ToString());
						// Floats use the invariant culture so that LoadFromXml can parse them on
						// machines with any locale.
						animationDataNode.AddAttribute(AnimationGroupDataBlendTimeProperty, animationData.BlendFactor.ToString(CultureInfo.InvariantCulture.NumberFormat));
						animationDataNode.AddAttribute(RandomFactorProperty, animationData.RandomFactor.ToString(CultureInfo.InvariantCulture.NumberFormat));

						info.ListToXml(animationDataNode, FrameStartIndicesProperty, animationData.FrameStartIndices);
						info.ListToXml(animationDataNode, FrameStopIndicesProperty, animationData.FrameStopIndices);
					}	
			}
			return animationGroupNode;
		}

		public virtual void LoadFromXml(XmlNode node, XmlInfo info)
		{
			if (info.Mode == LoadSaveMode.Save)
			{
				this.Name = node.GetAttribute(AnimationGroupNameProperty);
				this.Overridable = bool.Parse(node.GetAttribute(OverridableProperty));
				this.AnimationGroupBodyPart = (AnimationBodyParts)int.Parse(node.GetAttribute(AnimationBodyPartsProperty));
				this.BasePriority = (AnimationGroupPriorities)int.Parse(node.GetAttribute(AnimationPriorityProperty));
				this.PlayType = (AnimationPlayType)int.Parse(node.GetAttribute(AnimationPlayTypeProperty));
				// The array is sized by the number of child nodes, so each child is read as one
				// clip.
				this.animations = new AnimationData[node.Children.Length];
				int i = 0;

				foreach (XmlNode animationDataNode in node.Children)
				{
					//get random factor
					var tmpProbString = animationDataNode.GetAttribute(RandomFactorProperty, false);
					
					var tmpRandomFactor = 100.0f;

					// An empty RandomFactor attribute leaves the clip weight at 100.
					if (!tmpProbString.Equals(""))
						tmpRandomFactor = float.Parse(tmpProbString, CultureInfo.InvariantCulture.NumberFormat);

					// This constructor also fixes the default frame rate at 30 and gives the clip
					// the group body part.
					AnimationData tmpAnimationData = new AnimationData(
														int.Parse(animationDataNode.GetAttribute(AnimationGroupDataStartFrameProperty)), 
														int.Parse(animationDataNode.GetAttribute(AnimationGroupDataEndFrameProperty)), 
														bool.Parse(animationDataNode.GetAttribute(AnimationGroupDataLoopedProperty)), 
														float.Parse(animationDataNode.GetAttribute(AnimationGroupDataBlendTimeProperty), CultureInfo.InvariantCulture), 
														this.AnimationGroupBodyPart,
														tmpRandomFactor);
					// Both trigger lists are read only when a FrameStartIndices child exists;
					// otherwise the clip keeps the empty lists its constructor made.
					if (animationDataNode.GetChild(FrameStartIndicesProperty, false) != null)
					{
                        tmpAnimationData.FrameStartIndices = info.ListFromXml<IntWrapper>(animationDataNode, FrameStartIndicesProperty);
                        tmpAnimationData.FrameStopIndices = info.ListFromXml<IntWrapper>(animationDataNode, FrameStopIndicesProperty);
					}
					this.animations[i++] = tmpAnimationData;
				}

				//save random factors and calculate local sum
				this.randomFactors = new float[this.animations.Length];

                float maxProb = 0.0f;

					// Renames the clips and rebuilds the weights exactly as the constructor does,
					// including the even spread when every weight is zero.
					for (i = 0; i < this.animations.Length; i++)
					{
                        this.animations[i].Name = this.Name;
                
						//save random factors and sum in container for faster access at runtime
						this.randomFactors[i] = this.animations[i].RandomFactor;
						maxProb +=this.randomFactors[i];
                    }
					//handle the case if no factors in xml casused 0 probability
					
                    if (maxProb == 0.0f) // Equal chance for all animations
                    {
						float propsFac = 100.0f / this.randomFactors.Length;
						for (i = 0; i < this.randomFactors.Length; i++)
							this.randomFactors[i] = propsFac;
                        maxProb = 100.0f;
                    }
					else if (maxProb < 100.0f && this.PlayType == AnimationPlayType.Random)
                    {
						Log.Warning("Max probability below 100% from animation group " + this.Name );
					}
			}
		}

		#endregion
	}
}
