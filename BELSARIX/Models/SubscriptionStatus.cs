namespace BELSARIX.Models
{
    /// <summary>
    /// The portal's answer to a subscription request or status query.
    /// </summary>
    public class SubscriptionStatus
    {
        public bool Success { get; set; }
        public string Reason { get; set; }
        public bool HasEmailSubscription { get; set; }
        public bool HasSmsSubscription { get; set; }
    }

    public class NameValuePair
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public enum Platform
    {
        Android,
        iOS
    }
}
