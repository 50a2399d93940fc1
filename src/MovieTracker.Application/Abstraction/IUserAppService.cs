/*
 * Contract for administering stored users: list all, delete by integer id, update from a profile
 * view model, and load one as a profile.
 */
using MovieTracker.Application.ViewModels;
using MovieTracker.Infrastructure.Identity;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace MovieTracker.Application.Abstraction
{
    public interface IUserAppService
    {
        Task<IList<User>> SelectAsync();
        bool Delete(int id);
        Task Update(ProfileViewModel model);
        Task<ProfileViewModel> GetProfileByIdAsync(int id);
    }
}
