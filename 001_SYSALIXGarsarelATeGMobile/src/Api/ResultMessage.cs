namespace SYSALIX.Garsarel.ATeG.Mobile.Api
{
    /// <summary>
    /// Uma mensagem devolvida pelo servidor: o tipo ("error", "info") e o texto exibido ao usuário.
    /// Mesmo formato JSON de Api.Comum.Sincronizar.Model.Error ({"type","text"}).
    /// </summary>
    public class ResultMessage
    {
        public string Type { get; set; }
        public string Text { get; set; }
    }
}
