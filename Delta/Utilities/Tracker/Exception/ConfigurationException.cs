/*
 * Exception that Tracker.Create and Tracker.UpdateId throw when the setup is incomplete: a zero
 * version, a zero platform, or no instance created yet.
 */
using System;
using System.Runtime.Serialization;

namespace Delta.Utilities.Tracker.Exception
{
    /// <summary>
    /// This class is used when user does not configure environments properly.
    /// </summary>
    [Serializable]
    public class ConfigurationException : System.Exception
    {
        public ConfigurationException()
            :base()
        {
        }

        public ConfigurationException(string message)
            : base(message)
        {
        }

        public ConfigurationException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor; it calls the parameterless base constructor and reads
        /// nothing from info or context.
        /// </summary>
        protected ConfigurationException(SerializationInfo info, StreamingContext context)
        {
        }
    }
}
