/*
 * Modal page that lists call types from TipoChamadoViewModel, refilters them whenever the search
 * text changes, and reports the tapped item through ItemSelecionado after closing itself. The
 * constructor shows the previously chosen type, if one was passed, in a separate panel, while
 * OnAppearing loads the list only if it is still empty.
 */
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.ViewModel.CentralDeAjuda;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Modals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmListaTipoChamado : ContentPage
    {
        /// <summary>
        /// Raised only after the page has been popped, so handlers run once navigation back has
        /// finished.
        /// </summary>
        public event EventHandler<TIPO_CHAMADO> ItemSelecionado;

        TipoChamadoViewModel viewModel;

        public frmListaTipoChamado(TIPO_CHAMADO tipo_chamado)
        {
            InitializeComponent();

            this.BindingContext = viewModel = new TipoChamadoViewModel();

            if (tipo_chamado != null)
            {
                this.pnlRegistroSelecionado.IsVisible = true;
                this.lblRegistroSelecionado.Text = tipo_chamado.DSC_TIPO_CHAMADO;
            }
        }

        private async void ListaTiposChamados_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as TIPO_CHAMADO;

            if (item == null)
                return;

            // Clearing the selection lets the same row be tapped again; that reset re-fires this
            // handler with a null item, which the check above ignores.
            ListaTiposChamados.SelectedItem = null;

            //Fecha a página.

            await this.Navigation.PopAsync();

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
                this.DisplayAlert("Error...", ex.Message, "OK");
            }
        }

        private void btnClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                this.Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                this.DisplayAlert("Error!", ex.Message, "OK");
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Skipping the search when items already exist keeps the current list when the page
            // appears again.
            if (viewModel.TiposChamado.Count == 0)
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
