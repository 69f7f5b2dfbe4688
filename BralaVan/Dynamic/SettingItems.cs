namespace BralaVan.Dynamic
{
	/// <summary>
	/// What a class marked with the Setting attribute is set up as.
	/// </summary>
	public enum SettingItems
	{
		None,
		MediaContent,
		GraphicsBinding,
		NoCopyParent
	}
}
