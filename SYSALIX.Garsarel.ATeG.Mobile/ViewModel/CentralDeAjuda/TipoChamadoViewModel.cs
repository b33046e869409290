/*
 * Lists, searches and edits help-centre ticket types for a bound view. Both load paths empty
 * TiposChamado and refill it from one TipoChamadoService, then write a count message to
 * QtdTotalItens. SearchCommand runs Pesquisa, which does nothing while IsBusy is set. It searches
 * by the trimmed, lowercased Keyword, or falls back to ListarTodos for an empty, null or "*"
 * keyword. An empty store is shown as empty, with no seeding here. Records are fetched by Guid and
 * saved with DAT_ALTERACAO set to the current time.
 */
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.ViewModel.CentralDeAjuda
{
    class TipoChamadoViewModel : BaseViewModel
    {
        private TipoChamadoService serTiposChamado;

        /// <summary>
        /// Created once in the constructor and only cleared and refilled after that, so bindings
        /// stay attached.
        /// </summary>
        public ObservableCollection<TIPO_CHAMADO> TiposChamado { get; }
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

        public TipoChamadoViewModel()
        {
            serTiposChamado = new TipoChamadoService();
            TiposChamado = new ObservableCollection<TIPO_CHAMADO>();
            SearchCommand = new Command(async () => await Pesquisa());
        }

        /// <summary>
        /// Looks up by Guid row id rather than by COD_TIPO_CHAMADO.
        /// </summary>
        public TIPO_CHAMADO getTipoChamado(Guid rowid)
        {
            return serTiposChamado.GetItemById(rowid);
        }

        /// <summary>
        /// Exceptions are shown to the user and IsBusy is reset on every exit, including when Pesquisa
        /// calls this method.
        /// </summary>
        public async Task ListarTodos()
        {
            try
            {
                // Emptied first, so if the service throws, the catch counts zero rows.
                TiposChamado.Clear();

                foreach (TIPO_CHAMADO item in await serTiposChamado.GetItemsAsync())
                    AddItem(item);

                SetQtdTotalItens();
            }
            catch (Exception ex)
            {
                // The count matches what is left in the list, and the failure is shown.
                SetQtdTotalItens();
                ToastMessage.DangerAlert(ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task Pesquisa()
        {
            try
            {
                if (IsBusy)
                    return;

                IsBusy = true;

                TiposChamado.Clear();
                if (_keyword == null) _keyword = "";
                // Example: "  Erro " passes the length test and is sent as "erro". Exactly "*" or
                // an empty keyword list everything.
                if (_keyword.Length >= 1 && _keyword != "*")
                {
                    foreach (TIPO_CHAMADO item in await serTiposChamado.GetItemsAsync(_keyword.Trim().ToLower()))
                        AddItem(item);

                    SetQtdTotalItens();
                }
                else if (_keyword == "*")
                {
                    await ListarTodos();
                }
                else
                {
                    await ListarTodos();
                }
            }
            catch (Exception ex)
            {
                // The count matches what is left in the list, and the failure is shown.
                SetQtdTotalItens();
                ToastMessage.DangerAlert(ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void AddItem(TIPO_CHAMADO item)
        {
            TiposChamado.Add(item);
        }

        /// <summary>
        /// Seven rows give "7 tipos de chamado encontrados!". Zero rows give "Nenhum registro
        /// encontrado!".
        /// </summary>
        private void SetQtdTotalItens()
        {
            if (TiposChamado.Count == 0)
                QtdTotalItens = "Nenhum registro encontrado!";
            else
                QtdTotalItens = $"{TiposChamado.Count} tipos de chamado encontrados!";
        }

        /// <summary>
        /// The caller's object receives the new DAT_ALTERACAO before the save.
        /// </summary>
        public void UptItem(TIPO_CHAMADO item)
        {
            item.DAT_ALTERACAO = Utils.DateTimeNow();
            serTiposChamado.UptItem(item);
        }
    }
}
