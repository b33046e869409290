/*
 * Shows municipalities from a MunicipioViewModel, reruns its search whenever the search text
 * changes, and hands the tapped municipality to subscribers of ItemSelecionado after popping the
 * page off the navigation stack. The constructor runs a first search and, when a current
 * municipality is passed, shows it in a separate panel.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Propriedade;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Modals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmListaMunicipio : ContentPage
    {
        /// <summary>
        /// Raised only after the page has been popped, carrying the chosen municipality.
        /// </summary>
        public event EventHandler<Models.MUNICIPIO> ItemSelecionado;

        private MunicipioViewModel viewModel;

        public frmListaMunicipio(Models.MUNICIPIO municipio)
        {
            InitializeComponent();

            BindingContext = viewModel = new MunicipioViewModel();
            viewModel.SearchCommand.Execute(null);
            viewModel.IsBusy = false;

            if (municipio != null)
            {
                pnlRegistroSelecionado.IsVisible = true;
                // For a NOM_MUNICIPIO of "Santos" and NOME_UF of "sp", this shows "Santos (SP)".
                lblRegistroSelecionado.Text = $"{municipio.NOM_MUNICIPIO} ({municipio.NOME_UF.ToUpper()})";
            }
        }

        async void ListaMunicipios_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as Models.MUNICIPIO;

            if (item == null)
            {
                return;
            }

            // Clearing the selection lets the same row be chosen again; the null SelectedItem
            // event this fires is ignored by the check above.
            ListaMunicipios.SelectedItem = null;

            await Navigation.PopAsync();

            ItemSelecionado?.Invoke(this, item);
        }

        private void txtPesquisa_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            try
            {
                // Reruns the search on every text change.
                viewModel.SearchCommand.Execute(null);
            }
            catch (System.Exception ex)
            {
                DisplayAlert("Error...", ex.Message, "OK");
            }
        }

        private void btnClose_Clicked(object sender, System.EventArgs e)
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
    }
}
