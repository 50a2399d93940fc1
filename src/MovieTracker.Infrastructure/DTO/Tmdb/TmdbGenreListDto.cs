namespace MovieTracker.Infrastructure.DTO.Tmdb
{
    using System.Collections.Generic;

    /// <summary>
    /// Genres stays null if the response omits it.
    /// </summary>
    public class TmdbGenreListDto
    {
        // The list of genre objects returned by TMDB's genre endpoint
        public List<TmdbGenreDto> Genres { get; set; }
    }
}
