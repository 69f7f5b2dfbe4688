namespace Delta.Utilities.Helpers.Networking
{
	/// <summary>
	/// Details of a network error that go with an error report.
	/// </summary>
	public class NetworkErrorData
	{
	}
}
