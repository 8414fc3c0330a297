// Stand-in for DevExpress's ASPxUploadControl (not served here): the file a page posted, which it can save.
using System.IO;

namespace DevExpress.Web.ASPxUploadControl
{
    public class ASPxUploadControl
    {
        public UploadedFile PostedFile { get; set; }

        public bool HasFile
        {
            get { return PostedFile != null && PostedFile.FileBytes.Length > 0; }
        }

        public string FileName
        {
            get { return PostedFile.FileName; }
        }

        public void SaveAs(string path)
        {
            File.WriteAllBytes(path, PostedFile.FileBytes);
        }
    }

    public class UploadedFile
    {
        public UploadedFile(string fileName, string contentType, byte[] fileBytes)
        {
            FileName = fileName;
            ContentType = contentType;
            FileBytes = fileBytes;
        }

        public string FileName { get; private set; }

        public string ContentType { get; private set; }

        public byte[] FileBytes { get; private set; }
    }
}
