/*
 * Collects a help-desk ticket's type and subject. Each one is picked on a separate list page
 * pushed onto the navigation stack. Tapping a picker opens that page with the current choice and
 * subscribes to its ItemSelecionado event. The handler stores the chosen item and shows its
 * description in the matching label. Navigation errors are shown in an alert rather than escaping
 * the async void handlers.
 */
using Acr.UserDialogs;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.CentralDeAjuda
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmCentralDeAjudaCad : ContentPage
    {
        CHAMADO Registro;
        /// <summary>
        /// Last item chosen on each list page. It is null until the user picks one, and it is
        /// handed back to the list page as the current selection.
        /// </summary>
        TIPO_CHAMADO RegistroTipoChamado;
        TIPO_ASSUNTO_CHAMADO RegistroTipoAssunto;

        public frmCentralDeAjudaCad()
        {
            InitializeComponent();

            RegistroTipoChamado = null;
            RegistroTipoAssunto = null;
        }

        public frmCentralDeAjudaCad(CHAMADO item)
        {
            InitializeComponent();

            Registro = item;
            CarregaDados();
        }

        /// <summary>
        /// Copies the description of each selection already held into its label; a null selection
        /// leaves that label unchanged.
        /// </summary>
        void CarregaDados()
        {
            if(RegistroTipoChamado != null)
            {
                lblTipoChamado.Text = RegistroTipoChamado.DSC_TIPO_CHAMADO;
            }

            if (RegistroTipoAssunto != null)
            {
                lblAssunto.Text = RegistroTipoAssunto.DSC_ASSUNTO;
            }
        }

        /// <summary>
        /// Runs when the list page raises ItemSelecionado. The item's description is read at once,
        /// so a null item would throw here.
        /// </summary>
        private void TipoChamadoSelecionado(object sender, TIPO_CHAMADO tipo_chamado)
        {
            RegistroTipoChamado = tipo_chamado;
            lblTipoChamado.Text = RegistroTipoChamado.DSC_TIPO_CHAMADO;
        }

        private void TipoAssuntoSelecionado(object sender, TIPO_ASSUNTO_CHAMADO tipo_assunto)
        {
            RegistroTipoAssunto = tipo_assunto;
            lblAssunto.Text = RegistroTipoAssunto.DSC_ASSUNTO;
        }

        async void btnClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Pops this page; any navigation exception is reported through DisplayAlert.
                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error...", ex.Message, "OK");
            }
        }

        private void btnSalvar_Clicked(object sender, EventArgs e)
        {

        }

        private async void btnTipoChamado_Tapped(object sender, EventArgs e)
        {
            try
            {
                using (UserDialogs.Instance.Loading("", null, null, true))
                {
                    Views.Modals.frmListaTipoChamado Pagina = new Views.Modals.frmListaTipoChamado(RegistroTipoChamado);
                    // A new page and subscription are created on each tap, so only the page just
                    // pushed reports back to this handler.
                    Pagina.ItemSelecionado += TipoChamadoSelecionado;
                    // PushAsync is awaited, so the loading dialog stays until the list page is
                    // pushed, and a push failure is caught here.
                    await Navigation.PushAsync(Pagina);
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error...", ex.Message, "OK");
            }
        }

        private async void btnTipoAssunto_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Follows the same flow as the ticket-type picker, but the result goes to
                // RegistroTipoAssunto and lblAssunto.
                using (UserDialogs.Instance.Loading("", null, null, true))
                {
                    Views.Modals.frmListaTipoAssunto Pagina = new Views.Modals.frmListaTipoAssunto(RegistroTipoAssunto);
                    Pagina.ItemSelecionado += TipoAssuntoSelecionado;
                    await Navigation.PushAsync(Pagina);
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error...", ex.Message, "OK");
            }
        }

        private void TxtDescricao_Tapped(object sender, EventArgs e)
        {

        }
    }
}
