/*
 * A list cell that changes a recommendation's situation from the row it shows. The cancel handler
 * takes the item from a menu item's CommandParameter, and the tap handler takes it from the tap's
 * Parameter. Each sets the situation, passes the item to its own view model's UptItem, then sends
 * "ListarTodos", all while a loading dialog shows. Exceptions are sent as "Error" with their
 * message.
 */
using Acr.UserDialogs;
using SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Visita;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Recomendacao.Componentes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecomendacaoUnchecked : ViewCell
    {
        private RecomendacoesViewModel viewModel;
        public RecomendacaoUnchecked()
        {
            InitializeComponent();

            // Each cell builds its own view model instance.
            viewModel = new RecomendacoesViewModel();
        }

        private void btnCancelar_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                using (var _ = UserDialogs.Instance.Loading())
                {
                    // A sender that is not a MenuItem throws here, and the catch reports it as
                    // "Error".
                    var item = (sender as MenuItem).CommandParameter as Models.REL_VISITA_RECOMENDACAO;

                    // Returning inside the using still disposes the loading dialog.
                    if (item == null)
                        return;

                    item.COD_REL_VIS_SITUACAO_RECOMENDA = Models.REL_VIS_SITUACAO_RECOMENDACAO.CANCELADA;
                    viewModel.UptItem(item);

                    // Sent only after UptItem returns, so listeners see the new situation.
                    MessagingCenter.Send<object, string>(this, "ListarTodos", string.Empty);
                }
            }
            catch (System.Exception ex)
            {
                MessagingCenter.Send<object, string>(this, "Error", ex.Message);
            }
        }

        private void btnUnchecked_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                using (var _ = UserDialogs.Instance.Loading())
                {
                    // Comes from a tap gesture, not a menu item.
                    var item = (e as TappedEventArgs).Parameter as Models.REL_VISITA_RECOMENDACAO;

                    if (item == null)
                        return;

                    item.COD_REL_VIS_SITUACAO_RECOMENDA = Models.REL_VIS_SITUACAO_RECOMENDACAO.CONCLUIDA;
                    viewModel.UptItem(item);

                    MessagingCenter.Send<object, string>(this, "ListarTodos", string.Empty);
                }
            }
            catch (System.Exception ex)
            {
                MessagingCenter.Send<object, string>(this, "Error", ex.Message);
            }
        }
    }
}
