namespace MovieTracker.Infrastructure.DTO.Tmdb
{
    /// <summary>
    /// One episode of a season; air_date is the date as text.
    /// </summary>
    public class TmdbEpisodeDto
    {
        public int episode_number { get; set; }
        public string? name { get; set; }
        public string? overview { get; set; }
        public string? air_date { get; set; }
    }
}
