using System.Collections.Generic;

namespace BELSARIX.Models
{
    /// <summary>
    /// The offices that serve a voter, each with its officials.
    /// </summary>
    public class Offices : List<Office>
    {
    }

    public class Office
    {
        public string Name { get; set; }
        public Official[] Officials { get; set; }
    }

    public class Official
    {
        public string Name { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
    }
}
