using System.IO;
using Delta.Utilities.Helpers;

namespace Delta.ContentSystem
{
	/// <summary>
	/// Content kept in a binary file of the derived class's own layout, which it reads in
	/// Load(Stream) (and usually writes with a Save method of its own).
	/// </summary>
	public abstract class BinaryContent : Content
	{
		#region Constructor
		protected BinaryContent(string setName, ContentType setType, bool loadNow)
			: base(setName, setType, loadNow)
		{
		}
		#endregion

		#region Methods
		/// <summary>
		/// Reads the content from the stream.
		/// </summary>
		public abstract void Load(Stream stream);

		/// <summary>
		/// Opens the content's file; UpdateData reads it.
		/// </summary>
		protected override object LoadData(string filename)
		{
			return FileHelper.OpenFileAsStream(filename, true);
		}

		/// <summary>
		/// Reads the opened file and closes it; without one (no fallback) the content keeps what
		/// it has.
		/// </summary>
		protected override void UpdateData(object nativeData)
		{
			var stream = nativeData as Stream;
			if (stream != null)
				using (stream)
					Load(stream);
		}
		#endregion
	}
}
