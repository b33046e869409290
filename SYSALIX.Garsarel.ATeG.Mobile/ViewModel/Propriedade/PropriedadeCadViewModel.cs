using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Services;

namespace SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Propriedade
{
    /// <summary>
    /// Saves a property typed in on the property form.
    /// </summary>
    class PropriedadeCadViewModel : BaseViewModel
    {
        private PropriedadeService serPropriedade;

        public PropriedadeCadViewModel()
        {
            serPropriedade = new PropriedadeService();
        }

        /// <summary>
        /// The service gives an empty ROWID a new Guid and stamps DAT_INCLUSAO; DAT_SINCRONIZACAO
        /// stays null, so the new property is sent on the next sync.
        /// </summary>
        public void AddItem(PROPRIEDADE item)
        {
            serPropriedade.AddItem(item);
        }

        /// <summary>
        /// The change date on the caller's item is set to now before the update, so the edit is
        /// sent on the next sync.
        /// </summary>
        public void UptItem(PROPRIEDADE item)
        {
            item.DAT_ALTERACAO = Utils.DateTimeNow();
            serPropriedade.UptItem(item);
        }
    }
}
