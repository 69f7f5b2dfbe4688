namespace BralaVan.Dynamic
{
	/// <summary>
	/// Code run by the engine without arguments: a frame of the game, an event, a hook.
	/// </summary>
	public delegate void RunDelegate();
}
