/*
 * Shows a menu page with three actions: logout, back, and synchronization. Logout asks for
 * confirmation, pops the page, deletes the stored token, user code and CPF items, and sends the
 * "GoToLogin" message. Sync runs AtegWebClient.Sinconizar on a background task behind a loading
 * dialog. On success it pops the page and raises ListarTodos.
 */
using Acr.UserDialogs;
using SYSALIX.Garsarel.ATeG.Mobile.Api;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Visita;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Modals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmMenu : ContentPage
    {
        VisitaViewModel viewModel;
        /// <summary>
        /// Raised only after a successful sync, always with a null VISITA, so handlers cannot rely
        /// on the argument.
        /// </summary>
        public event EventHandler<VISITA> ListarTodos;
        public frmMenu()
        {
            InitializeComponent();
            viewModel = new VisitaViewModel();
        }

        private async void btnLogout_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (await DisplayAlert("SAIR", "Deseja realmente SAIR da aplicação?", "SIM", "NÃO"))
                {
                    using (UserDialogs.Instance.Loading("")) 
                    {
                        // The menu is popped before the stored items are cleared and the login
                        // message is sent, so it is already off the stack when the login flow
                        // starts.
                        await Navigation.PopAsync();
                        SistemaService sistemaService = new SistemaService();
                        sistemaService.DeleteItem("DSC_TOKEN");
                        sistemaService.DeleteItem("COD_USUARIO");
                        sistemaService.DeleteItem("NUM_CPF");
                        MessagingCenter.Send<EventArgs>(EventArgs.Empty, "GoToLogin");
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void bckVoltar_Tapped(object sender, EventArgs e)
        {
            try
            {
                Navigation.PopAsync();
            }
            catch (Exception)
            {
            }
        }

        private async void btnSincronzacao_Clicked(object sender, EventArgs e)
        {
            try
            {
                await DisplayAlert("Atenção!", "Irá ser realizado o processo de sincronização.\nEsse processo pode ser demorado.", "OK");
                using (var _dialog = UserDialogs.Instance.Loading("Sincronizando..."))
                {
                    // The dialog is handed to Sinconizar so it can be updated while the sync runs
                    // off the UI thread. The using block disposes it whether the sync finishes or
                    // throws.
                    await System.Threading.Tasks.Task.Run(async () =>
                    {
                        await AtegWebClient.Sinconizar(_dialog, false);
                    });
                }


                await DisplayAlert("Sucesso!", "Sincronização realizada com sucesso!", "OK");
                await Navigation.PopAsync();
                // Raised after the pop, so the page underneath receives it.
                ListarTodos?.Invoke(this, null);
            }
            catch (Exception ex)
            {
                // On any failure the menu stays open, no success alert is shown and ListarTodos is
                // not raised.
                await DisplayAlert("Ooops!", ex.Message, "OK");
            }
        }
    }
}
