/*
 * General tracker exception that offers the standard message and inner-exception constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Delta.Utilities.Tracker.Exception
{
    /// <summary>
    /// This is general tracker exception.
    /// </summary>
    [Serializable]
    public class TrackerException : System.Exception
    {
        public TrackerException()
            :base()
        {
        }

        public TrackerException(string message)
            : base(message)
        {
        }

        public TrackerException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor; it reads nothing from info or context and calls the
        /// parameterless base constructor.
        /// </summary>
        protected TrackerException(SerializationInfo info, StreamingContext context)
        {
        }
    }
}
