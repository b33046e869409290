/*
 * A modal page lists help-desk subject types, lets the user filter them, and hands the chosen one
 * back through an event after closing itself. The view model is the binding context, and its
 * search command fills the list on first appearance and runs again on each text change. Any
 * subject passed in is shown in a separate panel.
 */
using SYSALIX.Garsarel.ATeG.Mobile.Helpers;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.ViewModel;
using SYSALIX.Garsarel.ATeG.Mobile.ViewModel.CentralDeAjuda;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Modals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmListaTipoAssunto : ContentPage
    {
        /// <summary>
        /// Subscribers receive the tapped item only after the page has been popped.
        /// </summary>
        public event EventHandler<TIPO_ASSUNTO_CHAMADO> ItemSelecionado;
        TipoAssuntoViewModel viewModel;
        public frmListaTipoAssunto(TIPO_ASSUNTO_CHAMADO tipo_assunto)
        {
            InitializeComponent();
            BindingContext = viewModel = new TipoAssuntoViewModel();
            if (tipo_assunto != null)
            {
                pnlRegistroSelecionado.IsVisible = true;
                lblRegistroSelecionado.Text = tipo_assunto.DSC_ASSUNTO;
            }
        }
        private async void ListaTipoAssunto_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as TIPO_ASSUNTO_CHAMADO;
            if (item == null)
                return;
            // Clearing the selection lets the same row be tapped again; the resulting
            // null-selection callback is ignored by the check above.
            ListaTipoAssunto.SelectedItem = null;
            // Awaiting the pop first means subscribers act once this page is off the stack.
            await Navigation.PopAsync();
            ItemSelecionado?.Invoke(this, item);
        }

        private void txtPesquisa_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                viewModel.SearchCommand.Execute(null);
            }
            catch (Exception ex)
            {
                DisplayAlert("Error...", ex.Message, "OK");
            }
        }

        private void btnClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                DisplayAlert("Error!", ex.Message, "OK");
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Searching only when the list is empty keeps a later reappearance from reloading the
            // list.
            if (viewModel.TiposAssunto.Count == 0)
            {
                viewModel.SearchCommand.Execute(null);
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
