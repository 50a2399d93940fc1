/*
 * Describes a TV series by its external API id, with optional details, its seasons, and its cast
 * linked through TvSeriesActor rows.
 */
using System;
using System.Collections.Generic;


namespace MovieTracker.Domain.Entities
{
    public class TvSeries : Entity<int>
    {
        public int ApiSeriesId{ get; set; }
        public string? Name { get; set; }
        public string? Overview { get; set; }
        public DateTime? ReleaseDate { get; set; }
        public string? PosterUrl { get; set; }
        public string? Genre { get; set; }
        /// <summary>
        /// Series-level score as a nullable decimal, separate from the per-user Rating rows.
        /// </summary>
        public decimal? Rating { get; set; }

        public List<Season> Seasons { get; set; } = new();  //prazna lista
        public List<TvSeriesActor> TvSeriesActors { get; set; } = new();
    }
}
