/*
 * Shows one visit and drives its check-in and check-out workflow by switching the page's panels
 * between visible, hidden and clickable states. The constructor loads the visit and its property,
 * then _verificaVisita runs a fixed chain of checks; a later check can hide panels that an earlier
 * one showed. Tapping check-in or check-out opens a QR reader whose scanned text must match a code
 * built from the visit's ids; the device position is then stored, or a photo is required when no
 * position is found and the matching setting allows it. The updated visit is saved through
 * VisitaCadViewModel.UptItem and the panels are evaluated again. IsScanning is shared by both taps
 * so only one reader is open at a time.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using SYSALIX.Garsarel.ATeG.Mobile.Views.Componentes;
using SYSALIX.Garsarel.ATeG.Mobile.Helpers;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Visita;
using SYSALIX.Garsarel.ATeG.Mobile.Views.Galeria;
using Plugin.Geolocator.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Visita
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmVisita : ContentPage
    {
        /// <summary>
        /// Created in the constructor and used for every read and write of the visit, its property
        /// and its gallery count.
        /// </summary>
        VisitaCadViewModel ViewModelVisita;
        bool pnlAvisoIsClicable = false;
        /// <summary>
        /// The visit shown on this page; it is replaced by _visitaUpdated, and the scan handlers
        /// change it in place before saving it.
        /// </summary>
        VISITA Registro;
        /// <summary>
        /// The visit's property, loaded once in CarregaDados; it may be null, and the panel checks
        /// test it before reading its coordinates.
        /// </summary>
        PROPRIEDADE RegistroPropriedade;

        public event EventHandler<VISITA> ListarTodos;
        /// <summary>
        /// Wraps _verificaCheckOut so other code can ask this page to re-evaluate the check-out
        /// panel.
        /// </summary>
        public Command LiberarCheckout { get; set; }

        /// <summary>
        /// Set when a QR reader is opened and cleared when the reader page disappears, after a
        /// check-in scan finishes, or on any error, so a second tap cannot open a second reader.
        /// </summary>
        public bool IsScanning { get; set; } = false;

        public frmVisita(VISITA item)
        {
            InitializeComponent();
            Registro = item;
            ViewModelVisita = new VisitaCadViewModel();
            
            // Runs after InitializeComponent because it writes to the labels defined in XAML.
            this.CarregaDados();
        }

        private void CarregaDados()
        {
            if (Registro != null)
            {
                this.lblData.Text = this.Registro.DAT_VISITA.ToString("dd/MM/yyyy");
            }

            // The property is fetched by the visit's COD_PROPRIEDADE; the labels are filled only
            // if it is found.
            RegistroPropriedade = ViewModelVisita.getPropriedade(Registro.COD_PROPRIEDADE);
            if (RegistroPropriedade != null)
            {
                this.lblNomeProprietario.Text = RegistroPropriedade.DSC_NOME;
                this.lblNomePropriedade.Text = RegistroPropriedade.NM_IMOVEL;
                this.lblNomeAtividade.Text = RegistroPropriedade.NM_ATIVIDADE;
            }

            // Created here rather than in the constructor, so it exists once the data has been
            // loaded.
            LiberarCheckout = new Command(() =>
            {
                this._verificaCheckOut();
            });

            // Must run last, since the panel checks read both Registro and RegistroPropriedade.
            _verificaVisita();
        }

        /// <summary>
        /// Sets every panel from the visit state. A normal visit first has all panels disabled but
        /// still clickable, and then has its check-in state applied. _verificaDataFutura then
        /// resets the warning panel and either enables the flow for today or an earlier date, or
        /// disables it for a future date. For today or earlier, the warning checks run in order.
        /// Project and producer run last so that a missing link disables everything, even after
        /// earlier checks enabled panels.
        /// </summary>
        void _verificaVisita()
        {
            if (Registro.FLG_COLETA_DADOS == false)
            {
                _disableAllItems(true);
                _verificaCheckIn();
            }

            _verificaDataFutura();

            // Dates are compared without the time of day, so a visit dated today counts as due; a
            // visit dated tomorrow skips every warning below.
            if (Registro.DAT_VISITA.Date <= Utils.DateTimeNow().Date)
            {
                // A missing property marking counts as a null or zero latitude; the longitude is
                // not checked.
                if (RegistroPropriedade != null && (RegistroPropriedade.DSC_LATITUDE == null || RegistroPropriedade.DSC_LATITUDE == 0))
                    _painelAviso(true, "Nenhuma marcação do local da propriedade encontrada!", "#FF0000", true);
                _verificaVisitaRetorno();
                _verificaRelatorioMensal();
                _verificaColetaDados();
                _verificaProjeto();
                _verificaProdutor();
            }
        }

        void _verificaProjeto()
        {
            // new Guid() equals Guid.Empty, so both an unset and an all-zero id count as no
            // project.
            if (Registro.COD_PROJETO == null || Registro.COD_PROJETO == new Guid())
            {
                _disableAllItems();
                _painelAviso(true, "Projeto não vinculado a propriedade!", "#FF0000", false);
            }
        }

        void _verificaProdutor()
        {
            if (Registro.COD_PRODUTOR == null || Registro.COD_PRODUTOR == new Guid())
            {
                _disableAllItems();
                _painelAviso(true, "Produtor não vinculado a propriedade!", "#FF0000", false);
            }
        }

        void _verificaColetaDados()
        {
            if (Registro.FLG_COLETA_DADOS)
            {
                _disableAllItems();
                _painelAviso(true, "VISITA SOMENTE COLETA DE DADOS", "#ffa500", false);
            }
        }

        void _verificaVisitaRetorno()
        {
            if (Registro.FLG_RETORNO == true)
                _painelAviso(true, "VISITA RETORNO", "#ffa500", false);
        }

        void _verificaRelatorioMensal()
        {
            if (Registro.RELATORIO_MENSAL)
            {
                // Unlike _disableAllItems, this leaves the gallery and map panels as they are, so
                // photos and the map stay reachable once the monthly report is closed.
                _disableItemsRelatorioMensal();
                _painelAviso(true, "VISITA JÁ VINCULADA AO RELATÓRIO MENSAL FINALIZADO", "#ffa500", false);
            }
        }

        /// <summary>
        /// For today or an earlier date, this hides the warning, shows check-in and re-evaluates
        /// check-in and check-out. For a future date, it hides the warning and disables every panel
        /// but leaves them clickable.
        /// </summary>
        void _verificaDataFutura()
        {
            if (Registro.DAT_VISITA.Date <= Utils.DateTimeNow().Date)
            {
                _painelAviso(false, "", "#FF0000", false);
                _painelCheckIn(true, true);
                _verificaCheckIn();
                _verificaCheckOut();
            }
            else
            {
                _painelAviso(false, "", "#FF0000", false);
                _disableAllItems(true);
            }
        }

        /// <summary>
        /// _clickable is passed on to every panel except recommendations, which is always disabled
        /// and not clickable.
        /// </summary>
        void _disableAllItems(bool _clickable = false)
        {
            _painelCheckIn(false, _clickable);
            _painelCheckOut(false, _clickable);
            _painelGaleria(false, _clickable);
            _painelMapa(false, _clickable);
            _painelRecomendacoes(false, false);
        }

        void _disableItemsRelatorioMensal()
        {
            _painelCheckIn(false, true);
            _painelCheckOut(false, true);
            _painelRecomendacoes(false, false);
        }

        /// <summary>
        /// Takes an updated visit from another view, refreshes the date label and runs the whole
        /// panel evaluation again from the new data.
        /// </summary>
        private void _visitaUpdated(object sender, VISITA visita)
        {
            Registro = visita;
            this.lblData.Text = Registro.DAT_VISITA.ToString("dd/MM/yyyy");
            this._verificaVisita();
        }

        /// <summary>
        /// Handles the text scanned for check-in. A wrong code, location turned off, a missing
        /// position without photo permission, or a cancelled photo each show an alert and leave the
        /// visit unchanged. Otherwise the check-in time is stored, with coordinates when they are
        /// valid, and the visit is saved. The finally block clears IsScanning on every path,
        /// including the early returns.
        /// </summary>
        async void qrCodeView_CheckInReaded(object sender, string e)
        {
            try
            {
                if (this.ValidaQRCode(e))
                {
                    if (GPS.IsLocationAvailable())
                    {
                        Position pos = await GPS.GetCurrentLocation();
                        // A latitude or longitude of exactly zero counts as no fix, the same as a
                        // null position.
                        if (pos == null || pos.Latitude == 0 || pos.Longitude == 0)
                        {
                            Console.WriteLine("------");
                            Console.WriteLine(Settings.CheckInLiberacaoFoto.ToString());

                            #region Verifica se é permitido fazer checkin sem coordenadas
                            if (Settings.CheckInLiberacaoFoto)
                            {
                                await DisplayAlert("Atenção!", "Não foi possível encontrar a sua localização!" + "\n\n" + "Tire uma foto do produtor com o QR-CODE para validar o CHECK-IN.", "OK");
                                // _takePhotoCheck returns false only when the camera is cancelled;
                                // a failed save throws instead and is caught below.
                                if(!(await _takePhotoCheck((int)EnumArquivoClassificacao.Checkin)))
                                {
                                    await DisplayAlert("Ooops...", "Não foi possivel localizar a sua posição." + "\n\nTente novamente.", "OK");
                                    return;
                                }
                            }
                            else
                            {
                                await DisplayAlert("Ooops...", "Não foi possivel validar as informações." + "\n\nTente novamente.", "OK");
                                return;
                            }
                            #endregion
                        }

                        // Skips the coordinates when the photo fallback was used, so only the time
                        // of check-in is recorded.
                        if (pos != null && pos.Latitude != 0 && pos.Longitude != 0)
                        {
                            Registro.NU_LAT_CHECKIN = pos.Latitude;
                            Registro.NU_LNG_CHECKIN = pos.Longitude;
                        }
                        Registro.DAT_CHECKIN = Utils.DateTimeNow();
                        Registro.DAT_ALTERACAO = Utils.DateTimeNow();
                        // The visit must be saved before CheckinConfirmado, because
                        // _verificaCheckOut reads the stored gallery count and the check-in date.
                        this.ViewModelVisita.UptItem(Registro);

                        this.CheckinConfirmado();

                        ToastMessage.LongAlert("Check-in realizado com Sucesso!");
                    }
                    else
                        await this.DisplayAlert("Ooops...", "Não foi possivel localizar a sua posição!\nVerifique se a Localização está ativada e tente novamente!", "OK");
                }
                else
                    await this.DisplayAlert("Ooops...", "Código lido não corresponde a Propriedade!", "OK");
            }
            catch (Exception ex)
            {
                await this.DisplayAlert("Error...", ex.Message, "OK");
            }
            finally
            {
                IsScanning = false;
            }
        }

        /// <summary>
        /// Mirrors the check-in handler but writes the check-out fields. It has no finally block,
        /// so IsScanning is cleared here only by QrCodeView_Disappearing when the reader page
        /// closes.
        /// </summary>
        async void qrCodeView_CheckOutReaded(object sender, string e)
        {
            try
            {
                if (this.ValidaQRCode(e))
                {
                    if (GPS.IsLocationAvailable())
                    {
                        Position pos = await GPS.GetCurrentLocation();
                        if (pos == null || pos.Latitude == 0 || pos.Longitude == 0)
                        {
                            #region Verifica se é permitido fazer checkout sem coordenadas
                            if (Settings.CheckOutLiberacaoFoto)
                            {
                                await DisplayAlert("Atenção!", "Não foi possível encontrar a sua localização!" + "\n\n" + "Tire uma foto do produtor com o QR-CODE para validar o CHECK-OUT.", "OK");
                                if (!(await _takePhotoCheck((int)EnumArquivoClassificacao.Checkout)))
                                {
                                    await DisplayAlert("Ooops...", "Não foi possivel localizar a sua posição." + "\n\nTente novamente.", "OK");
                                    return;
                                }
                            }
                            else
                            {
                                await DisplayAlert("Ooops...", "Não foi possivel validar as informações." + "\n\nTente novamente.", "OK");
                                return;
                            }
                            #endregion
                        }

                        // As in check-in, zero or missing coordinates are not stored, but the
                        // check-out time still is.
                        if (pos != null && pos.Latitude != 0 && pos.Longitude != 0)
                        {
                            Registro.NU_LAT_CHECKOUT = pos.Latitude;
                            Registro.NU_LNG_CHECKOUT = pos.Longitude;
                        }
                        Registro.DAT_CHECKOUT = Utils.DateTimeNow();
                        Registro.DAT_ALTERACAO = Utils.DateTimeNow();
                        this.ViewModelVisita.UptItem(Registro);

                        // Once DAT_CHECKOUT is set, this hides the check-out panel, so the
                        // check-out cannot be done twice from this page.
                        this._verificaCheckOut();
                        ToastMessage.LongAlert("Check-out realizado com Sucesso!");
                    }
                    else
                        await this.DisplayAlert("Ooops...", "Não foi possivel localizar a sua posição!\nVerifique se a Localização está ativada e tente novamente!", "OK");
                }
                else
                    await this.DisplayAlert("Ooops...", "Código lido não corresponde a Propriedade!", "OK");
            }
            catch (Exception ex)
            {
                await this.DisplayAlert("Error...", ex.Message, "OK");
            }
        }

        /// <summary>
        /// _classificacao 1 means check-in and any other value means check-out. The method returns
        /// false when the user cancels the camera. Any failure is rethrown with a message naming
        /// the check, and the scan handlers show that exception.
        /// </summary>
        async Task<Boolean> _takePhotoCheck(int _classificacao)
        {
            try
            {
                using (var _dialog = UserDialogs.Instance.Loading("Iniciando câmera..."))
                {
                    // The short delays let the loading dialog render before the camera plugin
                    // starts.
                    await Task.Delay(100);

                    await CrossMedia.Current.Initialize();

                    _dialog.Hide();//A camera superpoe o userdialogs
                    var _mediaFile = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                    {
                        Directory = "ATeG",
                        SaveToAlbum = true,
                        AllowCropping = true,
                        PhotoSize = PhotoSize.MaxWidthHeight,
                        MaxWidthHeight = 2048
                    });

                    // A null file means the user closed the camera. The using block still disposes
                    // the dialog on this early return.
                    if (_mediaFile == null)
                        return false;

                    _dialog.Show();//Volta a mostrar o userdialogs

                    _dialog.Title = "Salvando imagem...";

                    await Task.Delay(100);

                    await this.AddRegistroFotografico(_mediaFile, _classificacao);
                }

                return true;
            }
            catch(Exception)
            {
                // Any exception from the camera, the image processing or the save is replaced by
                // one naming the check; the original exception is not kept.
                string _check = (_classificacao == (int)EnumArquivoClassificacao.Checkin ? "CHECK-IN" : "CHECK-OUT");
                throw new Exception("Falha no registro fotográfico do " + _check);
            }
        }

        /// <summary>
        /// Stamps the photo with the check name and the current time, encodes it as JPEG, and
        /// stores it as a gallery item of this visit. It then deletes the camera file at the media
        /// path.
        /// </summary>
        async Task AddRegistroFotografico(MediaFile _mediaFile, int _classificacao)
        {
            //Add imagem + legenda 
            string _check = (_classificacao == (int)EnumArquivoClassificacao.Checkin ? "CHECK-IN" : "CHECK-OUT");
            // The file name is the check name, a dash, and the day, month, year, hour, minute and
            // second digits with no separators.
            string _strNomeArquivo = _check + "-" + Utils.DateTimeNow().ToString("ddMMyyyyHHmmss");

            #region Redimensiona a imagem
            // With a scale of 1.0, the new bitmap has the same size as the photo. For example, a
            // 2048 by 1536 photo gives a 2048 by 1536 canvas, so the step only copies the pixels
            // before the text is drawn.
            float scale = 1.0f;
            var originalBitmap = SKBitmap.Decode(_mediaFile.Path);

            int scaleWidth = (int)(Math.Round(originalBitmap.Width * scale));
            int scaleHeight = (int)(Math.Round(originalBitmap.Height * scale));
            SKBitmap scaledBitmap = new SKBitmap(scaleWidth, scaleHeight, originalBitmap.ColorType, originalBitmap.AlphaType);

            SKCanvas canvasCh = new SKCanvas(scaledBitmap);
            canvasCh.SetMatrix(SKMatrix.MakeScale(scale, scale));
            canvasCh.DrawBitmap(originalBitmap, 0, 0);
            canvasCh.ResetMatrix();

            SKTypeface sKTypeface = SKTypeface.FromFamilyName("Arial");
            var skpaint = new SKPaint
            {
                Typeface = sKTypeface,
                TextSize = Convert.ToInt64(Device.GetNamedSize(NamedSize.Default, typeof(Label))),
                IsAntialias = true,
                Color = SKColors.Yellow
            };

            // The text baseline is 2 pixels above the bottom edge and the text starts 2 pixels
            // from the left, so the label sits in the lower-left corner. The text size comes from
            // the platform's default Label size.
            canvasCh.DrawText(_check + " " + Utils.DateTimeNow().ToString("dd/MM/yyyy HH:mm"), 2, originalBitmap.Height * scale - 2, skpaint);
            canvasCh.Flush();

            SKImage image = SKImage.FromBitmap(scaledBitmap);
            // Quality 70 on SkiaSharp's 0 to 100 scale gives the JPEG that is stored.
            SKData skData = image.Encode(SKEncodedImageFormat.Jpeg, 70);
            #endregion

            #region base64
            // The bytes are copied into the Base64 string before the Skia objects are disposed;
            // the string is the only copy of the image kept in the record.
            String _imageBase64 = System.Convert.ToBase64String(skData.ToArray());
            skData.Dispose();
            image.Dispose();
            canvasCh.Dispose();
            skpaint.Dispose();
            sKTypeface.Dispose();
            scaledBitmap.Dispose();
            originalBitmap.Dispose();
            #endregion

            //Save item local
            ARQUIVO_VISITA novoArquivo = new ARQUIVO_VISITA
            {
                DSC_LEGENDA = _check + " " + Utils.DateTimeNow().ToString("dd/MM/yyyy HH:mm"),
                DSC_MIME_TYPE = "image/jpeg",
                NOM_ARQUIVO = _strNomeArquivo,
                COD_TIPO_ARQUIVO_VISITA = 1,
                COD_VISITA = Registro.ROWID,
                DSC_PATH = _mediaFile.AlbumPath,
                BASE64 = _imageBase64,
                NU_CLASSIFICACAO = _classificacao
            };

            // The record stores the Base64 image, the album path and the check classification. The
            // camera file is deleted only after AddItemAsync completes, so a failed save throws
            // before the deletion.
            GaleriaService objServiceGaleria = new GaleriaService();
            await objServiceGaleria.AddItemAsync(novoArquivo);

            //Remove imagem after save base64, and insert to BD
            File.Delete(_mediaFile.Path);
        }

        /// <summary>
        /// Valida se o código corresponde a Propriedade
        /// </summary>
        private Boolean ValidaQRCode(String QRCode)
        {
            String _strQRCode = String.Empty;
            String _strProd = String.Empty;
            String _strProp = String.Empty;
            String _strProj = String.Empty;

            // Each id's string form goes through ComponentsFunctions.Reverse and then has its
            // dashes removed.
            _strProp = ComponentsFunctions.Reverse(Registro.COD_PROPRIEDADE.ToString()).Replace("-", "");

            _strProd = ComponentsFunctions.Reverse(Registro.COD_PRODUTOR.ToString()).Replace("-", "");
            _strProj = ComponentsFunctions.Reverse(Registro.COD_PROJETO.ToString()).Replace("-", "");
            // The code is property, then producer, then project, in upper case. The comparison is
            // exact and case-sensitive, so a scanned code in lower case or with a different order
            // of ids is rejected.
            _strQRCode = (_strProp + _strProd + _strProj).ToUpper();

            if (QRCode.Equals(_strQRCode))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Runs right after a successful check-in. It hides check-in, opens gallery, map and
        /// recommendations, and then decides whether check-out can be shown.
        /// </summary>
        void CheckinConfirmado()
        {
            _painelCheckIn(false, true);
            _painelGaleria(true, true);
            _painelMapa(true, true);
            _painelRecomendacoes(true, true);
            _verificaCheckOut();
        }

        void _verificaCheckIn()
        {
            // A null or DateTime.MinValue check-in date both mean the visit has no check-in yet.
            if ((Registro.DAT_CHECKIN == null) || (Registro.DAT_CHECKIN == DateTime.MinValue))
                _painelCheckIn(true, true);
            else
            {
                _painelCheckIn(false, true);
                _painelCheckOut(false, true);
                _painelGaleria(true, true);
                _painelMapa(true, true);
                _painelRecomendacoes(true, true);
            }
        }

        /// <summary>
        /// Controls only the check-out panel and then re-applies the project and producer checks,
        /// which may disable everything. Data-collection visits skip the check-out rules entirely.
        /// </summary>
        void _verificaCheckOut()
        {
            if (Registro.FLG_COLETA_DADOS == false)
            {
                // Check-out needs at least one gallery item for this visit and a recorded
                // check-in; a check-in with no photo yet keeps check-out hidden.
                if (ViewModelVisita.VerificaQtdItensGaleria(Registro.ROWID) > 0 && Registro.DAT_CHECKIN != null && Registro.DAT_CHECKIN != DateTime.MinValue)
                    _painelCheckOut(true, true);
                else
                    _painelCheckOut(false, true);

                // Applied after the gallery rule, so a visit already checked out or tied to a
                // closed monthly report always has check-out hidden, whatever the gallery count.
                if ((Registro.DAT_CHECKOUT != null && Registro.DAT_CHECKOUT != DateTime.MinValue) || (Registro.RELATORIO_MENSAL == true))
                    _painelCheckOut(false, true);
            }

            // Re-run here because CheckinConfirmado and LiberarCheckout reach this method without
            // going through _verificaVisita.
            _verificaProjeto();
            _verificaProdutor();
        }

        /// <summary>
        /// Hides the warning panel when the map reports a result, which clears the missing-marking
        /// message set in _verificaVisita.
        /// </summary>
        void _mapaAtualizado(object sender, bool result)
        {
            _painelAviso(false, "", "#FF0000", false);
        }

        /// <summary>
        /// Clears the photo-fallback flag and re-evaluates it before each scan, so a value from an
        /// earlier visit is not reused. It then opens the QR reader in check-in mode, but only when
        /// no permission is denied.
        /// </summary>
        async void btnChekin_Tapped(object sender, EventArgs e)
        {
            try
            {
                //Avalia se é necessario tirar foto caso o aplicativo não consiga as coordenadas do checkin
                #region Avalia se libera a foto do checkin
                Settings.CheckInLiberacaoFoto = false;
                this.VerificaRequisitosCheckIn();
                #endregion

                // The requirement check above runs even when a reader is already open; only the
                // navigation is blocked.
                if (IsScanning)
                    return;
                IsScanning = true;

                // An empty result means no required permission is denied; otherwise the string
                // lists the denied ones for the alert.
                String _strPermissions = await AtegPermissions.GetPermissionsDenied();

                if (string.IsNullOrEmpty(_strPermissions))
                {
                    // Mode 1 tells the reader this is a check-in; the check-out button passes 2.
                    // The property name and the reference month and year are passed for display.
                    var qrCodeView = new frmQRCodeReader(1, RegistroPropriedade.NM_IMOVEL, Registro.DAT_REFERENCIA.ToString("MM/yyyy"));
                    qrCodeView.BarcodeReaded += qrCodeView_CheckInReaded;
                    qrCodeView.Disappearing += QrCodeView_Disappearing;
                    await Navigation.PushModalAsync(qrCodeView);
                }
                else
                {
                    // Cleared before the alert because no reader page will open to clear it on
                    // disappearing.
                    IsScanning = false;
                    await this.DisplayAlert("Permissão Negada", "\nÉ necessário habilitar a(s) permisssão(ões):" + "\n" + _strPermissions + ".", "OK");

                    //Abrir os ajustes e navegar até as configurações do aplicativo
                    // Only iOS opens the app settings page. On other platforms the user just sees
                    // the alert.
                    if (Device.RuntimePlatform == Device.iOS)
                        await Launcher.TryOpenAsync(new Uri("app-settings:"));
                }
            }
            catch (Exception ex)
            {
                IsScanning = false;
                await this.DisplayAlert("Ooops...", ex.Message, "OK");
            }
        }
        /// <summary>
        /// Clears the scan guard whenever a reader page closes, whether or not a code was read.
        /// </summary>
        void QrCodeView_Disappearing(object sender, EventArgs e)
        {
            IsScanning = false;
        }
        void QrCodeView_Appearing(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Same flow as check-in, but it opens the reader in mode 2 and routes the scanned text to
        /// qrCodeView_CheckOutReaded.
        /// </summary>
        async void btnChekout_Tapped(object sender, EventArgs e)
        {
            try
            {
                #region Avalia liberação de foto do checkout
                Settings.CheckOutLiberacaoFoto = false;
                this.VerificaRequisitosCheckOut();
                #endregion

                if (IsScanning)
                    return;
                IsScanning = true;

                String _strPermissions = await AtegPermissions.GetPermissionsDenied();

                if (String.IsNullOrEmpty(_strPermissions))
                {
                    var qrCodeView = new frmQRCodeReader(2, RegistroPropriedade.NM_IMOVEL, Registro.DAT_REFERENCIA.ToString("MM/yyyy"));
                    qrCodeView.BarcodeReaded += qrCodeView_CheckOutReaded;
                    qrCodeView.Disappearing += QrCodeView_Disappearing;
                    qrCodeView.Appearing += QrCodeView_Appearing;
                    await Navigation.PushModalAsync(qrCodeView);
                }
                else
                {
                    IsScanning = false;
                    await this.DisplayAlert("Permissão Negada", "\nÉ necessário habilitar a(s) permisssão(ões):" + "\n" + _strPermissions + ".", "OK");
  
                   //Abrir os ajustes e navegar até as configurações do aplicativo
                    if (Device.RuntimePlatform == Device.iOS)
                        await Launcher.TryOpenAsync(new Uri("app-settings:"));
                }
            }
            catch (Exception ex)
            {
                IsScanning = false;
                await this.DisplayAlert("Ooops...", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Opens the visit's photo gallery. Data-collection visits skip the requirement check, and
        /// any exception it throws stops the navigation and is shown as an alert.
        /// </summary>
        async void btnGaleria_Tapped(object sender, EventArgs e)
        {
            try
            {
                #region Avalia requisitos galeria
                if (Registro.FLG_COLETA_DADOS == false)
                    this.VerificaRequisitosGaleria();
                #endregion

                // The loading dialog is disposed once PushAsync completes, so it only covers the
                // page transition.
                using (UserDialogs.Instance.Loading(""))
                {
                    await this.Navigation.PushAsync(new frmGaleriaLista(Registro));
                }
            }
            catch (Exception ex)
            {
                await this.DisplayAlert("Ooops...", ex.Message, "OK");
            }
        }
    }
}
