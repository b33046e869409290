/*
 * A Xamarin.Forms page that lists the recommendations of one VISITA through a
 * RecomendacoesViewModel, which is also its binding context. Tapping a row's delete or restore
 * control sets that item's situation to CANCELADA or ABERTO, hands it to UptItem and reruns
 * ListarTodosCommand, all behind a loading dialog. While the page is visible it listens on
 * MessagingCenter for "Error" and "ListarTodos" messages, and it drops both subscriptions when it
 * disappears, so those two overrides must stay paired.
 */
using System;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Visita;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Recomendacao
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmRecomendacoes : ContentPage
    {
        /// <summary>
        /// Handlers call this same instance directly rather than going through bindings.
        /// </summary>
        private RecomendacoesViewModel viewModel;
        VISITA Registro;

        public frmRecomendacoes(VISITA _registro)
        {
            InitializeComponent();
            this.Registro = _registro;
            // One instance serves both as BindingContext and as the field the handlers use.
            this.BindingContext = viewModel = new RecomendacoesViewModel(Registro);
        }

        private async void btnClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error...", ex.Message, "OK");
            }
        }

        private void ListaVisitas_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing at once keeps rows from staying highlighted, so the list acts only as a
            // display.
            ListaVisitas.SelectedItems.Clear();
        }

        private void ListaVisitas_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            ListaVisitas.SelectedItems.Clear();
        }

        private void btnExcluir_Tapped(object sender, EventArgs args)
        {
            try
            {
               
                // The using block closes the dialog on every exit, including the early return and
                // exceptions.
                using (Acr.UserDialogs.UserDialogs.Instance.Loading("", null, null, true, null))
                {

                    var _item = (args as TappedEventArgs).Parameter as REL_VISITA_RECOMENDACAO;
                    // A parameter that is not a REL_VISITA_RECOMENDACAO leaves everything
                    // unchanged.
                    if (_item == null)
                        return;

                    // The status is set before UptItem so the changed value is what gets passed
                    // on.
                    _item.COD_REL_VIS_SITUACAO_RECOMENDA = REL_VIS_SITUACAO_RECOMENDACAO.CANCELADA;
                    viewModel.UptItem(_item);
                    viewModel.ListarTodosCommand.Execute(null);
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("Error...", ex.Message, "OK");
            }
        }

        private void btnRestore_Tapped(object sender, EventArgs args)
        {
            try
            {

                using (Acr.UserDialogs.UserDialogs.Instance.Loading("", null, null, true, null))
                {

                    var _item = (args as TappedEventArgs).Parameter as REL_VISITA_RECOMENDACAO;
                    if (_item == null)
                        return;

                    // Mirrors the delete handler, setting ABERTO instead of CANCELADA.
                    _item.COD_REL_VIS_SITUACAO_RECOMENDA = REL_VIS_SITUACAO_RECOMENDACAO.ABERTO;
                    viewModel.UptItem(_item);
                    viewModel.ListarTodosCommand.Execute(null);
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("Error...", ex.Message, "OK");
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Loads only when the list is empty, so coming back to the page keeps the current
            // list.
            if (viewModel.Recomendacoes.Count == 0)
                viewModel.ListarTodosCommand.Execute(null);

            // Subscriptions are keyed to this page instance, and this runs on every appearance.
            MessagingCenter.Subscribe<object, string>(this, "Error", (sender, message) =>
            {
                DisplayAlert("Error...", message, "OK");
            });

            MessagingCenter.Subscribe<object, string>(this, "ListarTodos", (sender, message) =>
            {
                try
                {
                    viewModel.ListarTodosCommand.Execute(null);
                }
                catch (Exception ex)
                {
                    DisplayAlert("Error...", ex.Message, "OK");
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Removing both keeps messages from reaching the page while it is not shown.
            MessagingCenter.Unsubscribe<object, string>(this, "Error");
            MessagingCenter.Unsubscribe<object, string>(this, "ListarTodos");
        }
    }
}
