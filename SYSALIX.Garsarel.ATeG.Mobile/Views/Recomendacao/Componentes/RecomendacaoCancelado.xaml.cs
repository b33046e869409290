/*
 * Restores a cancelled recommendation: the restore handler reads the recommendation bound to the
 * tapped menu item, sets its situation back to open, saves it through the view model, then
 * broadcasts "ListarTodos" so subscribers reload the list, or "Error" with the exception message
 * on failure.
 */
using System;
using Acr.UserDialogs;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Visita;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Recomendacao.Componentes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecomendacaoCancelado
    {
        private RecomendacoesViewModel viewModel;

        public RecomendacaoCancelado()
        {
            InitializeComponent();

            viewModel = new RecomendacoesViewModel();
        }

        private void btnRestore_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The using block disposes the loading dialog on every exit, including the early
                // return and thrown exceptions.
                using (var loadingDialog = UserDialogs.Instance.Loading(""))
                {
                    // Without a recommendation as the command parameter, nothing is changed or
                    // broadcast.
                    if (!(((MenuItem)sender).CommandParameter is REL_VISITA_RECOMENDACAO item))
                        return;

                    item.COD_REL_VIS_SITUACAO_RECOMENDA = REL_VIS_SITUACAO_RECOMENDACAO.ABERTO;

                    this.viewModel.UptItem(item);

                    // Sent only after the update, so subscribers reload the saved state.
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
