// Stand-in for Mono.Android's Java interop base types (Java.Lang.Object, Android.Runtime) used by the Droid head.
using System;

namespace Java.Lang
{
    /// <summary>Base of every Android object. Here there is no Java peer behind it.</summary>
    public class Object
    {
        public Object() { }

        // Wraps an existing Java instance on a device; there are none here.
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    public static class ResourceIdManager
    {
        // On a device this copies library resource ids into the app's Resource class. This app
        // links no Android library resources, so the ids in Resource*.Designer.cs are final.
        public static void UpdateIdValues() { }
    }
}
