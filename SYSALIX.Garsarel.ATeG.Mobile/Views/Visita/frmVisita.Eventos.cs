/*
 * Handles the taps on the visit screen's action panels, and the checks that decide whether a visit
 * is ready for each action. The button handlers push the map, recommendations or edit pages, or go
 * back, behind a loading dialog. Failures end in a catch that shows an alert or discards the
 * error. The VerificaRequisitos* methods report a missing precondition by throwing an exception
 * whose message is meant for the user, and the caller's catch displays it. The _painel* helpers
 * switch each panel between its enabled and disabled look, and almost everything reads the shared
 * Registro visit. Forced re-sync clears the visit's sync state, then runs the web client sync on a
 * background task.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SYSALIX.Garsarel.ATeG.Mobile.Api;
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Propriedade;
using SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Visita;
using SYSALIX.Garsarel.ATeG.Mobile.Views.Recomendacao;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Visita
{
    public partial class frmVisita : ContentPage
    {
        #region Eventos dos botões

        /// <summary>
        /// Opens the property map. Unless FLG_COLETA_DADOS is set, the requisite check runs first,
        /// and its exception lands in the catch below as an alert. It then needs all permissions
        /// granted, meaning an empty denied-permissions string.
        /// </summary>
        private async void btnMaps_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (!Registro.FLG_COLETA_DADOS)
                    VerificaRequisitosMapa();

                var permissoesNegadas = await AtegPermissions.GetPermissionsDenied();

                if (string.IsNullOrEmpty(permissoesNegadas))
                    using (UserDialogs.Instance.Loading())
                    {
                        var frmTela = new frmMapa(RegistroPropriedade);
                        // The map page reports changes back through _mapaAtualizado.
                        frmTela.ItemAtualizado += _mapaAtualizado;
                        await Navigation.PushAsync(frmTela);
                    }
                else
                {
                    await DisplayAlert("Permissão Negada",
                        $"\nÉ necessário habilitar a(s) permisssão(ões):\n{permissoesNegadas}.", "OK");
                    // Only iOS is sent to the app's settings page, where the user can grant the
                    // permissions listed in the alert.
                    if (Device.RuntimePlatform == Device.iOS)
                        await Launcher.TryOpenAsync(new Uri("app-settings:"));
                }
            }
            catch (Exception erro)
            {
                await DisplayAlert("Ooops...", erro.Message, "OK");
            }
        }

        private async void btnRecomendacoes_Tapped(object sender, EventArgs e)
        {
            try
            {
                using (UserDialogs.Instance.Loading())
                {
                    await Navigation.PushAsync(new frmRecomendacoes(Registro));
                }
            }
            catch (Exception erro)
            {
                await DisplayAlert("Error...", erro.Message, "OK");
            }
        }

        /// <summary>
        /// Goes back only when something is on the navigation stack. It then raises ListarTodos
        /// with null args so a subscriber can reload its list. Any error is silently discarded.
        /// </summary>
        private async void btnVoltar_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (Navigation.NavigationStack.Count > 0)
                    using (UserDialogs.Instance.Loading())
                    {
                        await Navigation.PopAsync();
                        ListarTodos?.Invoke(this, null);
                    }
            }
            catch (Exception)
            {
            }
        }

        private async void btnEditar_Clicked(object sender, EventArgs e)
        {
            try
            {
                using (UserDialogs.Instance.Loading())
                {
                    var frmTela = new frmVisitaCad(Registro);
                    // The edit page reports saved changes through ListarPropriedade, which is
                    // handled by _visitaUpdated.
                    frmTela.ListarPropriedade += _visitaUpdated;
                    await Navigation.PushAsync(frmTela);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The warning label acts as a shortcut to the map only while the panel is marked
        /// clickable. btnMaps_Tapped is async void and catches its own errors, so nothing from it
        /// reaches the catch here.
        /// </summary>
        private void lblAvisos_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (pnlAvisoIsClicable)
                    btnMaps_Tapped(null, null);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The defaults hide the panel, clear its text, use a red background and make it
        /// non-clickable. The colour must be a hex string. The font is shrunk only for visits tied
        /// to a monthly report, and nothing here sets it back.
        /// </summary>
        private void _painelAviso(bool visible = false, string text = "", string color = "#FF0000", bool clicable = false)
        {
            stkAvisos.BackgroundColor = Color.FromHex(color);
            grdAvisos.IsVisible = visible;
            lblAvisos.Text = text;
            pnlAvisoIsClicable = clicable;
            if (Registro.RELATORIO_MENSAL)
            {
                lblAvisos.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            }
        }

        /// <summary>
        /// active picks the icon and colours, while clickable sets IsEnabled on its own. A panel
        /// can therefore look enabled but ignore taps, or the reverse.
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
                // A recorded check-in date is shown under the icon, and the icon shrinks from 70
                // to 50 to leave room for it. With no date the label is hidden and the icon keeps
                // full size. This is skipped when Registro is null.
                if (Registro.DAT_CHECKIN != null)
                {
                    lblDatCheckin.Text = Registro.DAT_CHECKIN?.ToString("dd/MM/yyyy");
                    lblDatCheckin.IsVisible = true;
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
        }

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
                // Same date-label and icon-size rule as the check-in panel, based on DAT_CHECKOUT.
                if (Registro.DAT_CHECKOUT != null)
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
        /// Same enabled/disabled switch as the other panels, also recolouring the second label.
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
        /// Map panel counterpart, with no date label.
        /// </summary>
        private void _painelMapa(bool active = true, bool clickable = true)
        {
            pnlMaps.IsEnabled = clickable;
            if (active)
            {
                imgMaps.Source = "ic_map_marker_128.png";
                pnlMaps.BackgroundColor = _enabledPainelColor;
                lblMaps.TextColor = _enabledLabelColor;
            }
            else
            {
                imgMaps.Source = "ic_map_marker_gray.png";
                pnlMaps.BackgroundColor = _disabledPainelColor;
                lblMaps.TextColor = _disabledLabelColor;
            }
        }

        /// <summary>
        /// Recommendations panel counterpart, recolouring both labels.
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
        /// Both a null date and DateTime.MinValue count as no check-in. The future-date check runs
        /// first, so a future visit reports that error instead.
        /// </summary>
        private void VerificaRequisitosMapa()
        {
            VerificaPermissaoDataFutura();
            if (Registro.DAT_CHECKIN == null || Registro.DAT_CHECKIN == DateTime.MinValue)
                throw new Exception("É necessário realizar o CHECK-IN\npara acessar o mapa da Propriedade.");
        }

        private void VerificaRequisitosGaleria()
        {
            VerificaPermissaoDataFutura();

            if (Registro.DAT_CHECKIN == null || Registro.DAT_CHECKIN == DateTime.MinValue)
                throw new Exception("É necessário realizar o CHECK-IN\npara realizar novos Registros Fotográficos.");
        }

        /// <summary>
        /// Refuses a second check-in and shows the existing time in the message. It also refuses
        /// any visit already tied to a finalized monthly report.
        /// </summary>
        private void VerificaRequisitosCheckIn()
        {
            VerificaPermissaoDataFutura();

            if (Registro.DAT_CHECKIN != null && Registro.DAT_CHECKIN != DateTime.MinValue) // esta criança jah fora checada...
                throw new Exception("CHECK-IN já realizado em:\n" +
                                    Registro.DAT_CHECKIN.Value.ToString("dd/MM/yyyy HH:mm"));
            if (Registro.RELATORIO_MENSAL)
                throw new Exception("Visita já vinculada a um Relatório Mensal (Fotográfico) finalizado.");
        }

        /// <summary>
        /// The checks run in order, and the first failing one supplies the message. With no
        /// check-in and 0 photos, the combined message appears. With a check-in but 0 photos, the
        /// photo message appears. With photos but no check-in, the check-in message appears. Only
        /// after these come the already-checked-out and monthly-report checks.
        /// </summary>
        private void VerificaRequisitosCheckOut()
        {
            VerificaPermissaoDataFutura();

            // Counts the gallery items stored for this visit's ROWID.
            int qtdItensGaleria = ViewModelVisita.VerificaQtdItensGaleria(Registro.ROWID);
            if (qtdItensGaleria == 0 && (Registro.DAT_CHECKIN == null || Registro.DAT_CHECKIN == DateTime.MinValue))
                throw new Exception(
                    "É necessário realizar o CHECK-IN\ne um REGISTRO FOTOGRÁFICO para realizar o CHECK-OUT.");

            if (Registro.DAT_CHECKIN == null || Registro.DAT_CHECKIN == DateTime.MinValue)
                throw new Exception("É necessário realizar o CHECK-IN\npara realizar o CHECK-OUT.");

            if (qtdItensGaleria == 0)
                throw new Exception("É necessário realizar ao menos um REGISTRO FOTOGRÁFICO\npara realizar o CHECK-OUT.");

            if (Registro.DAT_CHECKOUT != null && Registro.DAT_CHECKOUT != DateTime.MinValue)
                throw new Exception("CHECK-OUT já realizado em:\n" +
                                    Registro.DAT_CHECKOUT.Value.ToString("dd/MM/yyyy HH:mm"));

            if (Registro.RELATORIO_MENSAL)
                throw new Exception("Visita já vinculada a um Relatório Mensal (Fotográfico) finalizado.");
        }

        private void VerificaPermissaoDataFutura()
        {
            // Only calendar dates are compared, so a visit dated later today passes, while one
            // dated tomorrow throws.
            if (Registro.DAT_VISITA.Date > Utils.DateTimeNow().Date) // esta criança tem data futura
                throw new Exception("Não é possivel atualizar informações da visita com data futura.");
        }

        #endregion

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs the LiberarCheckout command every time the page appears, including on return
            // from a page pushed above it.
            LiberarCheckout.Execute(null);
        }

        /// <summary>
        /// Asks for confirmation, clears the visit's sync state, then starts Sincronizar.
        /// Sincronizar asks a second confirmation, so cancelling there leaves the state cleared but
        /// not re-synced. Sincronizar is async void and is not awaited.
        /// </summary>
        private async void btnSincNovamente_Tapped(object sender, EventArgs e)
        {
            if (await Application.Current.MainPage.DisplayAlert("Sincronizar novamente", "Deseja forçar a sincronização dessa visita novamente?","SIM", "NÃO"))
            {
                await ViewModelVisita.LimparSincronizacao(Registro);
                Sincronizar();
            }
        }

        private async void Sincronizar()
        {
            try
            {
                if (await DisplayAlert("Atenção!",
                    "Irá ser realizado o processo de sincronização.\nEsse processo pode ser demorado.", "OK",
                    "CANCELAR"))
                {
                    // The loading dialog is passed to the sync so it can be updated during the
                    // run. Leaving the using block closes it before the success alert appears.
                    using (var _dialog = UserDialogs.Instance.Loading("Sincronizando..."))
                    {
                        // The sync runs off the UI thread. An exception it throws is rethrown by
                        // the await and shown by the catch.
                        await Task.Run(async () =>
                        {
                            await AtegWebClient.Sinconizar(_dialog, false);
                        });
                    }

                    await DisplayAlert("Sucesso!", "Sincronização realizada com sucesso!", "OK");
                }
            }
            catch (Exception erro)
            {
                await DisplayAlert("Ooops!", erro.Message, "OK");
            }
        }
    }
}
