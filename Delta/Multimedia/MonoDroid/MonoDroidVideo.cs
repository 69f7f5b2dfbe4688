using System;
using Delta.Utilities.Datatypes;

namespace Delta.Multimedia.MonoDroid
{
	/// <summary>
	/// Video placeholder on mobile, playback is not supported yet.
	/// </summary>
	public class MonoDroidVideo : Video, IDisposable
	{
		/// <summary>
		/// Gets or sets the volume.
		/// </summary>
		public override float Volume {
			// Reports full volume and ignores assignments, since there is no native player to
			// apply a volume to.
			get { return 1.0f; }
			set { }
		}
		/// <summary>
		/// Returns if this video file has been loaded completely.
		/// </summary>
		public override bool IsDataLoaded {
			// Always false, so callers waiting for this video to load never see it become ready.
			get { return false; }
		}


		#region Construction
		/// <summary>
		/// Creates a new <see cref="MonoDroidVideo"/>.
		/// </summary>
		/// <param name="contentName">Stream for video.</param>
		public MonoDroidVideo(string contentName)
			: base(contentName)
		{ }
		#endregion

		#region Processing
		/// <summary>
		/// Draws the video to given area on screen.
		/// </summary>
		/// <param name="drawArea">Area on screen to draw to.</param>
		protected override void DrawNative(Rectangle drawArea)
		{ }
		/// <summary>
		/// Starts playing the video.
		/// </summary>
		protected override void PlayNative()
		{}
		/// <summary>
		/// Stops playing the video.
		/// </summary>
		protected override void StopNative()
		{}
		#endregion

		#region Native handling
		/// <summary>
		/// Updates native.
		/// </summary>
		protected override void UpdateNative()
		{}
		/// <summary>
		/// Loads native data.
		/// </summary>
		/// <param name="filename">Name of the Obledex ContentPack.</param>
		/// <returns>No native data.</returns>
		protected override object LoadData(string filename)
		{
			// Returns null as the native data; the other native methods do nothing, so this value
			// is never read.
			return null;
		}
		/// <summary>
		/// Updates native data.
		/// </summary>
		/// <param name="nativeData">Native data, a session in which native is created.</param>
		protected override void UpdateData(object nativeData) {
		}
		/// <summary>
		/// Disposes native data
		/// </summary>
		/// <param name="nativeData">Native data, a session in which native is created.</param>
		protected override void DisposeData(object nativeData)
		{
		} 
		#endregion
	}
}
