/*
 * Event handlers and panel helpers for the first-visit page, driving it from a check-in record
 * (RegistroVisitaZero) to a saved VISITA (Registro) tied to a property. A property comes either
 * from the property list or from a scanned QR code. Both routes end in PropriedadeSelecionada,
 * which builds and stores the visit, links it back to the check-in record and switches the page
 * into edit mode through isEditVisita. The _painel* helpers recolor and enable the action tiles.
 * The VerificaRequisitos* methods throw exceptions whose messages callers show to the user. The
 * IsScanning flag is shared between the tap handler and the scanner page's Disappearing event so
 * that only one scanner is opened at a time.
 */
using SYSALIX.Garsarel.ATeG.Mobile.Helpers;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Views.Modals;
using SYSALIX.Garsarel.ATeG.Mobile.Views.Componentes;
using System;
using Xamarin.Forms;
using Acr.UserDialogs;
using SYSALIX.Garsarel.ATeG.Mobile.Views.Propriedade;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.VisitaZero
{
    public partial class frmPrimeiraVisita : ContentPage
    {
        /// <summary>
        /// Once a visit exists (isEditVisita), a tap opens the property edit page. Otherwise the
        /// tap enforces the daily visit limit and then lets the user pick a property from the list
        /// or read a QR code. Any exception thrown here, including the limit error, ends in the
        /// catch and is shown as an alert.
        /// </summary>
        private async void btnRegistroProdutor_Tapped(object sender, EventArgs e)
        {
            // Set only when this tap is turned away because a scanner is already open, so the
            // finally block leaves IsScanning to the push that owns it.
            bool scannerPendente = false;
            try
            {
                using (UserDialogs.Instance.Loading(""))
                {
                    if (isEditVisita)
                    {
                        var page = new frmPropriedadeCad(RegistroPropriedade,true);
                        await Navigation.PushAsync(page);
                    }
                    else
                    {
                        if (RegistroVisitaZero != null)
                        {
                            // Counts the first visits already stored for the check-in date. The
                            // check is skipped entirely when RegistroVisitaZero is null.
                            var numRegistrosNaData = await ViewModelPrimeiraVisita.GetQtdItemsToDate(RegistroVisitaZero.DAT_CHECKIN);

                            // The limit is four per day: with 3 already stored the tap goes on,
                            // and with 4 the tap throws. The exception message carries the date in
                            // dd/MM/yyyy.
                            if (numRegistrosNaData >= 4)
                            {
                                throw new Exception($"Limite de visitas para o dia {RegistroVisitaZero.DAT_CHECKIN.ToString("dd/MM/yyyy")} atingido!");
                            }
                        }

                        // DisplayAlert returns true for the accept button (select from the list)
                        // and false for the cancel button (read the QR code).
                        var action = await DisplayAlert("", "Escolha a forma de inserção:", "SELECIONAR PROPRIEDADE", "LER QR-CODE");

                        if (action)
                        {
                            var Frm_Propriedades = new frmListaPropriedades(null, true);
                            // The list page reports the chosen property through this event, so
                            // both routes create the visit through the same method.
                            Frm_Propriedades.ItemSelecionado += PropriedadeSelecionada;
                            await Navigation.PushAsync(Frm_Propriedades);
                        }
                        else
                        {
                            // A second tap while a scanner is open returns without pushing another
                            // modal.
                            if (IsScanning)
                            {
                                scannerPendente = true;
                                return;
                            }

                            IsScanning = true;

                            using (UserDialogs.Instance.Loading(""))
                            {
                                var QrCodeView = new frmQRCodeReaderPropriedade();
                                // The scanned text goes to QrCodeView_BarcodeReaded. Disappearing
                                // clears IsScanning once the modal is gone.
                                QrCodeView.BarcodeReaded += QrCodeView_BarcodeReaded;
                                QrCodeView.Disappearing += QrCodeView_Disappearing;

                                await Navigation.PushModalAsync(QrCodeView);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Ooops...", ex.Message, "OK");
            }
            finally
            {
                // This finally runs once the modal push completes, not when the scanner closes.
                // IsScanning is cleared right after the scanner opens, and QrCodeView_Disappearing
                // clears it again later. A tap turned away by the guard leaves it to the pending push.
                if (!scannerPendente)
                    IsScanning = false;
            }
        }

        /// <summary>
        /// Releases the scanner guard when the QR page leaves the screen, however it was closed.
        /// </summary>
        private void QrCodeView_Disappearing(object sender, EventArgs e)
        {
            IsScanning = false;
        }

        /// <summary>
        /// Parses the scanned text into a QR_PROPRIEDADE. The property is accepted when it is not
        /// stored locally, or when it is stored but has no visits. A property that already has a
        /// linked visit only produces an alert. Parse or lookup errors are shown through the catch.
        /// </summary>
        private void QrCodeView_BarcodeReaded(object sender, string e)
        {
            try
            {
                using (UserDialogs.Instance.Loading(""))
                {
                    QR_PROPRIEDADE data = QRCodePropriedadeHelper.ReturnValueQrPropriedade(e);
                    PropriedadeService ServicePropriedade = new PropriedadeService();
                    // The lookup uses COD_PROPRIEDADE from the QR data, and a null result means
                    // the property is not in the local store.
                    if (ServicePropriedade.GetItemById(data.COD_PROPRIEDADE) == null)
                    {
                        _atualizaDadosPropriedade(data);
                    }
                    else
                    {
                        // A stored property with zero visits can still be used for a first visit.
                        if(ServicePropriedade.GetQtdVisitasByPropriedade(data.COD_PROPRIEDADE) == 0)
                        {
                            _atualizaDadosPropriedade(data);
                        }
                        else
                        {
                            DisplayAlert("Ooopss...", "Propriedade já cadastrada e com visita vinculada.", "OK");
                        }
                    }
                }
            }
            catch (Exception E)
            {
                DisplayAlert("Ooopss...", E.Message, "OK");
            }
        }

        /// <summary>
        /// Builds the property, producer user and optional activity and user links from the QR
        /// data. They are stored only when no property with property.ROWID exists yet, and the
        /// property is then handed to the normal selection path.
        /// </summary>
        private void _atualizaDadosPropriedade(QR_PROPRIEDADE data)
        {
            //Instancia todos os objetos de propriedade relacionado
            PROPRIEDADE property = QRCodePropriedadeHelper.ReturnPropriedadeByQR(data);
            USUARIO produtor = QRCodePropriedadeHelper.ReturnUsuarioProdutorByQR(data);
            PROPRIEDADE_ATIVIDADE propriedadeAtividade = QRCodePropriedadeHelper.ReturnPropriedadeAtividadeByQR(data);
            PROPRIEDADE_USUARIO propriedadeUsuario = QRCodePropriedadeHelper.ReturnPropriedadeUsuarioByQR(data);

            PropriedadeService ServicePropriedade = new PropriedadeService();

            //Se nao existir a propriedade salva no banco
            if (ServicePropriedade.GetItemById(property.ROWID) == null)
            {
                // The property is written before its producer and link rows, which refer to it.
                ServicePropriedade.AddItem(property);
                ServicePropriedade.AddUsuario(produtor);

                // The activity and user link are optional in the QR data, and a null one is simply
                // not stored.
                if (propriedadeAtividade != null)
                    ServicePropriedade.AddPropriedadeAtividade(propriedadeAtividade);

                if (propriedadeUsuario != null)
                    ServicePropriedade.AddPropriedadeUsuario(propriedadeUsuario);
            }

            // Sender is null here, and PropriedadeSelecionada does not read it.
            PropriedadeSelecionada(null, property);//USADO PARA PUXAR PROPRIEDADE PARA VISITA
        }

        /// <summary>
        /// Ignores a null property. Outside edit mode it creates the first VISITA from the check-in
        /// record, stores it and links it back. In both modes it refreshes the property panel.
        /// </summary>
        private async void PropriedadeSelecionada(object sender, PROPRIEDADE e)
        {
            try
            {
                if (e != null)
                {
                    RegistroPropriedade = e;
                    if (!isEditVisita)
                    {
                        Registro = new VISITA();
                        Registro.ROWID = Guid.NewGuid();
                        Registro.FLG_PRIMEIRA_VISITA = true;
                        Registro.DAT_VISITA = RegistroVisitaZero.DAT_CHECKIN;
                        // Reference date is day 1 of the month before check-in. A January check-in
                        // gives day 1 of December of the previous year, because AddMonths also
                        // rolls the year back.
                        Registro.DAT_REFERENCIA = new DateTime(RegistroVisitaZero.DAT_CHECKIN.AddMonths(-1).Year, RegistroVisitaZero.DAT_CHECKIN.AddMonths(-1).Month, 1);
                        // Counted before AddItem, so the new visit is not included: with 2 visits
                        // already on that date, NU_ORDEM_VISITA becomes 3.
                        var numRegistrosNaData = await ViewModelVisita.GetQtdItemsToDate(Registro.DAT_VISITA);
                        Registro.NU_ORDEM_VISITA = numRegistrosNaData + 1;
                        Registro.COD_PROPRIEDADE = e.ROWID;
                        Registro.COD_PRODUTOR = e.COD_PRODUTOR;
                        Registro.DAT_CHECKIN = RegistroVisitaZero.DAT_CHECKIN;
                        Registro.NU_LAT_CHECKIN = RegistroVisitaZero.NU_LAT_CHECKIN;
                        Registro.NU_LNG_CHECKIN = RegistroVisitaZero.NU_LNG_CHECKIN;

                        ViewModelVisita.AddItem(Registro);

                        // Only the latitude is tested, with null or 0 meaning unset. Both
                        // coordinates are then copied from the check-in position and the property
                        // is updated.
                        if (RegistroPropriedade.DSC_LATITUDE == null || RegistroPropriedade.DSC_LATITUDE == 0)
                        {
                            RegistroPropriedade.DSC_LATITUDE = Registro.NU_LAT_CHECKIN;
                            RegistroPropriedade.DSC_LONGITUDE = Registro.NU_LNG_CHECKIN;

                            ViewModelVisita.UptPropriedade(RegistroPropriedade);
                        }

                        // Links the check-in record to the new visit and persists that link.
                        RegistroVisitaZero.COD_VISITA = Registro.ROWID;
                        ViewModelPrimeiraVisita.UptItem(RegistroVisitaZero);

                        // A saved visit is no longer an incomplete visit zero, so deleting is
                        // hidden and editing is offered.
                        btnDeletar.IsVisible = false;
                        btnEditar.IsVisible = true;

                        CustomComponents.ToastMessage.LongAlert("Visita Cadastrada com Sucesso!");

                        // From here on a tap on the producer tile opens the property edit page
                        // instead of creating another visit.
                        isEditVisita = true;

                        _painelGaleria();
                    }

                    // Runs in both modes, so an edited or newly chosen property is reflected on
                    // screen.
                    AtualizaPnlPropriedade();
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Ooopss...", ex.Message, "OK");
            }
        }

        private async void btnVoltar_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Pops only when something is on the navigation stack. Any navigation error is
                // swallowed without feedback.
                if (Navigation.NavigationStack.Count > 0)
                {
                    using (UserDialogs.Instance.Loading(""))
                    {
                        await Navigation.PopAsync();
                    }
                }
            }
            catch (Exception) { }
        }

        private async void btnEditar_Clicked(object sender, EventArgs e)
        {
            try
            {
                using (UserDialogs.Instance.Loading(""))
                {
                    // The editor works on the current visit. Its ListarTodos event calls
                    // _visitaUpdated so this page can refresh after an edit.
                    var page = new frmPrimeiraVisitaCad(Registro);
                    page.ListarTodos += _visitaUpdated;//usado na edição da visita
                    await Navigation.PushAsync(page);
                }
            }
            catch (Exception) { }
        }

        private async void btnDeletar_Clicked(object sender, EventArgs e)
        {
            try
            {
                using (UserDialogs.Instance.Loading(""))
                {
                    // The loading scope also covers the confirmation prompt. Answering "NÃO"
                    // returns before anything is deleted.
                    var action = await DisplayAlert("", "Deseja realmente deletar essa Visita Zero Incompleta?", "SIM", "NÃO");

                    if (!action)
                    {
                        return;
                    }

                    // Deletes the check-in record itself and then leaves the page.
                    ViewModelPrimeiraVisita.DltItem(RegistroVisitaZero);

                    await Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Ooops...", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Shows or hides the warning area with the given text and background color (red by
        /// default). For monthly-report visits it also shrinks the font. Registro must be non-null,
        /// because its RELATORIO_MENSAL flag is read.
        /// </summary>
        private void _painelAviso(bool visible = false, string text = "", string color = "#FF0000", bool clicable = false)
        {
            stkAvisos.BackgroundColor = Color.FromHex(color);
            grdAvisos.IsVisible = visible;
            lblAvisos.Text = text;

            if (Registro.RELATORIO_MENSAL)
            {
                // Outside monthly reports the font size is left as it was, not reset.
                lblAvisos.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            }
        }

        /// <summary>
        /// active picks colored or gray styling, and clickable sets IsEnabled separately, so a tile
        /// can look active yet ignore taps. The check-in date shown comes from Registro, or from
        /// RegistroVisitaZero when no visit exists yet.
        /// </summary>
        private void _painelCheckIn(bool active = true, bool clickable = true)
        {
            pnlCheckin.IsEnabled = clickable;

            if (active)
            {
                imgCheckin.Source = "ic_sign_in_128.png";
                pnlCheckin.BackgroundColor = _enabledPainelColor;
                lblCheckin.TextColor = _enabledLabelColor;
            }
            else
            {
                imgCheckin.Source = "ic_sign_in_gray.png";
                pnlCheckin.BackgroundColor = _disabledPainelColor;
                lblCheckin.TextColor = _disabledLabelColor;
            }

            if (Registro != null)
            {
                if (Registro.DAT_CHECKIN.HasValue)
                {
                    lblDatCheckin.Text = Registro.DAT_CHECKIN?.ToString("dd/MM/yyyy");
                    lblDatCheckin.IsVisible = true;
                    // With a date label below it the icon shrinks to 50. Without one it grows to
                    // 70 to fill the tile.
                    imgCheckin.HeightRequest = 50;
                    imgCheckin.WidthRequest = 50;
                }
                else
                {
                    lblDatCheckin.Text = "";
                    lblDatCheckin.IsVisible = false;
                    imgCheckin.HeightRequest = 70;
                    imgCheckin.WidthRequest = 70;
                }
            }
            else if (RegistroVisitaZero != null)
            {
                lblDatCheckin.Text = RegistroVisitaZero.DAT_CHECKIN.ToString("dd/MM/yyyy");
                lblDatCheckin.IsVisible = true;
                imgCheckin.HeightRequest = 50;
                imgCheckin.WidthRequest = 50;
            }
        }

        /// <summary>
        /// Same pattern as the check-in tile, but with no fallback to RegistroVisitaZero. When
        /// Registro is null the date label and icon size are left untouched.
        /// </summary>
        private void _painelCheckOut(bool active = true, bool clickable = true)
        {
            pnlCheckout.IsEnabled = clickable;

            if (active)
            {
                imgCheckout.Source = "ic_sign_out_128.png";
                pnlCheckout.BackgroundColor = _enabledPainelColor;
                lblCheckout.TextColor = _enabledLabelColor;
            }
            else
            {
                imgCheckout.Source = "ic_sign_out_gray.png";
                pnlCheckout.BackgroundColor = _disabledPainelColor;
                lblCheckout.TextColor = _disabledLabelColor;
            }

            if (Registro != null)
            {
                if (Registro.DAT_CHECKOUT.HasValue)
                {
                    lblDatCheckout.Text = Registro.DAT_CHECKOUT?.ToString("dd/MM/yyyy");
                    lblDatCheckout.IsVisible = true;
                    imgCheckout.HeightRequest = 50;
                    imgCheckout.WidthRequest = 50;
                }
                else
                {
                    lblDatCheckout.Text = "";
                    lblDatCheckout.IsVisible = false;
                    imgCheckout.HeightRequest = 70;
                    imgCheckout.WidthRequest = 70;
                }
            }
        }

        /// <summary>
        /// Photo gallery tile, styled with the same active and clickable rules as the other tiles.
        /// </summary>
        private void _painelGaleria(bool active = true, bool clickable = true)
        {
            pnlGaleria.IsEnabled = clickable;

            if (active)
            {
                imgGaleria.Source = "if_photo_128.png";
                pnlGaleria.BackgroundColor = _enabledPainelColor;
                lblGaleria.TextColor = _enabledLabelColor;
                lblGaleria2.TextColor = _enabledLabelColor;
            }
            else
            {
                imgGaleria.Source = "if_photo_gray.png";
                pnlGaleria.BackgroundColor = _disabledPainelColor;
                lblGaleria.TextColor = _disabledLabelColor;
                lblGaleria2.TextColor = _disabledLabelColor;
            }
        }

        /// <summary>
        /// Producer and property tile, styled with the same active and clickable rules.
        /// </summary>
        private void _painelRegistroProdutor(bool active = true, bool clickable = true)
        {
            pnlRegistroProdutor.IsEnabled = clickable;

            if (active)
            {
                imgRegistroProdutor.Source = "ic_produtor_green.png";
                pnlRegistroProdutor.BackgroundColor = _enabledPainelColor;
                lblRegistroProdutor.TextColor = _enabledLabelColor;
                lblRegistroProdutor2.TextColor = _enabledLabelColor;
            }
            else
            {
                imgRegistroProdutor.Source = "ic_produtor_gray.png";
                pnlRegistroProdutor.BackgroundColor = _disabledPainelColor;
                lblRegistroProdutor.TextColor = _disabledLabelColor;
                lblRegistroProdutor2.TextColor = _disabledLabelColor;
            }
        }

        /// <summary>
        /// Recommendations tile, styled with the same active and clickable rules.
        /// </summary>
        private void _painelRecomendacoes(bool active = true, bool clickable = true)
        {
            pnlRecomendacoes.IsEnabled = clickable;

            if (active)
            {
                imgRecomendacoes.Source = "ic_recomendacao.png";
                pnlRecomendacoes.BackgroundColor = _enabledPainelColor;
                lblRecomendacoes.TextColor = _enabledLabelColor;
                lblRecomendacoes2.TextColor = _enabledLabelColor;
            }
            else
            {
                imgRecomendacoes.Source = "ic_recomendacao_gray.png";
                pnlRecomendacoes.BackgroundColor = _disabledPainelColor;
                lblRecomendacoes.TextColor = _disabledLabelColor;
                lblRecomendacoes2.TextColor = _disabledLabelColor;
            }
        }

        /// <summary>
        /// DateTime.MinValue counts the same as no check-in, so photos require a real check-in
        /// date.
        /// </summary>
        private void VerificaRequisitosGaleria()
        {
            if (!Registro.DAT_CHECKIN.HasValue || Registro.DAT_CHECKIN == DateTime.MinValue)
                throw new Exception("É necessário realizar o CHECK-IN\npara realizar novos Registros Fotográficos.");
        }

        /// <summary>
        /// The inverse of the gallery check: it throws when a real check-in date is already
        /// present, and the message includes that date and time.
        /// </summary>
        private void VerificaRequisitosCheckIn()
        {
            if (Registro.DAT_CHECKIN.HasValue && Registro.DAT_CHECKIN != DateTime.MinValue)
                throw new Exception("CHECK-IN já realizado em:\n" + Registro.DAT_CHECKIN.Value.ToString("dd/MM/yyyy HH:mm"));
        }

        /// <summary>
        /// The checks run in a fixed order. Missing both the check-in and a photo gives the
        /// combined message. Missing only one gives its own message. Only after both pass is an
        /// existing check-out reported. For example, no check-in but 2 photos throws the
        /// check-in-only message.
        /// </summary>
        private void VerificaRequisitosCheckOut()
        {
            var qtdItensGaleria = ViewModelVisita.VerificaQtdItensGaleria(Registro.ROWID);
            var semCheckIn = !Registro.DAT_CHECKIN.HasValue || Registro.DAT_CHECKIN == DateTime.MinValue;

            if (qtdItensGaleria == 0 && semCheckIn)
                throw new Exception("É necessário realizar o CHECK-IN\ne um REGISTRO FOTOGRÁFICO para realizar o CHECK-OUT.");

            if (semCheckIn)
                throw new Exception("É necessário realizar o CHECK-IN\npara realizar o CHECK-OUT.");

            if (qtdItensGaleria == 0)
                throw new Exception("É necessário realizar ao menos um REGISTRO FOTOGRÁFICO\npara realizar o CHECK-OUT.");

            if (Registro.DAT_CHECKOUT.HasValue && Registro.DAT_CHECKOUT != DateTime.MinValue)
                throw new Exception("CHECK-OUT já realizado em:\n" + Registro.DAT_CHECKOUT.Value.ToString("dd/MM/yyyy HH:mm"));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, including the return from pages pushed over this one, so
            // the check-out state is re-evaluated after edits.
            _verificaCheckOut();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Raised on every disappearance, including when a child page is pushed, with null
            // event args.
            ListarTodos?.Invoke(this, null);
        }
    }
}
