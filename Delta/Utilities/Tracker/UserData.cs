/*
 * Simple data holder for a user ID, version, platform, player level and current story level, all
 * set by the constructor.
 */
namespace Delta.Utilities.Tracker
{
    public class UserData
    {
        public long UserId;
        public int Version;
        public int Platform;
        public int Playerlevel;
        public int CurrentStoryLevel;

        public UserData(long userid, int version, int platform, int playerlevel, int currentStoryLevel)
        {
            UserId = userid;
            Version = version;
            Platform = platform;
            Playerlevel = playerlevel;
            CurrentStoryLevel = currentStoryLevel;
        }
    }
}
