using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.CentralDeAjuda {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmCentralDeAjudaLista : ContentPage {
        private ViewModel.CentralDeAjuda.CentralDeAjudaViewModel viewModel;

        public frmCentralDeAjudaLista () {
            InitializeComponent ();
            // The view model is kept in a field so the handlers below can reach Items and
            // getChamado without casting BindingContext.
            BindingContext = this.viewModel = new ViewModel.CentralDeAjuda.CentralDeAjudaViewModel ();
        }

        async private void Handle_ItemTapped (object sender, Xamarin.Forms.ItemTappedEventArgs e) {
            try {
                using (Acr.UserDialogs.UserDialogs.Instance.Loading ("")) {
                    var item = e.Item as Models.vwCHAMADO;
                    // A tapped row that is not a vwCHAMADO is ignored.
                    if (item == null)
                        return;
                    var chamado = viewModel.getChamado(item.ROWID);
                    // A row whose record no longer loads by its ROWID is skipped with no message.
                    if (chamado == null)
                        return;
                    // SelectedItem is cleared only after a successful push, so an early return or
                    // a failed push leaves the row highlighted.
                    await Navigation.PushAsync (new frmCentralDeAjudaCad (chamado));
                    ((ListView)sender).SelectedItem = null;
                }
            }
            catch (Exception Ex) {
                await DisplayAlert ("Error...", Ex.Message, "OK");
            }
        }

        private void btnShowMenu_Clicked (object sender, EventArgs e) {
            MessagingCenter.Send(EventArgs.Empty, "OpenMenu");
        }

        async private void btnNovo_Clicked (object sender, EventArgs e) {
            try {
                await Navigation.PushAsync (new frmCentralDeAjudaCad ());
            }
            catch (Exception Ex) {
                await DisplayAlert ("Error...", Ex.Message, "OK");
            }
        }

        protected override void OnAppearing () {
            base.OnAppearing ();
            // The search runs only while the list is empty, so coming back from a record keeps the
            // loaded rows instead of reloading them.
            if (viewModel.Items.Count == 0) {
                viewModel.SearchCommand.Execute (null);
            }
        }

        protected override void OnDisappearing () {
            base.OnDisappearing ();
        }

        private void TapGestureRecognizer_Tapped (object sender, EventArgs e) {
            // A tap reloads only when nothing has been loaded.
            if (viewModel.Items.Count == 0) {
                viewModel.SearchCommand.Execute (null);
            }
        }
    }
}
