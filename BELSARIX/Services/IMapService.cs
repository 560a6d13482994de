/*
 * Builds a directions Uri and an image request path for a Location.
 */
using System;
using BELSARIX.Models;

namespace BELSARIX.Services
{
    public interface IMapService
    {
        Uri GetDirectionsUrl(Location location);
        string GetImageRequestPath(Location location);
    }
}
