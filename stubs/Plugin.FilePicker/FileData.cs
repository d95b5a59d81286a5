// Stand-in for the Plugin.FilePicker plugin: a picked file and its contents.
using System.IO;

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public FileData(string filePath)
        {
            DataArray = File.ReadAllBytes(filePath);
        }

        public byte[] DataArray { get; }
    }
}
