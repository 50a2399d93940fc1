namespace MovieTracker.Domain.Entities
{
    /// <summary>
    /// One season of a TV series, with its episodes.
    /// </summary>
    public class Season : Entity<int>
    {
        public int TvSeriesId { get; set; }
        public int SeasonNumber { get; set; }
        public string? Name { get; set; }
        public string? Overview { get; set; }
        public string? PosterUrl { get; set; }
        public List<Episode> Episodes { get; set; } = new();
    }
}
