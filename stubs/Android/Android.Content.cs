// Stand-in for Android (Mono.Android/AndroidX/Firebase/Xamarin.Forms.Platform.Android): contexts and intents.
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;

namespace Android.Content
{
    public abstract class Context
    {
        public const string NotificationService = "notification";

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual Java.IO.File FilesDir => ApplicationContext.FilesDir;

        public virtual object GetSystemService(string name) => ApplicationContext.GetSystemService(name);

        public void StartActivity(Intent intent)
        {
            // The activity is created by reflection and its OnCreate runs at once on the calling
            // thread, with a null bundle and with flags such as ClearTop ignored. Android
            // schedules the launch and runs the full lifecycle.
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            activity.PerformCreate(null);
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x04000000,
    }

    public class Intent
    {
        Bundle extras;

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Type Component { get; }

        public ActivityFlags Flags { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            (extras ??= new Bundle()).PutString(name, value);
            return this;
        }

        public Intent PutExtras(Bundle bundle)
        {
            foreach (string key in bundle.KeySet())
            {
                PutExtra(key, bundle.GetString(key));
            }
            return this;
        }

        public Intent PutExtras(Intent src)
        {
            if (src.extras != null)
            {
                PutExtras(src.extras);
            }
            return this;
        }

        public string GetStringExtra(string name) => extras?.GetString(name);
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }
}

namespace Android.Content.Res
{
    public class ColorStateList
    {
        ColorStateList(Android.Graphics.Color color)
        {
            DefaultColor = color;
        }

        public Android.Graphics.Color DefaultColor { get; }

        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(color);
    }
}
