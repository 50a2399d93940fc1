namespace MovieTracker.Infrastructure.DTO.Tmdb
{
    /// <summary>
    /// One season as listed in the series details.
    /// </summary>
    public class TmdbSeasonDto
    {
        public int season_number { get; set; }
        public string? name { get; set; }
        public string? overview { get; set; }
        public string? poster_path { get; set; }
    }
}
