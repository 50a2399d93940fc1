namespace MovieTracker.Domain.Entities.Interfaces
{
    /// <summary>
    /// The domain's view of a user account, implemented by the Identity user.
    /// </summary>
    public interface IUser<TKey> : IEntity<TKey>
    {
        string? UserName { get; set; }
    }
}
