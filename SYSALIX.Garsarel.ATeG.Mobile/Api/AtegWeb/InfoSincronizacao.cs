/*
 * Counts total and processed items; Porcentagem is processed over total times 100, so 3 of 4 gives
 * 75, and it is 0 when total is 0.
 */
namespace SYSALIX.Garsarel.ATeG.Mobile.Api.AtegWeb
{
    public class InfoSincronizacao
    {
        public int Quantidade { get; set; }
        public int QuantidadeProcessada { get; set; }
        public decimal Porcentagem
        {
            get
            {
                return Quantidade > 0 ? (((decimal)QuantidadeProcessada / Quantidade) * 100) : decimal.Zero;
            }
        }
    }
}
