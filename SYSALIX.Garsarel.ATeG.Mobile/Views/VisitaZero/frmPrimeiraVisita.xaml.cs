/*
 * Screen for a producer's first visit. It records check-in and check-out with a GPS position, and
 * when no position is found and the matching Settings flag allows it, it accepts a date-stamped
 * camera photo instead. It also opens the gallery and recommendations pages for the visit. One of
 * three constructors picks the mode (a new first visit, an existing VISITA or an existing
 * VISITA_ZERO) and sets the isEdit flags that later panel decisions read. Panel state is
 * recomputed by the _verifica helpers, whose order matters because later calls override panels set
 * earlier. Tap handlers validate, guard with IsScanning and check permissions, then start the
 * un-awaited check-in or check-out routines, which save through the view models.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using SYSALIX.Garsarel.ATeG.Mobile.Helpers;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Visita;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.VisitaZero
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmPrimeiraVisita : ContentPage
    {
        public event EventHandler<VISITA> ListarTodos;
        VisitaCadViewModel ViewModelVisita;
        VisitaZeroViewModel ViewModelPrimeiraVisita;
        /// <summary>
        /// Re-entry guard for check-in and check-out. The tap handlers set it before the async work
        /// starts. It is cleared in the finally of checkInReaded and checkOutReaded, or directly
        /// when permissions are denied or validation throws.
        /// </summary>
        public bool IsScanning { get; set; }
        /// <summary>
        /// isEditVisita is fixed by the constructor. isEditVisitaZero also becomes true after the
        /// first successful check-in of a new first visit, so later saves update instead of insert
        /// and a repeated check-in is rejected.
        /// </summary>
        bool isEditVisita;
        bool isEditVisitaZero;
        /// <summary>
        /// Stays null for the parameterless and VISITA_ZERO constructors, so code that reads it has
        /// to run only in VISITA mode.
        /// </summary>
        VISITA Registro;
        VISITA_ZERO RegistroVisitaZero;
        PROPRIEDADE RegistroPropriedade;

        /// <summary>
        /// New first visit: shows today's date and leaves only the check-in panel active. The
        /// VISITA_ZERO record itself is created later, at check-in.
        /// </summary>
        public frmPrimeiraVisita()
        {
            InitializeComponent();
            ViewModelVisita = new VisitaCadViewModel();
            ViewModelPrimeiraVisita = new VisitaZeroViewModel();
            isEditVisita = false;
            lblData.Text = Utils.DateTimeNow().ToString("dd/MM/yyyy");
            CarregaDados();
        }
        /// <summary>
        /// Edits an existing VISITA; CarregaDados loads its property and rebuilds the panels from
        /// its dates.
        /// </summary>
        public frmPrimeiraVisita(VISITA item)
        {
            InitializeComponent();
            isEditVisita = true;
            Registro = item;
            ViewModelVisita = new VisitaCadViewModel();
            ViewModelPrimeiraVisita = new VisitaZeroViewModel();

            CarregaDados();
        }
        /// <summary>
        /// Opens a saved VISITA_ZERO. It skips CarregaDados and goes straight to the checked-in
        /// layout, so the record is treated as already checked in. The delete button is shown
        /// because the record exists.
        /// </summary>
        public frmPrimeiraVisita(VISITA_ZERO item)
        {
            InitializeComponent();
            isEditVisitaZero = true;
            RegistroVisitaZero = item;
            ViewModelVisita = new VisitaCadViewModel();
            ViewModelPrimeiraVisita = new VisitaZeroViewModel();
            btnDeletar.IsVisible = true;

            // Everything is disabled first so CheckinConfirmado only turns on the panels it
            // chooses.
            _disableAllItems();
            CheckinConfirmado();
        }

        /// <summary>
        /// Sets up the panels for the two modes that call it. In VISITA mode the property header,
        /// date, check-in and check-out state and the recommendations panel all come from Registro.
        /// For a new first visit only the check-in panel is left active.
        /// </summary>
        private void CarregaDados()
        {
            btnDeletar.IsVisible = false;
            if (isEditVisita)
            {
                btnEditar.IsVisible = true;
                // If no property is found, the property panel is left as the XAML defines it.
                RegistroPropriedade = ViewModelVisita.getPropriedade(Registro.COD_PROPRIEDADE);

                if (RegistroPropriedade != null)
                {
                    AtualizaPnlPropriedade();
                }
                _verificaDataFutura();

                // Recommendations are offered only once the visit has a synchronization date.
                if (Registro.DAT_SINCRONIZACAO != null)
                {
                    pnlRecomendacoes.IsVisible = true;
                }
                else
                {
                    pnlRecomendacoes.IsVisible = false;
                }
            }
            else
            {
                pnlPropriedade.IsVisible = true;
                pnlNewPropriedade.IsVisible = false;
                // Order matters here: all panels are disabled, then check-in alone is enabled
                // again.
                _disableAllItems();
                _painelCheckIn(true);
            }
        
        }

        private void AtualizaPnlPropriedade()
        {
            pnlPropriedade.IsVisible = true;
            pnlNewPropriedade.IsVisible = false;
            lblNomeProprietario.Text = RegistroPropriedade.DSC_NOME;
            lblNomePropriedade.Text = RegistroPropriedade.NM_IMOVEL;
            lblNomeAtividade.Text = RegistroPropriedade.NM_ATIVIDADE;
            // Overwrites the date label with the visit's date, so Registro must be set; this is
            // only reached in VISITA mode.
            lblData.Text = Registro.DAT_VISITA.ToString("dd/MM/yyyy");
        }

        /// <summary>
        /// Compares dates only and ignores the time. A visit dated today at any hour counts as not
        /// future. A visit dated tomorrow shows the warning and locks every panel.
        /// </summary>
        private void _verificaDataFutura()
        {
            var dataVisita = Registro.DAT_VISITA.Date;

            if (dataVisita <= Utils.DateTimeNow().Date)
            {
                // _verificaCheckOut has to run after _verificaCheckIn. _verificaCheckIn disables
                // the check-out panel once a check-in exists, and _verificaCheckOut may then
                // re-enable it.
                _painelAviso(false, "", "#FF0000");
                _painelCheckIn(true);
                _verificaCheckIn();
                _verificaCheckOut();
            }
            else
            {
                _painelAviso(true, "Não é possivel atualizar uma visita futura!", "#FF0000");
                _disableAllItems();
            }
        }
       
        /// <summary>
        /// Turns off the four action panels and forwards _clickable to each panel helper. Every
        /// caller in this page passes nothing, so it stays false.
        /// </summary>
        private void _disableAllItems(bool _clickable = false)
        {
            _painelCheckIn(false, _clickable);
            _painelCheckOut(false, _clickable);
            _painelGaleria(false, _clickable);
            _painelRegistroProdutor(false, _clickable);
        }

        /// <summary>
        /// Event-handler shape (sender, VISITA). It swaps in the updated visit and re-runs the date
        /// and panel checks, so the screen reflects the new date.
        /// </summary>
        private void _visitaUpdated(object sender, VISITA visita)
        {
            Registro = visita;
            lblData.Text = Registro.DAT_VISITA.ToString("dd/MM/yyyy");
            _verificaDataFutura();
        }

        /// <summary>
        /// Records the check-in on the VISITA_ZERO. It requires location services, takes one
        /// position reading and stamps DAT_CHECKIN. It then inserts or updates through
        /// ViewModelPrimeiraVisita and switches to the checked-in layout. Errors are shown as
        /// alerts.
        /// </summary>
        private async void checkInReaded()
        {
            try
            {
                // A new record is created before the GPS lookup so its ROWID already exists if the
                // photo fallback needs to link the picture to it.
                if (!isEditVisitaZero)
                {
                    RegistroVisitaZero = new VISITA_ZERO();
                    RegistroVisitaZero.ROWID = Guid.NewGuid();
                    RegistroVisitaZero.DAT_INCLUSAO = Utils.DateTimeNow();
                }

                if (GPS.IsLocationAvailable())
                {
                    //Chama o metodo pra pegar o lat e long
                    var pos = await GPS.GetCurrentLocation();

                    // A zero latitude or longitude counts as no fix. With the fallback allowed, a
                    // photo lets the check-in go ahead without coordinates. A cancelled photo or a
                    // disallowed fallback stops here with nothing saved.
                    if (pos == null || pos.Latitude == 0 || pos.Longitude == 0)
                    {
                        if (Settings.CheckInLiberacaoFoto)
                        {
                            await DisplayAlert("Atenção!", "Não foi possível encontrar a sua localização!\n\nTire uma foto do produtor com o QR-CODE para validar o CHECK-IN.", "OK");
                            if (!await _takePhotoCheck((int)EnumArquivoClassificacao.Checkin))
                            {
                                await DisplayAlert("Ooops...", "Não foi possivel localizar a sua posição!\nVerifique se a Localização está ativada e tente novamente!", "OK");
                                return;
                            }
                        }
                        else
                        {
                            await DisplayAlert("Ooops...", "Não foi possivel validar as informações!\nVerifique se a Localização está ativada e tente novamente!", "OK");
                            return;
                        }

                    }



                    // Checked again because the photo path reaches this point with no usable
                    // position; in that case the coordinate fields are left untouched.
                    if (pos != null && pos.Latitude != 0 && pos.Longitude != 0)
                    {
                        RegistroVisitaZero.NU_LAT_CHECKIN = pos.Latitude;
                        RegistroVisitaZero.NU_LNG_CHECKIN = pos.Longitude;
                    }


                    RegistroVisitaZero.DAT_CHECKIN = Utils.DateTimeNow();

                    // The first save inserts and switches to edit mode; later saves update the
                    // same ROWID.
                    if (isEditVisitaZero)
                    {
                        ViewModelPrimeiraVisita.UptItem(RegistroVisitaZero);
                    }
                    else
                    {
                        ViewModelPrimeiraVisita.AddItem(RegistroVisitaZero);
                        isEditVisitaZero = true;
                        btnDeletar.IsVisible = true;
                    }

                    CheckinConfirmado();

                    ToastMessage.LongAlert("Check-in realizado com Sucesso!");
                }
                else
                {
                    await DisplayAlert("Ooops...", "Não foi possivel localizar a sua posição!\nVerifique se a Localização está ativada e tente novamente!", "OK");
                }
            }
            catch (Exception ex)
            {
                // This also shows the message thrown by _takePhotoCheck when the photo step fails.
                await DisplayAlert("Error...", ex.Message, "OK");
            }
            finally
            {
                // Runs on every exit, including the early returns, so the next tap is accepted.
                IsScanning = false;
            }
        }

        /// <summary>
        /// Mirrors checkInReaded for the check-out, but writes to Registro and saves it only when a
        /// VISITA is being edited. Errors are shown to the user, as in the check-in.
        /// </summary>
        private async void checkOutReaded()
        {
            try
            {              
                if (GPS.IsLocationAvailable())
                {
                    //Chama o metodo pra pegar o lat e long
                    var pos = await GPS.GetCurrentLocation();

                    if (pos == null || pos.Latitude == 0 || pos.Longitude == 0)
                    {
                        if (Settings.CheckOutLiberacaoFoto)
                        {
                            await DisplayAlert("Atenção!", "Não foi possível encontrar a sua localização!\n\nTire uma foto do produtor com o QR-CODE para validar o CHECK-OUT.", "OK");
                            if (!await _takePhotoCheck((int)EnumArquivoClassificacao.Checkout))
                            {
                                await DisplayAlert("Ooops...", "Não foi possivel localizar a sua posição!\nVerifique se a Localização está ativada e tente novamente!", "OK");
                                return;
                            }
                        }
                        else
                        {
                            await DisplayAlert("Ooops...", "Não foi possivel validar as informações!\nVerifique se a Localização está ativada e tente novamente!", "OK");
                            return;
                        }

                    }


                    if (pos != null && pos.Latitude != 0 && pos.Longitude != 0)
                    {
                        Registro.NU_LAT_CHECKOUT = pos.Latitude;
                        Registro.NU_LNG_CHECKOUT = pos.Longitude;
                    }


                    // Setting DAT_CHECKOUT makes the following _verificaCheckOut turn the
                    // check-out panel off, but only in VISITA mode.
                    Registro.DAT_CHECKOUT = Utils.DateTimeNow();
                    Registro.DAT_ALTERACAO = Utils.DateTimeNow();

                    if (isEditVisita)
                    {
                        ViewModelVisita.UptItem(Registro);
                    }

                 
                    _verificaCheckOut();

                    ToastMessage.LongAlert("Check-out realizado com Sucesso!");
                }
                else
                {
                    await DisplayAlert("Ooops...", "Não foi possivel localizar a sua posição!\nVerifique se a Localização está ativada e tente novamente!", "OK");
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error...", ex.Message, "OK");
            }
            finally
            {
                IsScanning = false;
            }
        }

        /// <summary>
        /// Returns false only when the camera gives back no file, as when the user cancels. Returns
        /// true after the photo is stamped and stored. Any failure, including while saving, is
        /// replaced by an exception naming CHECK-IN or CHECK-OUT, which the callers' catch blocks
        /// display.
        /// </summary>
        private async Task<bool> _takePhotoCheck(int _classificacao)
        {
            try
            {
                //Abre o Componente pra tirar a foto
                using (var _dialog = UserDialogs.Instance.Loading("Iniciando câmera...", null, null, true, null))
                {
                    // A short pause after showing the loading dialog and before initializing the
                    // media plugin. The dialog is hidden while the camera is open.
                    await Task.Delay(100);
                    await CrossMedia.Current.Initialize();
                    _dialog.Hide();

                    // The photo is saved to the device album under ATeG and limited to 2048 pixels
                    // on its longer side. That album copy is kept after the working file is
                    // deleted later.
                    var _mediaFile = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                    {
                        Directory = "ATeG",
                        SaveToAlbum = true,
                        AllowCropping = true,
                        PhotoSize = PhotoSize.MaxWidthHeight,
                        MaxWidthHeight = 2048
                    });

                    if (_mediaFile == null)
                        return false;

                    // The same dialog is reused as a saving indicator until the gallery insert
                    // finishes. Disposing it at the end of the using block hides it.
                    _dialog.Show();
                    _dialog.Title = "Salvando imagem...";
                    await Task.Delay(100);

                    await AddRegistroFotografico(_mediaFile, _classificacao);
                }

                return true;
            }
            catch (Exception)
            {
                // Any value other than the Checkin code is labelled CHECK-OUT.
                var tipo = (_classificacao == (int)EnumArquivoClassificacao.Checkin ? "CHECK-IN" : "CHECK-OUT");
                throw new Exception("Falha no registro fotográfico do " + tipo);
            }
        }
        /// <summary>
        /// Burns the label and time into the bottom-left corner of the photo, encodes it as JPEG at
        /// quality 70, and stores it as Base64 in the gallery linked to Registro.ROWID, or to the
        /// Visita Zero's ROWID while it has no VISITA yet.
        /// </summary>
        private async Task AddRegistroFotografico(MediaFile _mediaFile, int _classificacao)
        {
            // The label also names the file: a check-in gets a name of the form
            // CHECK-IN-ddMMyyyyHHmmss, with no extension.
            var _ClassificaoTexto = (_classificacao == (int)EnumArquivoClassificacao.Checkin ? "CHECK-IN" : "CHECK-OUT");

            var _novoNomeArquivo = _ClassificaoTexto + "-" + Utils.DateTimeNow().ToString("ddMMyyyyHHmmss");

            //==== PEGA FOTO E INCLUI MARCAÇÃO DAS IMAGENS
            float scale = 1; // Foto já é redimensionada em outro ponto da aplicação

            var originalBitmap = SKBitmap.Decode(_mediaFile.Path);
            // With scale 1 the new bitmap has the original size and colour format. Both sizes and
            // the drawing matrix follow the same scale value.
            var Photo = new SKBitmap((int)Math.Round(originalBitmap.Width * scale), (int)Math.Round(originalBitmap.Height * scale), originalBitmap.ColorType, originalBitmap.AlphaType);

            using (var canvas = new SKCanvas(Photo))
            {
                canvas.SetMatrix(SKMatrix.MakeScale(scale, scale));
                canvas.DrawBitmap(originalBitmap, 0, 0);
                canvas.ResetMatrix();
                var typeface = SKTypeface.FromFamilyName("Arial");
                SKPaint paint = new SKPaint
                {
                    Typeface = typeface,
                    TextSize = Convert.ToInt64(Device.GetNamedSize(NamedSize.Default, typeof(Label))),
                    IsAntialias = true,
                    Color = SKColors.Yellow
                };

                // The baseline sits two pixels above the bottom and two from the left edge. On a
                // 1536-pixel-high photo the text is drawn at y = 1534, so it grows upward into the
                // bottom-left corner.
                canvas.DrawText(_ClassificaoTexto + " " + Utils.DateTimeNow().ToString("dd/MM/yyyy HH:mm"), 2, (originalBitmap.Height * scale) - 2, paint);
                canvas.Flush();

                var img = SkiaSharp.SKImage.FromBitmap(Photo);
                var data = img.Encode(SKEncodedImageFormat.Jpeg, 70);

                // The native Skia objects are released once the Base64 string has been taken from
                // the encoded JPEG.
                string base64 = Convert.ToBase64String(data.ToArray());
                data.Dispose();
                img.Dispose();
                canvas.Dispose();
                paint.Dispose();
                typeface.Dispose();
                Photo.Dispose();
                originalBitmap.Dispose();

                ARQUIVO_VISITA _newRegistroGaleria = new ARQUIVO_VISITA();
                _newRegistroGaleria.DSC_LEGENDA = (_ClassificaoTexto + " " + Utils.DateTimeNow().ToString("dd/MM/yyyy HH:mm"));
                _newRegistroGaleria.DSC_MIME_TYPE = "image/jpeg";
                _newRegistroGaleria.NOM_ARQUIVO = _novoNomeArquivo;
                _newRegistroGaleria.COD_TIPO_ARQUIVO_VISITA = 1;
                // Falls back to the first visit's ROWID when Registro is null, as in a new first
                // visit. This relies on RegistroVisitaZero existing, which checkInReaded ensures
                // by creating it before the GPS lookup.
                _newRegistroGaleria.COD_VISITA = Registro?.ROWID ?? RegistroVisitaZero.ROWID;
                _newRegistroGaleria.DSC_PATH = _mediaFile.AlbumPath;
                _newRegistroGaleria.BASE64 = base64;
                _newRegistroGaleria.NU_CLASSIFICACAO = _classificacao;

                GaleriaService _GaleriaService = new GaleriaService();
                await _GaleriaService.AddItemAsync(_newRegistroGaleria);

                //Apaga a foto inicial
                System.IO.File.Delete(_mediaFile.Path);
            }
        }

        /// <summary>
        /// Checked-in layout: check-in off but passed as clickable, producer registration on, and
        /// the gallery only in VISITA mode. It ends with the check-out rule, which only acts in
        /// VISITA mode.
        /// </summary>
        private void CheckinConfirmado()
        {
            _painelCheckIn(false, true);
            _painelRegistroProdutor();

            if (isEditVisita)
            { 
                _painelGaleria();
            }

            _verificaCheckOut();
        }
        /// <summary>
        /// A null or a DateTime.MinValue check-in date both mean no check-in yet. Once checked in,
        /// check-in and check-out are turned off, and gallery and producer registration are turned
        /// on.
        /// </summary>
        private void _verificaCheckIn()
        {
            if (Registro.DAT_CHECKIN != null && Registro.DAT_CHECKIN != DateTime.MinValue)
            {
                _painelCheckIn(false);
                _painelCheckOut(false);
                _painelGaleria();
                _painelRegistroProdutor();
            }
            else
            {
                _painelCheckIn();
            }
        }
        /// <summary>
        /// Check-out needs at least one gallery item for the visit and a recorded check-in. Outside
        /// VISITA mode the panel is left as it is.
        /// </summary>
        private void _verificaCheckOut()
        {
            if (isEditVisita)
            {
                if ((ViewModelVisita.VerificaQtdItensGaleria(Registro.ROWID) > 0) && (Registro.DAT_CHECKIN != null) && (Registro.DAT_CHECKIN != DateTime.MinValue))
                {
                    _painelCheckOut();
                }
                else
                {
                    _painelCheckOut(false);
                }

                // Evaluated after the first rule, so it wins. A finished check-out or a
                // monthly-report visit keeps check-out off even with photos and a check-in.
                if (((Registro.DAT_CHECKOUT != null) && (Registro.DAT_CHECKOUT != DateTime.MinValue)) || (Registro.RELATORIO_MENSAL == true))
                {
                    _painelCheckOut(false);
                }
            }
        }

        /// <summary>
        /// Check-in path: requirement checks, a duplicate check for a first visit, the scanning
        /// guard and permissions, and then the un-awaited checkInReaded.
        /// </summary>
        async void btnChekin_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Cleared on every tap, so the photo fallback in checkInReaded stays off unless
                // something sets the flag again before the GPS check.
                Settings.CheckInLiberacaoFoto = false;

                // Runs only when a VISITA is loaded. If it throws, the catch shows its message and
                // no check-in happens.
                if (Registro != null)
                {
                    VerificaRequisitosCheckIn();
                }

                if (isEditVisitaZero)
                {
                    if (RegistroVisitaZero.DAT_CHECKIN != null && RegistroVisitaZero.DAT_CHECKIN != DateTime.MinValue)
                        throw new Exception("CHECK-IN já realizado em:\n"+ RegistroVisitaZero.DAT_CHECKIN.ToString("dd/MM/yyyy HH:mm"));
                }

                // The guard comes after validation, so a rejected tap never sets the flag.
                if (IsScanning)
                    return;

                IsScanning = true;
                //========== VALIDA PERMISSÕES =========    
                string PermissionsDenied = await AtegPermissions.GetPermissionsDenied();

                // An empty or null result means no permission is missing. checkInReaded is async
                // void and is not awaited. This handler therefore returns at once, while
                // IsScanning stays true until the check-in finishes.
                if (string.IsNullOrEmpty(PermissionsDenied))
                {
                    //Chama método para realização do Checkin
                    checkInReaded();
                }
                else
                {
                    // Cleared here because checkInReaded, which would clear it, is never called on
                    // this path.
                    IsScanning = false;
                    await DisplayAlert("Permissão Negada", $"\nÉ necessário habilitar a(s) permisssão(ões):\n{PermissionsDenied}.", "OK");

                    // On iOS only, the app opens its own settings page through the app-settings:
                    // URI so the user can grant the permissions.
                    if (Device.RuntimePlatform == Device.iOS)
                        await Launcher.TryOpenAsync(new Uri("app-settings:"));
                }

            }
            catch (Exception ex)
            {
                IsScanning = false;
                await DisplayAlert("Ooops...", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Check-out path: requirement check, a confirmation, then the same scanning guard and
        /// permission flow as check-in, ending in the un-awaited checkOutReaded.
        /// </summary>
        async void btnChekout_Tapped(object sender, EventArgs e)
        {
            try
            {
                VerificaRequisitosCheckOut();

                // Declining the confirmation returns before IsScanning or the Settings flag are
                // touched.
                if (!await DisplayAlert("", "Deseja finalizar a VISITA?", "SIM", "NÃO"))
                    return;

                Settings.CheckOutLiberacaoFoto = false;

                if (IsScanning)
                    return;

                IsScanning = true;

                //========== VALIDA PERMISSÕES =========    
                string PermissionsDenied = await AtegPermissions.GetPermissionsDenied();

                if (string.IsNullOrEmpty(PermissionsDenied))
                {
                    //Chama método para realização do Checkout
                    checkOutReaded();
                }
                else
                {
                    // Cleared here because checkOutReaded, which would clear it, is never called
                    // on this path.
                    IsScanning = false;
                    await DisplayAlert("Permissão Negada", $"\nÉ necessário habilitar a(s) permisssão(ões):\n{PermissionsDenied}.", "OK");

                    if (Device.RuntimePlatform == Device.iOS)
                        await Launcher.TryOpenAsync(new Uri("app-settings:"));
                }

                
            }
            catch (Exception ex)
            {
                IsScanning = false;
                await DisplayAlert("Ooops...", ex.Message, "OK");
            }

        }

        /// <summary>
        /// If VerificaRequisitosGaleria throws, its message is shown and no page opens. The loading
        /// dialog stays up until the gallery page has been pushed.
        /// </summary>
        async void btnGaleria_Tapped(object sender, EventArgs e)
        {
            try
            {
                VerificaRequisitosGaleria();

                using (var _dialog = UserDialogs.Instance.Loading("", null, null, true, null))
                {
                    await Navigation.PushAsync(new Galeria.frmGaleriaLista(Registro));
                }

                
            }
            catch (Exception ex)
            {
                await DisplayAlert("Ooops...", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Opens the recommendations page for Registro, with a loading dialog during navigation.
        /// Failures are shown under an Error title.
        /// </summary>
        async void btnRecomendacoes_Tapped(object sender, EventArgs e)
        {
            try
            {
                using (var _dialog = UserDialogs.Instance.Loading("", null, null, true, null))
                {
                    await Navigation.PushAsync(new Recomendacao.frmRecomendacoes(Registro));
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error...", ex.Message, "OK");
            }
        }
    }
}
