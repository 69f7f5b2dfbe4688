/*
 * Sends one event synchronously as an HTTP GET to a URL the caller supplies, with the event's
 * query string appended, and reports the outcome as a bool. The request and response handling is
 * the same as in Transport.Send. Unlike Transport, it has no queue and no retry, and it needs no
 * Config or Tracker instance.
 */
using System.IO;
using System.Net;

namespace Delta.Utilities.Tracker.Simple
{
    /// <summary>
    /// Simple tracker.
    /// This tracker has only one method which is called SendData.
    /// </summary>
    public static class SimpleTracker
    {
        /// <summary>
        /// SendData
        /// This blocks current thread until the data is sent.
        /// </summary>
        /// <param name="url">url of tracker</param>
        /// <param name="eventData">event data</param>
        /// <returns></returns>
        public static bool SendData(string url, IEvent eventData)
        {
            // Starts as true, so a 200 response with an empty body still returns true. A non-200
            // status that GetResponse does not raise as an error also returns true. Only a null
            // event or an exception gives false.
            bool result = true;

            if (eventData != null)
            {
                string file = eventData.ToPostString();

                try
                {
                    // The query string is added to url unchanged, so url must already end with '?'
                    // or '&', as the default URL in Config does.
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url + file);

                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            long responseLength = response.ContentLength;

                            if (responseLength > 0)
                            {
                                using (Stream stream = response.GetResponseStream())
                                {
                                    using (StreamReader sr = new StreamReader(stream))
                                    {
                                        // The body is read and discarded; only the status matters.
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
