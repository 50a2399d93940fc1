namespace MovieTracker.Infrastructure.DTO.Tmdb
{
    /// <summary>
    /// A person's details; birthday is the date as text.
    /// </summary>
    public class TmdbActorDetailsDto
    {
        public int id { get; set; }
        public string? name { get; set; }
        public string? biography { get; set; }
        public string? birthday { get; set; }
        public string? place_of_birth { get; set; }
        public string? profile_path { get; set; }
    }
}
