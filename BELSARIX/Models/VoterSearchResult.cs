namespace BELSARIX.Models
{
    public class VoterSearchResult
    {
        public bool MaxResultsExceeded { get; set; }
        public int? AccessLogId { get; set; }
        public VoterSearchItem[] Voters { get; set; }
    }

    public class VoterSearchItem
    {
        public int VoterRegistrationId { get; set; }
        public string FullName { get; set; }
        public string Address { get; set; }
        public string ParishName { get; set; }
    }

    /// <summary>
    /// What is kept on the device to load the voter again at the next start.
    /// </summary>
    public class LoginKey
    {
        public int VoterRegistrationId { get; set; }
        public string FirstName { get; set; }
        public bool SearchedBoth { get; set; }
    }
}
