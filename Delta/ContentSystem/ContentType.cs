namespace Delta.ContentSystem
{
	/// <summary>
	/// Kind of a content entry. The content list names it by its member name (Type="Sound"), and
	/// a content class is found only under the type it asks for.
	/// </summary>
	public enum ContentType
	{
		/// <summary>
		/// Content of no kind below, such as camera paths.
		/// </summary>
		Other,

		/// <summary>
		/// An XML file, such as font or animation information.
		/// </summary>
		Xml,

		/// <summary>
		/// Second spelling of Xml.
		/// </summary>
		XmlData = Xml,

		Shader,
		Mesh,
		Level,
		MeshAnimation,
		Sound,
		Music,
		Video,
		Image,
	}
}
