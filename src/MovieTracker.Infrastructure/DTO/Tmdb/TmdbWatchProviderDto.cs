using System.Text.Json.Serialization;

namespace MovieTracker.Infrastructure.DTO.Tmdb
{
    /// <summary>
    /// Property names are lower case with underscores to match the JSON fields directly.
    /// </summary>
    public class TmdbWatchProviderDto
    {
        // The URL path to the provider's logo image (relative to TMDB images base URL).
        public string logo_path { get; set; }

        // The human-readable name of the streaming service (e.g. "Netflix").
    
        public string provider_name { get; set; }
    }
}
