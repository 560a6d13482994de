/*
 * Data the portal returns for one registered voter, as loaded by VoterDataService.LoadVoter:
 * identity, status, parish, registration, next election, voting locations, districts, and the
 * parish registrar. Location also formats a city, state and zip line for display.
 */
using System;

namespace BELSARIX.Models
{
    public class Voter
    {
        /// <summary>
        /// VoterDataService sends this id with every voter-specific request and stores it in the
        /// login key.
        /// </summary>
        public int VoterRegistrationId { get; set; }
        public string FirstName { get; set; }
        public string FullName { get; set; }
        public string Status { get; set; }
        public bool IsActive { get; set; }
        public string PartyName { get; set; }
        public Parish Parish { get; set; }
        public string WardPrecinct { get; set; }
        /// <summary>
        /// Nullable, so a voter record may lack a registration number or date.
        /// </summary>
        public int? RegistrationNumber { get; set; }
        public DateTime? RegistrationDate { get; set; }
        public bool MustVoteInPerson { get; set; }
        public DateTime? LastEligibleElectionDate { get; set; }
        /// <summary>
        /// Null when the portal reports no upcoming election.
        /// </summary>
        public Election NextElection { get; set; }
        public Location ElectionDayVotingLocation { get; set; }
        public Location[] EarlyVotinglocations { get; set; }
        public District[] Districts { get; set; }
        public Registrar Registrar { get; set; }
    }

    public class Parish
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class Election
    {
        public DateTime ElectionDate { get; set; }
        public string EarlyVotingPeriod { get; set; }
    }

    public class District
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class Location
    {
        public string Title { get; set; }
        public string Name { get; set; }
        public string BuildingName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string ZipCode { get; set; }
        /// <summary>
        /// The state is always LA: City "X" and ZipCode "12345" give "X, LA 12345", and a null City
        /// gives ", LA 12345".
        /// </summary>
        public string CityStateZip => $"{City}, LA {ZipCode}";
        /// <summary>
        /// Coordinates are optional; MappingAddress gives a text alternative.
        /// </summary>
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public string MappingAddress { get; set; }
        public string Phone { get; set; }
        public string DatesOpen { get; set; }
        public string ElectionType { get; set; }
        public string HoursOpen { get; set; }
        public string HoursNote { get; set; }
        public bool IsROVBusinessOffice { get; set; }
    }
}
