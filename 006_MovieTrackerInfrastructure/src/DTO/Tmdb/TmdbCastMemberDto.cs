namespace MovieTracker.Infrastructure.DTO.Tmdb
{
    /// <summary>
    /// Only the id and name of each cast member are kept.
    /// </summary>
    public class TmdbCastMemberDto
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
