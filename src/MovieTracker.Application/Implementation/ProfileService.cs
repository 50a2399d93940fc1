/*
 * Builds profile view models for the signed-in user, for a user found by user name or for a user
 * found by id, and saves profile edits. Each method first resolves the user through the security
 * service and returns null, or a failed result, when no user is found. The by-id path also queries
 * ratings directly through the database context, with their movie and series loaded. It fills the
 * to-watch and watched lists from the movie and series services only when the user's visibility
 * flags allow it. Updates copy the edited fields, optionally upload a new image, save through the
 * security service, and only then remove the replaced image file.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using MovieTracker.Application.Abstraction;
using MovieTracker.Application.ViewModels;
using MovieTracker.Domain.Entities;
using MovieTracker.Infrastructure.Database;
using MovieTracker.Infrastructure.Identity;
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace MovieTracker.Application.Implementation
{
    public class ProfileService : IProfileService
    {
        private readonly ISecurityService _securityService;
        private readonly IFileUploadService _fileUploadService;
        private readonly IMovieService _movieService;
        private readonly ISeriesServis _seriesService;
        /// <summary>
        /// The context is read only by GetProfileByUserIdAsync, to load the user's ratings; all
        /// user reads and writes go through the security service.
        /// </summary>
        private readonly MovieTrackerDbContext _context; 

        public ProfileService(ISecurityService securityService,
            IFileUploadService fileUploadService,
            IMovieService movieService,
            ISeriesServis seriesService,
            MovieTrackerDbContext context) 
        {
            _securityService = securityService;
            _fileUploadService = fileUploadService;
            _movieService = movieService;
            _seriesService = seriesService;
            _context = context;
        }

        /// <summary>
        /// Resolves the user behind the principal's claims and returns null when there is none, so
        /// callers must handle a missing profile.
        /// </summary>
        public async Task<ProfileViewModel> GetProfileAsync(ClaimsPrincipal principal)
        {
            User user = await _securityService.GetCurrentUser(principal);

            if (user == null)
            {
                return null;
            }

            // The mapping leaves out phone number, visibility flags, ratings and lists; those are
            // filled only by GetProfileByUserIdAsync.
            ProfileViewModel viewModel = new ProfileViewModel
            {
                UserName = user.UserName,
                Email = user.Email,
                FirstName = user.FirstName,
                LastName = user.LastName,
                ProfileImagePath = user.ProfileImagePath,
                JoinedDate = user.CreatedDate
            };

            return viewModel;
        }

        /// <summary>
        /// Returns an IdentityResult in every case, so a missing user shows up as a failed result
        /// with one error rather than as an exception.
        /// </summary>
        public async Task<IdentityResult> UpdateProfileAsync(ProfileViewModel model, ClaimsPrincipal principal)
        {
            User user = await _securityService.GetCurrentUser(principal);

            if (user == null)
            {
                return IdentityResult.Failed(new IdentityError { Description = "User not found." });
            }
            // These values are copied as given, so an empty or null field in the model overwrites
            // the stored value.
            user.Email = model.Email;
            user.FirstName = model.FirstName;
            user.LastName = model.LastName;

            // The current path is captured before it may be replaced, so it can be compared with
            // the new path after saving.
            string? oldImagePath = user.ProfileImagePath;
            // A file of zero length counts as no upload, and the existing image path is kept.
            if (model.NewProfileImage != null && model.NewProfileImage.Length > 0)
            {
                var newImagePath = _fileUploadService.FileUpload(model.NewProfileImage, "profileImages");
                user.ProfileImagePath = newImagePath;
            }

            // Whether the old image is deleted depends on this result.
            var result = await _securityService.UpdateUserAsync(user);
            // The old file is deleted only once the new path is stored, so a failed upload or save
            // keeps the previous image.
            if (result.Succeeded && !string.IsNullOrEmpty(oldImagePath) && oldImagePath != user.ProfileImagePath)
            {
                _fileUploadService.DeleteFile(oldImagePath);
            }
            return result;
        }

        /// <summary>
        /// Uses the same mapping as GetProfileAsync, but the lookup is by user name instead of by
        /// claims.
        /// </summary>
        public async Task<ProfileViewModel> GetProfileByUserNameAsync(string userName)
        {
            User userByName = await _securityService.FindUserByUsername(userName);

            if (userByName == null)
            {
                return null;
            }

            return new ProfileViewModel
            {
                UserName = userByName.UserName,
                Email = userByName.Email,
                FirstName = userByName.FirstName,
                LastName = userByName.LastName,
                JoinedDate = userByName.CreatedDate,
                ProfileImagePath = userByName.ProfileImagePath
            };
        }

        public async Task<ProfileViewModel> GetProfileByUserIdAsync(string userId)
        {
            var user = await _securityService.FindUserByUserId(userId);

            if (user == null)
            {
                return null;
            }
            // This runs only after the lookup has found a user; int.Parse throws FormatException
            // if the id string is not numeric.
            int parsedUserId = int.Parse(userId);
            // Ratings are loaded whatever the visibility flags say, with both navigations
            // included, so each rating carries whichever of Movie or TvSeries it refers to.
            var userRatings = await _context.Ratings
       .Where(r => r.UserId == parsedUserId)
       .Include(r => r.Movie)
       .Include(r => r.TvSeries)
       .ToListAsync();

            // A null phone number becomes an empty string; the list properties are left unset here
            // and filled below only if allowed.
            var profile = new ProfileViewModel
            {
                UserId=userId,
                UserName = user.UserName,
                Email = user.Email,
                FirstName = user.FirstName,
                LastName = user.LastName,
                ProfileImagePath = user.ProfileImagePath,
                JoinedDate = user.CreatedDate,
                PhoneNumber = user.PhoneNumber ?? string.Empty,
                WatchedListIsPublic = user.IsWatchedListPublic,
                ToWatchListIsPublic = user.IsToWatchListPublic,
                Ratings = userRatings
            };
            // The to-watch lists are requested only when the user has made them public; otherwise
            // the properties keep the view model's default.
            if (user.IsToWatchListPublic)
            {
                var toWatchMovies = await _movieService.GetToWatchList(parsedUserId);
                var toWatchSeries = await _seriesService.GetToWatchSeriesList(parsedUserId);

                profile.ToWatchMovies = toWatchMovies;
                profile.ToWatchSeries = toWatchSeries;
            }

            // The watched lists follow the same rule, using their own separate flag, so one list
            // can be public while the other stays hidden.
            if (user.IsWatchedListPublic)
            {
               var watchedMovies = await _movieService.GetWatchedList(parsedUserId);
               var watchedSeries = await _seriesService.GetWatchedSeriesList(parsedUserId);

                profile.WatchedMovies = watchedMovies;
                profile.WatchedSeries = watchedSeries;
            }


            return profile;
        }



    }
}
