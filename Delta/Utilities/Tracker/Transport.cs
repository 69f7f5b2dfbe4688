/*
 * Holds the queue of pending events and sends them one at a time as HTTP GET requests, retrying a
 * failed send without limit. AddEvent can be called from any thread because the queue is a
 * ConcurrentQueue. currentEvent and commitFailed are plain fields used only by Commit, which the
 * Tracker worker thread calls. An event moves from the queue into currentEvent and stays there
 * until a send succeeds, which keeps events in order and lets EventCount include the one being
 * sent.
 */
using System.Collections.Concurrent;
using System.Threading;
using Delta.Utilities.Helpers;
using Delta.Utilities.Tracker.Exception;

namespace Delta.Utilities.Tracker
{
    using Simple;

    /// <summary>
    /// Transport class
    /// This class controls process about tracker.
    /// </summary>
    class Transport
    {
        private Config config;
        private ConcurrentQueue<Event> eventQueue;
        /// <summary>
        /// The event taken from the queue but not yet sent successfully; null when nothing is in
        /// progress.
        /// </summary>
        private Event currentEvent;
        private bool commitFailed;

        /// <summary>
        /// Queue length plus one while an event is in progress; for example, 3 queued and 1 in
        /// progress gives 4.
        /// </summary>
        public int EventCount { get{
            int count = eventQueue.Count;
            if(currentEvent != null)
            {
                count++;
            }
            return count;
        } }

        public Transport(Config config)
        {
            this.config = config;
            currentEvent = null;
            commitFailed = false;
            eventQueue = new ConcurrentQueue<Event>();
        }

        public void AddEvent(Event newEvent)
        {
            eventQueue.Enqueue(newEvent);
        }

        public void Commit()
        {
            commitFailed = false;
            // Runs until the queue is empty and nothing is in progress. While the server keeps
            // failing, Commit does not return and tries the same event again every five seconds.
            while(currentEvent != null || eventQueue.Count > 0 || commitFailed)
            {
                if(currentEvent == null)
                {
                    eventQueue.TryDequeue(out currentEvent);
                }
                // On failure currentEvent is kept, so the same event is retried after the 5 second
                // wait, with a larger td.
                if(Send(currentEvent))
                {
                    currentEvent = null;
                    commitFailed = false;
                }
                else
                {
                    commitFailed = true;
                    Thread.Sleep(5*1000);
                }
            }
        }

	    /*! @breif Commit event */
	    public bool Send(Event eventData)
	    {
		    // Starts as true, so a 200 response with an empty body, or a non-200 status that
		    // GetResponse does not throw for, counts as success. Only a null event or an exception
		    // counts as failure.
		    bool result = true;
		    if(eventData != null)
		    {
				// Post event to server
				// Get event request string
				string file = eventData.ToPostString();

                // Event sending
                try
                {
                    // TrackerUrl is read on every send, so changing it in the shared Config
                    // affects later sends.
                    System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(config.TrackerUrl + file);

                    using (System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse())
                    {
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            long responseLength = response.ContentLength;

                            if (responseLength > 0)
                            {
                                using (System.IO.Stream stream = response.GetResponseStream())
                                {
                                    using (System.IO.StreamReader sr = new System.IO.StreamReader(stream))
                                    {
                                        sr.ReadToEnd();
                                    }
                                }

                                result = true;
                            }
                        }
                    }
                }
                catch
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }

			return result;
		}
    }
}
