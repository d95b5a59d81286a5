// Stand-in for Android (Mono.Android/AndroidX/Firebase/Xamarin.Forms.Platform.Android): bundles of string values.
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle
    {
        /// <summary>
        /// Only string values are held, unlike Android's Bundle.
        /// </summary>
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public void PutString(string key, string value)
        {
            values[key] = value;
        }

        public string GetString(string key) => values.TryGetValue(key, out string value) ? value : null;

        public ICollection<string> KeySet() => values.Keys;
    }
}
