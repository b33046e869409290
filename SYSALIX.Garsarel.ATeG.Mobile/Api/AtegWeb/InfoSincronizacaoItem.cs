/*
 * Holds one collection's sync state: an id, separate import and export counters, a group, an error
 * flag and message, and an untyped entry object.
 */
namespace SYSALIX.Garsarel.ATeG.Mobile.Api.AtegWeb
{
    public class InfoSincronizacaoItem
    {
        public InfoSincronizacaoItem()
        {
            Importados = new InfoSincronizacao();
            Exportados = new InfoSincronizacao();
            Grupo = "";
            Error = false;
        }
        public string ROWID { get; set; }
        /// <summary>
        /// Get-only and created in the constructor, so the counters are never null and are changed
        /// in place.
        /// </summary>
        public InfoSincronizacao Importados { get; }
        public InfoSincronizacao Exportados { get; }
        /// <summary>
        /// Recupera ou define o grupo do item
        /// </summary>
        public string Grupo { get; set; }
        public object Entry { get; set; }
        public bool Error { get; set; }
        public string Message { get; set; }

        /// <summary>
        /// Averages the completion fractions of only those sides with a nonzero total, then scales
        /// to percent; 1 of 2 imported and 3 of 4 exported gives (0.5 + 0.75) / 2 × 100 = 62.5,
        /// with no exports it is 50, and with neither it is 0.
        /// </summary>
        public decimal PorcentagemGeral
        {
            get
            {
                var total = 0m;
                if (Importados.Quantidade > 0)
                {
                    total += (decimal)Importados.QuantidadeProcessada / Importados.Quantidade;
                }
                if (Exportados.Quantidade > 0)
                {
                    total += (decimal)Exportados.QuantidadeProcessada / Exportados.Quantidade;
                }
                if (Importados.Quantidade > 0 && Exportados.Quantidade > 0)
                {
                    total /= new decimal(2);
                }

                return total * new decimal(100);
            }
        }
    }
}
