// Stand-in for VAIO Care's toolkit: uploads a file to a server.
namespace VAIOCareToolkit.APIs
{
    public interface IUploadManager
    {
        bool UploadToServer(string product, string uploadFileName, string filePath, string serverUrl);
    }
}
