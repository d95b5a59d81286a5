// Stand-in for the Plugin.FilePicker plugin: lets the user pick a file.
using System.Threading.Tasks;

namespace Plugin.FilePicker.Abstractions
{
    public interface IFilePicker
    {
        Task<FileData> PickFile();
    }
}
