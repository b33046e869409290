/*
 * Lists the photos of one visit and adds new ones. The header labels come from the visit and its
 * property, and a visit already tied to a finalized monthly report hides the new-photo button and
 * shows a warning. Taking a photo checks permissions, may read GPS, stamps the date and
 * coordinates onto the image with SkiaSharp, and stores it as a Base64 JPEG in a new record. It
 * then opens a cropper, and a successful crop runs the same stamping again to overwrite that
 * record's Base64. Each save ends by asking the view model to reload the list.
 */
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Galeria;
using Plugin.Media;
using SkiaSharp;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Galeria
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmGaleriaLista : ContentPage
    {
        private GaleriaViewModel viewModel = null;
        private VISITA Registro = null;
        private PROPRIEDADE RegistroPropriedade = null;
        /// <summary>
        /// Holds the position from the latest photo capture so that the cropper callback stamps the
        /// cropped copy with the same coordinates as the first save; null means no location is
        /// drawn.
        /// </summary>
        private Plugin.Geolocator.Abstractions.Position _position = null;

        public frmGaleriaLista(VISITA item)
        {
            InitializeComponent();
            this.Registro = item;
            // The same view model instance is the binding context and the source for every later
            // lookup and save on this page.
            BindingContext = viewModel = new GaleriaViewModel(item);
            CarregaItens();
        }

        private void CarregaItens()
        {
            try
            {
                RegistroPropriedade = viewModel.getPropriedade(Registro.COD_PROPRIEDADE);
                if(RegistroPropriedade != null)
                {
                    lblProprietario.Text = RegistroPropriedade.DSC_NOME;
                    lblPropriedade.Text = RegistroPropriedade.NM_IMOVEL;
                    lblAtividade.Text = RegistroPropriedade.NM_ATIVIDADE;
                }

                if(Registro != null)
                {
                    lblData.Text = Registro.DAT_VISITA.ToString("dd/MM/yyyy");
                }

                // For a visit already in a finalized monthly report, photos can no longer be added
                // from here, and an orange warning replaces the button.
                if (Registro.RELATORIO_MENSAL)
                {
                    btnNovo.IsVisible = false;
                    _painelAviso(true, "VISITA JÁ VINCULADA AO RELATÓRIO MENSAL FINALIZADO", "#ffa500");
                }
            }
            catch (Exception)
            {
            }
        }

        private void ListarTodos(object sender, string e)
        {
            try
            {
                // Reloads the bound gallery; its (object, string) signature lets the detail page's
                // ListarTodos event trigger it after edits.
                viewModel.ListarTodosCommand.Execute(null);
            }
            catch (Exception ex)
            {
                this.DisplayAlert("Error...", ex.Message, "OK");
            }
        }

        #region [ METODOS ]

        private void _painelAviso(Boolean visible = false, string text = "", string color = "#FF0000", bool clicable = false)
        {
            // The warning panel's colour, visibility and text are all set on each call, so a call
            // with the defaults hides the panel again.
            stkAvisos.BackgroundColor = Color.FromHex(color);
            grdAvisos.IsVisible = visible;
            lblAvisos.Text = text;
            // The monthly-report warning is long, so it uses a smaller font.
            if (Registro.RELATORIO_MENSAL)
            {
                lblAvisos.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            }
        }

        private async Task<ARQUIVO_VISITA> AddImagem(string path, Plugin.Geolocator.Abstractions.Position pos, ARQUIVO_VISITA arquivoVisita = null)
        {
            try
            {
                // The caption numbers the photo after those already listed: with 3 photos it
                // becomes "IMAGEM-04".
                string IdentificadorImagem = "IMAGEM-" + (viewModel.Galerias.Count + 1).ToString("00");
                var fileName = "ATeG-" + Utils.DateTimeNow().ToString("ddMMyyyyHHmmss");

                // A scale of 1 copies the photo at its original size; the matrix is reset before
                // drawing text so text positions are in pixels.
                var scale = 1f;
                var original = SKBitmap.Decode(path);
                var bitmap = new SKBitmap((int)Math.Round(original.Width * scale), (int)Math.Round(original.Height * scale), original.ColorType, original.AlphaType);
                var canvas = new SKCanvas(bitmap);
                canvas.SetMatrix(SKMatrix.MakeScale(scale, scale));
                canvas.DrawBitmap(original, 0, 0);

                canvas.ResetMatrix();

                SKTypeface typeface = SKTypeface.FromFamilyName("Arial");
                var paint = new SKPaint
                {
                    Typeface = typeface,
                    TextSize = Convert.ToInt64(Device.GetNamedSize(NamedSize.Large, typeof(Label))),
                    IsAntialias = true,
                    Color = SKColors.Yellow
                };

                // The timestamp is drawn near the bottom-left corner, 4 pixels in from the left
                // edge and with its baseline 4 pixels above the bottom edge.
                canvas.DrawText(Utils.DateTimeNow().ToString("dd/MM/yyyy HH:mm"), 4, original.Height * scale - 4, paint);
                if(pos != null)
                {
                    // Coordinates are written near the top edge with eight decimal places,
                    // matching the rounding used for the stored latitude and longitude.
                    canvas.DrawText(String.Format("LAT:{0} LNG:{1}", 
                        pos.Latitude.ToString("F8"), 
                        pos.Longitude.ToString("F8")
                        ), 4, 20, paint);
                }
                else
                {
                    canvas.DrawText("LOCALIZAÇÃO NÃO ENCONTRADA", 4, 20, paint);
                }

                canvas.Flush();
                var img = SKImage.FromBitmap(bitmap);
                // The stamped image is encoded as JPEG at quality 70, and only that Base64 text is
                // kept; the file on disk at path stays unstamped.
                var skData = img.Encode(SKEncodedImageFormat.Jpeg, 70);
                var BASE64 = Convert.ToBase64String(skData.ToArray());

                skData.Dispose();
                img.Dispose();
                canvas.Dispose();
                paint.Dispose();
                typeface.Dispose();
                bitmap.Dispose();
                original.Dispose();

                // With no record passed in, a new record is created for the visit; with a record
                // passed in, as from the cropper, only its Base64 image is replaced.
                if (arquivoVisita == null)
                {
                    ARQUIVO_VISITA newArquive = new ARQUIVO_VISITA();
                    newArquive.DSC_LEGENDA = IdentificadorImagem;
                    newArquive.DSC_MIME_TYPE = "image/jpeg";
                    newArquive.NOM_ARQUIVO = fileName;
                    newArquive.COD_TIPO_ARQUIVO_VISITA = 1;
                    newArquive.FLG_ORIGEM = 1;
                    newArquive.COD_VISITA = Registro.ROWID;
                    newArquive.DSC_PATH = path;
                    newArquive.BASE64 = BASE64;
                    if (pos != null)
                    {
                        newArquive.NUM_LATITUDE = Math.Round(pos.Latitude, 8);
                        newArquive.NUM_LONGITUDE = Math.Round(pos.Longitude, 8);
                    }

                    arquivoVisita = await viewModel.AddItem(newArquive);
                }
                else
                {
                    arquivoVisita.BASE64 = BASE64;
                    await viewModel.UptItem(arquivoVisita);
                }

                // Saving a photo also marks the visit itself as changed.
                Registro.DAT_ALTERACAO = Utils.DateTimeNow();
                new VisitaService().UptItem(Registro);

                return arquivoVisita;
            }
            catch (Exception)
            {
                await this.DisplayAlert("Error...", "Falha ao salvar a foto.\n\nTente novamente.", "OK");
                return null;
            }
            finally
            {
                // Runs on success and on failure, so the list is always refreshed after an
                // attempt.
                ListarTodos(null, null);
            }
        }
 
        #endregion

        #region [ EVENTHANDLE ]

        private async void btnVoltar_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PopAsync();
            }
            catch (Exception)
            {

            }
        }

        private async void btnNovo_Clicked(object sender, EventArgs e)
        {
            try
            {
                string permissionsDenied = await CustomComponents.AtegPermissions.GetPermissionsDenied();
                if(String.IsNullOrEmpty(permissionsDenied))
                {
                    // LIMPANDO VARIAVEL
                    _position = new Plugin.Geolocator.Abstractions.Position();

                    GaleriaService GaleriaService = new GaleriaService();
                    // When the check reports false, the GPS is read and a failed read is only
                    // warned about; when it reports true, no location is requested and the photo
                    // is stamped as having no location.
                    var checkIn = GaleriaService.CheckInImage(Registro.ROWID);

                    // NÃO REQUERIR LOCALIZAÇÃO PARA TIPO CHECKIN PARA VISITAS COM NEGÓCIO 
                    if (!checkIn)
                    {
                        // FORÇANDO GPS
                        _position = await GPS.GetCurrentLocation();
                        if (_position == null || _position.Latitude == 0 || _position.Longitude == 0)
                        {
                            await this.DisplayAlert("Atenção", "Não foi possivel localizar a sua posição!\n\nA foto será salva sem localização.", "OK");
                        }
                    }
                    else
                    {
                        _position = null;
                    }

                    await CrossMedia.Current.Initialize();
                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                    {
                        throw new Exception("Nenhuma câmera disponível");
                    }

                    // The camera result is limited to 2048 pixels on its longest side and also
                    // saved to the device album; a cancelled capture returns null and ends here.
                    var file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                    {
                        SaveToAlbum = true,
                        AllowCropping = true,
                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.MaxWidthHeight,
                        MaxWidthHeight = 2048,
                    });

                    if (file == null)
                        return;

                    // The first save uses the uncropped photo, so a photo is stored even if the
                    // user later leaves the cropper.
                    var newArquive = await AddImagem(file.Path, _position);

                    if (newArquive != null)
                    {
                        CortarImagem(newArquive);
                    }
                }
                else
                {
                    await this.DisplayAlert("Permissão Negada", "\nÉ necessário habilitar a(s) permisssão(ões):\n" + permissionsDenied + ".", "OK");
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        // On iOS the user is sent to the app's settings page to grant the
                        // permissions.
                        await Launcher.TryOpenAsync(new Uri("app-settings:"));
                    }
                }
 
            }
            catch (Exception ex)
            {
                // Errors with this exact message are not shown; any other error is shown in an
                // alert.
                if (!ex.Message.Equals("Only one operation can be active at a time"))
                {
                    await this.DisplayAlert("Error...", ex.Message, "OK");
                }
            }
        }

        /// <summary>
        /// Opens the cropper on the saved photo's original path so the user can trim it.
        /// </summary>
        private void CortarImagem(ARQUIVO_VISITA newArquive)
        {
            var cropper = new ImageCropper
            {
                PageTitle = "Editando Imagem",
                CropShape = CustomComponents.ImageCropper.CropShapeType.Rectangle,
                Success = (imageFile) =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // AddImagem has already alerted when it returns null.
                        if (await AddImagem(imageFile, _position, newArquive) != null)
                            ToastMessage.SuccessAlert("Foto salva com Sucesso!");
                        // The cropped file is only a temporary input, so it is deleted once its
                        // stamped Base64 has been stored.
                        File.Delete(imageFile);
                    });
                }
            };

            cropper.Show(this, newArquive.DSC_PATH);
        }

        private async void ListaGaleria_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            try
            {
                // VERIFICANDO ITEM SELECIONADO
                var item = e.ItemData as ARQUIVO_VISITA;
                if (item == null)
                    return;

                // The tapped row is loaded again by its id, so the detail page gets the stored
                // record rather than the list's bound object.
                var galeria = viewModel.getArquivoVisitaByID(item.ROWID);
                if (galeria == null)
                    return;

                // The monthly-report flag is passed on so the detail page knows the visit's report
                // is finalized.
                var Cadastro = new frmGaleriaCad(galeria, Registro.RELATORIO_MENSAL);
                // Clearing the selection lets the same row be tapped again after returning.
                ListaGaleria.SelectedItem = null;
                Cadastro.ListarTodos += ListarTodos;
                await Navigation.PushAsync(Cadastro);
            }
            catch (Exception)
            {

            }
        }

        #endregion

        protected override void OnAppearing()
        {
            base.OnAppearing();
           
            // The list loads only while it is empty, so returning from the detail page does not
            // reload it here.
            if (viewModel.Galerias.Count == 0)
                viewModel.ListarTodosCommand.Execute(null);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
   
        private void btnSalvarNaGaleria_Clicked(object sender, EventArgs e)
        {
            foreach (var item in viewModel.Galerias)
            {
                if(item != null)
                {
                    if(item.BASE64 != null)
                    {
                        // SALVANDO ARQUIVO
                        var fileName = item.COD_ARQUIVO_VISITA.ToString() + "_" + item.DSC_LEGENDA.Replace(" ", "_").Replace("-", "_");
                    }
                }
            }
        }

    }
}
