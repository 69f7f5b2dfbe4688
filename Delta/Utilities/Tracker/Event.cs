/*
 * Represents one tracked event and turns it into a URL-encoded query string that is appended to
 * the tracker URL. The first pair has no leading ampersand, so the result starts with "uid=", and
 * the caller's URL prefix must supply the '?'. The time field sent is the age of the event when it
 * is serialized, not the moment it was created. Because of this, the string differs on every call.
 */
using System.Text;
using Delta.Utilities.Helpers;

namespace Delta.Utilities.Tracker
{
    using Simple;

    public class Event : IEvent
    {

        /// <summary>
        /// Create and return the URL string to submit event to tracker
        /// </summary>
        /// <returns></returns>
        public string ToPostString()
        {

            StringBuilder sb = new StringBuilder();

            EventHelper.AppendData(sb, "uid", UserId.ToString(), false);
            // td is the current TimeHelper.TotalMilliseconds minus TimeStamp. For example, an
            // event stamped 1000 and serialized at 6000 gives td=5000, so each retry of the same
            // event sends a larger value.
            EventHelper.AppendData(sb, "td", (TimeHelper.TotalMilliseconds - TimeStamp).ToString(), true);
            EventHelper.AppendData(sb, "ver", Version.ToString(), true);
            EventHelper.AppendData(sb, "pla", Platform.ToString(), true);
            EventHelper.AppendData(sb, "et", EventType.ToString(), true);
            EventHelper.AppendData(sb, "pl", PlayerLevel.ToString(), true);
            EventHelper.AppendData(sb, "amt", Amount.ToString(), true);
            EventHelper.AppendData(sb, "p1", Param1.ToString(), true);
            EventHelper.AppendData(sb, "p2", Param2.ToString(), true);
            // The ip pair is added only when CustomIp is not empty; a null CustomIp throws here
            // instead of being skipped.
            if (false == CustomIp.Equals(""))
            {
                EventHelper.AppendData(sb, "ip", CustomIp, true);
            }


            return sb.ToString();
        }

        public long   UserId;				// User ID of this event
        public long   TimeStamp;            // Time when event happened
	    public int    Version;
	    public int    Platform;
	    public int    EventType;
	    public int    PlayerLevel;
	    public int    Amount;
	    public int    Param1;                //others1
	    public int    Param2;                //others2
	    public string CustomIp;              //those data sending IP address(if not, leave it empty)

	    public Event(long userid, long timestamp, int version, int platform, int eventype, int playerlevel, int amount, int param1, int param2, string customIp)
	    {
	        UserId = userid;
	        TimeStamp = timestamp;
	        Version = version;
	        Platform = platform;
	        EventType = eventype;
	        PlayerLevel = playerlevel;
	        Amount = amount;
	        Param1 = param1;
	        Param2 = param2;
	        CustomIp = customIp;
	    }
	}
}
