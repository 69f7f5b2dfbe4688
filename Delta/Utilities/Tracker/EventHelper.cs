/*
 * Appends one key=value pair, with both parts UTF-8 URL-encoded, to a query string being built.
 * withPrefix adds the '&' needed before every pair except the first.
 */
using System;
using System.Text;
using System.Web;

namespace Delta.Utilities.Tracker
{
    public static class EventHelper
    {
        public static void AppendData(StringBuilder builder, string key, string val, bool withPrefix)
        {
            try
            {
                if (withPrefix)
                {
                    builder.Append("&");
                }
                builder.Append(HttpUtility.UrlEncode(key, Encoding.UTF8));
                builder.Append("=");
                builder.Append(HttpUtility.UrlEncode(val, Encoding.UTF8));
            }
            catch
            {
                throw new System.Exception("UTF-8 not supported");
            }
        }
    }
}
