namespace MovieTracker.Application.ViewModels
{
    /// <summary>
    /// One series card of the series page; Id is the API id.
    /// </summary>
    public class TvSeriesViewModel
    {
        public int Id { get; set; }
        public string? Name { get; set; }
        public string? GenreIds { get; set; }
        public DateTime? ReleaseDate { get; set; }
        public bool IsWatchlisted { get; set; }
        public string? MainPath { get; set; }
        public string? PosterPath { get; set; }
        public decimal TmdbScore { get; set; }
    }
}
