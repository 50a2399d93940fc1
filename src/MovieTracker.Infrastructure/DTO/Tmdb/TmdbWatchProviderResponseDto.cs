using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace MovieTracker.Infrastructure.DTO.Tmdb
{
    /// <summary>
    /// Starts as an empty dictionary, so a lookup for an absent region finds nothing instead of
    /// failing on null.
    /// </summary>
    public class TmdbWatchProviderResponseDto
    {
        // Dictionary keyed by country/region code (e.g. "US", "GB"), value is the watch providers for that region.

        public Dictionary<string, TmdbCountryWatchProviderDto> Results { get; set; } = new Dictionary<string, TmdbCountryWatchProviderDto>();
    }
}
