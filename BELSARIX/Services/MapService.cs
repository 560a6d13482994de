/*
 * Builds map links for a Location from the most precise data it has: coordinates when Latitude is
 * set, otherwise MappingAddress, otherwise Address1 plus City, with ",LA" appended to addresses.
 * GetDirectionsUrl returns absolute Google Maps URLs. GetImageRequestPath returns a relative
 * LocationImage path whose marker color shows which case applied: blue for coordinates, green for
 * the mapping address, red for the street address.
 */
using BELSARIX.Models;
using System;
using System.Net;
using Xamarin.Forms;

namespace BELSARIX.Services
{
    public class MapService : IMapService
    {
        
        public Uri GetDirectionsUrl(Location location)
        {
            string query;
            if (location.Latitude.HasValue)
                query = $"https://maps.google.com/?q={location.Latitude},{location.Longitude}";
            else if (!string.IsNullOrWhiteSpace(location.MappingAddress))
                query = $"https://maps.google.com/maps?f=d&source=s_d&saddr=&daddr={WebUtility.UrlEncode(location.MappingAddress)},LA&hl=en&ie=UTF8&zoom=13";
            else
                query = $"https://maps.google.com/maps?f=d&source=s_d&saddr=&daddr={WebUtility.UrlEncode(location.Address1)},{location.City},LA&hl=en&ie=UTF8&zoom=13";

            return new Uri(query);
        }

        public string GetImageRequestPath(Location location)
        {
            string query = "?";
            if (location.Latitude.HasValue)
                query += $"markers=color:blue|{location.Latitude},{location.Longitude}";
            else if (!string.IsNullOrWhiteSpace(location.MappingAddress))
                query += $"markers=color:green|{WebUtility.UrlEncode(location.MappingAddress)},LA";
            else
                query += $"markers=color:red|{WebUtility.UrlEncode(location.Address1)},{location.City},LA";

            query += "&size=700x500";
            // The whole query, including its leading "?" and the address that is already encoded,
            // is encoded again so it travels as the single mapParameters value.
            return $"LocationImage?mapParameters={WebUtility.UrlEncode(query)}";
        }

        
    }
}
