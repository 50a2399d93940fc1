namespace MovieTracker.Infrastructure.DTO.Tmdb
{
    /// <summary>
    /// One video entry. Key only has meaning together with Site.
    /// </summary>
    public class TmdbVideoDto
    {
        public string Key { get; set; } // e.g., YouTube ID
        public string Site { get; set; } // e.g., "YouTube"
        public string Type { get; set; } // e.g., "Trailer", "Teaser"
    }
}
