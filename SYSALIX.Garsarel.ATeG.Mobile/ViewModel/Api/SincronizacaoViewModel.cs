/*
 * Holds the data for a sync step. The constructor builds one SincronizacaoService. When asked to,
 * it loads that service's unsynchronized visits, properties, visit files and visit–recommendation
 * links into four public lists. A separate call asks the same service for its total count of
 * pending items.
 */
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using System.Collections.Generic;

namespace SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Api
{
    public class SincronizacaoViewModel : BaseViewModel
    {
        public SincronizacaoService serSincronizacao;
        public List<PROPRIEDADE> propriedades = new List<PROPRIEDADE>();
        public List<VISITA> visitas = new List<VISITA>();
        public List<ARQUIVO_VISITA> arquivos_visita = new List<ARQUIVO_VISITA>();
        public List<REL_VISITA_RECOMENDACAO> rel_visita_recomendacao = new List<REL_VISITA_RECOMENDACAO>();


        /// <summary>
        /// With the default false, the four lists stay as the empty lists from their initializers,
        /// so callers never see null.
        /// </summary>
        public SincronizacaoViewModel(bool BuscarTodos = false)
        {
            serSincronizacao = new SincronizacaoService();

            if (BuscarTodos)
            {
                visitas = serSincronizacao.retornaVisitasNaoSincronizadas();
                propriedades = serSincronizacao.retornaPropriedadesNaoSincronizadas();
                arquivos_visita = serSincronizacao.retornaArquivosNaoSincronizadas();
                rel_visita_recomendacao = serSincronizacao.retornaRelVisitaRecomendacaoNaoSincronizadas();
            }
        }

        /// <summary>
        /// Asks the service for the count directly, so the result does not depend on whether the
        /// lists were loaded.
        /// </summary>
        public int RetornaTotalItensNaoSincronizados()
        {
            return serSincronizacao.RetornaTotalItensNaoSicronizacao();
        }


    }
}
