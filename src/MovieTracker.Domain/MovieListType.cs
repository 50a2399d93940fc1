/*
 * Marks whether a list entry is still to be watched or already watched.
 */
namespace MovieTracker.Domain.Entities {
    public enum MovieListType
    {
        ToWatch,
        Watched
    }
}
