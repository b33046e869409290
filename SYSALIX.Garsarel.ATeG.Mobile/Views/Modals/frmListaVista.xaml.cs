/*
 * A Xamarin.Forms page that lists the visits for one chosen day and lets the user step between
 * days, open or add a visit, and reorder visits by dragging. Every date change goes through
 * cboData_Selected, which replaces the VisitaViewModel and BindingContext with a new one for
 * cboData.Date and runs its ListarTodosCommand. Child pages get ListarTodos attached to their
 * ListarTodos event, so when they raise it the list is rebuilt for the current date and, if they
 * pass a visit, that visit is opened again in frmVisita. Closing raises ListAll before popping the
 * page.
 */
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Visita;
using SYSALIX.Garsarel.ATeG.Mobile.Views.Visita;
using SYSALIX.Garsarel.ATeG.Mobile.Views.VisitaZero;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Modals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmListaVista : ContentPage
    {
        /// <summary>
        /// Replaced on every date change, so handlers must read this property each time instead of
        /// keeping an earlier instance.
        /// </summary>
        private VisitaViewModel viewModel { get; set; }

        /// <summary>
        /// Raised by btnClose_Clicked with a null sender and null visit, just before this page is
        /// popped.
        /// </summary>
        public event EventHandler<VISITA> ListAll;

        public frmListaVista(DateTime dataVisita)
        {
            InitializeComponent();

            // The list is not loaded here; OnAppearing runs ListarTodosCommand when Visitas is
            // still empty.
            BindingContext = viewModel = new VisitaViewModel(dataVisita);

            // Day, full month name in pt-BR and year joined by " - ", then upper-cased.
            lblData.Text = dataVisita.ToString("dd - MMMM - yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("pt-BR")).ToUpper();
            cboData.Date = dataVisita;

            // Subscribed only after Date is set, so the initial assignment above does not run
            // cboData_Selected during construction.
            cboData.DateSelected += cboData_Selected;
        }

        /// <summary>
        /// Opens frmVisita for the given visit and wires its ListarTodos back to this page;
        /// ListarTodos uses it to reopen the visit a child page hands back.
        /// </summary>
        private void ItemSelecionado(object sender, VISITA item)
        {
            try
            {
                var frmVisita = new frmVisita(item);
                frmVisita.ListarTodos += ListarTodos;

                Navigation.PushAsync(frmVisita);
            }
            catch (Exception ex)
            {
            }
        }

        private void ListarTodos(object sender, VISITA visita)
        {
            try
            {
                using (UserDialogs.Instance.Loading(""))
                {
                    // Null arguments are fine because cboData_Selected does not read them.
                    cboData_Selected(null, null);

                    // A null visit only refreshes the list; a non-null one also reopens that
                    // visit.
                    if (visita != null)
                    {
                        ItemSelecionado(null, visita);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        private void cboData_Selected(object sender, EventArgs e)
        {
            // A fresh view model drops the previous day's Visitas instead of clearing them.
            BindingContext = viewModel = new VisitaViewModel(cboData.Date);

            lblData.Text = cboData.Date.ToString("dd - MMMM - yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("pt-BR")).ToUpper();

            viewModel.ListarTodosCommand.Execute(null);
        }

        private async void btnAdicionar_Clicked(object sender, EventArgs e)
        {
            try
            {
                using (UserDialogs.Instance.Loading(""))
                {
                    // The new visit starts from the day currently shown in the picker.
                    var _frmVisitaCad = new frmVisitaCad(cboData.Date, false);
                    _frmVisitaCad.ListarTodos += ListarTodos;

                    await Navigation.PushAsync(_frmVisitaCad);
                }
            }
            catch (Exception ex)
            {
            }
        }

        private async void ListaVisitas_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            try
            {
                using (UserDialogs.Instance.Loading(""))
                {
                    // Rows are VW_VISITA items; anything else ends the tap without action.
                    var vwVisita = e.ItemData as VW_VISITA;

                    if (vwVisita is null)
                        return;

                    // busca para exibir as informações anteriores porém tem que ser atualizadas 
                    var visita = viewModel.getVisitaByID(vwVisita.ROWID);

                    if (visita is null)
                        return;

                    // Clears the row highlight before navigating away.
                    ListaVisitas.SelectedItem = null;

                    // The first-visit flag decides which form edits the visit; both report back
                    // through ListarTodos.
                    if (visita.FLG_PRIMEIRA_VISITA)
                    {
                        frmPrimeiraVisita frmPVisita = new frmPrimeiraVisita(visita);
                        frmPVisita.ListarTodos += ListarTodos;

                        await Navigation.PushAsync(frmPVisita);
                    }
                    else
                    {
                        frmVisita frmVisita = new frmVisita(visita);
                        frmVisita.ListarTodos += ListarTodos;

                        await Navigation.PushAsync(frmVisita);
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        private async void btnClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Pops only when the navigation stack holds at least one page.
                if (Navigation.NavigationStack.Count > 0)
                {
                    using (UserDialogs.Instance.Loading(""))
                    {
                        await Task.Delay(100);

                        ListAll?.Invoke(null, null);

                        await Navigation.PopAsync();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void lnkData_Tapped(object sender, EventArgs e)
        {
            try
            {
                cboData.Focus();
            }
            catch (Exception ex)
            {
            }
        }

        private void btnLeft_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Steps one day back, then reloads the list and label for the new date.
                cboData.Date = cboData.Date.AddDays(-1);
                cboData_Selected(null, null);
            }
            catch (Exception ex)
            {
            }
        }

        private void btnRight_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Same as btnLeft_Clicked but one day forward.
                cboData.Date = cboData.Date.AddDays(1);
                cboData_Selected(null, null);
            }
            catch (Exception ex)
            {

            }
        }

        private async void imgNovo_Tapped(object sender, EventArgs e)
        {
            try
            {
                // btnAdicionar_Clicked catches its own exceptions, so this alert shows only errors
                // thrown before its first await.
                btnAdicionar_Clicked(null, null);
            }
            catch (Exception ex)
            {
                await DisplayAlert("Ooops!", ex.Message, "OK");
            }
        }

        private async void ListaVisitas_ItemDragging(object sender, ItemDraggingEventArgs e)
        {
            try
            {
                // The drop point is copied into a Point so it can be tested against
                // ListaVisitas.Bounds.
                Point position = new Point();
                position.X = e.Position.X;
                position.Y = e.Position.Y;

                if (e.Action == DragAction.Drop)
                {
                    // A drop back onto the same index changes nothing and skips the reload.
                    if (e.OldIndex != e.NewIndex)
                    {
                        // A drop released outside the list's bounds is not saved nor reported, but the
                        // list is still reloaded below so the row snaps back to the stored order.
                        if (ListaVisitas.Bounds.Contains(position))
                        {
                            var item = e.ItemData as VISITA;

                            if (item is null)
                                return;

                            await Task.Delay(100);

                            // List indices are zero-based while the service receives one-based
                            // positions; dragging from index 0 to index 2 sends 1 and 3.
                            int OldValue = e.OldIndex + 1;
                            int NewValue = e.NewIndex + 1;

                            // Saves the moved visit's new position; the service receives the old
                            // and new positions so it can shift the other visits.
                            new VisitaService().UptAndAdjustVisitOrder(item.ROWID, OldValue, NewValue);

                            ToastMessage.SuccessAlert("Atualizado com Sucesso!");
                        }
                        //Atualiza a lista após mudar sua posição.
                        viewModel.ListarTodosCommand.Execute(null);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Loads only when the list is empty, so returning from a child page does not reload
            // here; that refresh comes through ListarTodos instead.
            if (viewModel.Visitas.Count == 0)
            { 
                viewModel.ListarTodosCommand.Execute(null); 
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
