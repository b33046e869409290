/*
 * A mutable progress record for one sync run, holding its type, current item, start and end text,
 * elapsed time, item counts and a finished flag.
 */
namespace SYSALIX.Garsarel.ATeG.Mobile.Api.AtegWeb
{
    public class InfoProgressSinc
    {
        public string TipoSinc { get; set; }
        public string ItemSinc { get; set; }
        public string DataInicio { get; set; }
        public string DataFinal { get; set; }
        public string Tempo { get; set; }
        public int QtdItensSinc { get; set; }
        public int QtdTotalItens { get; set; }
        public bool IsFinish { get; set; }
        public InfoProgressSinc() { }
    }
}
