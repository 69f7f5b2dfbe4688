/*
 * A background service that, once started, polls every minute for how long ago it was started and
 * posts reminder notifications. A single background thread runs the loop while the running flag is
 * set. OnCreate builds the thread, OnStart records the start time and starts the thread once, and
 * OnDestroy clears the flag.
 */
using System;
using System.Threading;

using Android.App;
using Android.Content;
using Android.OS;

namespace Delta.Platforms.MonoDroid.Push
{
    [Service]
    public class LocalService : Service
    {
        Thread localThread;
        bool running;

        DateTime startTime;

        public override IBinder OnBind( Intent intent )
        {
            return null;
        }

        public override void OnCreate()
        {
            base.OnCreate();

            if ( localThread == null )
            {
                // As a background thread, it does not keep the process alive on its own.
                localThread = new Thread( OnBackgroundRun );
                localThread.IsBackground = true;

                running = false;
            }
        }

        public override void OnStart( Intent intent, int startId )
        {
            base.OnStart( intent, startId );

            // Every start request resets the start time. The loop then counts days from the latest
            // request, while day flags it has already set stay set.
            startTime = DateTime.UtcNow;

            if ( localThread != null && !running )
            {
                running = true;
                localThread.Start();
            }
        }

        public override void OnDestroy()
        {
            if ( localThread != null )
            {
                // The loop ends at its next pass, once it wakes from Sleep.
                running = false;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Only the highest threshold passed is checked on each pass. Because polling is every
        /// minute, each of the 5, 14 and 25 day notices is posted once, shortly after its
        /// threshold.
        /// </summary>
        void OnBackgroundRun()
        {
            bool day5 = false;
            bool day14 = false;
            bool day25 = false;
            int lotteries = 0;

            while ( running )
            {
                TimeSpan span = DateTime.UtcNow - startTime;

                if ( span.TotalDays > 25 )
                {
                    if ( !day25 )
                    {
                        CreateNotification( "SoulCraft 2", "Free Gold! Return to SoulCraft 2 and collect your Gold gift." );
                        day25 = true;
                    }
                }
                else if ( span.TotalDays > 14 )
                {
                    if ( !day14 )
                    {
                        CreateNotification( "SoulCraft 2", "Free Gold! Return to SoulCraft 2 and collect your Gold gift." );
                        day14 = true;
                    }
                }
                else if ( span.TotalDays > 5 )
                {
                    if ( !day5 )
                    {
                        CreateNotification( "SoulCraft 2", "Free Gold! Return to SoulCraft 2 and collect your Gold gift." );
                        day5 = true;
                    }
                }

                // Fires once each time another three days have passed.
                if ( (int)( span.TotalDays / 3 ) > lotteries )
                {
                    CreateNotification( "SoulCraft 2", "Play the free “Hero Lottery” to get a different hero and continue your quest." );
                }
                // Keeps the count of whole three-day periods seen. For example, at 3.1 days the
                // value (int)(3.1/3) = 1 exceeds 0 and posts, then stays at 1 until day 6.
                lotteries = (int)( span.TotalDays / 3 );

                Thread.Sleep( 60 * 1000 );
            }
        }

        private void CreateNotification( string title, string desc )
        {
            NotificationManager notificationManager = GetSystemService( NotificationService ) as NotificationManager;

            Intent notIntent = new Intent( this, typeof( MonoDroidActivity ) );

            Notification notification = new Notification( 0x7f07006d, title );
            notification.Flags = NotificationFlags.AutoCancel;
            notification.SetLatestEventInfo( this, title, desc, PendingIntent.GetActivity( this, 0, notIntent, 0 ) );

            // Posting with the same id 1 replaces any earlier notification from this service
            // rather than adding another.
            notificationManager.Notify( 1, notification );
        }
    }
}
