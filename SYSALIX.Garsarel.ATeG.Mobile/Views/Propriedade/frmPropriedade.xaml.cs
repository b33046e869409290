/*
 * Shows one property record's owner, property and activity names, and offers Back, Edit and Map
 * actions. Edit pushes the registration form and listens to its ListarTodos event, so a saved
 * record replaces Registro and the labels are refilled. Back pops this page and then raises this
 * page's own ListarTodos with whatever Registro holds at that point. Map opens only once no
 * permissions are reported denied.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.ViewModel;
using SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Propriedade;
using SYSALIX.Garsarel.ATeG.Mobile.Models;

using Xamarin.Essentials;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Propriedade
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class frmPropriedade : ContentPage
	{
        /// <summary>
        /// The record it carries is Registro as last set, which may be the one returned by the edit
        /// form rather than the one given to the constructor.
        /// </summary>
        public event EventHandler<SYSALIX.Garsarel.ATeG.Mobile.Models.PROPRIEDADE> ListarTodos;

        PropriedadeViewModel viewModel;
        /// <summary>
        /// May be null; then the labels keep their XAML values, and Edit and Map return without
        /// doing anything.
        /// </summary>
        PROPRIEDADE Registro;

        public frmPropriedade(PROPRIEDADE item)
        {
            InitializeComponent();

            Registro = item;
            viewModel = new PropriedadeViewModel(false, false);
            // Runs after InitializeComponent because the labels it fills are created there.
            CarregaDados();
        }

        private void CarregaDados()
        {
            if (Registro != null)
            {
                lblNomeProprietario.Text = Registro.DSC_NOME;
                lblNomePropriedade.Text = Registro.NM_IMOVEL;
                lblNomeAtividade.Text = Registro.NM_ATIVIDADE;
            }
        }

        private async void btnVoltar_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                // Disposing the loading dialog closes it only after both the pop and the event
                // have finished. Any exception is ignored here, unlike in the other handlers.
                using (UserDialogs.Instance.Loading())
                {
                    await Navigation.PopAsync();

                    // Raised after the pop with the record (its map location may have changed), so
                    // the list reloads.
                    ListarTodos?.Invoke(this, Registro);
                }
            }
            catch (Exception)
            {
            }
        }

        private async void btnEditar_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                if (Registro == null)
                    return;

                using (UserDialogs.Instance.Loading())
                {
                    frmPropriedadeCad frm = new frmPropriedadeCad(Registro, false);
                    // Subscribed before the push so a record saved on the edit form reaches
                    // Frm_ListarTodos.
                    frm.ListarTodos += Frm_ListarTodos;

                    await Navigation.PushAsync(frm);
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error...", ex.Message, "OK");
            }
        }

        private void Frm_ListarTodos(object sender, PROPRIEDADE e)
        {
            // Later Edit, Map and Back actions all use this replaced record.
            Registro = e;
            CarregaDados();
        }

        private async void btnMaps_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                if (Registro == null)
                    return;

                var permissionsDenied = await AtegPermissions.GetPermissionsDenied();
                // A null or empty result means nothing is denied; otherwise the text is placed in
                // the alert below.
                if (string.IsNullOrEmpty(permissionsDenied))
                {
                    using (UserDialogs.Instance.Loading())
                    {
                        await Navigation.PushAsync(new frmMapa(Registro));
                    }
                }
                else
                {
                    await DisplayAlert("Permissão Negada", string.Format("\nÉ necessário habilitar a(s) permisssão(ões):\n{0}.", permissionsDenied), "OK");

                    // Only iOS is sent to the app's settings page; other platforms just see the
                    // alert.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        await Launcher.TryOpenAsync(new Uri("app-settings:"));
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error...", ex.Message, "OK");
            }
        }
    }
}
