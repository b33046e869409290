/*
 * A minimal sync response with a success flag and an untyped data payload.
 */
namespace SYSALIX.Garsarel.ATeG.Mobile.Api.Comum.Sincronizar.Model
{
    public class RetornoSincronizacao
    {
        public bool success { get; set; }
        public object data { get; set; }
    }
}
