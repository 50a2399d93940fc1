namespace MovieTracker.Domain.Entities
{
    /// <summary>
    /// One episode of a season; AirDate is kept as the text the catalogue gives.
    /// </summary>
    public class Episode : Entity<int>
    {
        public int SeasonId { get; set; }
        public int EpisodeNumber { get; set; }
        public string? Name { get; set; }
        public string? Overview { get; set; }
        public string? AirDate { get; set; }
    }
}
