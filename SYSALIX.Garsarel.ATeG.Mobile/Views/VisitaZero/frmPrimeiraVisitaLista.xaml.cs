/*
 * Lists first visits and opens the edit page for them. The constructor binds a single
 * VisitaZeroViewModel and runs its search, and every handler works through that shared model.
 * Selecting a row opens frmPrimeiraVisita with either a VISITA (looked up by COD_VISITA) or a
 * VISITA_ZERO (looked up by ROWID). Each opened page has ListarTodos subscribed so it can trigger
 * a list refresh. The new button enforces a daily limit before opening an empty page.
 */
using Acr.UserDialogs;
using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Visita;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.VisitaZero
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmPrimeiraVisitaLista : ContentPage
    {
        /// <summary>
        /// Assigned once in the constructor and shared by every handler.
        /// </summary>
        VisitaZeroViewModel viewModel;

        public frmPrimeiraVisitaLista()
        {
            InitializeComponent();
            BindingContext = viewModel = new VisitaZeroViewModel();
            // The initial load goes through the same method the child pages call to refresh the
            // list.
            ListarTodos(null, null);
            viewModel.IsBusy = false;
        }

        /// <summary>
        /// Has the signature of frmPrimeiraVisita's ListarTodos event so it can be subscribed
        /// there; both arguments are ignored.
        /// </summary>
        private void ListarTodos(object sender, VISITA e)
        {
            viewModel.SearchCommand.Execute(null);
        }

        private async void ListaPrimeirasVisitas_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Null selections, such as those caused by clearing SelectedItem below, return
                // here.
                if (!(e.SelectedItem is VW_VISITA_ZERO item)) return;

                if (item.isVisita)
                {
                    // Value throws when COD_VISITA is null; the catch below shows that as an
                    // alert.
                    VISITA visita = viewModel.getVisita(item.COD_VISITA.Value);

                    if (visita == null)
                        return;

                    using (UserDialogs.Instance.Loading())
                    {
                        frmPrimeiraVisita frmTela = new frmPrimeiraVisita(visita);
                        frmTela.ListarTodos += ListarTodos;

                        await Navigation.PushAsync(frmTela);

                        // Clearing the selection lets the same row be tapped again; the resulting
                        // null selection is ignored at the type check above.
                        ListaPrimeirasVisitas.SelectedItem = null;
                    }

                }
                else
                {
                    VISITA_ZERO visitaZero = viewModel.getVisitaZero(item.ROWID);

                    if (visitaZero == null)
                        return;

                    using (UserDialogs.Instance.Loading())
                    {
                        frmPrimeiraVisita frmTela = new frmPrimeiraVisita(visitaZero);
                        frmTela.ListarTodos += ListarTodos;

                        await Navigation.PushAsync(frmTela);

                        ListaPrimeirasVisitas.SelectedItem = null;
                    }

                }

            }
            catch (Exception ex)
            {
                await DisplayAlert("Error...", ex.Message, "OK");
            }
        }

        private void txtPesquisa_TextChanged(object sender, TextChangedEventArgs e)
        {
            viewModel.SearchCommand.Execute(null);
        }

        private void btnShowMenu_Clicked(object sender, EventArgs e)
        {
            MessagingCenter.Send(EventArgs.Empty, "OpenMenu");
        }

        private async void btnNovo_Clicked(object sender, EventArgs e)
        {
            try
            {
                using (UserDialogs.Instance.Loading())
                {

                    //REGRA DE NEGÓCIO: Travar sometne 4 visitas de primeira visita por técnico logado

                    int qtdItens = await viewModel.GetQtdItemsToDate(Utils.DateTimeNow());

                    // With 4 visits already counted for today the exception aborts and is shown as
                    // an alert; with 3 the page opens.
                    if (qtdItens >= 4)
                    {
                        throw new Exception("Limite de visitas do dia atingido!");
                    }


                    // The parameterless constructor opens the page for a new record.
                    frmPrimeiraVisita frmTela = new frmPrimeiraVisita();
                    frmTela.ListarTodos += ListarTodos;
                    await Navigation.PushAsync(frmTela);


                }

            }
            catch (Exception ex)
            {
                await DisplayAlert("Ooopss...", ex.Message, "OK");
            }

        }
    }
}
