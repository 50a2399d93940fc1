using System.Collections.Generic;

namespace MovieTracker.Infrastructure.DTO.Tmdb
{
    /// <summary>
    /// One series of a list or search page; names match the JSON fields.
    /// </summary>
    public class TmdbTvSeriesDto
    {
        public int id { get; set; }
        public string? name { get; set; }
        public string? overview { get; set; }
        public string? first_air_date { get; set; }
        public string? poster_path { get; set; }
        public List<int>? genre_ids { get; set; }
        public decimal? vote_average { get; set; }
    }
}
