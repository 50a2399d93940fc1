using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace MovieTracker.Infrastructure.DTO.Tmdb
{
    /// <summary>
    /// One movie of a list page; PascalCase names are mapped to the JSON fields.
    /// </summary>
    public class TmdbMovieDto
    {
        public int Id { get; set; }
        public string? Title { get; set; }
        public string? Overview { get; set; }

        [JsonPropertyName("release_date")]
        public string? ReleaseDate { get; set; }

        public string? poster_path { get; set; }

        [JsonPropertyName("genre_ids")]
        public List<int>? GenreIds { get; set; }

        [JsonPropertyName("vote_average")]
        public decimal? VoteAverage { get; set; }

        public int? Runtime { get; set; }
    }
}
