namespace Delta.Utilities.Tracker.Simple
{
    /// <summary>
    /// Simple Event
    /// This Event has only one method to return tracker url.
    /// </summary>
    public interface IEvent
    {
        /// <summary>
        /// Returns the query string that is appended to the tracker URL.
        /// </summary>
        string ToPostString();
    }
}
