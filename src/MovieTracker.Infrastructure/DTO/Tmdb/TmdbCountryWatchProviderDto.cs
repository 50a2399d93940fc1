using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace MovieTracker.Infrastructure.DTO.Tmdb
{
    /// <summary>
    /// Providers for one country or region. Flatrate is null when the response omits it.
    /// </summary>
    public class TmdbCountryWatchProviderDto
    {
        // The list of flatrate (subscription) providers for this country/region.
        public List<TmdbWatchProviderDto> Flatrate { get; set; }
    }
}
