namespace SYSALIX.Garsarel.ATeG.Mobile.Api
{
    /// <summary>
    /// Uma mensagem devolvida pelo servidor: o texto exibido ao usuário, lido do JSON {"type","text"}
    /// de Api.Comum.Sincronizar.Model.Error.
    /// </summary>
    public class ResultMessage
    {
        public string Text { get; set; }
    }
}
