/*
 * Holds one TMDB genre entry: its numeric id and display name.
 */
namespace MovieTracker.Infrastructure.DTO.Tmdb
{
    public class TmdbGenreDto
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
