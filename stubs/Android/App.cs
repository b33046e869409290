// Stand-in for Mono.Android's Android.App, Android.Content and Android.OS types used by the Droid head:
// activities, services, binders and broadcast receivers run in this process, with no Android system.
using System;
using Android.Content;
using Android.OS;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public virtual Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();
    }

    public class ContextWrapper : Context { }

    public class Intent : Java.Lang.Object
    {
        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
        }

        public Type ComponentType { get; }
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context context, Type type) { }
    }

    public interface IServiceConnection
    {
        void OnServiceConnected(ComponentName name, IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }

    public enum Bind
    {
        AutoCreate = 1,
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver() { }
        protected BroadcastReceiver(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public abstract void OnReceive(Context context, Intent intent);
    }

    public sealed class ContentValues : Java.Lang.Object
    {
        readonly System.Collections.Generic.Dictionary<string, object> values = new System.Collections.Generic.Dictionary<string, object>();

        public void Put(string key, string value) => values[key] = value;
        public void Put(string key, int value) => values[key] = value;
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }
}

namespace Android.Util
{
    /// <summary>A phone-sized screen: 1080x1920 pixels at density 3 (360x640 dp).</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// On Android these come from the actual display rather than fixed defaults.
        /// </summary>
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public float Density { get; set; } = 3f;
    }
}

namespace Android.App
{
    public class Activity : ContextWrapper
    {
        /// <summary>What the system does to show an activity: create it, then OnCreate and OnStart.</summary>
        public static Activity Launch(Type activityType, Bundle savedInstanceState = null)
        {
            var activity = (Activity)System.Activator.CreateInstance(activityType);
            activity.OnCreate(savedInstanceState);
            activity.OnStart();
            return activity;
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnStart() { }

        /// <summary>
        /// Launches the new activity at once, inside this call. Android instead queues the start
        /// and creates the activity after this method has returned.
        /// </summary>
        public virtual void StartActivity(Type type)
        {
            Launch(type);
        }

        /// <summary>
        /// Makes a new service instance and calls OnServiceConnected before returning, ignoring
        /// flags. Android binds asynchronously, delivers OnServiceConnected later on the main
        /// thread, and reuses a service already running.
        /// </summary>
        public virtual bool BindService(Intent service, IServiceConnection conn, Bind flags)
        {
            var instance = (Service)System.Activator.CreateInstance(service.ComponentType);
            instance.OnCreate();
            IBinder binder = instance.OnBind(service);
            conn.OnServiceConnected(new ComponentName(this, service.ComponentType), binder);
            return true;
        }
    }

    public abstract class Service : ContextWrapper
    {
        public virtual void OnCreate() { }
        public abstract IBinder OnBind(Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }
}

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object { }

    public interface IBinder { }

    public class Binder : Java.Lang.Object, IBinder { }

    public enum BuildVersionCodes
    {
        Q = 29,
        R = 30,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always reports API 30 here, whereas Android returns the level of the device running
            /// the app.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.R;
        }
    }

    public static class Environment
    {
        public static string DirectoryPictures => "Pictures";
    }
}

namespace Android.Net
{
    public static class ConnectivityManager
    {
        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public interface IMediaColumns
        {
            public const string DisplayName = "_display_name";
            public const string MimeType = "mime_type";
            public const string RelativePath = "relative_path";
            public const string IsPending = "is_pending";
        }

        public static class MediaColumns
        {
            public const string DisplayName = IMediaColumns.DisplayName;
            public const string MimeType = IMediaColumns.MimeType;
            public const string RelativePath = IMediaColumns.RelativePath;
            public const string IsPending = IMediaColumns.IsPending;
        }
    }
}
