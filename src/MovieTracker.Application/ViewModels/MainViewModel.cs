using MovieTracker.Domain.Entities;

namespace MovieTracker.Application.ViewModels
{
    /// <summary>
    /// A page of movies or series with the genres to filter by and the user's list marks.
    /// </summary>
    public class MainViewModel
    {
        public IEnumerable<Movie> Movies { get; set; } = new List<Movie>();
        public IEnumerable<TvSeries> TvSeries { get; set; } = new List<TvSeries>();
        public int TotalMoviesCount { get; set; }
        public string? SearchQuery { get; set; }
        public IEnumerable<GenreViewModel> Genres { get; set; } = new List<GenreViewModel>();
        public int? SelectedGenreId { get; set; }
        public List<int> UserToWatchMovieApiIds { get; set; } = new();
        public List<int> UserWatchedMovieApiIds { get; set; } = new();
        public int CurrentPage { get; set; } = 1;

        // The series page shows the same series three ways; the controller puts the user's
        // to-watch series ids into UserToWatchMovieApiIds.
        public IEnumerable<TvSeriesViewModel> NewTvSeriesViewModel => TvSeries.OrderByDescending(s => s.ReleaseDate).Select(ToCard);
        public IEnumerable<TvSeriesViewModel> PopularTvSeriesViewModel => TvSeries.Select(ToCard);
        public IEnumerable<TvSeriesViewModel> TopRatedTvSeriesViewModel => TvSeries.OrderByDescending(s => s.Rating).Select(ToCard);

        private TvSeriesViewModel ToCard(TvSeries series) => new TvSeriesViewModel
        {
            Id = series.ApiSeriesId,
            Name = series.Name,
            GenreIds = series.Genre,
            ReleaseDate = series.ReleaseDate,
            IsWatchlisted = UserToWatchMovieApiIds.Contains(series.ApiSeriesId),
            MainPath = series.PosterUrl,
            PosterPath = series.PosterUrl,
            TmdbScore = series.Rating ?? 0
        };
    }
}
