// Stand-in for VAIO Care's upload manager. The metrics server is the folder
// VCPathManager.MetricsServerPath: while it exists an upload writes the named .zip,
// holding the file, into it. The server's address is never dialled.
using System.ComponentModel.Composition;
using System.IO;
using System.IO.Compression;
using VAIOCare.Utilities.VCUtilities;

namespace VAIOCareToolkit.APIs
{
    [Export(typeof(IUploadManager))]
    public class UploadManager : IUploadManager
    {
        public bool UploadToServer(string product, string uploadFileName, string filePath, string serverUrl)
        {
            if (!Directory.Exists(VCPathManager.MetricsServerPath))
            {
                return false;
            }
            using (var zip = ZipFile.Open(Path.Combine(VCPathManager.MetricsServerPath, uploadFileName), ZipArchiveMode.Update))
            {
                zip.CreateEntryFromFile(filePath, Path.GetFileName(filePath));
            }
            return true;
        }
    }
}
