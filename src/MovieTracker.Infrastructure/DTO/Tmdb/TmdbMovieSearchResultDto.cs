/*
 * Holds one page of TMDB movie results plus page and total counts; Results starts as an empty list
 * rather than null.
 */
using System.Collections.Generic;

namespace MovieTracker.Infrastructure.DTO.Tmdb
{
    public class TmdbMovieSearchResultDto
    {
        public int Page { get; set; }
        public List<TmdbMovieDto> Results { get; set; } = new List<TmdbMovieDto>();
        public int TotalPages { get; set; }
        public int TotalResults { get; set; }
    }
}
