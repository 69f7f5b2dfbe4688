namespace Delta.Rendering.Models.Animations
{
	using Delta.ContentSystem.Graphics;
	using Delta.Utilities.Datatypes;
    using Delta.Utilities.Helpers;
    using Delta.Utilities.Xml.Wrapper;

	/// <summary>
	/// Represents an animation from a trackset which contains the interpolated tranformations
	/// from this animation for all 3 body parts and blend modes.
	/// </summary>
	public class Animation
	{
	    /// <summary>
		/// The NumberOfBodyParts.
		/// </summary>
		public int NumberOfBodyParts;
		/// <summary>
		/// The BodyPartBoneIndices.
		/// </summary>
		public int[][] BodyPartBoneIndices;

	    /// <summary>
	    /// An animation trigger frame was reached.
	    /// </summary>
	    /// <param name="animationName">
	    /// The animation name.
	    /// </param>
	    /// <param name="isStarting">
         /// The is Starting.
	    /// </param>
		public delegate void FrameTriggerEventHandler(string animationName, bool isStarting);

	    /// <summary>
	    ///   An animation begun/ended.
	    /// </summary>
	    public FrameTriggerEventHandler FrameTriggerEvent;


		 #region Instance Fields

		 /// <summary>
		 /// One slot per body part, indexed by AnimationBodyParts: full body, upper body and lower
		 /// body.
		 /// </summary>
		 private readonly ActiveAnimationData[] activeAnimations;
		/// <summary>
		/// Per body part, the blended bone data in the order of BodyPartBoneIndices for that part;
		/// created lazily on the first Update.
		/// </summary>
		private AnimationBoneData[][] currentBlendedAnimationBoneDatas;


		/// <summary>
		/// Frame-major bone data: frameData[frame][bone]. Clip frames are offsets into this from
		/// StartFrame.
		/// </summary>
		private AnimationBoneData[][] frameData;

		#endregion

		#region Instance Properties

		/// <summary>
		/// Gets the CurrentBoneData.
		/// </summary>
		public AnimationBoneData[] CurrentBoneData { get; private set; }

		/// <summary>
		/// Gets the CurrentBoneMatrices.
		/// </summary>
		public Matrix[] CurrentBoneMatrices { get; private set; }

		/// <summary>
		/// True while any unfinished animation on any body part still has blend targets fading out.
		/// </summary>
		public bool IsBlending
		{
			get
			{
				for (int x = 0; x < this.NumberOfBodyParts; x++)
				{
				    if (
				        (this.activeAnimations[x].animation != null) && (!this.activeAnimations[x].animation.Finished)
				        && (this.activeAnimations[x].NumberOfBlendTargets > 0))
				    {
				        return true;
				    }
				}
				return false;
			}
		}

		#endregion

        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="Animation"/> class.
        /// </summary>
        /// <param name="setContentAnimationData">
        /// The set Content Animation Data.
        /// </param>
		public Animation(Delta.ContentSystem.Graphics.AnimationData setContentAnimationData)
		{
			this.frameData = setContentAnimationData.FrameData;

			// An empty frame table is only logged here; construction then stops before frameData[0]
			// is read.
			if (this.frameData.GetLength(0) == 0)
			{
				Log.Info("There are no keyframes for animation.");
			}
			// The constructor and ResetAllAnimations address the three body parts by fixed
			// indices, so this count stays at 3.
			this.NumberOfBodyParts = 3;
			
			this.activeAnimations = new ActiveAnimationData[3]; //full, upper, lower
            for (int i = 0; i < this.NumberOfBodyParts; i++)
			   this.activeAnimations[i] = new ActiveAnimationData();  

			if (this.frameData.Length == 0)
			{
				this.CurrentBoneData = new AnimationBoneData[0];
				this.CurrentBoneMatrices = new Matrix[0];
				this.BodyPartBoneIndices = new int[this.NumberOfBodyParts][];
				return;
			}
			this.CurrentBoneMatrices = new Matrix[this.frameData[0].Length];
			// The clone keeps frameData[0] untouched, because CurrentBoneData is overwritten in
			// place on every Update.
			this.CurrentBoneData = (AnimationBoneData[])this.frameData[0].Clone(); //set up the body-specific Structs with "fullBody"-Body-Part Struct as default

			this.BodyPartBoneIndices = new int[this.NumberOfBodyParts][];
			// Only the full body gets bone indices here, covering every bone; upper and lower
			// indices must be filled in by the caller before clips for those parts run.
			this.BodyPartBoneIndices[(int)AnimationBodyParts.All] = new int[this.CurrentBoneData.Length];
			for (int x = 0; x < this.CurrentBoneData.Length; x++)
			    this.BodyPartBoneIndices[(int)AnimationBodyParts.All][x] = x; //maximum number of bones - because body part not specified beforehands
 
			for (int i = 0; i < this.CurrentBoneMatrices.Length; i++)
			{
				this.CurrentBoneData[i].AsMatrix(ref this.CurrentBoneMatrices[i]);
			}

			// The default clip spans the first N frames, where N is the number of frames in
			// frameData, and loops at 30 fps.
			this.activeAnimations[0].animation = new AnimationData(0, this.frameData.Length, true);
			this.activeAnimations[0].blendingAnimation = null;

		    this.activeAnimations[0].blendingTime = 0.0f;
		    // Example: 60 frames at 30 fps give a TotalTime of 2.
		    this.activeAnimations[0].TotalTime = this.activeAnimations[0].animation.FramesCount / this.activeAnimations[0].animation.DefaultFrameRate;
		    this.activeAnimations[0].RemainingTime = this.activeAnimations[0].TotalTime;
		    this.activeAnimations[0].ElapsedTime = 0.0f;
		}

        #endregion

        #region Methods

        public void PlayAnimation(AnimationData animtionInfo)
	    {
			// Passing null as the old animation means blend targets come only from what is
			// currently active and unfinished.
			this.BlendAnimation(null, animtionInfo); //normal play, possible blending from last active animation
		}

		public void ResetAllAnimations()
		{
			// Clearing only the animation references leaves blend target lists and timers in
			// place; Update skips every slot whose animation is null.
			this.activeAnimations[(int)AnimationBodyParts.All].animation = null;
			this.activeAnimations[(int)AnimationBodyParts.UpperBody].animation = null;
			this.activeAnimations[(int)AnimationBodyParts.LowerBody].animation = null;
		}

	    /// <summary>
	    /// The blend animation.
	    /// </summary>
	    /// <param name="blendingAnimationData">
	    /// The blending animation data.
	    /// </param>
		public void BlendAnimation(AnimationData blendingAnimationData)
	    {
			// The current clip on the new clip's body part is forwarded, and it is used only for
			// the body part mismatch warning.
			this.BlendAnimation(this.activeAnimations[(int)blendingAnimationData.AnimationBodyPart].animation, blendingAnimationData);
		}

        /// <summary>
        /// The blend animation.
        /// </summary>
        /// <param name="animationData">
        /// The animation data.
        /// </param>
        /// <param name="blendingAnimationData">
        /// The blending animation data.
        /// </param>
        public void BlendAnimation(AnimationData animationData, AnimationData blendingAnimationData)
	    {
            //error if body parts do not match while used incorrectly
            if ((animationData != null) && (blendingAnimationData != null)
                && (animationData.AnimationBodyPart != blendingAnimationData.AnimationBodyPart))
	        {
                // Only warns; the new clip still replaces the slot of its own body part.
                Log.Warning("You are trying to blend animations that are not in the same body part !");
	        }

		    // A new record replaces the slot, which resets blendingTime and the blend target list
		    // for that body part.
		    var tmpActiveAnimationData = new ActiveAnimationData();

		    tmpActiveAnimationData.NumberOfBlendTargets = 0;
		    // Holds up to three targets: the full-body clip plus the lower and upper clips when a
		    // full-body clip replaces them.
		    tmpActiveAnimationData.blendingAnimation = new AnimationData[NumberOfBodyParts];

		    // An unfinished full-body clip with a different name fades out under any new clip,
		    // even one for a single body part. A clip with the same name restarts with no blend.
		    if ((this.activeAnimations[(int)AnimationBodyParts.All].animation != null) && (this.activeAnimations[(int)AnimationBodyParts.All].animation.Name != blendingAnimationData.Name) && (!this.activeAnimations[(int)AnimationBodyParts.All].animation.Finished))
	        {
		        tmpActiveAnimationData.blendingAnimation[tmpActiveAnimationData.NumberOfBlendTargets++] = this.activeAnimations[(int)AnimationBodyParts.All].animation;
	        }

			if (blendingAnimationData.AnimationBodyPart == AnimationBodyParts.All)
			{
				//stop both upper and lower body active animations
				if (this.activeAnimations[(int)AnimationBodyParts.LowerBody].animation != null && (!this.activeAnimations[(int)AnimationBodyParts.LowerBody].animation.Finished))
				{
					tmpActiveAnimationData.blendingAnimation[tmpActiveAnimationData.NumberOfBlendTargets++] = this.activeAnimations[(int)AnimationBodyParts.LowerBody].animation;
				}
				if (this.activeAnimations[(int)AnimationBodyParts.UpperBody].animation != null && (!this.activeAnimations[(int)AnimationBodyParts.UpperBody].animation.Finished))
				{
					tmpActiveAnimationData.blendingAnimation[tmpActiveAnimationData.NumberOfBlendTargets++] = this.activeAnimations[(int)AnimationBodyParts.UpperBody].animation;
				}
			}
			else if (blendingAnimationData.AnimationBodyPart == AnimationBodyParts.LowerBody)
			{
				if (this.activeAnimations[(int)AnimationBodyParts.LowerBody].animation != null && (!this.activeAnimations[(int)AnimationBodyParts.LowerBody].animation.Finished))
				{
					tmpActiveAnimationData.blendingAnimation[tmpActiveAnimationData.NumberOfBlendTargets++] = this.activeAnimations[(int)AnimationBodyParts.LowerBody].animation;
				}
			}
			else if (blendingAnimationData.AnimationBodyPart == AnimationBodyParts.UpperBody)
			{
				if (this.activeAnimations[(int)AnimationBodyParts.UpperBody].animation != null && (!this.activeAnimations[(int)AnimationBodyParts.UpperBody].animation.Finished))
				{
					tmpActiveAnimationData.blendingAnimation[tmpActiveAnimationData.NumberOfBlendTargets++] = this.activeAnimations[(int)AnimationBodyParts.UpperBody].animation;
				}
			}

			//deactivate sub animation groups (like uppder/lower) because changing full animation
			if (blendingAnimationData.AnimationBodyPart == AnimationBodyParts.All)
			{
				// Clearing these after their clips were captured as blend targets lets them fade
				// out without running on as separate parts.
				this.activeAnimations[(int)AnimationBodyParts.UpperBody].animation = null;
				this.activeAnimations[(int)AnimationBodyParts.LowerBody].animation = null; 
			}

            tmpActiveAnimationData.animation = blendingAnimationData;
			if (tmpActiveAnimationData.animation != null)
			{
				// The AnimationData instance is reused, so its playback state is reset here; a
				// clip that is still a blend target elsewhere restarts too.
				tmpActiveAnimationData.animation.FrameIndex = 0;
				tmpActiveAnimationData.animation.NextFrameIndex = 1;
				tmpActiveAnimationData.animation.FrameTimer = 0;
				tmpActiveAnimationData.animation.FrameRate = tmpActiveAnimationData.animation.DefaultFrameRate;
				tmpActiveAnimationData.animation.Finished = false;
				tmpActiveAnimationData.TotalTime = tmpActiveAnimationData.animation.FramesCount / tmpActiveAnimationData.animation.DefaultFrameRate;
			}
			tmpActiveAnimationData.RemainingTime = tmpActiveAnimationData.TotalTime;
			tmpActiveAnimationData.ElapsedTime = 0.0f;
			tmpActiveAnimationData.blendingTime = 0.0f;
		   
			// Dereferences blendingAnimationData, so a null clip throws here even though the block
			// above allows it.
			this.activeAnimations[blendingAnimationData.AnimationBodyPartAsInt] = tmpActiveAnimationData;
		}

		public AnimationData Update()
		{
			AnimationData finishedAnimationData = null;

		    // Blend buffers are sized lazily, so BodyPartBoneIndices set after construction are
		    // still picked up on the first Update.
		    if (this.currentBlendedAnimationBoneDatas == null)
		        this.currentBlendedAnimationBoneDatas = new AnimationBoneData[this.NumberOfBodyParts][];

            //init blending data
            for (int i = 0; i < this.currentBlendedAnimationBoneDatas.Length; i++) //loop all bodies
            {
                if (this.currentBlendedAnimationBoneDatas[i] == null && this.BodyPartBoneIndices.Length > i && this.BodyPartBoneIndices[i] != null)
                    this.currentBlendedAnimationBoneDatas[i] = new AnimationBoneData[this.BodyPartBoneIndices[i].Length];
            }
		    if (this.frameData.GetLength(0) == 0)
			{
				return null;
			}

            for (int bodyIndex = 0; bodyIndex < NumberOfBodyParts; bodyIndex++) //loop all bodies
			{
                // Finished clips are skipped; a non-looping clip is finished in the frame it ends
                // and then cleared below.
                if (this.activeAnimations[bodyIndex].animation != null && (!this.activeAnimations[bodyIndex].animation.Finished)) //has an active animation
                {
                    int k;

					//set elemwise current boneData (we do not use matrices, because of problems with blending)
                    UpdateAnimation(ref this.activeAnimations[bodyIndex].animation, bodyIndex); 

                    // The new clip's bone data is computed first, because it is the far end of
                    // each lerp with its blend targets.
                    if (this.activeAnimations[bodyIndex].NumberOfBlendTargets > 0) //body part has an active blending animations (if none all fields easily get copied through Structure Copy)
                    {
                        for (int n = 0; n < this.activeAnimations[bodyIndex].NumberOfBlendTargets; n++) //loop all active blendings for body
                        {
                            var currentBlendingTarget = this.activeAnimations[bodyIndex].blendingAnimation[n];

                            if (currentBlendingTarget != null) //animation is not needed anymore
                            {
								UpdateAnimation(ref this.activeAnimations[bodyIndex].blendingAnimation[n], bodyIndex); //set elemwise current boneData (we do not use matrices, because of problems with blending)

                                // blendingTime is shared by all targets of the part and grows once
                                // per target per frame, so with two targets the fade runs twice as
                                // fast.
                                this.activeAnimations[bodyIndex].blendingTime += BralaVan.Time.Delta;

                                //interpolate from old to new
                                if (this.activeAnimations[bodyIndex].blendingTime < currentBlendingTarget.BlendFactor)
                                {
                                    float blendingCoef;

                                    // Example: a BlendFactor of 0.5 with blendingTime at 0.25
                                    // gives a coefficient of 0.5, halfway from the old pose to the
                                    // new one.
                                    blendingCoef = this.activeAnimations[bodyIndex].blendingTime / currentBlendingTarget.BlendFactor;

                                    for (k = 0; k < this.BodyPartBoneIndices[this.activeAnimations[bodyIndex].animation.AnimationBodyPartAsInt].Length; k++)
                                    {
                                        int index = this.BodyPartBoneIndices[this.activeAnimations[bodyIndex].animation.AnimationBodyPartAsInt][k];
                                        
                                        // With several targets, each lerp overwrites the one
                                        // before, so the last target in the list sets the pose.
                                        AnimationBoneData.Lerp(ref currentBlendingTarget.BoneData[index], ref this.activeAnimations[bodyIndex].animation.BoneData[index], blendingCoef, ref CurrentBoneData[index]);
                                        this.currentBlendedAnimationBoneDatas[bodyIndex][k] = CurrentBoneData[index];
                                    }
                                }
                                else //blending done or ignored (Blending time is zero or lower) - only interpolate between second animation data
                                {
                                    currentBlendingTarget.Finished = true; //blending done, blending animation finished
                                }
                            }
                        }

                        //scan for finished animations to blend and reduce finished ones from array
                        int numberOfFinishedBlendTargets = 0;
                        // Reads every entry up to NumberOfBlendTargets, so none of them may be
                        // null here.
                        for (int n = 0; n < this.activeAnimations[bodyIndex].NumberOfBlendTargets; n++) //loop all active blendings for body - forward finished ones
                        {
                            if (this.activeAnimations[bodyIndex].blendingAnimation[n].Finished)
                            {
                                numberOfFinishedBlendTargets++;
                            }
                            else
                            {
                                this.activeAnimations[bodyIndex].blendingAnimation[n - numberOfFinishedBlendTargets] = this.activeAnimations[bodyIndex].blendingAnimation[n];
                            }
                        }

                        // Unfinished targets were moved to the front above, so reducing the count
                        // drops only the finished ones.
                        this.activeAnimations[bodyIndex].NumberOfBlendTargets -= numberOfFinishedBlendTargets;//reduce body parts animation for finished ones
                    }
                    else //no blending, easily set animation data for body according to bone indices
                    {
                        for (k = 0; k < this.BodyPartBoneIndices[this.activeAnimations[bodyIndex].animation.AnimationBodyPartAsInt].Length; k++)
						{
                            int index = this.BodyPartBoneIndices[this.activeAnimations[bodyIndex].animation.AnimationBodyPartAsInt][k];

							if (this.activeAnimations[bodyIndex].animation != null && this.activeAnimations[bodyIndex].animation.BoneData != null)
							{
								this.CurrentBoneData[index] = this.activeAnimations[bodyIndex].animation.BoneData[index];
								this.currentBlendedAnimationBoneDatas[bodyIndex][k] = CurrentBoneData[index];
							}
						}
                    }

                    // Only one finished clip is returned per Update; when several body parts
                    // finish in the same frame, the last one wins.
                    if (this.activeAnimations[bodyIndex].animation.Finished) //set blended data in result structure
                    {
                        finishedAnimationData = this.activeAnimations[bodyIndex].animation;
                        this.activeAnimations[bodyIndex].animation = null;
                    }
                }
			}

			// if we have a lower body animation, we move the position and scaling of the upper body to its root bone
			if (this.activeAnimations[(int)AnimationBodyParts.LowerBody].animation != null)
			{
			    if (this.activeAnimations[(int)AnimationBodyParts.LowerBody].animation.BoneData != null)
				{
					// Get index of the root bone of the mesh and the animations
					AnimationData rootAnimationObject = this.activeAnimations[(int)AnimationBodyParts.LowerBody].animation;
					int rootBoneIndex = rootAnimationObject.RootBoneIndex;

					//finished state can be overridden by upper body animation and lead to missing animation for lower part, if lower legs have long blend factors since applied root bone correction
					if (this.activeAnimations[(int)AnimationBodyParts.UpperBody].animation != null && this.activeAnimations[(int)AnimationBodyParts.UpperBody].animation.BoneData != null && 
						this.activeAnimations[(int)AnimationBodyParts.LowerBody].animation != null && this.activeAnimations[(int)AnimationBodyParts.LowerBody].animation.BoneData != null)
					{
						// Ties the upper body's finished state to the lower body, so a finished
						// leg clip also stops the upper body correction.
						this.activeAnimations[(int)AnimationBodyParts.UpperBody].animation.Finished = this.activeAnimations[(int)AnimationBodyParts.LowerBody].animation.Finished;
					}

				    if (this.activeAnimations[(int)AnimationBodyParts.UpperBody].animation != null &&
				        this.activeAnimations[(int)AnimationBodyParts.UpperBody].animation.BoneData != null &&
				        (!this.activeAnimations[(int)AnimationBodyParts.UpperBody].animation.Finished))
				    {
				        AnimationBoneData[] boneDataUpper = this.currentBlendedAnimationBoneDatas[(int)AnimationBodyParts.UpperBody];
				        AnimationBoneData[] boneDataLower = this.currentBlendedAnimationBoneDatas[(int)AnimationBodyParts.LowerBody];

				        if (boneDataUpper == null)
				            boneDataUpper = this.activeAnimations[(int)AnimationBodyParts.UpperBody].animation.BoneData;

				        if (boneDataLower == null)
				            boneDataLower = this.activeAnimations[(int)AnimationBodyParts.LowerBody].animation.BoneData;

				        // Difference to the next frame
				        var positionDifference = boneDataUpper[rootBoneIndex].ScaleAndTranslation.Translation -
				                                 boneDataLower[rootBoneIndex].ScaleAndTranslation.Translation;

				        // Ignore x axis, because thats for walking.
				        positionDifference.X = 0.0f;

				        // Only W of the rotation difference is applied below; X, Y and Z are left
				        // unchanged.
				        Quaternion rotationDifference = boneDataUpper[rootBoneIndex].Rotation -
				                                        boneDataLower[rootBoneIndex].Rotation;
				        Vector scalingDifference = boneDataUpper[rootBoneIndex].ScaleAndTranslation.Scaling -
				                                   boneDataLower[rootBoneIndex].ScaleAndTranslation.Scaling;

				        for (int n = 0; n < this.BodyPartBoneIndices[(int)AnimationBodyParts.UpperBody].Length; n++)
				        {
				            int index = this.BodyPartBoneIndices[(int)AnimationBodyParts.UpperBody][n];

                           // The root bone itself keeps its pose.
                           if (index != rootBoneIndex)
                            {
                                // The correction subtracts from the pose already written this
                                // frame, so it must run after the body part loop and before the
                                // matrices are built.
                                this.CurrentBoneData[index].ScaleAndTranslation.Scaling -= scalingDifference;
                                this.CurrentBoneData[index].Rotation.W -= rotationDifference.W;
                                this.CurrentBoneData[index].ScaleAndTranslation.Translation -= positionDifference;//remove movement (just add for X-axis to move to anim)
                            }
                        }
                    }
                }
			}

            //calculate all bone matrices (all body parts included)
            for (int i = 0; i < this.CurrentBoneMatrices.Length; i++)
			{
				this.CurrentBoneData[i].AsMatrix(ref this.CurrentBoneMatrices[i]);
			}

			//return finished aniamtions
			return finishedAnimationData;
		}

        #endregion

        private void UpdateAnimation(ref AnimationData animationData, int bodyIndex)
        {
            // Dependent on framerates
            animationData.FrameTimer += BralaVan.Time.Delta * (animationData.FrameRate / animationData.DefaultFrameRate);
			// Independent of framerates
			this.activeAnimations[bodyIndex].ElapsedTime += BralaVan.Time.Delta * animationData.DefaultFrameRate;
			this.activeAnimations[bodyIndex].RemainingTime = this.activeAnimations[bodyIndex].TotalTime - this.activeAnimations[bodyIndex].ElapsedTime;

			// Over this time an animationframe enlapses
			float animationFrameDuration = 1.0f / animationData.DefaultFrameRate;

			if (animationData.FrameTimer >= animationFrameDuration)
			    //is another animation frame needed (trailing to indices behind)
			{
				// Several frames can be skipped after a long Delta; the remainder stays in
				// FrameTimer. Example: a timer of 0.1 at 30 fps adds 3 frames and keeps about 0.0
				// s.
				int addFrames = (int)(animationData.FrameTimer / animationFrameDuration);
				animationData.FrameTimer -= animationFrameDuration * addFrames;

				animationData.FrameIndex += addFrames;
				animationData.NextFrameIndex = animationData.FrameIndex + 1;

				// If Animation is looping reset FrameIndex when necessary
				if (animationData.Looped && animationData.NextFrameIndex >= animationData.FramesCount)
				{
					// The next frame wraps to the start of the clip, so the last frame of a loop
					// blends into its first frame.
					animationData.NextFrameIndex %= animationData.FramesCount;
				}
			}
			
			//decide end of animation
			if (animationData.FrameIndex >= animationData.FramesCount)
			{
				if (animationData.Looped)
				{
					// Animation is looped, so start from very beginning
					animationData.FrameIndex %= animationData.FramesCount;
					animationData.NextFrameIndex = animationData.FrameIndex + 1;

					// The loop restarts the elapsed counter with only this tick, not with the
					// leftover time.
					this.activeAnimations[bodyIndex].ElapsedTime = BralaVan.Time.Delta * animationData.DefaultFrameRate;
					this.activeAnimations[bodyIndex].RemainingTime = this.activeAnimations[bodyIndex].TotalTime - this.activeAnimations[bodyIndex].ElapsedTime;
				}
				else
				{
					// Animation is finished, so set to last frame
					this.activeAnimations[bodyIndex].ElapsedTime = this.activeAnimations[bodyIndex].TotalTime;
					this.activeAnimations[bodyIndex].RemainingTime = this.activeAnimations[bodyIndex].TotalTime - this.activeAnimations[bodyIndex].ElapsedTime;
					
					animationData.Finished = true; //animation done, wait until activeAnimation changes (end or interrupted)
					// On finish the bone data is not updated, so the clip holds the pose from its
					// previous step.
					return; //nothing to update => return for overall end until activeAnimation is Done or blended!
				}
			}

			//only update when the animation is not done 
			//--> bone update and call of "FrameTriggerEvent"
			int frameIndex = animationData.FrameIndex + animationData.StartFrame;
			// For a clip that does not loop, on its last frame this points to EndFrame, one frame
			// past the clip, clamped to the last frame of frameData.
			int nextFrameIndex = animationData.NextFrameIndex + animationData.StartFrame;
			if (nextFrameIndex >= this.frameData.Length)
				nextFrameIndex = this.frameData.Length - 1;
			// Example: a FrameTimer of 1/60 s at 30 fps gives 0.5, halfway between the two frames.
			float interpolationFactor = animationData.FrameTimer / animationFrameDuration;

			//set elemwise current boneData (we do not use matrices, because of problems with blending)
			if (animationData.BoneData == null)
				animationData.BoneData = new AnimationBoneData[this.frameData[frameIndex].Length];
			for (int k = 0; k < this.BodyPartBoneIndices[animationData.AnimationBodyPartAsInt].Length; k++)
			{
				AnimationBoneData.Lerp(ref this.frameData[frameIndex][this.BodyPartBoneIndices[animationData.AnimationBodyPartAsInt][k]],
                    ref this.frameData[nextFrameIndex][this.BodyPartBoneIndices[animationData.AnimationBodyPartAsInt][k]],
                    interpolationFactor,
                    ref animationData.BoneData[this.BodyPartBoneIndices[animationData.AnimationBodyPartAsInt][k]]);
			}

			//check for end of animation / Emit event
			if (this.FrameTriggerEvent != null)
			{
				// A null FrameStopIndices list would throw here whenever start indices exist.
				if (animationData.FrameStartIndices.Count > 0)
				{
					bool startTriggered = false;
					bool stopTriggered = false;
					
                    foreach (var frameStartIndex in animationData.FrameStartIndices)
					{
                        // Trigger indices are compared with absolute frame numbers, including
                        // StartFrame.
                        if (frameStartIndex.Value <= frameIndex)
							startTriggered = true;
					}
                    foreach (var frameStopIndex in animationData.FrameStopIndices)
					{
                        if (frameStopIndex.Value <= frameIndex)
							stopTriggered = true;
					}
					
					// Fires on every Update while the range is active, not only on entering it;
					// stop wins once any stop index is reached.
					if (startTriggered && !stopTriggered)
						this.FrameTriggerEvent(animationData.Name, true);
					else if (stopTriggered)
						this.FrameTriggerEvent(animationData.Name, false);
				}
			}
        }

        public void SetAnimationSpeed(float factor, int bodyIndex)
		{
			if (this.activeAnimations[bodyIndex].animation != null)
			{
				// The speed applies only to clips playing now; BlendAnimation resets FrameRate to
				// the default for each new clip.
				this.activeAnimations[bodyIndex].animation.FrameRate = this.activeAnimations[bodyIndex].animation.DefaultFrameRate * factor;
				if (this.activeAnimations[bodyIndex].NumberOfBlendTargets > 0) //blending
				{
					for (int i = 0; i < this.activeAnimations[bodyIndex].NumberOfBlendTargets; i++)
					{
						if (this.activeAnimations[bodyIndex].blendingAnimation[i] != null)
						{
							// Blend targets take the new clip's default rate times the factor, not
							// their own default rate.
							this.activeAnimations[bodyIndex].blendingAnimation[i].FrameRate = this.activeAnimations[bodyIndex].animation.DefaultFrameRate * factor;
						}
					}
				}
			}
		}
	}
}
