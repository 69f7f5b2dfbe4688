using Delta.ContentSystem.Graphics;
using BralaVan;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;
using Matrix = Delta.Utilities.Datatypes.Matrix;

namespace Delta.Rendering.Models {
	/// <summary>
	/// Samples keyframes per bone from a frames-by-bones table, steps the active clip over render
	/// time and lerps from the previous clip while a blend runs, then rebuilds the bone matrices.
	/// </summary>
	public class Animation {

		public delegate void FrameTriggerEventHandler ( string animationName, bool isStarting );
		
		public int[] BodyPartBoneIndices = null;

		public FrameTriggerEventHandler FrameTriggerEvent = null;


		public Matrix[] CurrentBoneMatrices { get; private set; }

		public AnimationBoneData[] CurrentBoneData { get; private set; }

		public Animation ( Delta.ContentSystem.Graphics.AnimationData setContentAnimationData ) {
			frameData = setContentAnimationData.FrameData;

			activeAnimations = new ActiveAnimationData();

			if ( frameData.GetLength(0) == 0 ) {
				Log.Info ( "There are no keyframes for animation." );
				CurrentBoneMatrices = new Matrix[0];
				CurrentBoneData = new AnimationBoneData[0];
				BodyPartBoneIndices = new int[0];
				return;
			}
			CurrentBoneMatrices = new Matrix[frameData[ 0 ].Length];
			// Cloned so writes to the current pose never alter the first keyframe row.
			CurrentBoneData = (AnimationBoneData[])frameData[ 0 ].Clone ();

			// Starts as every bone in order; narrowing it limits which bones update and blend.
			BodyPartBoneIndices = new int[CurrentBoneData.Length];
			
			for ( int i = 0; i < CurrentBoneData.Length; i++ ) {
				BodyPartBoneIndices[ i ] = i;
			}

			for ( int i = 0; i < CurrentBoneMatrices.Length; i++ ) {
				CurrentBoneData[ i ].AsMatrix ( ref CurrentBoneMatrices[ i ] );
			}
			

			//play animation 0.
			activeAnimations.animation = new AnimationData(0,frameData.Length,true);
			activeAnimations.blendingAnimation = null;
			activeAnimations.blendingTime = 0f;

			// Frame count over frame rate, so 30 frames at 30 fps gives 1.
			activeAnimations.TotalTime = activeAnimations.animation.FramesCount/activeAnimations.animation.DefaultFrameRate;
			activeAnimations.RemainingTime = activeAnimations.TotalTime;
			activeAnimations.ElapsedTime = 0;
		}

		//procedure to just play a single animation batch
		public void PlayAnimation ( AnimationData animtionInfo ) {
			// Passing null as the source is ignored; the blend source always comes from the active
			// clip.
			BlendAnimation ( (AnimationData)null, animtionInfo );
		}

		public void ResetAllAnimations () {
			activeAnimations.animation = null;
		}
		
		public void BlendAnimation ( AnimationData blendingAnimationData ) {
			BlendAnimation ( activeAnimations.animation, blendingAnimationData );
		}

		/// <summary>
		/// Blends from an animation to another animation with linear interpolation.
		/// </summary>
		/// <param name="animationData">animation to transition from</param>
		/// <param name="blendingAnimationData">desired animation to transition to.</param>
		public void BlendAnimation (  AnimationData animationData, AnimationData blendingAnimationData ) {

			// Built fresh and assigned at the end, so the previous active state is replaced whole.
			ActiveAnimationData aaData = new ActiveAnimationData();
			aaData.NumberOfBlendTargets = 0;
			//if the current animation has already finished, we don't need to transition.
			//if empty just set it up to play.
			if (   activeAnimations.animation != null &&
				   !activeAnimations.animation.Finished&&
					blendingAnimationData.Name != activeAnimations.animation.Name) {
					// Only a running clip with a different name becomes the blend source;
					// restarting the same clip snaps without blending.
					aaData.blendingAnimation = activeAnimations.animation;	/*set the animation to blend from*/
					aaData.NumberOfBlendTargets++;
			}
				
			//assign new animation.
			aaData.animation = blendingAnimationData;
			

			//if there is an animation data now, set it up.
			if ( aaData.animation != null ) {
				// NextFrameIndex 1 assumes the clip has at least two frames.
				aaData.animation.FrameIndex = 0;
				aaData.animation.NextFrameIndex = 1;
				aaData.animation.FrameTimer = 0;
				aaData.animation.FrameRate = aaData.animation.DefaultFrameRate;
				aaData.animation.Finished = false;

				// Stays zero when the new clip is null, so remaining time is zero too.
				aaData.TotalTime = aaData.animation.FramesCount/aaData.animation.DefaultFrameRate;
			}
			
			//the new animation is loaded up.
			aaData.RemainingTime = aaData.TotalTime;
			aaData.ElapsedTime = 0;
			aaData.blendingTime = 0;
			activeAnimations = aaData; //Set the new one.
		}

