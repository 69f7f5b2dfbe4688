/*
 * Holds one bone's pose for an animation frame as a scale-and-translation matrix plus a rotation
 * quaternion, and blends two such poses. Both Lerp overloads treat a frame whose scaling is
 * Vector.Zero as empty and fall back to the other frame. Otherwise they blend scale and
 * translation through Matrix.LerpScaleAndTranslation and rotation through Quaternion.Nlerp. The
 * Matrix overload and AsMatrix then build one matrix by converting the quaternion and multiplying
 * it with the scale-and-translation matrix.
 */
using Delta.Utilities.Datatypes;

namespace Delta.ContentSystem.Graphics {
	public struct AnimationBoneData {
		public Matrix ScaleAndTranslation;
		public Quaternion Rotation;

		public static void Lerp(ref AnimationBoneData frameDataA, ref AnimationBoneData frameDataB, float lerpAmount, ref AnimationBoneData result) {
			// If both frames have zero scaling, this first test wins and frame B is copied.
			if (frameDataA.ScaleAndTranslation.Scaling == Vector.Zero) {
				result = frameDataB;
				return;
			}
			if (frameDataB.ScaleAndTranslation.Scaling == Vector.Zero) {
				result = frameDataA;
				return;
			}

			result.ScaleAndTranslation = Matrix.Identity;
			Matrix.LerpScaleAndTranslation(ref frameDataA.ScaleAndTranslation, ref frameDataB.ScaleAndTranslation, lerpAmount, ref result.ScaleAndTranslation);
			Quaternion.Nlerp(ref frameDataA.Rotation, ref frameDataB.Rotation, lerpAmount, ref result.Rotation);
		}
		public static void Lerp(ref AnimationBoneData frameDataA, ref AnimationBoneData frameDataB, float lerpAmount, ref Matrix result) {
			result = Matrix.Identity;
			Matrix m;
			if (frameDataA.ScaleAndTranslation.Scaling == Vector.Zero) {
				m = frameDataB.Rotation;
				Matrix.Multiply(ref m, ref frameDataB.ScaleAndTranslation, ref result);
				return;
			}
			if (frameDataB.ScaleAndTranslation.Scaling == Vector.Zero) {
				m = frameDataA.Rotation;
				Matrix.Multiply(ref m, ref frameDataA.ScaleAndTranslation, ref result);
				return;
			}

			var lerpedFrame = new AnimationBoneData();
			lerpedFrame.ScaleAndTranslation = Matrix.Identity;
			Matrix.LerpScaleAndTranslation(ref frameDataA.ScaleAndTranslation, ref frameDataB.ScaleAndTranslation, lerpAmount, ref lerpedFrame.ScaleAndTranslation);
			Quaternion.Nlerp(ref frameDataA.Rotation, ref frameDataB.Rotation, lerpAmount, ref lerpedFrame.Rotation);
			m = lerpedFrame.Rotation;
			Matrix.Multiply(ref m, ref lerpedFrame.ScaleAndTranslation, ref result);
		}

		public void AsMatrix(ref Matrix result) {
			Matrix r = Rotation;
			Matrix.Multiply(ref r, ref ScaleAndTranslation, ref result);
		}
	}
}
