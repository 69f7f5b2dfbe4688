namespace Delta.InputSystem.Data
{
	/// <summary>
	/// How far a gamepad trigger is pulled: 0 at rest, 1 fully pulled.
	/// </summary>
	public struct GamePadTriggerData
	{
		public float Value;
	}
}
