/*
 * Contract for any entity that exposes a read-write Id of type TKey.
 */
namespace MovieTracker.Domain.Entities.Interfaces
{
    public interface IEntity<TKey>
    {
        TKey Id { get; set; }
    }
}
