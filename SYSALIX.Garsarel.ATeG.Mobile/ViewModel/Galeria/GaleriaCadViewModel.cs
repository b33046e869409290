using SYSALIX.Garsarel.ATeG.Mobile.Api;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using System.Threading.Tasks;

namespace SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Galeria
{
    /// <summary>
    /// Renames, deletes and downloads one photo of a visit.
    /// </summary>
    class GaleriaCadViewModel : BaseViewModel
    {
        private GaleriaService serGaleria;

        public GaleriaCadViewModel()
        {
            serGaleria = new GaleriaService();
        }

        /// <summary>
        /// Counts the photos of the row's visit that are not deleted and not yet classified.
        /// </summary>
        public int ResultTotalItens(ARQUIVO_VISITA item)
        {
            return serGaleria.ResultTotalItens(item.COD_VISITA);
        }

        /// <summary>
        /// The service stamps DAT_ALTERACAO, so the new caption is sent on the next sync.
        /// </summary>
        public async Task UptItem(ARQUIVO_VISITA item)
        {
            await serGaleria.UptItemAsync(item);
        }

        /// <summary>
        /// A photo never synchronised of a visit without check-out is removed; otherwise it is
        /// marked deleted so the deletion can be sent.
        /// </summary>
        public async Task<bool> DltItem(ARQUIVO_VISITA item)
        {
            return await serGaleria.DltItemAsync(item);
        }

        /// <summary>
        /// Fetches the picture of a synchronised photo from the server and keeps it in BASE64.
        /// The row is saved with SetArquivoDownload, which leaves DAT_ALTERACAO and
        /// DAT_SINCRONIZACAO as they are, so a download is not sent back up. Returns null when the
        /// server answers without a picture; network errors reach the caller as exceptions.
        /// </summary>
        public async Task<ARQUIVO_VISITA> DownloadPhoto(ARQUIVO_VISITA item)
        {
            var result = await AtegWebClient.GetFoto(item.ROWID);

            if (result == null || !result.Success || string.IsNullOrEmpty(result.Data))
                return null;

            item.BASE64 = result.Data;
            await serGaleria.SetArquivoDownload(item);

            return item;
        }
    }
}
