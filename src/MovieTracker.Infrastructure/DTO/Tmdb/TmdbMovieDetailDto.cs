using System.Collections.Generic;

namespace MovieTracker.Infrastructure.DTO.Tmdb
{
    /// <summary>
    /// A movie's details; also an item of the search results, which carry genre_ids instead of
    /// genres.
    /// </summary>
    public class TmdbMovieDetailDto
    {
        public int id { get; set; }
        public string? title { get; set; }
        public string? overview { get; set; }
        public string? release_date { get; set; }
        public string? poster_path { get; set; }
        public decimal? vote_average { get; set; }
        public int? runtime { get; set; }
        public List<TmdbGenreDto>? genres { get; set; }
        public List<int>? genre_ids { get; set; }
    }
}
