using System.Collections.Generic;

namespace MovieTracker.Infrastructure.DTO.Tmdb
{
    /// <summary>
    /// A series' details with its list of seasons (without episodes).
    /// </summary>
    public class TmdbSeriesDetailDto
    {
        public int id { get; set; }
        public string? name { get; set; }
        public string? overview { get; set; }
        public string? first_air_date { get; set; }
        public string? poster_path { get; set; }
        public decimal? vote_average { get; set; }
        public List<TmdbGenreDto>? genres { get; set; }
        public List<TmdbSeasonDto>? seasons { get; set; }
    }
}
