using Microsoft.AspNetCore.Http;

namespace MovieTracker.Application.Abstraction
{
    /// <summary>
    /// Stores and removes uploaded files in server folders.
    /// </summary>
    public interface IFileUploadService
    {
        /// <summary>
        /// Returns a string the caller keeps so it can later be passed to DeleteFile.
        /// </summary>
        string FileUpload(IFormFile fileToUpload, string folderNameOnServer);
        void DeleteFile(string filePath);
    }
}
