/*
 * Holds the tracker settings: the URL prefix for requests, user ID, platform and version, all zero
 * by default except the URL.
 */
namespace Delta.Utilities.Tracker
{
    public class Config
    {
        const string DefaultTrackerUrl = "http://www.tracker.example/game/logevent.ashx?";
		
		public string TrackerUrl { get; set; }

        public long UserId { get; set; }

        public int Platform { get; set; }

        public int Version { get; set; }

        /// <summary>
        /// Zero is the constructor default and counts as unset.
        /// </summary>
        public bool IsValidUserId { get { return UserId > 0;}}
        
        public Config()
		{
		    TrackerUrl = DefaultTrackerUrl;
		    Platform = 0;
            UserId = 0;
		    Version = 0;
		}
    }
}