		/// <summary>
		/// Returns a finished animation.  Null if it hasn't finished.
		/// </summary>
		/// <returns>Finished animation "returned by reference", the animation's are in this class's storage and IsLooped can return to be continued playing immediately.</returns>
		public AnimationData Update () {

			AnimationData finishedAnimation = null;

			// Sized on first update from BodyPartBoneIndices, so changing that array's length
			// afterwards leaves this buffer at the old size.
			if ( currentBlendedAnimationBoneDatas == null ) {
				currentBlendedAnimationBoneDatas = new AnimationBoneData[ BodyPartBoneIndices.Length ];
			}

			// Runs after the buffer allocation, so the buffer exists even when there are no
			// keyframes.
			if ( frameData.GetLength(0) == 0 ) {
				return null;
			}

			
			//update
			if ( activeAnimations.animation != null && !activeAnimations.animation.Finished ) {
				//set to the first frame, the frame will be blended with either blending end to end animation, or set to the pose.
				UpdateAnimation (ref activeAnimations.animation);
				
				if ( activeAnimations.NumberOfBlendTargets > 0 ) {
					for ( int j = 0; j < activeAnimations.NumberOfBlendTargets; j++ ) {
						//update the keyframe of the Blending animation
						AnimationData ad = activeAnimations.blendingAnimation;
						if(ad != null ){
							UpdateAnimation ( ref activeAnimations.blendingAnimation );
							

							// Add the current time to the blending time
							activeAnimations.blendingTime += Time.RenderDelta;

							// BlendFactor is the blend length in the same units as render time;
							// 0.1 into a 0.4 blend gives an amount of 0.25 toward the new clip.
							if ( activeAnimations.blendingTime < ad.BlendFactor ) {
								float amount = activeAnimations.blendingTime / ad.BlendFactor;
								for ( int i = 0; i < BodyPartBoneIndices.Length; i++ ) {
									int boneIndex = BodyPartBoneIndices[ i ];
									AnimationBoneData.Lerp (ref ad.BoneData[boneIndex],
									                        ref activeAnimations.animation.BoneData[boneIndex],
									                        amount,
									                        ref CurrentBoneData[boneIndex] );
									currentBlendedAnimationBoneDatas[ i ] = CurrentBoneData[ boneIndex ];
								}
							} else {
								// Once the blend time is used up the old clip is flagged finished,
								// the loop below drops it from the blend count and the new clip's
								// pose is set after it, in this same update.
								ad.Finished = true;
							}
						}
					}

					//count finished blends
					int countFinishedBlendAnimations = 0;


					for ( int j = 0; j < activeAnimations.NumberOfBlendTargets; j++ ) {
						//count up for each finished animation
						if( activeAnimations.blendingAnimation.Finished ){
							countFinishedBlendAnimations++;
						}
					}
					

					//subtract finished ones from the ones we need to process.
					activeAnimations.NumberOfBlendTargets -= countFinishedBlendAnimations;
					
				}
				if ( activeAnimations.NumberOfBlendTargets == 0 ) {
				
					for ( int i = 0; i < BodyPartBoneIndices.Length; i++ ) {
						int boneIndex = BodyPartBoneIndices[ i ];
						if ( activeAnimations.animation != null && activeAnimations.animation.BoneData != null) {
							CurrentBoneData[ boneIndex ] = activeAnimations.animation.BoneData[ boneIndex ];
							currentBlendedAnimationBoneDatas[ i ] = CurrentBoneData[ boneIndex ];
						}
					}		
				}
				
				//check for finished last.
				if ( activeAnimations.animation.Finished ) {
					finishedAnimation = activeAnimations.animation;
					activeAnimations.animation = null;
				}
				
			}

			//update to bone matrix
			for ( int i = 0; i < CurrentBoneMatrices.Length; i++ ) {
				// Always rebuilt, even with no active clip, so matrices match CurrentBoneData.
				CurrentBoneData[ i ].AsMatrix ( ref CurrentBoneMatrices[ i ] );
			}

			return finishedAnimation;
		}

