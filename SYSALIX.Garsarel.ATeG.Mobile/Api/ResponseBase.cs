namespace SYSALIX.Garsarel.ATeG.Mobile.Api
{
    /// <summary>
    /// Resposta bruta de uma chamada à API. O envelope do servidor não a preenche; fica nula.
    /// </summary>
    public class ResponseBase
    {
    }
}
