// Stand-in for the Plugin.FilePicker plugin: asks the device for a file and reads it.
using System;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;

namespace Plugin.FilePicker
{
    public static class CrossFilePicker
    {
        public static Func<Task<string>> ChooseFile { get; set; }

        public static IFilePicker Current { get; } = new DeviceFilePicker();

        class DeviceFilePicker : IFilePicker
        {
            public async Task<FileData> PickFile()
            {
                if (ChooseFile == null)
                    return null;

                string path = await ChooseFile();
                return path == null ? null : new FileData(path);
            }
        }
    }
}
