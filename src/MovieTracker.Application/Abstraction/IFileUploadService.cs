/*
 * Contract for saving an uploaded form file under a named server folder, and for deleting a file
 * by path.
 */
using Microsoft.AspNetCore.Http;

namespace MovieTracker.Application.Abstraction
{
    public interface IFileUploadService
    {
        string FileUpload(IFormFile fileToUpload, string folderNameOnServer);
        void DeleteFile(string filePath);
    }
}
