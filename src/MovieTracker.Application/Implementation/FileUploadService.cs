/*
 * Saves an upload into a folder under the web root, creating the folder if needed, under a fresh
 * Guid name that keeps only the original extension. It returns a site-relative path such as
 * "/images/{guid}.png", and DeleteFile takes that same path back.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using MovieTracker.Application.Abstraction;

namespace MovieTracker.Application.Implementation
{
    /// <summary>
    /// Stores uploaded files under wwwroot with fresh names and hands back their web paths.
    /// </summary>
    public class FileUploadService : IFileUploadService
    {
        private readonly string _rootPath;

        public FileUploadService(IWebHostEnvironment environment)
        {
            _rootPath = environment.WebRootPath;
        }

        public string FileUpload(IFormFile fileToUpload, string folderNameOnServer)
        {
            string folder = Path.Combine(_rootPath, folderNameOnServer);
            Directory.CreateDirectory(folder);

            string fileName = Guid.NewGuid() + Path.GetExtension(fileToUpload.FileName);
            using (var stream = new FileStream(Path.Combine(folder, fileName), FileMode.Create))
            {
                fileToUpload.CopyTo(stream);
            }

            return $"/{folderNameOnServer}/{fileName}";
        }

        public void DeleteFile(string filePath)
        {
            // The leading slash is trimmed because Path.Combine discards the root when its second
            // part is rooted. A missing file is ignored.
            string fullPath = Path.Combine(_rootPath, filePath.TrimStart('/'));
            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
        }
    }
}
