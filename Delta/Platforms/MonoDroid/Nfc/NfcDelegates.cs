namespace Delta.Platforms.MonoDroid.Nfc
{
	/// <summary>
	/// Gives the text to send when another device asks for the message to push.
	/// </summary>
	public delegate string GetNdefString();

	/// <summary>
	/// Called when the message was pushed to the other device.
	/// </summary>
	public delegate void PushComplete();

	/// <summary>
	/// Called with the text of a message that was received.
	/// </summary>
	public delegate void MessageReveived(string message);
}
