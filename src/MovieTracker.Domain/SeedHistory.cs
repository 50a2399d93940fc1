/*
 * Records the time of the last data seeding in LastSeeded.
 */
namespace MovieTracker.Domain.Entities
{
    public class SeedHistory:Entity<int>
    {
        public DateTime LastSeeded { get; set; }
    }
}