		private void UpdateAnimation ( ref AnimationData animationData ) {
			//updates an active animation
			animationData.FrameTimer += Time.RenderDelta * (animationData.FrameRate / animationData.DefaultFrameRate);
			// Both clips in a blend add to the one shared elapsed time.
			activeAnimations.ElapsedTime += Time.RenderDelta*animationData.DefaultFrameRate;
			activeAnimations.RemainingTime = activeAnimations.TotalTime - activeAnimations.ElapsedTime;

			float frameLength = 1 / (animationData.DefaultFrameRate);
			if ( animationData.FrameTimer >= frameLength ) {
				// Several frames can pass in one long update; at 30 fps a 0.1 timer advances 3
				// frames and keeps the small remainder.
				int num = (int)(animationData.FrameTimer / frameLength);
				animationData.FrameTimer -= frameLength * num;

				animationData.FrameIndex += num;
				animationData.NextFrameIndex = animationData.FrameIndex + 1;
				
				//if looped and needs to increment, start back at the first frame
				if(animationData.Looped){
					if ( animationData.NextFrameIndex >= animationData.FramesCount ) {
						// Wrapping the next index lets the last frame interpolate back into the
						// first.
						animationData.NextFrameIndex %= animationData.FramesCount;
					}
				}
			}
			
			//if animation frame index is larger than existing, then we need to loop it back.
			if ( animationData.FrameIndex >= animationData.FramesCount ) {
				if ( animationData.Looped ) {
					animationData.FrameIndex %= animationData.FramesCount;
					animationData.NextFrameIndex = animationData.FrameIndex + 1;
					// After a wrap elapsed time restarts at one update's worth rather than zero.
					activeAnimations.ElapsedTime = Time.RenderDelta*animationData.DefaultFrameRate;
					activeAnimations.RemainingTime = activeAnimations.TotalTime - activeAnimations.ElapsedTime;
				}
				else {
					activeAnimations.ElapsedTime = activeAnimations.TotalTime;
					activeAnimations.RemainingTime = activeAnimations.TotalTime - activeAnimations.ElapsedTime;
					// Returns before sampling, so the pose holds its last written values.
					animationData.Finished = true;
					return;
				}
			}

			// Frame indices are relative to the clip; StartFrame shifts them into the shared
			// keyframe table.
			int currentIndex = animationData.FrameIndex + animationData.StartFrame;
			int nextIndex = animationData.NextFrameIndex + animationData.StartFrame;
			
			// Fraction of the way to the next frame, from 0 up to just under 1.
			float amount = animationData.FrameTimer / frameLength;

			if ( animationData.BoneData == null) {
				// Allocated lazily on first sample and reused on later plays of the same clip
				// data.
				animationData.BoneData = new AnimationBoneData[ frameData[ currentIndex ].Length ];
			}

			for ( int i = 0; i < BodyPartBoneIndices.Length; i++ ) {
				AnimationBoneData.Lerp ( ref frameData[ currentIndex ][ BodyPartBoneIndices[ i ] ],
				                        ref frameData[ nextIndex ][ BodyPartBoneIndices[ i ] ],
				                        amount,
				                        ref animationData.BoneData[ BodyPartBoneIndices[ i ] ] );
            }
			
			// Trigger gameplay events
			
			if ( FrameTriggerEvent != null && animationData.FrameStartIndices.Count > 0 ) {
				bool isStart = false;
				bool isEnd = false;
				
				foreach ( int startIndex in animationData.FrameStartIndices ) {
					if ( startIndex <= currentIndex ) {
						isStart = true;
					}
				}
				foreach ( int endIndex in animationData.FrameStopIndices ) {
					if ( endIndex <= currentIndex ) {
						isEnd = true;
					}
				}
				if ( isStart && !isEnd ) {
					FrameTriggerEvent(animationData.Name, true);
				}
				else if ( isEnd ) {
					FrameTriggerEvent(animationData.Name, false);
				}
			}
		}

		//Set the animation frame rate of the current and blend targets.
		public void SetAnimationFps ( int fps ) {
			if ( activeAnimations.animation != null ) {
				activeAnimations.animation.FrameRate = fps;

				if ( activeAnimations.NumberOfBlendTargets > 0 ) {
					for ( int j = 0; j < activeAnimations.NumberOfBlendTargets; j++ ) {
						if ( activeAnimations.blendingAnimation != null) {
							activeAnimations.blendingAnimation.FrameRate = fps;
						}
					}
				}
			}
		}

		public void SetAnimationFrame ( int setFrameIndex ) {
			if ( activeAnimations.animation != null ) {
				AnimationData ad = activeAnimations.animation;
				ad.FrameIndex = setFrameIndex;
				// Zero frame rate halts time advance, so the chosen frame is held.
				ad.FrameRate = 0;
			}
		}

		public void SetAnimationSpeed ( float factor ) {
			if ( activeAnimations.animation != null ) {
				activeAnimations.animation.FrameRate = activeAnimations.animation.DefaultFrameRate*factor;

				if ( activeAnimations.NumberOfBlendTargets > 0 ) {
					for ( int j = 0; j < activeAnimations.NumberOfBlendTargets; j++ ) {
						if(activeAnimations.blendingAnimation  != null){
							// Blend targets take the active clip's default rate times the factor,
							// not their own.
							activeAnimations.blendingAnimation.FrameRate = activeAnimations.animation.DefaultFrameRate * factor;
						}
					}
				}
			}
		}
		public bool IsBlending { 
			get {
				if(activeAnimations.animation == null || activeAnimations.animation.Finished){ return false;}

				if(activeAnimations.NumberOfBlendTargets > 0){
					return true;
				}
				return false;
			}
		}
		private ActiveAnimationData activeAnimations;
		private AnimationBoneData[] currentBlendedAnimationBoneDatas;
		private AnimationBoneData[][] frameData;
	}
}
