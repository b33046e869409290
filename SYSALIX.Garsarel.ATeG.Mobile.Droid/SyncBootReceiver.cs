/*
 * Declares an enabled, non-exported broadcast receiver filtered on the connectivity-change action,
 * with a public constructor and a handle-wrapping constructor.
 */
using Android.App;
using Android.Content;
using Android.Runtime;

namespace SYSALIX.Garsarel.ATeG.Mobile.Droid
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    [IntentFilter(new[] { Android.Net.ConnectivityManager.ConnectivityAction })]
    public class SyncBootReceiver : BroadcastReceiver
    {
        public SyncBootReceiver()
        {
        }

        // Xamarin.Android calls this when it wraps an existing Java instance.
        protected SyncBootReceiver(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnReceive(Context context, Intent intent)
        {
        }
    }
}
