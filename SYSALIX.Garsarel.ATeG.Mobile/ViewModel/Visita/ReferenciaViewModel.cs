/*
 * Builds the list of monthly reference periods for one property and lets the user filter it by
 * text. ListaReferenciasPropriedade attaches return visits to the property's visits and, outside
 * return mode, adds the months with no visit from twelve months back to three ahead. It then marks
 * each entry as selectable or not, depending on whether a first visit or a return visit is being
 * chosen (_VisitaRetorno). ListarTodos and Pesquisa both refill Referencias from that list and
 * update the count text through SetQtdTotalItens.
 */
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Visita
{
    class ReferenciaViewModel : BaseViewModel
    {
        public ObservableCollection<REFERENCIA_DTO> Referencias { get; }
        public Command SearchCommand { get; set; }
        private string _keyword;
        public string Keyword { get { return _keyword; } set { _keyword = value; OnPropertyChanged("Keyword"); } }
        private string _qtdTotalItens;
        public string QtdTotalItens { get { return _qtdTotalItens; } set { _qtdTotalItens = value; OnPropertyChanged("QtdTotalItens"); } }
        private Guid _CodPropriedade;
        /// <summary>
        /// True when choosing the reference for a return visit: months without a visit are then not
        /// added, and an entry stays enabled until it has a return date.
        /// </summary>
        private bool _VisitaRetorno;

        public ReferenciaViewModel(Guid COD_PROPRIEDADE, bool FLG_VISITA_RETORNO)
        {
            _CodPropriedade = COD_PROPRIEDADE;
            _VisitaRetorno = FLG_VISITA_RETORNO;
            Referencias = new ObservableCollection<REFERENCIA_DTO>();
            SearchCommand = new Command(() => Pesquisa());
        }

        #region Listar
        /// <summary>
        /// Not guarded by IsBusy; when Pesquisa calls it, this finally clears IsBusy before
        /// Pesquisa's own finally does the same.
        /// </summary>
        public void ListarTodos(Guid COD_PROPRIEDADE)
        {
            try
            {
                Referencias.Clear();
                List<REFERENCIA_DTO> referenciasPropriedade = ListaReferenciasPropriedade(COD_PROPRIEDADE);
                foreach (var item in referenciasPropriedade)
                {
                    Referencias.Add(item);
                }
                SetQtdTotalItens();

                return;
            }
            catch (Exception ex)
            {
                // The count matches what is left in the list, and the failure is shown.
                SetQtdTotalItens();
                ToastMessage.DangerAlert(ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void Pesquisa()
        {
            try
            {
                if (IsBusy)
                    return;

                IsBusy = true;
                Referencias.Clear();
                // A null keyword is treated as empty, which shows the full list.
                if (_keyword == null) _keyword = "";

                if (_keyword.Length >= 1 && _keyword != "*")
                {
                    List<REFERENCIA_DTO> referenciasPropriedade = ListaReferenciasPropriedade(_CodPropriedade);
                    // string.Contains is case-sensitive, so the keyword must match the case used
                    // in LABEL.
                    foreach (var item in referenciasPropriedade.Where(row => row.LABEL.Contains(_keyword)))
                        Referencias.Add(item);

                    SetQtdTotalItens();
                }
                else if (_keyword == "*")
                {
                    ListarTodos(_CodPropriedade);
                }
                else
                {
                    ListarTodos(_CodPropriedade);
                    return;
                }


                return;
            }
            catch (Exception ex)
            {
                // The count matches what is left in the list, and the failure is shown.
                SetQtdTotalItens();
                ToastMessage.DangerAlert(ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// e.g. 3 entries give "3 referências encontradas!"; an empty list gives the no-records
        /// message.
        /// </summary>
        private void SetQtdTotalItens()
        {
            if (Referencias.Count == 0)

            { QtdTotalItens = "Nenhum registro encontrado!"; }
            else
            {
                QtdTotalItens = string.Format("{0} referências encontradas!", Referencias.Count);
            }
        }

        public List<REFERENCIA_DTO> ListaReferenciasPropriedade(Guid COD_PROPRIEDADE)
        {
            VisitaService vService = new VisitaService();
            
            var retList = vService.GetVisitasPropriedade(COD_PROPRIEDADE);
            
            List<REFERENCIA_DTO> retVisitas = new List<REFERENCIA_DTO>();
            // A return visit whose DAT_REFERENCIA matches an entry already in the list only sets
            // that entry's DAT_RETORNO to its own visit date. Any other visit becomes a new entry.
            // Only entries added earlier in the loop are matched, so the order of the service's
            // result decides where a return is attached.
            foreach (var item in retList.ToList())
            {
                var itemReferencia = retVisitas.FirstOrDefault(w => w.DAT_REFERENCIA == item.DAT_REFERENCIA);
                if (itemReferencia != null && item.FLG_RETORNO)
                    itemReferencia.DAT_RETORNO = item.DAT_VISITA;
                else
                    retVisitas.Add(item);
            }
            if (!_VisitaRetorno)
            {
                // First day of the current month; e.g. today 15/06/2024 gives 01/06/2024,
                // start 01/06/2023, end 01/09/2024.
                DateTime inicioDoMes = new DateTime(Utils.DateTimeNow().Date.Year, Utils.DateTimeNow().Date.Month, 1);
                DateTime start = inicioDoMes.AddMonths(-12);
                DateTime end = inicioDoMes.AddMonths(3);
                var referenciasComVisita = retVisitas.AsEnumerable();

                // The sixteen generated months run exactly from start to end, and months that
                // already have an entry are dropped. OrderByDescending reads all of its input
                // before yielding anything, so every All check sees only the visit entries, before
                // AddRange inserts any month.
                retVisitas.AddRange(
                    Enumerable.Range(0, 16)
                        .Select(a => start.AddMonths(a))
                        .TakeWhile(a => a <= end)
                        .Select(a => new REFERENCIA_DTO { DAT_REFERENCIA = a })
                        .Where(w => referenciasComVisita.All(w1 => w1.DAT_REFERENCIA != w.DAT_REFERENCIA))
                        .OrderByDescending(o => o.DAT_REFERENCIA));

            }
            // Grouping on the reference, visit and return dates merges identical entries into one.
            return retVisitas.GroupBy(g => new { g.DAT_REFERENCIA, g.DAT_VISITA, g.DAT_RETORNO })
                             .Select(g =>
                             {
                                 var item = new REFERENCIA_DTO { DAT_REFERENCIA = g.Key.DAT_REFERENCIA, DAT_VISITA = g.Key.DAT_VISITA, DAT_RETORNO = g.Key.DAT_RETORNO };
                                 // A missing date prints as empty text through ?., so an added
                                 // month with no visit reads "Visita: ".
                                 item.LABEL_VISITA = g.Key.DAT_RETORNO == null ? $"Visita: {g.Key.DAT_VISITA?.ToString("dd/MM/yyyy")}" : $"Visita: {g.Key.DAT_VISITA?.ToString("dd/MM/yyyy")}, Retorno: {g.Key.DAT_RETORNO?.ToString("dd/MM/yyyy")}";
                                 // In first-visit mode an entry is enabled only when it has no
                                 // visit; in return mode, only when it has no return yet. Enabled
                                 // entries get the darker gray. In both modes, disabled is set
                                 // from the visit date alone.
                                 item.enabled = ((!_VisitaRetorno) ? g.Key.DAT_VISITA == null : g.Key.DAT_RETORNO == null);
                                 item.COLOR = (!_VisitaRetorno ? g.Key.DAT_VISITA == null : g.Key.DAT_RETORNO == null) ? "#808184" : "#CACCD0";
                                 item.disabled = g.Key.DAT_VISITA != null;
                                 return item;
                             }).OrderByDescending(o => o.DAT_REFERENCIA).ToList();
        }
        #endregion
    }
}
