// Stand-in for the Plugin.FilePicker plugin: a picked file and its contents.
using System.IO;

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public FileData(string filePath)
        {
            FilePath = filePath;
            FileName = Path.GetFileName(filePath);
            DataArray = File.ReadAllBytes(filePath);
        }

        public string FileName { get; }
        public string FilePath { get; }
        public byte[] DataArray { get; }

        public Stream GetStream()
        {
            return new MemoryStream(DataArray);
        }
    }
}
