/*
 * Loads the recommendation records for the property of one visit into an observable list for
 * binding, and passes single-record reads and writes straight to RecomendacaoService. The command
 * runs ListarTodos, which reads Registro.COD_PROPRIEDADE, so Registro must be set before the list
 * is loaded, as the VISITA constructor does. IsPnlVisible is true when there is nothing to show,
 * either after an empty load or after a failure that left the list empty.
 */
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Visita
{
    class RecomendacoesViewModel : BaseViewModel
    {
        public ObservableCollection<REL_VISITA_RECOMENDACAO> Recomendacoes { get; }
        public Command ListarTodosCommand { get; set; }
        private RecomendacaoService serRecomendacao;
        public VISITA Registro;

        private bool isPnlVisible;
        public bool IsPnlVisible
        {
            get
            {
                return isPnlVisible;
            }
            set
            {
                SetProperty(ref isPnlVisible, value);
            }
        }

        private Global global = Global.Instance();

        public RecomendacoesViewModel()
        {
            serRecomendacao = new RecomendacaoService();
            Recomendacoes = new ObservableCollection<REL_VISITA_RECOMENDACAO>();
            ListarTodosCommand = new Command(async () => await ListarTodos());
        }

        public RecomendacoesViewModel(VISITA item)
        {
            serRecomendacao = new RecomendacaoService();
            Registro = item;
            Recomendacoes = new ObservableCollection<REL_VISITA_RECOMENDACAO>();
            ListarTodosCommand = new Command(async () => await ListarTodos());

        }

        /// <summary>
        /// A call made while another load is running is ignored through IsBusy. The list is cleared
        /// before the query, so old rows never mix with new ones, and finally resets IsBusy on
        /// every path, including the early return on an empty result.
        /// </summary>
        public async Task ListarTodos()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                Recomendacoes.Clear();
                var recomendacoesPropriedade = await serRecomendacao.GetItemsAsync(Registro.COD_PROPRIEDADE, false);
                
                if (recomendacoesPropriedade.Count == 0)
                {
                    IsPnlVisible = true;
                    return;
                }
                else
                    IsPnlVisible = false;

                foreach (var item in recomendacoesPropriedade)
                {
                    Recomendacoes.Add(item);
                }

                return;
            }
            catch (Exception ex)
            {
                // The list was cleared before the query, so the panel shows unless some rows were
                // added before the failure. The error text is shown as a toast.
                IsPnlVisible = Recomendacoes.Count == 0;
                ToastMessage.DangerAlert(ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        #region Metodos
        public REL_VISITA_RECOMENDACAO GetItem(Guid ROWID)
        {
            return serRecomendacao.GetItemById(ROWID);
        }

        public void AddItem(REL_VISITA_RECOMENDACAO item)
        {
            serRecomendacao.AddItem(item);
        }

        public void UptItem(REL_VISITA_RECOMENDACAO item)
        {
            serRecomendacao.UptItem(item);
        }

        /// <summary>
        /// async void: the caller cannot await the delete, so the record may still exist when this
        /// returns, and a failure is not passed back to the caller.
        /// </summary>
        public async void DltItem(REL_VISITA_RECOMENDACAO item)
        {
            await serRecomendacao.DltItemAsync(item);
        }
        #endregion
    }
}
