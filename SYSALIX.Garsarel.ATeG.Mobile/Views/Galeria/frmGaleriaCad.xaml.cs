/*
 * Shows one visit image record for editing. It fills the caption fields, picks which controls are
 * visible from the record's classification and the monthly-report flag, and shows the image from
 * Base64 data or a path, or else offers a download. Saving, deleting and downloading go through
 * the view model. After each success the page raises ListarTodos so the opener can reload, and
 * save and delete then close the page. Registro is the shared record: save edits it, download
 * replaces it, and _verificaPhoto rereads it.
 */
using System;
using System.IO;

using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Galeria;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Galeria
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmGaleriaCad : ContentPage
    {
        private GaleriaCadViewModel viewModel;

        /// <summary>
        /// Save changes its DSC_LEGENDA in place, and a successful download replaces the whole
        /// object.
        /// </summary>
        private ARQUIVO_VISITA Registro;

        /// <summary>
        /// Raised with an empty string after a save, a delete or a successful download.
        /// </summary>
        public event EventHandler<string> ListarTodos;

        public frmGaleriaCad(ARQUIVO_VISITA galeria, bool relatorio_mensal)
        {
            InitializeComponent();
           _carregaDados(galeria, relatorio_mensal);
        }

        private void _carregaDados(ARQUIVO_VISITA galeria, bool relatorio_mensal)
        {
            viewModel = new GaleriaCadViewModel();

            Registro = galeria;

            txtNome.Text = galeria.DSC_LEGENDA;
            lblTitle.Text = galeria.DSC_LEGENDA;

            // Check-in and check-out images are read-only, so name editing, save and delete are
            // hidden.
            if (Registro.NU_CLASSIFICACAO == (int)EnumArquivoClassificacao.Checkin ||
                Registro.NU_CLASSIFICACAO == (int)EnumArquivoClassificacao.Checkout)
            {
                grdEditName.IsVisible = false;
                btnDeletar.IsVisible = false;
                btnSalvar.IsVisible = false;
            }
            else
            {
                grdEditName.IsVisible = true;
                btnDeletar.IsVisible = true;
                btnSalvar.IsVisible = true;
            }

            // This runs after the classification check, so the monthly-report flag hides delete
            // even for images that would otherwise be editable.
            if (relatorio_mensal)
            { 
                btnDeletar.IsVisible = false; 
            }

            _verificaPhoto();
        }

        /// <summary>
        /// Uses the first source found: Base64 bytes, then a non-empty path, then the download
        /// grid. In each branch exactly one of grdImg and grdDownload ends up visible.
        /// </summary>
        private void _verificaPhoto()
        {
            if (Registro.BASE64 != null)
            {
                var bytesImagem = Convert.FromBase64String(Registro.BASE64);

                // The lambda opens a new MemoryStream over the same decoded bytes each time the
                // image source reads it.
                imgGaleria.Source = ImageSource.FromStream(() => new MemoryStream(bytesImagem));
                grdDownload.IsVisible = false;
                grdImg.IsVisible = true;
            }

            else if (Registro.DSC_PATH != null && Registro.DSC_PATH != "")
            {
                imgGaleria.Source = Registro.DSC_PATH;
                grdDownload.IsVisible = false;
                grdImg.IsVisible = true;
            }

            else
            {
                grdDownload.IsVisible = true;
                grdImg.IsVisible = false;
            }
        }

        /// <summary>
        /// Returns true when delete must be blocked. With a checkout date and a count of 1, it
        /// returns true; with a count of 2, or no checkout date, it returns false.
        /// </summary>
        private bool _verificaRegraExclusao()
        {
            VisitaService visitaService = new VisitaService();

            VISITA visita = visitaService.GetItemById(Registro.COD_VISITA);

            if (visita.DAT_CHECKOUT != null)
            {
                if (viewModel.ResultTotalItens(Registro) <= 1)
                    return true;
            }

            return false;
        }

        private async void btnSalvar_Clicked(object sender, EventArgs e)
        {
            try
            {
                // A whitespace-only name is rejected, but the caption is saved untrimmed.
                if (txtNome.Text.Trim().Length == 0)
                {
                    await this.DisplayAlert("Ooops...", "Informe um nome para a imagem!", "OK");
                    txtNome.Focus();
                    return;
                }

                // The loading dialog is disposed on leaving the block, including after PopAsync or
                // an exception.
                using (Acr.UserDialogs.UserDialogs.Instance.Loading(""))
                {
                    Registro.DSC_LEGENDA = txtNome.Text;
                    await viewModel.UptItem(Registro);

                    ToastMessage.InfoAlert("Atualizado com Sucesso!");

                    ListarTodos?.Invoke(this, "");

                    await Navigation.PopAsync();
                }
            }
			catch (Exception ex)
			{
                await this.DisplayAlert("Ooops...", ex.Message, "OK");
			}
        }

        private async void btnDeletar_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (_verificaRegraExclusao())
                {
                    await this.DisplayAlert("Ooops...", "Não é possivel excluir a última foto da visita após a realização do Check-out.", "OK");
                    return;
                }

                // Answering NÃO leaves the record and the page unchanged.
                bool confirma = await this.DisplayAlert("DELETAR", $"Deseja realmente deletar o item:\n{Registro.DSC_LEGENDA}?", "SIM", "NÃO");

                if (confirma)
                {
                    using (Acr.UserDialogs.UserDialogs.Instance.Loading(""))
                    {
                        // Failure comes back as false rather than an exception, so the page stays
                        // open and shows an alert.
                        bool resposta = await viewModel.DltItem(Registro);

                        if (resposta)
                        {
                            ToastMessage.DarkAlert("Deletado com Sucesso!");

                            ListarTodos?.Invoke(this, "");
                            await Navigation.PopAsync();
                        }
                        else
                        {
                            await this.DisplayAlert("Ooops...", "Falha ao deletar o item.", "OK");
                        }
                    }
                }
            }
			catch (Exception ex)
			{
                await this.DisplayAlert("Ooops...", ex.Message, "OK");
			}
        }

        private void grdImg_Tapped(object sender, EventArgs e)
        {
        }

        private void btnClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                // PopAsync is not awaited, so this catch only sees exceptions thrown
                // synchronously.
                Navigation.PopAsync();
            }
			catch (Exception ex)
			{
                ex.ToString();
			}
        }

        private async void Download_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Without a connection the tapped handler skips the block and reaches the server
                // alert below.
                if (Connectivity.IsConnected())
                {
                    using (Acr.UserDialogs.UserDialogs.Instance.Loading(""))
                    {
                        var result = await viewModel.DownloadPhoto(Registro);

                        if (result != null)
                        {
                            // Registro is replaced before _verificaPhoto so it displays the
                            // downloaded data. A null result keeps the old record and the download
                            // grid.
                            Registro = result;

                            ToastMessage.PrimaryAlert("Download realizado com sucesso!");

                            _verificaPhoto();

                            ListarTodos?.Invoke(this, "");
                        }
                        else
                        {
                            ToastMessage.DangerAlert("Falha ao baixar o arquivo!");
                        }
                    }
                    // Returning here means a connected attempt never shows the offline alert,
                    // whether it succeeded or not.
                    return;
                }

                await this.DisplayAlert("Oooops...", $"Falha ao conectar no servidor.\n\nVerifique se sua conexão de internet está ativa e tente novamente.", "OK");
            }
            catch (Exception ex)
            {
                await this.DisplayAlert("Oooops...", $"Falha ao baixar os dados.\nError: {ex.Message}", "OK");
            }
        }
    }
}
