// Stand-in for Android (Mono.Android/AndroidX/Firebase/Xamarin.Forms.Platform.Android): java.io.File.
namespace Java.IO
{
    public class File
    {
        readonly string path;

        public File(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Unlike Java's getAbsolutePath, this resolves "." and ".." segments.
        /// </summary>
        public string AbsolutePath => System.IO.Path.GetFullPath(path);
    }
}
