using System.Collections.Generic;

namespace SYSALIX.Garsarel.ATeG.Mobile.Api
{
    /// <summary>
    /// Bloco "messages" do envelope do servidor: {"app":[{"type","text"}]}. Mesmo formato JSON de
    /// Api.Comum.Sincronizar.Model.Messages.
    /// </summary>
    public class ResultMessageObject
    {
        public IEnumerable<ResultMessage> App { get; set; }
    }
}
