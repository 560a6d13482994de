using System;

namespace BELSARIX.Infrastructure
{
    /// <summary>
    /// A known answer of the voter portal; not sent to the error log.
    /// </summary>
    public class VoterPortalException : Exception
    {
        public VoterPortalException(string message) : base(message) { }
    }

    public class NotLiveException : VoterPortalException
    {
        public NotLiveException() : base("The voter portal is not live") { }
    }

    /// <summary>
    /// The message is shown to the user; an inner exception means a failure worth logging.
    /// </summary>
    public class PushException : Exception
    {
        public PushException(string message, Exception innerException = null) : base(message, innerException) { }
    }
}
