using Android.Content;
using Android.OS;
using Java.Lang;

namespace SYSALIX.Garsarel.ATeG.Mobile.Droid
{
    /// <summary>
    /// Implementa a interface android IServiceConnection para criar uma execução em segundo plano 
    /// para a efetivação da sincronização de dados
    /// </summary>
    class SyncServiceConnection : Java.Lang.Object, IServiceConnection
    {
        MainActivity mainActivity;

        public SyncServiceConnection(MainActivity mainActivity)
        {
            this.mainActivity = mainActivity;
        }
        /// <summary>
        /// Inicializa o processo de sincronização de dados
        /// </summary>
        /// <param name="name"></param>
        /// <param name="service"></param>
        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            // The cast only succeeds when the service runs in this process; a binder of another
            // type leaves isBound unchanged.
            if (service is SincronizacaoServiceBinder binderObj)
            {
                // The binder goes in a static field, shared by all MainActivity instances, while
                // isBound is set on this activity only.
                MainActivity.binder = binderObj;
                mainActivity.isBound = true;
            }
        }
        /// <summary>
        /// Deve ser usada para destruir alguma conexão
        /// </summary>
        /// <param name="name"></param>
        public void OnServiceDisconnected(ComponentName name)
        {
            // Called when the service process dies unexpectedly, not on a normal unbind; the
            // static binder is left as it was.
            mainActivity.isBound = false;
        }
    }
}
