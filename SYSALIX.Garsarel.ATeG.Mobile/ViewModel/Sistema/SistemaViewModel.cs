using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Services;

namespace SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Sistema
{
    /// <summary>
    /// Reads the key/value settings of the user database for the helpers; SistemaService does the
    /// work.
    /// </summary>
    class SistemaViewModel : BaseViewModel
    {
        private SistemaService serSistema;

        public SistemaViewModel()
        {
            serSistema = new SistemaService();
        }

        /// <summary>
        /// Returns null when the key is absent.
        /// </summary>
        public SISTEMA GetItem(string chave)
        {
            return serSistema.GetItem(chave);
        }
    }
}
