using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Galeria
{
    /// <summary>
    /// Photo grid of one visit. A photo synchronised down from the server has no BASE64 until it
    /// is downloaded, so its cell shows the download image instead (didNotImage).
    /// </summary>
    class GaleriaViewModel : BaseViewModel
    {
        public ObservableCollection<vwArquivoVisita> Galerias { get; }
        public Command ListarTodosCommand { get; set; }
        private GaleriaService serGaleria;
        private VISITA Registro;

        private bool _lblVisible;
        /// <summary>
        /// Shows the "Nenhum registro encontrado!" label; always the opposite of lstVisible.
        /// </summary>
        public bool lblVisible
        {
            get
            {
                return _lblVisible;
            }
            set
            {
                SetProperty(ref _lblVisible, value);
            }
        }

        private bool _lstVisible;
        public bool lstVisible
        {
            get
            {
                return _lstVisible;
            }
            set
            {
                SetProperty(ref _lstVisible, value);
            }
        }

        public GaleriaViewModel(VISITA item)
        {
            serGaleria = new GaleriaService();
            Registro = item;
            Galerias = new ObservableCollection<vwArquivoVisita>();
            ListarTodosCommand = new Command(async () => await ListarTodos());

            lblVisible = true;
            lstVisible = false;
        }

        /// <summary>
        /// Reloads the visit's photos that are not deleted, newest first. A second refresh while
        /// one is loading returns at once. Exceptions are swallowed and IsBusy is reset on exit.
        /// </summary>
        public async Task ListarTodos()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                Galerias.Clear();
                var arquivos = await serGaleria.GetItemsAsync(Registro.ROWID);

                foreach (var item in arquivos)
                {
                    bool temImagem = !string.IsNullOrEmpty(item.BASE64);

                    Galerias.Add(new vwArquivoVisita
                    {
                        ROWID = item.ROWID,
                        COD_ARQUIVO_VISITA = item.COD_ARQUIVO_VISITA,
                        COD_VISITA = item.COD_VISITA,
                        COD_TIPO_ARQUIVO_VISITA = item.COD_TIPO_ARQUIVO_VISITA,
                        NOM_ARQUIVO = item.NOM_ARQUIVO,
                        DSC_LEGENDA = item.DSC_LEGENDA,
                        DSC_PATH = item.DSC_PATH,
                        DSC_MIME_TYPE = item.DSC_MIME_TYPE,
                        BASE64 = item.BASE64,
                        NUM_LATITUDE = item.NUM_LATITUDE,
                        NUM_LONGITUDE = item.NUM_LONGITUDE,
                        NU_CLASSIFICACAO = item.NU_CLASSIFICACAO,
                        FLG_ORIGEM = item.FLG_ORIGEM,
                        DAT_INCLUSAO = item.DAT_INCLUSAO,
                        DAT_ALTERACAO = item.DAT_ALTERACAO,
                        DAT_SINCRONIZACAO = item.DAT_SINCRONIZACAO,
                        DAT_EXCLUSAO = item.DAT_EXCLUSAO,
                        didImage = temImagem,
                        didNotImage = !temImagem
                    });
                }

                lstVisible = Galerias.Count > 0;
                lblVisible = !lstVisible;
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        #region Propriedade
        public PROPRIEDADE getPropriedade(Guid? cod_propriedade)
        {
            if (cod_propriedade != null)
            {
                PropriedadeService proService = new PropriedadeService();
                return proService.GetItemById(cod_propriedade.GetValueOrDefault());
            }
            else
                return null;
        }
        #endregion

        #region Metodos
        public ARQUIVO_VISITA getArquivoVisitaByID(Guid ROWID)
        {
            return serGaleria.GetItemById(ROWID);
        }

        /// <summary>
        /// The service always gives the row a new ROWID and stamps DAT_INCLUSAO; the saved row is
        /// returned.
        /// </summary>
        public async Task<ARQUIVO_VISITA> AddItem(ARQUIVO_VISITA item)
        {
            return await serGaleria.AddItemAsync(item);
        }

        /// <summary>
        /// The service stamps DAT_ALTERACAO, so the changed photo is sent again on the next sync.
        /// </summary>
        public async Task UptItem(ARQUIVO_VISITA item)
        {
            await serGaleria.UptItemAsync(item);
        }
        #endregion
    }
}
