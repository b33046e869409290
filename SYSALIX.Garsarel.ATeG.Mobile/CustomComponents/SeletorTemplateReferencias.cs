/*
 * Picks a list template for each REL_VISITA_RECOMENDACAO by its situation code. Open shows the
 * unchecked view, concluded the checked view and cancelled the cancelled view.
 */
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Views.Recomendacao.Componentes;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.CustomComponents
{
    public class SeletorTemplateReferencias : DataTemplateSelector
    {
        DataTemplate ItemChecked;
        DataTemplate ItemUnchecked;
        DataTemplate ItemCancelado;

        /// <summary>
        /// Each DataTemplate wraps one view type and is created once, so the selector returns the
        /// same instance for every matching item.
        /// </summary>
        public SeletorTemplateReferencias()
        {
            ItemChecked = new DataTemplate(typeof(RecomendacaoChecked));
            ItemUnchecked = new DataTemplate(typeof(RecomendacaoUnchecked));
            ItemCancelado = new DataTemplate(typeof(RecomendacaoCancelado));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Every item must be REL_VISITA_RECOMENDACAO. Anything else makes relVisitaRecomendacao
            // null, and the next line throws.
            var relVisitaRecomendacao = item as REL_VISITA_RECOMENDACAO;

            // The codes are tested in turn. Any code other than the three named ones reaches the
            // last else and falls back to the unchecked view, the same as an open item.
            if (relVisitaRecomendacao.COD_REL_VIS_SITUACAO_RECOMENDA == REL_VIS_SITUACAO_RECOMENDACAO.ABERTO)
                return ItemUnchecked;
            else if (relVisitaRecomendacao.COD_REL_VIS_SITUACAO_RECOMENDA == REL_VIS_SITUACAO_RECOMENDACAO.CONCLUIDA)
                return ItemChecked;
            else if (relVisitaRecomendacao.COD_REL_VIS_SITUACAO_RECOMENDA == REL_VIS_SITUACAO_RECOMENDACAO.CANCELADA)
                return ItemCancelado;
            else
                return ItemUnchecked;
        }
    }
}
