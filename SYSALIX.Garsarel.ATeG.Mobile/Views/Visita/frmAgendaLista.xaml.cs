/*
 * Shows a month calendar of visits and routes the user from it to the visit pages. The shared view
 * model loads the visits for the calendar's visible date range. Child pages get a callback that
 * reloads those visits when they raise it: ListarTodos also refreshes the sync badge, while
 * AtualizaDados only reloads. Each time the page appears, it reads a stored flag to show either a
 * sync prompt panel or a count of unsynchronized items. On non-iOS devices it also offers a store
 * update once that flag check is done. The header shows today's date and a banner when the server
 * address points at a test environment.
 */
using Acr.UserDialogs;
using SYSALIX.Garsarel.ATeG.Mobile.Api;
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using SYSALIX.Garsarel.ATeG.Mobile.Helpers;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Visita;
using SYSALIX.Garsarel.ATeG.Mobile.Views.Modals;
using Plugin.LatestVersion;
using Syncfusion.SfCalendar.XForms;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Visita
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmAgendaLista : ContentPage
    {
        /// <summary>
        /// The same instance is the BindingContext and is called directly by the handlers below, so
        /// loading items into it updates what the bound calendar shows.
        /// </summary>
        private VisitaViewModel viewModel;

        public frmAgendaLista()
        {
            InitializeComponent();

            this.BindingContext = viewModel = new VisitaViewModel();
            // This only fills the header labels and the environment banner; visits are loaded by
            // the handlers below.
            CarregaDados();
        }

        private void VerificaSincronizacao()
        {
            SistemaService serviceSistema = new SistemaService();
            // If the row is missing, or VALOR is anything other than exactly "true"
            // (case-sensitive), the initial sync counts as not done.
            var sincronizacao = serviceSistema.GetItem("Sincronizacao");

            if (sincronizacao != null)
                Settings.DidInitialSync = sincronizacao.VALOR.Equals("true");
            else
                Settings.DidInitialSync = false;

            if (Settings.DidInitialSync)
            {
                // Once synced, the prompt panel hides and the badge shows the pending count, for
                // example 3 gives "3"; zero clears the badge.
                pnlSincronizacao.IsVisible = false;

                SincronizacaoService serviceSinc = new SincronizacaoService();
                int retorno = serviceSinc.RetornaTotalItensNaoSicronizacao();

                if (retorno != 0)
                    this.bgItensSinc.BadgeText = retorno.ToString();
                else
                    this.bgItensSinc.BadgeText = "";
            }
            else
                pnlSincronizacao.IsVisible = true;
        }

        /// <summary>
        /// Its signature matches the child pages' callback event; both arguments are ignored, so
        /// callers may pass null.
        /// </summary>
        private void ListarTodos(object sender, VISITA visita)
        {
            try
            {
                using (UserDialogs.Instance.Loading("", null, null, true))
                {
                    AtualizaDados(null, null);

                    VerificaSincronizacao();
                }
            }
            catch (Exception)
            {
            }
        }

        private void ItemSelecionado(object sender, VISITA item)
        {
            try
            {
                using (UserDialogs.Instance.Loading("", null, null, true))
                {
                    // Subscribing before the push means the pushed page can make this page reload
                    // its calendar and badge.
                    var visita = new frmVisita(item);
                    visita.ListarTodos += ListarTodos;

                    // The push is not awaited, so the loading dialog closes as soon as navigation
                    // starts.
                    this.Navigation.PushAsync(visita);
                }
            }
            catch (Exception)
            {
            }
        }

        private void CarregaDados()
        {
            this.lblDia.Text = Utils.DateTimeNow().ToString("dd");
            // The month name is always in Portuguese whatever the device culture; the day is two
            // digits, for example "05".
            this.lblMes.Text = Utils.DateTimeNow().ToString("MMMM", System.Globalization.CultureInfo.CreateSpecificCulture("pt-BR"));
            this.lblAno.Text = Utils.DateTimeNow().Year.ToString();

            // The "hmg" check runs first, so an address containing both markers keeps the banner's
            // existing label; only "ds6" relabels it as development.
            if (Global.BASE_ADDRESS.Contains("hmg"))
                this.grdHomologacao.IsVisible = true;
            else if (Global.BASE_ADDRESS.Contains("ds6"))
            {
                lblConexaoServidor.Text = "DESENVOLVIMENTO";
                this.grdHomologacao.IsVisible = true;
            }
            else
                this.grdHomologacao.IsVisible = false;
        }

        private void AtualizaDados(object sender, VISITA _visita)
        {
            try
            {
                // Loads visits from the first to the last visible date; an empty VisibleDates
                // makes the indexing throw and nothing is loaded.
                viewModel.AddItemToCalendar(calendar.VisibleDates[0], calendar.VisibleDates[calendar.VisibleDates.Count - 1]);
            }
            catch (Exception)
            {
            }
        }

        private async void VerificaVersao()
        {
            if (Device.RuntimePlatform == Device.iOS)
                return;

            // The flag is set before the store lookup, so even a failed lookup is not repeated
            // while the setting stays true.
            if (!Settings.CheckVersion)
                try
                {
                    // The lookup only runs when the connection check reports Wi-Fi.
                    if (Connectivity.MakeWebRequestWifiOnly())
                    {
                        using (UserDialogs.Instance.Loading("Buscando atualizações...", null, null, true))
                        {
                            //verifica a versão apenas uma vez por abertura.
                            Settings.CheckVersion = true;

                            if (!await CrossLatestVersion.Current.IsUsingLatestVersion())
                            {
                                if (await this.DisplayAlert("Nova versão disponível!", "Existe uma nova versão deste app, deseja atualizar?", "Sim", "Não"))
                                {
                                    using (var _dialog = UserDialogs.Instance.Loading("Sincronizando...", null, null, true))
                                    {
                                        // The sync runs on a worker thread and gets the dialog so
                                        // it can report progress; the store opens only after it
                                        // finishes, and if it throws, the error alert is shown
                                        // instead.
                                        await Task.Run(async () => { await AtegWebClient.Sinconizar(_dialog, false); });

                                        _dialog.Title = "Abrindo loja...";

                                        await CrossLatestVersion.Current.OpenAppInStore();
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure during the check, sync or store opening ends here with its
                    // message.
                    await this.DisplayAlert("Ooops!", ex.Message, "OK");
                }
        }

        private async void Calendar_OnCalendarTapped(object sender, CalendarTappedEventArgs e)
        {
            try
            {
                using (UserDialogs.Instance.Loading("", null, null, true))
                {
                    // If the tapped date already has visits, that day's list opens; otherwise the
                    // creation form opens with the date preset.
                    if (await viewModel.GetQtdItemsToDate(e.DateTime) > 0)
                    {
                        var frmLista = new frmListaVista(e.DateTime);
                        // The list page's callback also refreshes the sync badge, while the
                        // creation form's callback only reloads the calendar.
                        frmLista.ListAll += ListarTodos;

                        await this.Navigation.PushAsync(frmLista);
                    }
                    else
                    {
                        frmVisitaCad frmVisitaCad = new frmVisitaCad(e.DateTime, true);
                        frmVisitaCad.ListarTodos += AtualizaDados;

                        await this.Navigation.PushAsync(frmVisitaCad);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void Calendar_OnMonthCellLoaded(object sender, MonthCellLoadedEventArgs e)
        {
            // Saturdays and Sundays get a distinct text color in month view.
            if (e.Date.DayOfWeek == DayOfWeek.Saturday || e.Date.DayOfWeek == DayOfWeek.Sunday)
                e.TextColor = Color.FromHex("#52cac4");
        }

        private void Calendar_MonthChanged(object sender, MonthChangedEventArgs e)
        {
            try
            {
                // Uses the current culture, unlike the header, and capitalizes only the first
                // letter, so "março" becomes "Março".
                var mesExtenso = e.CurrentValue.ToString("MMMM yyyy");
                this.lblCalendarioAno.Text = char.ToUpper(mesExtenso[0]) + mesExtenso.Substring(1);

                // Reloads visits for the newly visible range.
                viewModel.AddItemToCalendar(calendar.VisibleDates[0], calendar.VisibleDates[calendar.VisibleDates.Count - 1]);
            }
            catch (Exception)
            {
            }
        }

        private void BtnLeft_Clicked(object sender, EventArgs e)
        {
            calendar.Backward();
        }

        private void BtnRight_Clicked(object sender, EventArgs e)
        {
            calendar.Forward();
        }

        private void LnkData_Tapped(object sender, EventArgs e)
        {
            // Moves the calendar to today as given by Utils.DateTimeNow.
            calendar.MoveToDate = Utils.DateTimeNow();
        }

        private async void btnAdicionar_Clicked(object sender, EventArgs e)
        {
            try
            {
                using (UserDialogs.Instance.Loading("", null, null, true))
                {
                    // Unlike a calendar tap, this form opens with no preset date.
                    var visita = new frmVisitaCad();
                    visita.ListarTodos += AtualizaDados;

                    await this.Navigation.PushAsync(visita);
                }
            }
            catch (Exception)
            {
            }
        }

        private async Task btnVoltar_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (await this.DisplayAlert("SAIR", "Deseja realmente SAIR da aplicação?", "SIM", "NÃO"))
                {
                    using (UserDialogs.Instance.Loading("", null, null, true))
                    {
                        var serviceSistema = new SistemaService();
                        // Clears the stored token, user code and CPF, then asks the "GoToLogin"
                        // subscriber to show the login screen.
                        serviceSistema.DeleteItem("DSC_TOKEN");
                        serviceSistema.DeleteItem("COD_USUARIO");
                        serviceSistema.DeleteItem("NUM_CPF");

                        MessagingCenter.Send(EventArgs.Empty, "GoToLogin");
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void btnMenu_Clicked(object sender, EventArgs e)
        {
            try
            {
                var frmMenu = new frmMenu();
                frmMenu.ListarTodos += ListarTodos;

                this.Navigation.PushAsync(frmMenu);
            }
            catch (Exception)
            {
            }
        }

        private async void btnSinc_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The sync only runs if the user picks "OK".
                if (await this.DisplayAlert("Atenção!", "Irá ser realizado o processo de sincronização.\nEsse processo pode ser demorado.", "OK", "CANCELAR"))
                {
                    using (var _dialog = UserDialogs.Instance.Loading("Sincronizando...", null, null, true))
                    {
                        await Task.Run(async () => { await AtegWebClient.Sinconizar(_dialog, false); });
                    }

                    // The success alert and the reload are reached only if the sync completed
                    // without throwing.
                    await this.DisplayAlert("Sucesso!", "Sincronização realizada com sucesso!", "OK");

                    ListarTodos(null, null);
                }
            }
            catch (Exception ex)
            {
                await this.DisplayAlert("Ooops!", ex.Message, "OK");
            }
        }

        private void btnShowMenu_Clicked(object sender, EventArgs e)
        {
            // Whoever subscribes to "OpenMenu" opens the menu; the page itself only sends the
            // message.
            MessagingCenter.Send(EventArgs.Empty, "OpenMenu");
        }

        private async void grdHomologacao_Tapped(object sender, EventArgs e)
        {
            // Only the development address shows the ATEG base address; taps in homologation do
            // nothing.
            if (Global.BASE_ADDRESS.Contains("ds6"))
                await this.DisplayAlert("DESENVOLVIMENTO", Global.BASE_ADDRESS_ATEG, "OK");
        }

        private void btnInfo_Clicked(object sender, EventArgs e)
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so returning from child pages refreshes the badge;
            // VerificaVersao is not awaited and finishes in the background.
            VerificaSincronizacao();

            VerificaVersao();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Removes this page's "Sync" subscription for messages sent by App.
            MessagingCenter.Unsubscribe<App>(this, "Sync");
        }
    }
}
