using Android.OS;

namespace SYSALIX.Garsarel.ATeG.Mobile.Droid
{
    /// <summary>
    /// Classe que faz a ligação do serviço com a classe principal android
    /// </summary>
    public class SincronizacaoServiceBinder : Binder
    {
        readonly SincronizacaoService service;
        public SincronizacaoServiceBinder(SincronizacaoService service)
        {
            // The binder holds the service instance so a client in the same process can reach it
            // directly through GetSincronizacaoService.
            this.service = service;
        }
        /// <summary>
        /// Obtém uma instância do serviço
        /// </summary>
        /// <returns></returns>
        public SincronizacaoService GetSincronizacaoService()
        {
            return service;
        }
    }
}
