/*
 * Registrar groups one parish's registrar offices and enumerates them directly, so it can be bound
 * or iterated as a list. Each office carries an address, optional coordinates, and contact
 * details.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BELSARIX.Models
{
    /// <summary>
    /// The registrar's offices of one parish.
    /// </summary>
    [JsonObject]
    public class Registrar : IEnumerable<RegistrarOffice>
    {
        public string ParishName { get; set; }
        public RegistrarOffice[] Offices { get; set; }

        /// <summary>
        /// Offices must be set before enumerating; the array's own enumerator is returned.
        /// </summary>
        public IEnumerator<RegistrarOffice> GetEnumerator() => ((IEnumerable<RegistrarOffice>)Offices).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class RegistrarOffice
    {
        public string Identifier { get; set; }
        public Address PhysicalAddress { get; set; }
        /// <summary>
        /// Latitude and Longitude are nullable, so an office may have no coordinates.
        /// </summary>
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public string MappingAddress { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
    }

    public class Address
    {
        public string BuildingName { get; set; }
        public string Address1 { get; set; }
        public string City { get; set; }
        public string ZipCode { get; set; }
    }
}
