/*
 * Modal page for choosing a property. It lists rows from PropriedadeViewModel, re-runs the view
 * model's search on every text change and on appearing while the list is empty, and on a tap loads
 * the full PROPRIEDADE by ROWID. It then closes itself and hands the record to ItemSelecionado
 * subscribers.
 */
using System;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Propriedade;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Modals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmListaPropriedades : ContentPage
    {
        private PropriedadeViewModel viewModel;

        public event EventHandler<PROPRIEDADE> ItemSelecionado;

        public frmListaPropriedades(PROPRIEDADE propriedade, bool primeiraVisita = false)
        {
            InitializeComponent();
            // The field and the BindingContext share one view model, so the handlers drive the
            // same data the list shows.
            BindingContext = viewModel = new PropriedadeViewModel(primeiraVisita, false);
            if (propriedade != null)
            {
                // A property passed in is shown as the current selection by its name.
                pnlRegistroSelecionado.IsVisible = true;
                lblRegistroSelecionado.Text = propriedade.NM_IMOVEL;
            }
        }

        private async void ListaPropriedades_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as vwPROPRIEDADE;
            
            if (item == null)
                return;

            PROPRIEDADE itemProp = viewModel.getPropriedade(item.ROWID);
            
            if (itemProp == null) return;

            // Clearing the selection raises ItemSelected again with a null item, which the null
            // check above ignores.
            ListaPropriedades.SelectedItem = null;
            await Navigation.PopAsync();
            // Raised only after the pop finishes, so subscribers run once the page is gone.
            this.ItemSelecionado?.Invoke(this, itemProp);
        }

        private void txtPesquisa_TextChanged(object sender, TextChangedEventArgs e)
        {
            viewModel.SearchCommand.Execute(null);
        }

        private void btnClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                Navigation.PopAsync();
            }
            catch (Exception)
            {

            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Searching only when empty keeps earlier results when the page reappears.
            if (viewModel.Propriedades.Count == 0) viewModel.SearchCommand.Execute(null);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
