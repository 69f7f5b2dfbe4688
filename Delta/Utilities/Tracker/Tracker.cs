/*
 * A single tracker shared by the whole process, which queues events and delivers them from a
 * background thread. Create checks the config and builds the one instance. Later calls to Create
 * return that instance and ignore their argument, and UpdateId and Instance only work after Create
 * has run. TrackEvent only puts events into the Transport queue. A background thread named
 * "Tracker" calls Transport.Commit about once a second until Dispose sets the shutdown flag. The
 * Config is kept by reference, so later changes to it affect events created afterwards.
 */
using System;
using System.Threading;
using Delta.Utilities.Helpers;
using Delta.Utilities.Tracker.Exception;

namespace Delta.Utilities.Tracker
{
    public class Tracker
    {
        private static Tracker tracker;

        public static Tracker Create(Config config)
		{
		    // The existing instance is returned before any check, so a second Create with a
		    // different config keeps the first config.
		    if (tracker != null) return tracker;
            // Version and Platform must be non-zero; UserId is not checked and may still be 0.
            if (config.Version == 0)
            {
                throw new ConfigurationException("Version number is not configured.");
            }
            if (config.Platform == 0)
            {
                throw new ConfigurationException("Platform is not configured.");
            }
            
            tracker = new Tracker(config);
            return tracker;
        }

        public static void UpdateId(long userId)
        {
            if (tracker == null)
            {
                throw new ConfigurationException("No tracker has been created! You need to call Tracker.Create() first!");
            }
            // This changes the shared Config, so only events created after this call carry the new
            // ID; events already queued keep the old one.
            tracker.Config.UserId = userId;
        }

        public static Tracker Instance
        {
            get { return tracker; }
        }

        public Config Config { get { return config; } }

        /// <summary>
        /// True while events are waiting in the queue or one is still being sent or retried.
        /// </summary>
        public bool Working { get { return transport.EventCount > 0; } }

        private Tracker(Config config)
		{
		    shutdown = false;

            this.config = config;
            transport = new Transport(config);

            //Create worker thread.
            Thread workThread = new Thread(delegate()
            {
                // The flag is only checked between Commit calls. After Dispose, the loop ends only
                // when the current Commit returns, and Commit keeps retrying for as long as
                // sending fails.
                while(!shutdown)
                {
                    transport.Commit();
                    Thread.Sleep(1000);
                }
            });

            workThread.Name = "Tracker";
            // As a background thread it does not keep the process alive, so events still queued
            // when the process exits are not sent.
            workThread.IsBackground = true;
            workThread.Start();
		}

        public void Dispose()
        {
            shutdown = true;
        }

	    public void TrackEvent(int eventType, int playerlevel, int amount, int param1, int param2)
        {
            // Captures the user ID and time at the moment of the call and sends no custom IP.
            Event newEvent = new Event(config.UserId, TimeHelper.TotalMilliseconds, config.Version, config.Platform,eventType,playerlevel, amount, param1, param2,"");
            transport.AddEvent(newEvent);
        }

	    public void TrackEvent(Event newEvent, bool updateTimestamp)
	    {
	        if (newEvent != null)
	        {
	            if (updateTimestamp)
                {
                    // With updateTimestamp set, the event is restamped now, so its td counts from
                    // this call instead of its original time.
                    newEvent.TimeStamp = TimeHelper.TotalMilliseconds;
	            }
	            transport.AddEvent(newEvent);
	        }
	    }

		private Config config;
		private Transport transport;
        private bool shutdown;

        public static class Tests
        {
            public static void HeavyLoadTest()
            {
                // Queues 1000 events, two per loop pass, then polls Working each second to measure
                // how long the worker needs to send them all.
                const int MaxLogData = 500;

                Config config = new Config{
                                      Platform = 1,
                                      UserId = 123456789,
                                      Version = ((new Version(0,8,5)).ToShortInt()) };

                Create(config);

                for (int i = 0; i < MaxLogData; i++)
                {
                    Instance.TrackEvent(0, 1, 0, 0, 0);
                    Instance.TrackEvent(1, 1, 0, 0, 0);
                }

                DateTime start = DateTime.Now;
                while(Instance.Working)
                {
                    Thread.Sleep(1000);
                }
                TimeSpan loadSessionTime = DateTime.Now - start;
                System.Console.WriteLine("Tracker working sending time: " + loadSessionTime.TotalSeconds + " sec.");
            }
        }
    }
}
