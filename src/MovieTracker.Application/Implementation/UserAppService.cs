/*
 * Works directly on the Users set of MovieTrackerDbContext to list, delete, update and read user
 * records. Update finds the user by UserName, copies the profile fields, optionally stores a new
 * image through IFileUploadService, and removes the replaced file only once the save has gone
 * through. GetProfileByIdAsync maps a record back to a ProfileViewModel.
 */
using Microsoft.EntityFrameworkCore;
using MovieTracker.Application.Abstraction;
using MovieTracker.Application.ViewModels;
using MovieTracker.Infrastructure.Database;
using MovieTracker.Infrastructure.Identity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace MovieTracker.Application.Implementation
{
    public class UserAppService : IUserAppService
    {
        private readonly MovieTrackerDbContext _context;
        private readonly IFileUploadService _fileUploadService;

        public UserAppService(MovieTrackerDbContext context, IFileUploadService fileUploadService)
        {
            _context = context;
            _fileUploadService = fileUploadService;
        }

        public async Task<IList<User>> SelectAsync()
        {
            return await _context.Users.ToListAsync();
        }

        /// <summary>
        /// Runs synchronously and returns false when no user has the id; otherwise it removes the
        /// user and saves at once, so true means the delete was committed.
        /// </summary>
        public bool Delete(int id)
        {
            bool result = false;

            var item = _context.Users.FirstOrDefault(u => u.Id == id);

            if (item != null)
            {
                _context.Users.Remove(item);
                _context.SaveChanges();

                result = true;
            }

            return result;
        }

        public async Task Update(ProfileViewModel model)
        {
            // The user is matched by the UserName in the model rather than by id, so the user name
            // itself cannot be changed through this method, and an unknown name throws
            // KeyNotFoundException.
            var existingUser = await _context.Users.FirstOrDefaultAsync(u => u.UserName == model.UserName);

            if (existingUser == null)
            {
                throw new KeyNotFoundException($"User with UserName {model.UserName} not found.");
            }

            existingUser.FirstName = model.FirstName;
            existingUser.LastName = model.LastName;
            existingUser.Email = model.Email;
            existingUser.PhoneNumber = model.PhoneNumber;

            // Captured before the upload overwrites the path. When no new image is given, the path
            // stays the same and the later delete check skips it.
            string? oldImagePath = existingUser.ProfileImagePath;
            if (model.NewProfileImage != null)
            {
                existingUser.ProfileImagePath = _fileUploadService.FileUpload(model.NewProfileImage, "profileImages");
            }

            await _context.SaveChangesAsync();
            // The old file is deleted only after the save, so a failed upload or save keeps it.
            if (!string.IsNullOrEmpty(oldImagePath) && oldImagePath != existingUser.ProfileImagePath)
            {
                _fileUploadService.DeleteFile(oldImagePath);
            }
        }



        public async Task<ProfileViewModel> GetProfileByIdAsync(int id)
        {
            // Find the user by ID
            var user = await _context.Users.FindAsync(id);
            // Callers get null for an unknown id. FindAsync looks among tracked entities before
            // querying the database.
            if (user == null) return null;

            // Map the user entity to a ProfileViewModel
            return new ProfileViewModel
            {
                UserName = user.UserName,
                Email = user.Email,
                FirstName = user.FirstName,
                LastName = user.LastName,
                PhoneNumber = user.PhoneNumber,
                ProfileImagePath = user.ProfileImagePath
            };
        }
    }
}
