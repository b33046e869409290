/*
 * A list cell for a visit recommendation with two handlers, one from a menu item and one from a
 * tap, that set the recommendation's situation code and hand it to the view model's UptItem. Each
 * then sends "ListarTodos" through MessagingCenter so subscribers can reload. Any exception is
 * sent as an "Error" message instead of being thrown.
 */
using SYSALIX.Garsarel.ATeG.Mobile.Helpers;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using Plugin.Connectivity;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Recomendacao.Componentes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecomendacaoChecked : ViewCell
    {
        /// <summary>
        /// Each cell creates its own view model in the constructor, and both handlers use it.
        /// </summary>
        ViewModel.Visita.RecomendacoesViewModel viewModel;

        public RecomendacaoChecked()
        {
            InitializeComponent();
            viewModel = new ViewModel.Visita.RecomendacoesViewModel();


        }

        private void btnCancelar_Clicked(object sender, EventArgs e)
        {
            try
            {
                using (var loading = Acr.UserDialogs.UserDialogs.Instance.Loading())
                {
                    // The sender is cast directly to MenuItem, so any other sender throws and is
                    // reported through "Error".
                    var rec = ((MenuItem)sender).CommandParameter as REL_VISITA_RECOMENDACAO;

                    if (rec == null)
                        return;

                    rec.COD_REL_VIS_SITUACAO_RECOMENDA = REL_VIS_SITUACAO_RECOMENDACAO.CANCELADA;
                    viewModel.UptItem(rec);
                    MessagingCenter.Send<object, string>(this, "ListarTodos", string.Empty);
                }
            }
            catch (Exception ex)
            {
                MessagingCenter.Send<object, string>(this, "Error", ex.Message);
            }
        }

        private void btnChecked_Clicked(object sender, EventArgs e)
        {
            try
            {
                using (var loading = Acr.UserDialogs.UserDialogs.Instance.Loading())
                {
                    // The tap parameter is read with "as", so a missing or non-recommendation
                    // parameter returns silently.
                    var rec = ((TappedEventArgs)e).Parameter as REL_VISITA_RECOMENDACAO;

                    if (rec == null)
                        return;

                    // Tapping a checked item sets its situation back to ABERTO.
                    rec.COD_REL_VIS_SITUACAO_RECOMENDA = REL_VIS_SITUACAO_RECOMENDACAO.ABERTO;
                    viewModel.UptItem(rec);
                    MessagingCenter.Send<object, string>(this, "ListarTodos", string.Empty);
                }
            }
            catch (Exception ex)
            {
                MessagingCenter.Send<object, string>(this, "Error", ex.Message);
            }
        }
    }
}
