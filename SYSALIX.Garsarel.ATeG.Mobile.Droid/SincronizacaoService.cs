using Android.App;
using Android.Content;

namespace SYSALIX.Garsarel.ATeG.Mobile.Droid
{
    [Service]
    public class SincronizacaoService : Service
    {
        SincronizacaoServiceBinder binder;
        /// <summary>
        /// Invoca um serviço em segundo plano para a sincronização de dados 
        /// </summary>
        /// <param name="intent"></param>
        /// <returns></returns>
        public override Android.OS.IBinder OnBind(Intent intent)
        {
            // Each bind creates a fresh binder and overwrites the field, so only the last binder
            // handed out is kept here.
            binder = new SincronizacaoServiceBinder(this);
            return binder;
        }
    }
}
