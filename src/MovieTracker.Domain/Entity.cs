/*
 * Base class that gives each entity an Id of the chosen key type.
 */
using MovieTracker.Domain.Entities.Interfaces;

namespace MovieTracker.Domain.Entities
{
    public class Entity<TKey> : IEntity<TKey>
    {
        public TKey Id { get; set; }
    }
}
