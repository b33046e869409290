/*
 * Lists, searches and edits help-centre subject types for a bound view. ListarTodos and Pesquisa
 * both clear the TiposAssunto collection and refill it from one TipoAssuntoChamadoService, then
 * set a count message in QtdTotalItens. Pesquisa runs behind SearchCommand and is skipped while
 * IsBusy is set. It filters by the trimmed, lowercased Keyword, or lists everything when the
 * keyword is empty, null or exactly "*". Unlike the ticket list, an empty store is shown as empty
 * and nothing is seeded. Single records are read by Guid and saved with a fresh DAT_ALTERACAO.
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
    class TipoAssuntoViewModel : BaseViewModel
    {
        private TipoAssuntoChamadoService serTiposAssunto;

        /// <summary>
        /// Get-only and created once, so bound views keep this instance through every reload.
        /// </summary>
        public ObservableCollection<TIPO_ASSUNTO_CHAMADO> TiposAssunto { get; }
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

        public TipoAssuntoViewModel()
        {
            serTiposAssunto = new TipoAssuntoChamadoService();
            TiposAssunto = new ObservableCollection<TIPO_ASSUNTO_CHAMADO>();
            SearchCommand = new Command(async () => await Pesquisa());
        }

        /// <summary>
        /// The lookup key is a Guid row id, not the numeric COD_ASSUNTO_CHAMADO code.
        /// </summary>
        public TIPO_ASSUNTO_CHAMADO getTipoAssunto(Guid rowid)
        {
            return serTiposAssunto.GetItemById(rowid);
        }

        /// <summary>
        /// An exception is shown to the user. The list may then be empty or part-filled, with the
        /// count message of what it holds.
        /// </summary>
        public async Task ListarTodos()
        {
            try
            {
                // Cleared before the fetch, so a failed fetch leaves zero rows and the count
                // message says none were found.
                TiposAssunto.Clear();

                foreach (TIPO_ASSUNTO_CHAMADO item in await serTiposAssunto.GetItemsAsync())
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

                TiposAssunto.Clear();
                if (_keyword == null) _keyword = "";
                // Example: a Keyword of "Cadastrar" is sent as "cadastrar". "*" or "" run
                // ListarTodos, which also resets IsBusy when it ends.
                if (_keyword.Length >= 1 && _keyword != "*")
                {
                    foreach (TIPO_ASSUNTO_CHAMADO item in await serTiposAssunto.GetItemsAsync(_keyword.Trim().ToLower()))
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

        private void AddItem(TIPO_ASSUNTO_CHAMADO item)
        {
            TiposAssunto.Add(item);
        }

        /// <summary>
        /// Three rows give "3 tipos de assuntos encontrados!". Zero rows give "Nenhum registro
        /// encontrado!".
        /// </summary>
        private void SetQtdTotalItens()
        {
            if (TiposAssunto.Count == 0)
                QtdTotalItens = "Nenhum registro encontrado!";
            else
                QtdTotalItens = $"{TiposAssunto.Count} tipos de assuntos encontrados!";
        }

        /// <summary>
        /// The change time is written onto the caller's object before it is saved.
        /// </summary>
        public void UptItem(TIPO_ASSUNTO_CHAMADO item)
        {
            item.DAT_ALTERACAO = Utils.DateTimeNow();
            serTiposAssunto.UptItem(item);
        }
    }
}
