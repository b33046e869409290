using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Propriedade
{
    /// <summary>
    /// View model for the property lists. The two flags are handed to the service on every load:
    /// primeiraVisita keeps only properties never visited, todasPropriedades lists every property
    /// without the project filter.
    /// </summary>
    class PropriedadeViewModel : BaseViewModel
    {
        private PropriedadeService serPropriedade;
        private bool _primeiraVisita;
        private bool _todasPropriedades;

        public ObservableCollection<vwPROPRIEDADE> Propriedades { get; }
        public Command SearchCommand { get; set; }

        private string _keyword;
        public string Keyword
        {
            get => this._keyword;
            set
            {
                _keyword = value;
                OnPropertyChanged(nameof(Keyword));
            }
        }

        private string _qtdTotalItens;
        public string QtdTotalItens
        {
            get => this._qtdTotalItens;
            set
            {
                _qtdTotalItens = value;
                OnPropertyChanged(nameof(QtdTotalItens));
            }
        }

        public PropriedadeViewModel(bool primeiraVisita, bool todasPropriedades)
        {
            serPropriedade = new PropriedadeService();
            _primeiraVisita = primeiraVisita;
            _todasPropriedades = todasPropriedades;
            Propriedades = new ObservableCollection<vwPROPRIEDADE>();
            SearchCommand = new Command(async () => await Pesquisa());
        }

        public PROPRIEDADE getPropriedade(Guid rowid)
        {
            return serPropriedade.GetItemById(rowid);
        }

        /// <summary>
        /// Exceptions are swallowed and IsBusy is reset on every exit, including when Pesquisa
        /// calls this method.
        /// </summary>
        public async Task ListarTodos()
        {
            try
            {
                Propriedades.Clear();

                foreach (PROPRIEDADE item in await serPropriedade.GetItemsAsync("", _primeiraVisita, _todasPropriedades))
                    AddItem(item);

                SetQtdTotalItens();
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Busy requests are dropped, not queued. Null, empty and "*" list all rows; other text is
        /// trimmed and matched by the service's LIKE, which already ignores ASCII case.
        /// </summary>
        async Task Pesquisa()
        {
            try
            {
                if (IsBusy)
                    return;

                IsBusy = true;

                Propriedades.Clear();
                if (_keyword == null) _keyword = "";
                if (_keyword.Trim().Length >= 1 && _keyword != "*")
                {
                    foreach (PROPRIEDADE item in await serPropriedade.GetItemsAsync(_keyword.Trim(), _primeiraVisita, _todasPropriedades))
                        AddItem(item);

                    SetQtdTotalItens();
                }
                else
                {
                    await ListarTodos();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The list shows vwPROPRIEDADE rows: a property whose latitude is null or 0 has no
        /// location mark (the same rule the visit screen warns about), and notMarked shows the
        /// red notice in the row.
        /// </summary>
        private void AddItem(PROPRIEDADE item)
        {
            bool marcada = item.DSC_LATITUDE != null && item.DSC_LATITUDE != 0;

            Propriedades.Add(new vwPROPRIEDADE
            {
                ROWID = item.ROWID,
                DSC_NOME = item.DSC_NOME,
                NM_IMOVEL = item.NM_IMOVEL,
                NM_ATIVIDADE = item.NM_ATIVIDADE,
                DSC_LATITUDE = item.DSC_LATITUDE,
                DSC_LONGITUDE = item.DSC_LONGITUDE,
                COD_ATIVIDADE = item.COD_ATIVIDADE,
                COD_PROJETO = item.COD_PROJETO,
                COD_PRODUTOR = item.COD_PRODUTOR,
                DAT_INICIO = item.DAT_INICIO,
                DAT_TERMINO = item.DAT_TERMINO,
                DAT_INCLUSAO = item.DAT_INCLUSAO,
                DAT_ALTERACAO = item.DAT_ALTERACAO,
                DAT_SINCRONIZACAO = item.DAT_SINCRONIZACAO,
                DAT_EXCLUSAO = item.DAT_EXCLUSAO,
                Marked = marcada,
                notMarked = !marcada
            });
        }

        private void SetQtdTotalItens()
        {
            if (Propriedades.Count == 0)
                QtdTotalItens = "Nenhum registro encontrado!";
            else
                QtdTotalItens = $"{Propriedades.Count} propriedades encontradas!";
        }
    }
}
