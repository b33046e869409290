/*
 * Creates or edits a PROPRIEDADE record. The parameterless constructor starts a blank record. The
 * other constructor takes an existing record, fills the producer and property name fields from it
 * and marks the page as editing. On save, the handler checks the producer name, copies both text
 * fields back into the record, then adds or updates it through the view model, closes the page,
 * raises ListarTodos with the record and shows a toast. A municipality picker page can be opened,
 * and its selection is kept in Municipio so the picker can reopen with it.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Propriedade;
using SYSALIX.Garsarel.ATeG.Mobile.Views.Modals;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Propriedade
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmPropriedadeCad : ContentPage
    {
        private PropriedadeCadViewModel viewModel;
        /// <summary>
        /// Raised after each add or update with the saved record, so a subscriber such as a listing
        /// page can react to it.
        /// </summary>
        public event EventHandler<PROPRIEDADE> ListarTodos;
        PROPRIEDADE Propriedade;
        MUNICIPIO Municipio;
        /// <summary>
        /// False for new records and set to true only by the editing constructor; SalvaDados picks
        /// AddItem or UptItem by it.
        /// </summary>
        bool Editando;
        private static Color _enabledColor = Color.FromHex("#007B6F");
        private static Color _disabledColor = Color.FromHex("#CACCD0");
        public frmPropriedadeCad(bool primeiraVisita = false)
        {
            InitializeComponent();
            Propriedade = new PROPRIEDADE();
            viewModel = new PropriedadeCadViewModel();
            lblTitle.Text = $"{(primeiraVisita ? "Registro do Produtor" : "Nova Propriedade")}";
        }
        public frmPropriedadeCad(PROPRIEDADE _Propriedade, bool primeiraVisita = false)
        {
            InitializeComponent();
            Propriedade = _Propriedade;
            viewModel = new PropriedadeCadViewModel();
            Editando = true;
            lblTitle.Text = $"{(primeiraVisita ? "Registro do Produtor" : "Editando Propriedade")}";
            // Runs after InitializeComponent because it writes to the entry controls that
            // InitializeComponent creates.
            CarregaDados();
        }
        private void CarregaDados()
        {
            try
            {
                txtNomeProdutor.Text = Propriedade.DSC_NOME;
                txtNomePropriedade.Text = Propriedade.NM_IMOVEL;
            }
            catch (Exception)
            {

            }
        }
        private void _painelMunicipio(bool active = true, bool clickable = true, string text = "SELECIONE")
        {

        }
        private void ValidaDados()
        {
            // A name made only of spaces, such as "   ", trims to empty and is rejected just like
            // null; the property name is never checked.
            if (txtNomeProdutor.Text == null || txtNomeProdutor.Text.Trim() == "")
            {
                // The message reaches the user through the catch in btnSalvar_Clicked, and
                // throwing here also keeps CarregaRow and SalvaDados from running.
                throw new Exception("Informe o nome do Produtor.");
            }
        }
        private void CarregaRow()
        {
            Propriedade.DSC_NOME = txtNomeProdutor.Text;
            Propriedade.NM_IMOVEL = txtNomePropriedade.Text;
        }
        private void SalvaDados()
        {
            if (!Editando)
            {
                viewModel.AddItem(Propriedade);
                Navigation.PopAsync();
                ListarTodos?.Invoke(this, Propriedade);
                ToastMessage.SuccessAlert("Adicionado com Sucesso!");
            }
            else
            {
                viewModel.UptItem(Propriedade);
                Navigation.PopAsync();
                ListarTodos?.Invoke(this, Propriedade);
                ToastMessage.InfoAlert("Atualizado com Sucesso!");
            }
        }
        private async void btnSalvar_Clicked(object sender, EventArgs e)
        {
            try
            {
                using (UserDialogs.Instance.Loading(""))
                {
                    // Awaiting a short delay hands control back to the UI loop before the
                    // synchronous validation and save steps run while the loading dialog is open.
                    await Task.Delay(100);
                    ValidaDados();
                    CarregaRow();
                    SalvaDados();
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Ooopss...", ex.Message, "OK");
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
                DisplayAlert("Ooopss...", ex.Message, "OK");
            }
        }
        private void btnMunicipio_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Passes the current municipality only when it has a name, so otherwise the picker
                // opens with nothing preselected.
                var Frm = new frmListaMunicipio(Municipio?.NOM_MUNICIPIO != null ? Municipio : null);
                // Frm_ItemSelecionado stores the chosen municipality when the picker raises its
                // event.
                Frm.ItemSelecionado += Frm_ItemSelecionado;
                Navigation.PushAsync(Frm);
            }
            catch (Exception ex)
            {
                DisplayAlert("Ooopss...", ex.Message, "OK");
            }

        }
        private void Frm_ItemSelecionado(object sender, MUNICIPIO e)
        {
            try
            {
                Municipio = e;
                _painelMunicipio(true, true, Municipio.NOM_MUNICIPIO);
            }
            catch (Exception ex)
            {
                DisplayAlert("Ooopss...", ex.Message, "OK");
            }
        }
    }
}
