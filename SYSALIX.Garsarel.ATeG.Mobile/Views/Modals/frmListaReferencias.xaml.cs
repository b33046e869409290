/*
 * Shows a modal list of references for a property, and the reference the user taps is raised to
 * the opener through ItemSelecionado before the page closes itself. The constructor builds the
 * view model from the property id and return-visit flag. It shows the return-visit panel only for
 * return visits and shows the current reference when one is passed. Searching runs through the
 * view model's SearchCommand, both while typing and on first appearance.
 */
using Acr.UserDialogs;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Visita;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Modals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmListaReferencias : ContentPage
    {
        public event EventHandler<REFERENCIA_DTO> ItemSelecionado;
        private ReferenciaViewModel viewModel;

        public frmListaReferencias(Guid COD_PROPRIEDADE, bool FLG_VISITA_RETORNO, REFERENCIA_DTO referencia)
        {
            InitializeComponent();

            pnlVisitaRetorno.IsVisible = FLG_VISITA_RETORNO;
            BindingContext = viewModel = new ReferenciaViewModel(COD_PROPRIEDADE, FLG_VISITA_RETORNO);

            if (referencia != null)
            {
                pnlRegistroSelecionado.IsVisible = true;

                var label = referencia.LABEL;
                // On return visits the visit label is appended in upper case, so LABEL "A" with
                // LABEL_VISITA "b" gives "A (B)".
                if (FLG_VISITA_RETORNO && referencia.LABEL_VISITA != null) label += $" ({referencia.LABEL_VISITA.ToUpper()})";
                lblRegistroSelecionado.Text = label;
            }
        }

        private async void ListaReferencias_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            using (var userDialog = UserDialogs.Instance.Loading(""))
            {
                var item = e.SelectedItem as REFERENCIA_DTO;
                // Null or disabled items return here, before the selection is cleared or the event
                // fires.
                if (item == null) return;
                if (!item.enabled) return;

                // Clearing the selection raises ItemSelected again with a null item, which the
                // null check above turns away.
                ListaPropriedades.SelectedItem = null;
                // The subscriber is notified while this page is still on the navigation stack.
                ItemSelecionado?.Invoke(this, item);

                await Navigation.PopAsync();
            }
        }

        private void txtPesquisa_TextChanged(object sender, TextChangedEventArgs e)
        {
            viewModel.SearchCommand.Execute(null);
        }

        private async void btnClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                using (var userDialog = UserDialogs.Instance.Loading(""))
                {
                    await Navigation.PopAsync();
                }
            }
            catch (System.Exception)
            {
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The search runs only when no references are loaded, so coming back to the page keeps
            // the earlier results.
            if (viewModel.Referencias.Count == 0)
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
