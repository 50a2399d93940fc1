namespace MovieTracker.Infrastructure.DTO.Tmdb
{
    /// <summary>
    /// Only the id, name and character of each cast member are kept.
    /// </summary>
    public class TmdbCastMemberDto
    {
        public int id { get; set; }
        public string name { get; set; }
        public string character { get; set; }
    }
}
