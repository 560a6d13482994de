/*
 * Exposes the running Platform, Android or iOS, and a detail string.
 */
using BELSARIX.Models;

namespace BELSARIX.Services
{
    public interface IPlatformProperties
    {
        Platform Platform { get; }
        string PlatformDetail { get; }
    }
}
