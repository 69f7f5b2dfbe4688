/*
 * Stores the bone matrices of each animation frame and reads and writes them in a versioned binary
 * layout: version, frame count, then the bone count only when there is at least one frame, then
 * every bone matrix, frame by frame. Only Frames is written. Load reads the matrices back and
 * derives FrameData by splitting each matrix into scale, translation and rotation, so after a load
 * both arrays line up index for index.
 */
using System.IO;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;
using MathHelper = Delta.Utilities.Helpers.MathHelper;

namespace Delta.ContentSystem.Graphics {
	public class AnimationData : ISaveBinary {
		private const int CurrentVersion = 1;

		public Matrix[][] Frames { get; private set; }
		public AnimationBoneData[][] FrameData { get; private set; }

		public AnimationData(string meshName, string animationName, Matrix[][] setAnimationFrames) {
			Frames = setAnimationFrames;
		}
		public AnimationData(Matrix[][] setAnimationFrames, AnimationBoneData[][] setAnimationFrameData) {
			Frames = setAnimationFrames;
			FrameData = setAnimationFrameData;
		}

		public AnimationData(BinaryReader reader) {
			Load(reader);
		}

		public void Save(BinaryWriter dataWriter) {
			dataWriter.Write(CurrentVersion);

			dataWriter.Write(Frames.Length);
			// The bone count comes from frame 0, so every frame must hold at least that many
			// matrices. With zero frames, nothing after the frame count is written, which matches
			// what Load expects.
			var totalBoneNum = Frames.Length > 0 ? Frames[0].Length : 0;
			if (totalBoneNum > 0) {
				dataWriter.Write(totalBoneNum);
			}

			for (int n = 0; n < Frames.Length; n++) {
				for (int i = 0; i < totalBoneNum; i++) {
					Frames[n][i].Save(dataWriter);
				}
			}
		}

		public void Load(BinaryReader reader) {
			var version = reader.ReadInt32();
			if (version != CurrentVersion) {
				Content.WarnInvalidVersion(GetType().Name, CurrentVersion, version);
				// On a version mismatch nothing more is read, and Frames and FrameData keep their
				// previous values.
				return;
			}

			var frameNum = reader.ReadInt32();
			var totalBoneNum = frameNum > 0 ? reader.ReadInt32() : 0;

			Frames = new Matrix[frameNum][];
			FrameData = new AnimationBoneData[frameNum][];

			for (var frame = 0; frame < frameNum; frame++) {
				Frames[frame] = new Matrix[totalBoneNum];
				FrameData[frame] = new AnimationBoneData[totalBoneNum];

				for (var b = 0; b < totalBoneNum; b++) {
					Frames[frame][b].Load(reader);

					var scale = Vector.Zero;
					var trans = Vector.Zero;
					var rotation = Matrix.Identity;
					// Decompose fills its second argument with the translation and its third with
					// the scale, so here the variable scale receives the translation and trans
					// receives the scale.
					Decompose(ref Frames[frame][b], ref scale, ref trans, ref rotation);

					FrameData[frame][b] = new AnimationBoneData();
					FrameData[frame][b].ScaleAndTranslation = Matrix.CreateScaleAndTranslation(trans, scale);
					FrameData[frame][b].Rotation = Quaternion.CreateFromRotationMatrix(rotation);
				}
			}
		}

		/// <summary>
		/// Each scale component is the length of one matrix row. For example, a row (0, 3, 4) gives
		/// 5, and dividing that row by 5 leaves the unit row (0, 0.6, 0.8) in r.
		/// </summary>
		private void Decompose(ref Matrix m, ref Vector t, ref Vector s, ref Matrix r) {
			t = m.Translation;

			s.X = MathHelper.Sqrt((m.M11 * m.M11) + (m.M12 * m.M12) + (m.M13 * m.M13));
			s.Y = MathHelper.Sqrt((m.M21 * m.M21) + (m.M22 * m.M22) + (m.M23 * m.M23));
			s.Z = MathHelper.Sqrt((m.M31 * m.M31) + (m.M32 * m.M32) + (m.M33 * m.M33));

			r = new Matrix(m.M11 / s.X, m.M12 / s.X, m.M13 / s.X, 0, m.M21 / s.Y, m.M22 / s.Y, m.M23 / s.Y, 0, m.M31 / s.Z, m.M32 / s.Z, m.M33 / s.Z, 0, 0, 0, 0, 1);
		}
	}
}
