/*
 * Serves the visit edit screen. Inclusion and change times are stamped before records are passed
 * to VisitaService. It also lists a day's free visit orders, loads and updates the visited
 * property, and finds the visit a return visit refers to. Each method calls the services directly,
 * and the gallery and property services are created anew on each call.
 */
using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Visita
{
    class VisitaCadViewModel : BaseViewModel
    {
        private VisitaService serVisita;

        public VisitaCadViewModel()
        {
            serVisita = new VisitaService();
        }

        /// <summary>
        /// DAT_INCLUSAO is set from Utils.DateTimeNow before saving; UptItem sets DAT_ALTERACAO the
        /// same way, as does UptPropriedade for the property.
        /// </summary>
        public void AddItem(Models.VISITA item)
        {
            item.DAT_INCLUSAO = Utils.DateTimeNow();
            serVisita.AddItem(item);
        }

        public void UptItem(Models.VISITA item)
        {
            item.DAT_ALTERACAO = Utils.DateTimeNow();
            serVisita.UptItem(item);
        }

        public async Task<VISITA> LimparSincronizacao(Models.VISITA item)
        {
            return await serVisita.LimparSincronizacaoAsync(item.ROWID);
        }

        #region Galeria
        public int VerificaQtdItensGaleria(Guid id)
        {
            GaleriaService gService = new GaleriaService();
            return gService.ResultTotalItens(id);
        }

        #endregion
        #region Propriedade/OrdemVisita
        public PROPRIEDADE getPropriedade(Guid ? cod_propriedade)
        {
            if (cod_propriedade != null)
            {
                PropriedadeService proService = new PropriedadeService();
                return proService.GetItemById(cod_propriedade.GetValueOrDefault());
            }
            else
                return null;
        }
        /// <summary>
        /// Orders 1 to 4 are checked one by one. e.g. if orders 1 and 3 are taken on that date, the
        /// result is [2, 4]; an empty list means all four orders are taken.
        /// </summary>
        public List<int> getOrdensVisita(DateTime DataVisita)
        {
            var ordens = new List<int>();
                      for (int i = 1; i <= 4; i++)
            {
                var ordemOcupada = serVisita.CheckOrdenVisita(DataVisita, i);
                if (!ordemOcupada)
                {
                    ordens.Add(i);
                }
            }
            return ordens;
        }

        /// <summary>
        /// NU_ORDEM_VISITA must have a value, since .Value throws InvalidOperationException when it
        /// is null.
        /// </summary>
        public void UptAndAdjustVisitOrder(Models.VISITA item, int oldOrdemVisita)
        {
            serVisita.UptAndAdjustVisitOrder(item.ROWID, oldOrdemVisita, item.NU_ORDEM_VISITA.Value);
        }

        #endregion

        #region Recomendações & Referências de Visitas
        public async Task<int> GetQtdItemsToDate(DateTime data)
        {
            return (await serVisita.GetItemsAsync(data)).Count;
        }

        public REFERENCIA_DTO getReferenciaByVisitaRetorno(VISITA visitaRetorno)
        {
            // A found visit is wrapped as a REFERENCIA_DTO with its reference and visit dates and
            // a "Visita: dd/MM/yyyy" label. This is the same label format ReferenciaViewModel
            // gives an entry with no return.
            var item = serVisita.verificaVisitaRetorno(visitaRetorno, true);
            if (item == null)
                return null;

            return new REFERENCIA_DTO
            {
                DAT_REFERENCIA = item.DAT_REFERENCIA,
                DAT_VISITA = item.DAT_VISITA,
                LABEL_VISITA = $"Visita: {item.DAT_VISITA.ToString("dd/MM/yyyy")}"
            };
        }

        public VISITA verificaVisitaRetorno(VISITA visita)
        {
            return serVisita.verificaVisitaRetorno(visita, false);
        }
        #endregion

        internal void UptPropriedade(PROPRIEDADE registroPropriedade)
        {
            PropriedadeService proService = new PropriedadeService();
            registroPropriedade.DAT_ALTERACAO = Utils.DateTimeNow();
            proService.UptItem(registroPropriedade);
        }
    }
}
