/*
 * Defines the Entity Framework Core database context, with ASP.NET Core Identity tables keyed by
 * int for the User and Role types, plus sets for the movie-tracking entities. When EF builds the
 * model it first applies Identity's own configuration, then seeds two roles, an admin user whose
 * password comes from configuration, and that admin's role links. It also ties ratings and user
 * movie lists to their owning user, so deleting a user removes them.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using MovieTracker.Domain.Entities;
using MovieTracker.Infrastructure.Database.Seeding;
using MovieTracker.Infrastructure.Identity;


namespace MovieTracker.Infrastructure.Database
{
    public class MovieTrackerDbContext : IdentityDbContext<User, Role, int>
    {
        // ===== DbSets =====
        public DbSet<Movie> Movies { get; set; }
        public DbSet<Rating> Ratings { get; set; }
        public DbSet<TvSeries> TvSeries { get; set; }
        public DbSet<Season> Seasons { get; set; }
        public DbSet<Episode> Episodes { get; set; }
        public DbSet<Actor> Actors { get; set; }
        public DbSet<MovieActor> MovieActors { get; set; }
        public DbSet<TvSeriesActor> TSeriesActors { get; set; }
        public DbSet<UserMovieList> UserMovieLists { get; set; }
        public DbSet<SeedHistory> SeedHistories { get; set; }


        /// <summary>
        /// Read only in OnModelCreating, to supply the seeded admin's password from the
        /// Seed:AdminPassword key.
        /// </summary>
        private readonly IConfiguration _configuration;

        public MovieTrackerDbContext(DbContextOptions<MovieTrackerDbContext> options, IConfiguration configuration)
            : base(options) { _configuration = configuration; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // ===== Seeding =====
            base.OnModelCreating(modelBuilder);

            // Rows passed to HasData need fixed keys, because EF compares them when generating
            // migrations; values that changed between builds would produce spurious updates.
            RolesInit rolesInit = new();
            modelBuilder.Entity<Role>().HasData(rolesInit.GetRoles());

            UserInit userInit = new();
            User admin = userInit.GetAdmin(_configuration["Seed:AdminPassword"]!);
            modelBuilder.Entity<User>().HasData(admin);

            UserRolesInit userRolesInit = new();
            var roles = userRolesInit.GetRolesForAdmin();
            modelBuilder.Entity<IdentityUserRole<int>>().HasData(roles);

            // The cast to User points the navigation at the concrete Identity user type;
            // WithMany() with no argument means User has no ratings collection, and Cascade
            // deletes a user's ratings along with the user.
            modelBuilder.Entity<Rating>()
                .HasOne(r => (User)r.User)
                .WithMany()
                .HasForeignKey(r => r.UserId)
                .OnDelete(DeleteBehavior.Cascade);

            // The same mapping applies to list entries: each belongs to one user and is deleted
            // with that user.
            modelBuilder.Entity<UserMovieList>()
                .HasOne(m => (User)m.User)
                .WithMany()
                .HasForeignKey(m => m.UserId)
                .OnDelete(DeleteBehavior.Cascade);
        }
    }
}
